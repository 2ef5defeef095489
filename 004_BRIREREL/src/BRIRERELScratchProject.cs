/*
 * Wraps an XML project document whose root element is "brirerel" and exposes its metadata, code
 * text and audio clips as properties and methods. Metadata is stored as children of an "attribute"
 * element. Code text is stored as CDATA children of a "code" element. Clips are "audio" elements
 * under "audio-list", each with its data in a CDATA "audio_data" child. Any write first creates an
 * empty document if none is loaded, and metadata and code writes go through SetNodeValue, which
 * recomputes the sign and modify time and, for Python code, the variable and list caches.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Linq;
using UnityEngine;
using BRIREREL.Foundations;
using System.Globalization;
using Base.AppService;

namespace BRIREREL
{
    /// <summary>
    /// 用户可以方便的修改一个DJI Scratch Prooject的每一个项目
    /// </summary>
    public class BRIRERELScratchProject
    {
        /// <summary>
        /// Root element "brirerel" of the project document; null until a document is loaded or the
        /// first write builds an empty one.
        /// </summary>
        private XmlNode mRoot;
        /// <summary>
        /// Document that owns mRoot; it is built by the encrypted-content constructor or by the
        /// first write, and every save method serializes it.
        /// </summary>
        private XmlDocument mDoc;
        /// <summary>
        /// Prepended to the concatenated fields in RegenerateSign, so a different value here yields
        /// a different sign for the same project.
        /// </summary>
        private string mKey = "SIGN_KEY_PLACEHOLDER";
        /// <summary>
        /// Candidate clip ids, tried in this order by AddAudioNode; the first id no clip uses is
        /// taken, so at most ten clips can get an id.
        /// </summary>
        private byte[] AudioIDs = {0, 1, 2, 3, 4, 5, 6, 7, 8, 9};
        /// <summary>
        /// Cache behind VariableList; it is null until first built and is reset to null by the
        /// PythonCode setter.
        /// </summary>
        private List<string> m_VariableList;
        /// <summary>
        /// String snapshot of one clip's id, name, duration and md5 attributes, filled by
        /// GetAudioDataList.
        /// </summary>
        public class CustomAudioAttribute
        {
            public string AudioID { get; set; }
            public string AudioNmae { get; set; }
            public string AudioLength { get; set; }
            public string Md5 { get; set; }
        }

        /// <summary>
        /// 导出项目的创建者姓名
        /// </summary>
        public string Creeator
        {
            // Metadata getters read the text of a child of the "attribute" element and return ""
            // when that child is absent; setters write the child and re-sign the project through
            // SetAttributeNodeValue.
            get { return GetAttributeNodeValue("creator"); }
            set { SetAttributeNodeValue("creator", value); }
        }
        /// <summary>
        /// 文件创建的日期
        /// </summary>
        public string CreatDate
        {
            get { return GetAttributeNodeValue("creation_date"); }
            set { SetAttributeNodeValue("creation_date", value); }
        }
        /// <summary>
        /// 文件修改日期
        /// </summary>
        public string ModifyTime
        {
            get { return GetAttributeNodeValue("modify_time"); }
            set { SetAttributeNodeValue("modify_time", value); }
        }
        /// <summary>
        /// 导出项目要求的固件版本
        /// </summary>
        public string FirmwareDependencyVersion
        {
            get { return GetAttributeNodeValue("firmware_version_dependency"); }
            set { SetAttributeNodeValue("firmware_version_dependency", value); }
        }
        /// <summary>
        /// 导出项目的标题名
        /// </summary>
        public string Title
        {
            get { return GetAttributeNodeValue("title"); }
            set { SetAttributeNodeValue("title", value); }
        }
        /// <summary>
        /// 导出项目的唯一编号
        /// </summary>
        public string GuidNum
        {
            get { return GetAttributeNodeValue("guid"); }
            set { SetAttributeNodeValue("guid", value); }
        }
        /// <summary>
        /// 导出项目代码类型
        /// </summary>
        public DspCodeType CodeType
        {
            get
            {
                // Only the exact text "python" maps to Python; an absent element ("" from the
                // getter) or any other text reads as Scratch.
                return GetAttributeNodeValue("code_type") == "python" ? DspCodeType.Python : DspCodeType.Scratch;
            }
            set
            {
                if (value == DspCodeType.Python)
                {
                    SetAttributeNodeValue("code_type", "python");
                }
                else
                {
                    SetAttributeNodeValue("code_type", "scratch");
                }
            }
        }
        /// <summary>
        /// 导出项目对应的应用最低版本
        /// </summary>
        public string AppMinVersion
        {
            get { return GetAttributeNodeValue("app_min_version"); }
            set { SetAttributeNodeValue("app_min_version", value); }
        }
        /// <summary>
        /// 导出项目对应的应用最高版本
        /// </summary>
        public string AppMaxVersion
        {
            get { return GetAttributeNodeValue("app_max_version"); }
            set { SetAttributeNodeValue("app_max_version", value); }
        }
        /// <summary>
        /// 签名
        /// </summary>
        public string Sign
        {
            get { return GetAttributeNodeValue("sign"); }
            // Writing "sign" is exempt from re-signing in SetNodeValue, so RegenerateSign can set
            // it without recursing.
            private set { SetAttributeNodeValue("sign", value); }
        }
        /// <summary>
        /// 工作区代码
        /// </summary>
        public string PythonCode
        {
            // Stored as a CDATA child of "code", so the text is kept as written instead of being
            // escaped.
            get { return GetCodeNodeValue("python_code"); }
            set
            {
                SetCodeNodeValue("python_code", value);
                // SetNodeValue has just rebuilt m_VariableList; clearing it here makes the next
                // VariableList read rebuild it again from the stored code. m_ArrayList is not
                // cleared here.
                m_VariableList = null;
            }
        }
        /// <summary>
        /// 描述信息
        /// </summary>
        public string ScratchDescription
        {
            get { return GetCodeNodeValue("scratch_description"); }
            set { SetCodeNodeValue("scratch_description", value); }
        }
        /// <summary>
        /// 音频列表的全部内容
        /// </summary>
        public string AudioListContent
        {
            // Both accessors create the document and audio-list on demand through
            // GetAudioListNode; the setter replaces every clip at once and does not re-sign, which
            // is why CopyProject calls RegenerateSign afterwards.
            get { return GetAudioListNode().InnerXml; }
            set { GetAudioListNode().InnerXml = value; }
        }
        /// <summary>
        /// 源代码
        /// </summary>
        public string RawContent { get { return mRoot.OwnerDocument.InnerXml; } }
        public List<string> VariableList
        {
            get
            {
                // Returns the cached list; for empty PythonCode RegenerateVariableList builds
                // nothing, so a project with no code returns null here.
                if (m_VariableList != null)
                {
                    return m_VariableList;
                }
                RegenerateVariableList();
                return m_VariableList;
            }
        }

        private List<string> m_ArrayList;
        /// <summary>
        /// Same lazy pattern as VariableList but for names starting with "list"; the cache is only
        /// replaced when SetNodeValue writes python_code, and with empty code it keeps its earlier
        /// value or stays null.
        /// </summary>
        public List<string> ArrayList
        {
            get
            {
                if (m_ArrayList != null)
                {
                    return m_ArrayList;
                }
                RegenerateArrayList();
                return m_ArrayList;
            }
        }

        /// <summary>
        ///     DSP文件是否为有效文件
        /// </summary>
        /// <returns> </returns>
        public bool IsValid()
        {
            // True once a "brirerel" root exists: after a successful load, or after any write,
            // since writes create an empty document when none is loaded.
            if (mRoot != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 增加一个音频节点，如果已存在同名文件则返回 false。
        /// 新节点使用一个未被占用的 id，音频数量不能超过 10 个。
        /// </summary>
        /// <param name='filename'>
        /// Filename.
        /// </param>
        /// <param name='type'>
        /// Type.
        /// </param>
        /// <param name='len'>
        /// Length.
        /// </param>
        /// <param name='data'>
        /// Data.
        /// </param>
        public bool AddAudioNode(string filename, string type, string len, string data)
        {
            // Names compare with exact string equality, so names that differ only in case count as
            // distinct.
            XmlNode exist_node = GetAudioNode(filename);
            if (exist_node != null)
            {
                Debug.LogError("音频文件名重复");
                return false;
            }
            // 增加节点
            XmlNode newNode = AddAudioNode();

            // 找到一个id可用的audio id 节点存储数据
            byte validID = 0;
            // The new node has no id yet, so it never matches here. With ids 0, 1 and 3 in use the
            // loop stops at 2; with all ten in use it finds nothing and validID stays 0.
            for (int i = 0; i < AudioIDs.Length; i++)
            {
                if (GetAudioNodeByID(AudioIDs[i].ToString()) == null)
                {
                    validID = AudioIDs[i];
                    break;
                }
            }
            
            // Re-checking the chosen id catches the all-used case: id 0 then still belongs to
            // another clip, so the appended node is removed again and nothing is added.
            if (GetAudioNodeByID(validID.ToString()) != null)
            {
                Debug.LogError("增加 Audio 节点 没有可用的 id, 检测 audio 数量不能超过 10 个");
                GetAudioListNode().RemoveChild(newNode);
                return false;
            }
            
            writeNodeAttributeValue(mDoc, newNode, "id", validID.ToString());
            writeNodeAttributeValue(mDoc, newNode, "name", filename);
            writeNodeAttributeValue(mDoc, newNode, "type", type);
            writeNodeAttributeValue(mDoc, newNode, "duration", len);
            // The md5 attribute keeps only the first 8 characters of the digest of the data text.
            string md5 = MD5Tool.md5String(data);
            if (md5.Length > 8)
            {
                md5 = md5.Substring(0, 8);
            }
            writeNodeAttributeValue(mDoc, newNode, "md5", md5);
            // New clips start flagged modify="true"; SetAudioModifyAttribute changes the flag
            // later.
            writeNodeAttributeValue(mDoc, newNode, "modify", "true");

            // 获取已添加的空节点，写入音频数据
            XmlNode data_node = newNode.SelectSingleNode("./audio_data");
            // AddAudioNode() already appended an audio_data child, so this branch only runs if
            // that child is absent.
            if (data_node == null)
            {
                data_node = mDoc.CreateElement("audio_data");
                newNode.AppendChild(data_node);
            }
            // Data is stored as a CDATA section, which the GetAudioData methods strip back out.
            writeNodeValue(mDoc, data_node, data, true);

                // The audio list is part of the signed string, so the sign is recomputed;
                // modify_time is not updated on this path.
                RegenerateSign();
            return true;
        }

        /// <summary>
        /// 通过文件名删除音频
        /// </summary>
        /// <param name='fileName'>
        /// File name.
        /// </param>
        public void DeleteAudioByFileName(string fileName)
        {
            // Only the first clip with this name is removed, and the sign is recomputed because
            // the audio list is signed; an unknown name is only logged.
            XmlNode exist_node = GetAudioNode(fileName);
            if (exist_node != null)
            {
                XmlNode list_node = GetAudioListNode();
                list_node.RemoveChild(exist_node);
                RegenerateSign();
            }
            else
            {
                Debug.LogError(string.Format("未找到对应文件名的音频:{0}", fileName));
            }
        }

        /// <summary>
        /// 通过 id 删除音频
        /// </summary>
        /// <param name='id'>
        /// identifier
        /// </param>
        public void DeleteAudioByID(string id)
        {
            // Removes the first clip whose id attribute equals this text exactly, then re-signs;
            // an unknown id is only logged.
            XmlNode exist_node = GetAudioNodeByID(id);
            if (exist_node != null)
            {
                XmlNode list_node = GetAudioListNode();
                list_node.RemoveChild(exist_node);
                RegenerateSign();
            }
            else
            {
                Debug.LogError(string.Format("未找到对应ID的音频:{0}", id));
            }
        }

        /// <summary>
        /// 设置指定 audio id 的 modify 标记
        /// </summary>
        /// <param name='pAuduiId'>
        /// identifier
        /// </param>
        /// <param name='modify'>
        /// Modify.
        /// </param>
        public void SetAudioModifyAttribute(string pAuduiId, bool modify)
        {
            // Unknown ids are ignored silently; the sign and modify_time are left as they are.
            XmlNode node = GetAudioNodeByID(pAuduiId);
            if (node != null)
            {
                writeNodeAttributeValue(mDoc, node, "modify", modify ? "true" : "false");
            }
        }

        /// <summary>
        /// 设置指定 audio id 的 data 数据
        /// </summary>
        /// <param name='pAuduiId'>
        /// identifier
        /// </param>
        /// <param name='pData'>
        /// NewData.
        /// </param>
        public void SetAudioDataAttribute(string pAuduiId, string pData)
        {
            // Replaces the clip's audio_data content with a new CDATA section and creates that
            // child if it is absent; unknown ids are ignored and the sign is left as is.
            XmlNode node = GetAudioNodeByID(pAuduiId);
            if (node != null)
            {
                XmlNode dataNode = node.SelectSingleNode("./audio_data");
                if (dataNode == null)
                {
                    dataNode = mDoc.CreateElement("audio_data");
                    node.AppendChild(dataNode);
                }
                writeNodeValue(mDoc, dataNode, pData, true);
            }
        }

        /// <summary>
        /// 音频全部基础属性列表
        /// </summary>
        /// <returns>
        /// The audio data list.
        /// </returns>
        public List<CustomAudioAttribute> GetAudioDataList()
        {
            // SelectNodes("audio") returns only the direct audio children of audio-list, in
            // document order.
            XmlNodeList nodeList = GetAudioListNode().SelectNodes("audio");
            List<CustomAudioAttribute> l = new List<CustomAudioAttribute>();
            if (nodeList == null || nodeList.Count <= 0)
            {
                return l;
            }
            for (int i = 0; i < nodeList.Count; i ++)
            {
                // A clip lacking any of name, id, duration or md5 is skipped; the type attribute
                // is not required.
                if (nodeList [i].Attributes ["name"] != null 
                        && nodeList [i].Attributes ["id"] != null
                        && nodeList [i].Attributes ["duration"] != null
                        && nodeList [i].Attributes ["md5"] != null)
                {
                    CustomAudioAttribute cs = new CustomAudioAttribute()
                    {
                        AudioID = nodeList [i].Attributes ["id"].Value,
                        AudioNmae = nodeList [i].Attributes ["name"].Value,
                        AudioLength = nodeList [i].Attributes ["duration"].Value,
                        Md5 = nodeList [i].Attributes ["md5"].Value
                    };
                    l.Add(cs);
                }
            }
            return l;
        }

        /// <summary>
        /// 更改一个指定 ID 的音频节点的文件名
        /// </summary>
        /// <param name='id'>
        /// identifier
        /// </param>
        /// <param name='fileName'>
        /// File name.
        /// </param>
        public void ChangeAudioFileName(string id, string fileName)
        {
            XmlNode exist_node = GetAudioNodeByID(id);
            if (exist_node != null)
            {
                // A name already used by another clip is rejected, and the signature is
                // regenerated after renaming.
                XmlNode same_name_node = GetAudioNode(fileName);
                if (same_name_node != null && same_name_node != exist_node)
                {
                    Debug.LogError("音频文件名重复");
                    return;
                }
                writeNodeAttributeValue(mDoc, exist_node, "name", fileName);
                RegenerateSign();
            }
            else
            {
                Debug.LogError("未找到对应id的音频");
            }
        }

        /// <summary>
        /// 获取指定文件名的音频的 data 数据
        /// </summary>
        /// <returns>
        /// The audio data by file name.
        /// </returns>
        /// <param name='fileName'>
        /// File name.
        /// </param>
        public string GetAudioDataByFileName(string fileName)
        {
            // Returns "" both for an unknown name and for a clip with no audio_data.
            XmlNode exist_node = GetAudioNode(fileName);
            if (exist_node == null)
            {
                return "";
            }
            XmlNode data_node = exist_node.SelectSingleNode("./audio_data");
            if (data_node != null)
            {
                // The InnerXml of a CDATA child looks like <![CDATA[...]]>, so removing the
                // markers returns the stored text; a plain text child would come back with its XML
                // escaping intact.
                return data_node.InnerXml.Replace("<![CDATA[", "").Replace("]]>", "");
            }
            return "";
        }

        /// <summary>
        /// Same as GetAudioDataByFileName, but looks the clip up by id.
        /// </summary>
        public string GetAudioDataByAudioId(string id)
        {
            XmlNode exist_node = GetAudioNodeByID(id);
            if (exist_node == null)
            {
                return "";
            }
            XmlNode data_node = exist_node.SelectSingleNode("./audio_data");
            if (data_node != null)
            {
                return data_node.InnerXml.Replace("<![CDATA[", "").Replace("]]>", "");
            }
            return "";
        }

        /// <summary>
        /// Returns the clip's type attribute, or "" when the clip or the attribute is absent.
        /// </summary>
        public string GetAudioDataTypeByAudioId(string id)
        {
            XmlNode exist_node = GetAudioNodeByID(id);
            if (exist_node != null && exist_node.Attributes["type"] != null)
            {
                return exist_node.Attributes["type"].Value;
            }
            return "";
        }

        /// <summary>
        /// Linear scan of the audio-list children that returns the first one whose name attribute
        /// equals filename; the add, delete and rename methods use it to detect duplicate names.
        /// </summary>
        public XmlNode GetAudioNode(string filename)
        {
            XmlNodeList nodeList = GetAudioListNode().SelectNodes("audio");
            if (nodeList == null || nodeList.Count <= 0)
            {
                return null;
            }

            for (int i = 0; i < nodeList.Count; i++)
            {
                if (nodeList[i].Attributes["name"] != null && nodeList[i].Attributes["name"].Value == filename)
                {
                    return nodeList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Linear scan by id text, so "2" and "02" are different ids; AddAudioNode writes ids with
        /// byte.ToString(), which gives "2".
        /// </summary>
        private XmlNode GetAudioNodeByID(string id)
        {
            XmlNodeList nodeList = GetAudioListNode().SelectNodes("audio");
            if (nodeList == null || nodeList.Count <= 0)
            {
                return null;
            }

            for (int i = 0; i < nodeList.Count; i++)
            {
                if (nodeList[i].Attributes["id"] != null && nodeList[i].Attributes["id"].Value == id)
                {
                    return nodeList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Appends an empty audio element with an empty audio_data child; callers fill in the
        /// attributes afterwards.
        /// </summary>
        private XmlNode AddAudioNode()
        {
            XmlNode list_node = GetAudioListNode();
            XmlNode new_node = mDoc.CreateElement("audio");
            list_node.AppendChild(new_node);

            // 增加一个数据节点
            XmlNode data_node = mDoc.CreateElement("audio_data");
            new_node.AppendChild(data_node);
            return new_node;
        }

        /// <summary>
        /// Creates an empty "brirerel" document on first use; the declaration is created but never
        /// appended, so saves carry none.
        /// </summary>
        private XmlNode GetAudioListNode()
        {
            if (mRoot == null)
            {
                mDoc = new XmlDocument();
                XmlDeclaration decl = mDoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
                XmlNode root = mDoc.CreateElement("brirerel");
                mDoc.AppendChild(root);
                mRoot = root;
            }
            // "//audio-list" searches the whole document, so an audio-list anywhere is reused; a
            // new one is appended directly under the root.
            XmlNode audio_node = mRoot.SelectSingleNode("//audio-list");
            if (audio_node == null)
            {
                audio_node = mDoc.CreateElement("audio-list");
                mRoot.AppendChild(audio_node);
            }
            return audio_node;
        }

        #region +++++++++++++++++++++++++++++++++++++++ tool functions ++++++++++++++++++++++++++++++++++++++++++

        /// <summary>
        /// Metadata is stored as plain-text children of the "attribute" element.
        /// </summary>
        private void SetAttributeNodeValue(string subNodeName, string value)
        {
            SetNodeValue("attribute", subNodeName, value, false);
        }

        /// <summary>
        /// Each setter below goes through SetNodeValue. The first one (CreatDate) builds the empty
        /// document, and each later one re-signs and updates modify_time, so the final sign covers
        /// all these defaults. The GUID uses format "N", which is 32 hex digits without hyphens,
        /// and the date uses the invariant culture in year/month/day form.
        /// </summary>
        public BRIRERELScratchProject()
        {
            CreatDate = System.DateTime.Now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
            GuidNum = Guid.NewGuid().ToString("N");
            Creeator = "Anonymous";
            FirmwareDependencyVersion = "00.00.0000";
            PythonCode = "";
            ScratchDescription = "";
            Title = "untitled";
            CodeType = DspCodeType.Scratch;
        }

        /// <summary>
        /// 初始化一个 BRIREREL 的工程文件
        /// </summary>
        /// <param name='encryptedContent'>
        /// 经过加密的 BRIREREL Scratch Project 文本
        /// </param>
	    public BRIRERELScratchProject (string encryptedContent, string encryptKey, string encryptVector)
        {
            // Null or empty content leaves mDoc and mRoot null; IsValid then returns false until a
            // write builds a new document.
            if (!string.IsNullOrEmpty(encryptedContent))
            {
				string dec = AESCrypt.decryptAES (encryptedContent, encryptKey, encryptVector, false);
				mDoc = new XmlDocument ();
				// With no resolver, external entities and DTDs referenced by the decrypted text
				// are not fetched.
				mDoc.XmlResolver = null;
				try {
					mDoc.LoadXml (dec);
				} catch (XmlException) {
					// On malformed XML, mDoc is kept but mRoot stays null, so IsValid reports
					// false and a later write replaces mDoc with a new document. Errors from
					// decryptAES are not caught here.
					return;
				}
	                
				// mRoot becomes null if the document element is not "brirerel".
				XmlNode dspNode = mDoc.SelectSingleNode ("/brirerel");
				mRoot = dspNode;
            }
        }

        /// <summary>
        /// Writes mDoc with XmlDocument.Save instead of OuterXml; like the other save methods, it
        /// needs a loaded or built document.
        /// </summary>
        public bool safeToXML(string path)
        {
            mDoc.Save(path);
            return true;
        }
        
        /// <summary>
        /// 保存为加密 XML 文件
        /// </summary>
        /// <param name='path'>
        /// Path.
        /// </param>
        public bool SaveWithAesEncrypt(string path, string encryptKey, string encryptVector)
        {
            // Encrypts the whole OuterXml with the given key and vector and writes the result as
            // text; the encrypted-content constructor reads this form back with the same key and
            // vector.
            string enc = AESCrypt.encryptAES(mDoc.OuterXml, encryptKey, encryptVector, false);
            File.WriteAllText(path, enc);
            return true;
        }

        /// <summary>
        /// 保存为 XML 文件
        /// </summary>
        /// <param name='path'>
        /// Path.
        /// </param>
        public bool Save(string path)
        {
            // Writes OuterXml unencrypted, which is not the form the encrypted-content constructor
            // reads.
            File.WriteAllText(path, mDoc.OuterXml);
            return true;
        }

        /// <summary>
        /// Copies the project.
        /// 复制出一个指定项目属性的副本，包括了代码字段
        /// </summary>
        /// <returns>
        /// A sample BRIREREL Scratch Project.
        /// </returns>
        public BRIRERELScratchProject CopyProject()
        {
            // The new project starts from the defaults, including a new GuidNum, which is not
            // copied. Each initializer setter re-signs and resets modify_time, so the copied
            // ModifyTime is overwritten by the setters that follow it. AudioListContent does not
            // re-sign, hence the explicit RegenerateSign below.
            var ret = new BRIRERELScratchProject()
            {
                Creeator = this.Creeator,
                CreatDate = this.CreatDate,
                ModifyTime = this.ModifyTime,
                FirmwareDependencyVersion = this.FirmwareDependencyVersion,
                Title = this.Title,
                CodeType = this.CodeType,
                AppMinVersion = this.AppMinVersion,
                AppMaxVersion = this.AppMaxVersion,
                PythonCode = this.PythonCode,
                ScratchDescription = this.ScratchDescription,
                AudioListContent = this.AudioListContent
            };
            ret.RegenerateSign();
            return ret;
        }

        /// <summary>
        /// 通过多层路径来存储数据
        /// </summary>
        /// <param name='nodePath'>
        /// 节点路径
        /// </param>
        /// <param name='value'>
        /// Value.
        /// </param>
        /// <param name='isCData'>
        /// Is c data.
        /// </param>
        public void SetNodeValue(string nodePath, string value, bool isCData)
        {
            // Builds an empty document when none exists, as GetAudioListNode does.
            if (mRoot == null)
            {
                mDoc = new XmlDocument();
                XmlDeclaration decl = mDoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
                XmlNode root = mDoc.CreateElement("brirerel");
                mDoc.AppendChild(root);
                mRoot = root;
            }

            string prime_name = "brirerel";
            XmlNode currentNode = mRoot;
            // Each path segment is looked up with "//name", which searches the whole document
            // rather than only under currentNode; a segment that is not found is created under the
            // current node. For "code/python_code", an existing python_code element anywhere in
            // the document is reused. Unlike the metadata setters, this method does not re-sign.
            string[] nodeLevel = nodePath.Split('/');
            for (int i = 0; i < nodeLevel.Length; i++)
            {
                prime_name = nodeLevel[i];
                XmlNode prime_node = currentNode.SelectSingleNode("//" + nodeLevel[i]);
                if (prime_node == null)
                {
                    prime_node = mDoc.CreateElement(prime_name);
                    currentNode.AppendChild(prime_node);
                }
                currentNode = prime_node;

                if (i == nodeLevel.Length - 1)
                {
                    writeNodeValue(mDoc, currentNode, value, isCData);
                }
            }
        }

        /// <summary>
        /// Sets the node attribute value.
        /// </summary>
        /// <param name='attrivalue'>
        /// 节点的属性.
        /// </param>
        public void SetNodeAttributeValue(string nodePath, string attribute, string attrivalue)
        {
            // Walks and creates the path exactly as SetNodeValue(path, ...) does, then sets one
            // attribute on the last element; the sign is not recomputed.
            if (mRoot == null)
            {
                mDoc = new XmlDocument();
                XmlDeclaration decl = mDoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
                XmlNode root = mDoc.CreateElement("brirerel");
                mDoc.AppendChild(root);
                mRoot = root;
            }

            string prime_name = "brirerel";
            XmlNode currentNode = mRoot;
            string[] nodeLevel = nodePath.Split('/');
            for (int i = 0; i < nodeLevel.Length; i++)
            {
                prime_name = nodeLevel[i];
                XmlNode prime_node = currentNode.SelectSingleNode("//" + nodeLevel[i]);
                if (prime_node == null)
                {
                    prime_node = mDoc.CreateElement(prime_name);
                    currentNode.AppendChild(prime_node);
                }
                currentNode = prime_node;

                if (i == nodeLevel.Length - 1)
                {
                    writeNodeAttributeValue(mDoc, currentNode, attribute, attrivalue);
                }
            }
        }

        /// <summary>
        /// Code text is stored as CDATA under the "code" element.
        /// </summary>
        private void SetCodeNodeValue(string subNodeName, string value)
        {
            SetNodeValue("code", subNodeName, value, true);
        }

        private string GetAttributeNodeValue(string subNodeName)
        {
            return GetNodeValue("attribute", subNodeName);
        }

        private string GetCodeNodeValue(string subNodeName)
        {
            return GetNodeValue("code", subNodeName);
        }
        
        private void SetNodeValue(string primeNodeName, string subNodeName, string value, bool isCData)
        {
            if (mRoot == null)
            {
                mDoc = new XmlDocument();
                XmlDeclaration decl = mDoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
                XmlNode root = mDoc.CreateElement("brirerel");
                mDoc.AppendChild(root);
                mRoot = root;
            }
            // "//" + name finds the first matching element anywhere in the document; when none
            // exists, the prime element is appended under the root.
            XmlNode primeNode = mRoot.SelectSingleNode("//" + primeNodeName);
            if (primeNode == null)
            {
                primeNode = mDoc.CreateElement(primeNodeName);
                mRoot.AppendChild(primeNode);
            }

            // The sub element is also looked up document-wide, so the first element with that name
            // anywhere is overwritten, not necessarily one under primeNode; new elements are
            // appended to primeNode.
            XmlNode subNode = primeNode.SelectSingleNode("//" + subNodeName);
            if (subNode != null)
            {
                writeNodeValue(mDoc, subNode, value, isCData);
            }
            else
            {
                subNode = mDoc.CreateElement(subNodeName);
                writeNodeValue(mDoc, subNode, value, isCData);
                primeNode.AppendChild(subNode);
            }

            // Writes of sign and modify_time skip this step, which keeps RegenerateSign and
            // RegenerateModityTime from calling back into each other without end.
            if (subNodeName != "sign" && subNodeName != "modify_time")
            {
                RegenerateSign();
                RegenerateModityTime();
            }
		
            // Rebuilds both caches from the stored code right after it is written.
            if (subNodeName == "python_code")
            {
                RegenerateVariableList();
                RegenerateArrayList();
            }
        }

        private string GetNodeValue(string primeNodeName, string subNodeName)
        {
            // A read before any document exists logs an error and returns "", which the getters
            // pass on.
            if (mRoot == null)
            {
                Debug.LogError("BRIRERELScratchProject:GetNodeValue:mRoot is null");
                return "";
            }
            
            XmlNode primeNode = mRoot.SelectSingleNode("//" + primeNodeName);
            if (primeNode == null)
            {
                return "";
            }

            // Uses the same document-wide lookup as SetNodeValue; for code fields, InnerText
            // returns the CDATA contents.
            XmlNode subNode = primeNode.SelectSingleNode("//" + subNodeName);
            if (subNode != null)
            {
                return subNode.InnerText;
            }
            else
            {
                return "";
            }
        }

        private void writeNodeValue(XmlDocument doc, XmlNode node, string value, bool isCData)
        {
            if (node == null)
            {
                return;
            }
            // Setting InnerText replaces all children with one text node; in the CDATA branch,
            // clearing first drops earlier content so the node holds only the new section.
            if (!isCData)
            {
                node.InnerText = value;
            }
            else
            {
                XmlCDataSection cdata = doc.CreateCDataSection(value);
                node.InnerText = "";
                node.AppendChild(cdata);
            }
        }

        private void writeNodeAttributeValue(XmlDocument doc, XmlNode node, string attribute, string value)
        {
            if (node == null)
            {
                return;
            }
            // Updates an existing attribute in place or appends a new one.
            if (node.Attributes[attribute] != null)
            {
                node.Attributes[attribute].Value = value;
            }
            else
            {
                XmlAttribute attr = doc.CreateAttribute(attribute);
                attr.Value = value;
                node.Attributes.Append(attr);
            }
        }

        private void RegenerateSign()
        {
            // The signed string joins the key with the creation date, title, creator, firmware
            // version, guid, Python code, description, code type and audio list XML. Modify_time,
            // the app versions and the sign itself are left out, so changing only those keeps the
            // hash input the same.
            string str = mKey + CreatDate + Title + Creeator + FirmwareDependencyVersion + GuidNum + PythonCode +
                         ScratchDescription + CodeType + AudioListContent;
            string md5 = MD5Tool.md5String(str);
            // From a 32-character digest it keeps characters 7 to 22, giving a 16-character sign;
            // any other length leaves the previous sign in place.
            if (md5.Length == 32)
            {
                Sign = md5.Substring(7, 16);
            }
        }
        private void RegenerateModityTime()
        {
            // Written through SetNodeValue as "modify_time", which is exempt from the re-sign and
            // time update.
            ModifyTime = BRIRERELHelper.GetDateTimeString();
        }

        private void RegenerateVariableList()
        {
            if (PythonCode == null || PythonCode == "")
            {
                return;
            }
            // Captures what follows "global " when it starts with "variable", up to the next
            // newline: "global variable_a\n" gives "variable_a". A last line without a trailing
            // newline is not matched, and "global variable_a, variable_b\n" gives one entry
            // holding both names.
            var pattern = @"(?<=global )(variable.*?)(?=\n)";
            var matches = new Regex(pattern).Matches(PythonCode);
            var strs = matches.Cast<Match>().Select(match => match.Value).ToList();
            // Duplicates are removed and the list is sorted ordinally, so "variable_B" sorts
            // before "variable_a" because 'B' is 66 and 'a' is 97.
            m_VariableList = strs.Distinct().ToList();
            m_VariableList.Sort(string.CompareOrdinal);
        }

        private void RegenerateArrayList()
        {
            if (PythonCode == null || PythonCode == "")
            {
                return;
            }
            // Same rule as the variable pattern but for names starting with "list"; for example,
            // "global list_x\n" gives "list_x".
            var pattern = @"(?<=global )(list.*?)(?=\n)";
            var matches = new Regex(pattern).Matches(PythonCode);
            var strs = matches.Cast<Match>().Select(match => match.Value).ToList();
            m_ArrayList = strs.Distinct().ToList();
            m_ArrayList.Sort(string.CompareOrdinal);
        }

        #endregion
    }
}
