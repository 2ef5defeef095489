/*
 * Stores BaseData trees as XML text, which can be AES-encrypted on disk. Saving runs
 * EncryptSaveData, then ToXml, with ToElement recursing over Children, then encryption and a file
 * write. Loading reverses this: read, decrypt, FromXml, then Fill recursing over child elements.
 * Each value keeps its type's full name, so Fill can rebuild the same type. Both directions use
 * the invariant culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Base.AppService;
using BRIREREL.Robot.Service;

namespace Base.TOOL
{
    /// <summary>
    /// Data trees in XML files: one element a node, named by its key, with the value's type and
    /// text as attributes. The encrypted form is that XML AES-encrypted (Base64) with the key the
    /// robot bridge's key store holds for the app's configuration files.
    /// </summary>
    public static class XmlTool
    {
        /// <summary>Reads the encrypted file into data; throws when the file does not decrypt or parse.</summary>
        public static void DecryptLoadData<T>(ref T data, string path) where T : BaseData<T>, new()
        {
            string key = SecurityKey();
            string xml = AESCrypt.decryptAES(File.ReadAllText(path), key, key, false);
            // A null or empty result means the text did not decrypt with this key, so loading
            // throws instead of parsing nothing.
            if (string.IsNullOrEmpty(xml))
            {
                throw new InvalidDataException("XmlTool: " + path + " does not decrypt");
            }
            data = FromXml<T>(xml);
        }

        public static void EncryptSaveData<T>(T data, string path) where T : BaseData<T>, new()
        {
            string key = SecurityKey();
            // GetFullPath gives a bare file name such as "a.xml" a real folder; GetDirectoryName
            // would otherwise return "", and CreateDirectory throws on "".
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, AESCrypt.encryptAES(ToXml(data), key, key, false));
        }

        internal static string ToXml<T>(T data) where T : BaseData<T>, new()
        {
            var doc = new XmlDocument();
            doc.AppendChild(ToElement(doc, data));
            using (var writer = new StringWriter())
            {
                doc.Save(writer);
                return writer.ToString();
            }
        }

        internal static T FromXml<T>(string xml) where T : BaseData<T>, new()
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            var root = new T();
            Fill(root, doc.DocumentElement);
            return root;
        }

        private static XmlElement ToElement<T>(XmlDocument doc, T data) where T : BaseData<T>, new()
        {
            var element = doc.CreateElement(data.Key);
            // A null Value writes no attributes, so Fill leaves that node's Value unset when it
            // reads the file back.
            if (data.Value != null)
            {
                element.SetAttribute("type", data.Value.GetType().FullName);
                // The invariant culture writes 1.5 as "1.5" on every device, matching how Fill
                // parses it back.
                element.SetAttribute("value", Convert.ToString(data.Value, CultureInfo.InvariantCulture));
            }
            foreach (var child in data.Children)
            {
                element.AppendChild(ToElement(doc, child));
            }
            return element;
        }

        private static void Fill<T>(T data, XmlElement element) where T : BaseData<T>, new()
        {
            data.Key = element.Name;
            if (element.HasAttribute("type"))
            {
                // A name that is not assembly-qualified is looked up only in the calling assembly
                // and the core library. Passing true makes an unknown type throw instead of
                // returning null.
                var type = Type.GetType(element.GetAttribute("type"), true);
                // The stored text converts back to the recorded type, e.g. type System.Int32 with
                // value "42" gives the int 42.
                data.Value = Convert.ChangeType(element.GetAttribute("value"), type, CultureInfo.InvariantCulture);
            }
            foreach (XmlNode node in element.ChildNodes)
            {
                // Text and comment nodes are skipped; only child elements become child data.
                var childElement = node as XmlElement;
                if (childElement != null)
                {
                    // The child is created with the element's name and a null value; the recursive
                    // Fill then sets its key, value and children from that element.
                    Fill(data.CreatChildData(childElement.Name, null), childElement);
                }
            }
        }

        private static string SecurityKey()
        {
            return BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.BRIRERELBattleSystemConfigEncryptKey);
        }
    }
}
