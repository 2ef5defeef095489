/*
 * Parses firmware release descriptions and unpacks firmware archives. LoadFile reads a CFG file as
 * UTF-8 text. ParserCFGByContent cuts that text at the root tag, loads it as XML and fills a
 * FirmwareRelease with the release attributes and one FirmwareModule per module node; each
 * module's filename is built from the given directory and the release version. CompareVersion
 * orders dotted version strings. UnpackTarFiles extracts a tar archive below a directory, skipping
 * rooted or parent-relative entries, and CanCopy filters file names by suffix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ICSharpCode.SharpZipLib.Tar;
using UnityEngine;

namespace Module.FirmwareUpgrade
{
    public class VersionFile
    {
        public string product_version { get; set; }
        public string flow { get; set; }
        public string released_time { get; set; }
        public Dictionary<string, object> release_note{ get; set; }
        public VersionFile()
        {
        }
    }

    /// <summary>
    /// One firmware image listed under the release node; ParserCFGByContent sets every property
    /// from the node's attributes and builds filename from the node text.
    /// </summary>
    public class FirmwareModule
    {
        public string id { get; set; }
        public string version { get; set; }
        public string type { get; set; }
        public string group { get; set; }
        public int size { get; set; }
        public string md5 { get; set; }
        /// <summary>
        /// Full path of the image: the directory argument, the release version, a slash, then the
        /// node text. For example "fw/" + "01.02.03" + "/" + "a.bin" gives "fw/01.02.03/a.bin".
        /// </summary>
        public string filename { get; set; }
    }

    /// <summary>
    /// Parsed CFG release. ParserCFGByContent sets deviceid, the release attributes and
    /// mModuleList, but leaves isValid and isReceiveCfg to its callers.
    /// </summary>
    public class FirmwareRelease
    {
        /// <summary>
        /// Null until a parse reaches the release node, and replaced by a new list on each such
        /// parse.
        /// </summary>
        public List<FirmwareModule> mModuleList;
        public string deviceid { get; set; }
        public string version { get; set; }
        public string antirollback { get; set; }
        public string antirollback_ext { get; set; }
        public string enforce { get; set; }
        public string enforce_ext { get; set; }
        public string enforce_time { get; set; }
        public string from { get; set; }
        public string expire { get; set; }
        public bool isValid = false; //是否可用
        public bool isReceiveCfg = false; //是否已经收到CFG配置文件内容
        public FirmwareRelease()
        {
            // "00.00.00" is the version before any CFG is parsed, and Reset returns to it.
            // CompareVersion therefore ranks any version with a nonzero part above it, e.g.
            // "01.00.00" gives 1.
            version = "00.00.00";
        }
        /// <summary>
        /// Clears the flags and version but keeps deviceid, the other attributes and mModuleList
        /// from the last parse.
        /// </summary>
        public void Reset()
        {
            isReceiveCfg = false;
            isValid = false;
            version = "00.00.00";
        }
    }
    public class FirmwareUtils
    {
         
        /// <summary>
        /// Suffixes that CanCopy rejects.
        /// </summary>
        static string[] exts = {".DS_Store",".meta",".temp"};
        /// <summary>
        /// Returns the whole file decoded as UTF-8, or an empty string when the file doesn't exist;
        /// an empty result makes ParserCFGByContent fail at its root-tag check.
        /// </summary>
        public static string LoadFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                var sr = new StreamReader(stream, global::System.Text.Encoding.GetEncoding("utf-8"));
                string content = sr.ReadToEnd();
                sr.Close();
                stream.Close();
                return content;
            }
            return string.Empty;
        }

        public static bool ParserCFGByFileNmae(string path, string dir, ref FirmwareRelease pCfgRelease)
        {
            return ParserCFGByContent(LoadFile(path), dir, ref pCfgRelease);
        }

        /// <summary>
        /// Fills pCfgRelease from CFG text and returns true only when both the device node and its
        /// release node were found. pCfgRelease is created when null, and fields set before a
        /// failure stay set. dir is joined to the version by plain concatenation, so it should end
        /// with a path separator.
        /// </summary>
        public static bool ParserCFGByContent(string content, string dir, ref FirmwareRelease pCfgRelease)
        {
            if (pCfgRelease == null)
            {
                pCfgRelease = new FirmwareRelease();
            }

            var index = content.IndexOf("<brirerel>");
            // Rejects the content when the root tag is absent.
            if (index < 0)
            {
                Debug.Log("CFG 文件错误");
                return false;
            }

            // Drops anything before <brirerel> and trims NUL characters at either end, so LoadXml
            // sees the root element first.
            content = content.Substring(index).Trim('\0');
            var doc = new XmlDocument();
            // With no resolver, external entities or DTDs referenced by the text aren't fetched.
            doc.XmlResolver = null;
            //1、指定需要解析的XML文件
            try
            {
                doc.LoadXml(content);
            }
            catch (Exception ex)
            {
                Debug.Log("CFG 文件错误："+ ex.Message);
                return false;
            }

            //得到根元素
            var root = doc.FirstChild;
            //2、遍历根元素
            var nodelist = root.FirstChild;
            // The expected shape is root, then the device node with an id attribute, then a
            // wrapper node, then the release node with the version attributes, then the module
            // nodes. At each level only the first child is read.
            if (nodelist != null)
            {
                var node = nodelist;
                pCfgRelease.deviceid = node.Attributes["id"].Value;
                var lastNode = node.FirstChild.FirstChild;
                if (lastNode != null)
                {
                    pCfgRelease.version = lastNode.Attributes["version"].Value;
                    pCfgRelease.antirollback = lastNode.Attributes["antirollback"].Value;
                    pCfgRelease.antirollback_ext = lastNode.Attributes["antirollback_ext"].Value;
                    // enforce alone may be missing, in which case it becomes null; the other
                    // attributes are read without a null check.
                    pCfgRelease.enforce = lastNode.Attributes["enforce"]?.Value;
                    pCfgRelease.enforce_ext = lastNode.Attributes["enforce_ext"].Value;
                    pCfgRelease.enforce_time = lastNode.Attributes["enforce_time"].Value;
                    pCfgRelease.from = lastNode.Attributes["from"].Value;
                    pCfgRelease.expire = lastNode.Attributes["expire"].Value;
                    pCfgRelease.mModuleList = new List<FirmwareModule>();
                    // Each child of the release node becomes one module, kept in document order.
                    foreach (XmlNode reNode in lastNode.ChildNodes)
                    {
                        var nodeModule = new FirmwareModule();
                        nodeModule.id = reNode.Attributes["id"].Value;
                        nodeModule.version = reNode.Attributes["version"].Value;
                        nodeModule.type = reNode.Attributes["type"].Value;
                        nodeModule.group = reNode.Attributes["group"].Value;
                        int size = 0;
                        // A size that isn't an integer leaves the module's size at 0.
                        int.TryParse(reNode.Attributes["size"].Value, out size);
                        nodeModule.size = size;
                        nodeModule.md5= reNode.Attributes["md5"].Value;
                        var sbFilename = new global::System.Text.StringBuilder();
                        sbFilename.Append(dir);
                        sbFilename.Append(pCfgRelease.version);
                        sbFilename.Append("/");
                        sbFilename.Append(reNode.InnerText);
                        nodeModule.filename= sbFilename.ToString(); 
                        pCfgRelease.mModuleList.Add(nodeModule);
                    }
                }
                else
                {
                    Debug.Log("解析CFG文件错误");
                    return false;
                }
            }
            else
            {
                Debug.Log("解析CFG文件错误");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares dotted versions part by part as integers and returns 1, -1 or 0. Only as many
        /// parts as the shorter string has are compared, a non-numeric part counts as 0, and a null
        /// or empty argument gives 0. For example "01.02.3" against "1.2.10" finds 1=1, 2=2 and
        /// 3&lt;10, so it returns -1; "1.2" against "1.2.5" returns 0.
        /// </summary>
        public static int CompareVersion(string ver1, string ver2)
        {
            if (string.IsNullOrEmpty(ver1) || string.IsNullOrEmpty(ver2))
            {
                return 0;
            }

            var items1 = ver1.Split('.');
            var items2 = ver2.Split('.');
            for (var i = 0; i < items1.Length && i < items2.Length; i++)
            {
                var v1 = 0;
                var v2 = 0;
                int.TryParse(items1[i], out v1);
                int.TryParse(items2[i], out v2);
                if (v1 > v2)
                {
                    return 1;
                }

                if (v1 < v2)
                {
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Extracts the tar at strFilePath under strUnpackDir and returns true once every entry has
        /// been read. A missing archive or any exception gives false. Entry names are appended to
        /// strUnpackDir by concatenation, so strUnpackDir should end with a separator.
        /// </summary>
        public static bool UnpackTarFiles(string strFilePath, string strUnpackDir)
        {
            try
            {
                if (!File.Exists(strFilePath))
                {
                    return false;
                }
                if (!Directory.Exists(strUnpackDir))
                {
                    Directory.CreateDirectory(strUnpackDir);
                }
                var streamTemp = new FileStream(strFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                var stream = new TarInputStream(streamTemp);
                TarEntry tarenty;
                while ((tarenty = stream.GetNextEntry()) != null)
                {
                    // Entries whose names are rooted or contain a ".." segment are skipped without
                    // failing the rest of the unpack.
                    if (!IsRelativeEntryName(tarenty.Name))
                    {
                        continue;
                    }
                    var strDirectory = Path.GetDirectoryName(tarenty.Name);
                    var strFileName = Path.GetFileName(tarenty.Name);
                    // A directory entry such as "sub/" has an empty file name, so it only creates
                    // the directory.
                    if (strDirectory != string.Empty)
                    {
                        Directory.CreateDirectory(strUnpackDir + strDirectory);
                    }

                    if (strFileName != string.Empty)
                    {
                        FileStream streamWrite = File.Create(strUnpackDir + tarenty.Name);
                        int size = 2048;
                        byte[] data = new byte[2048];
                        // TarInputStream.Read yields only the current entry's bytes and returns 0
                        // at its end, so this loop copies one entry in 2048-byte chunks.
                        while (true)
                        {
                            size = stream.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWrite.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        streamWrite.Close();
                    }
                }
                stream.Close();
                streamTemp.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True for a non-empty, non-rooted name in which no part between '/' or '\' is "..". For
        /// example "fw/a.bin" passes, while "../a.bin" and "/a.bin" don't.
        /// </summary>
        private static bool IsRelativeEntryName(string name)
        {
            if (string.IsNullOrEmpty(name) || Path.IsPathRooted(name))
            {
                return false;
            }
            foreach (var part in name.Split('/', '\\'))
            {
                if (part == "..")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// False when the name ends with one of exts, e.g. "a.bin.meta"; every other name can be
        /// copied.
        /// </summary>
        public static bool CanCopy(string filename)
        {
            foreach (var t in exts)
            {
                if (filename.EndsWith(t))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
