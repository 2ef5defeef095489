/*
 * 存储技能管理数据库
 * <skills>
        <skill_project>
            <index>1</index>
            <guid>10adfca7921d4804afcc8a9487845746</guid>
        </skill_project>
    </skills>
 * 
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using BRIREREL.Foundations;

namespace BRIREREL
{
    /// <summary>
    /// 管理全局额外属性存储～
    /// </summary>
    public class BRIRERELScratchProjectExtraAttributeHelper
    {
        /// <summary>
        /// Element names used for the skills container and its item children.
        /// </summary>
        static string kSkillsElementName = "skills";
        static string kSkillProjectElementName = "skill_project";

        /// <summary>
        /// Cache of items keyed by their index text, filled from the skills file by the SkillItems
        /// getter.
        /// </summary>
        Dictionary<string, BRIRERELScratchProjectSkillItem> mSkillItems;

        public Dictionary<string, BRIRERELScratchProjectSkillItem> SkillItems
        {
            get
            {
                if (mSkillItems == null)
                {
                    mSkillItems = new Dictionary<string, BRIRERELScratchProjectSkillItem> ();
                }
                // Loads whenever the cache is empty, not only once. With a file that yields no
                // items, every read parses the file again and resets mRootNode.
                if (mSkillItems.Count == 0)
                {
                    // skills.xml is copied from StreamingAssets at the start (FilesHelper.FilesCopy); the
                    // load also sets mRootNode.
                    Dictionary<string, BRIRERELScratchProjectSkillItem> skillItemsWithPath = loadSkillItemWithPath (SkillManagmentFilePath);
                    mSkillItems = skillItemsWithPath;
                }
                return mSkillItems;
            }
        }

        /// <summary>
        /// Document element "brirerel" of the skills file, set by each load. It is null before the
        /// first load or when the file's root has another name, and then adding, unsetting and
        /// saving do nothing.
        /// </summary>
        XmlNode mRootNode;

        private string SkillManagmentFilePath
		{
			// The file name is appended to PathTool.GetPersistentDataPath without adding a
			// separator.
			get { return PathTool.GetPersistentDataPath + "skills.xml"; }
		}


        /// <summary>
        /// Updates the item cached for this index, or creates a skill_project element under the
        /// first "skills" element and caches it; changes stay in memory until Save is called.
        /// </summary>
        public void SetSkillGuidWithIndex(string guid, string index)
        {
            BRIRERELScratchProjectSkillItem skillItems;
            if (!SkillItems.ContainsKey (index))
            {
                if (mRootNode == null)
                    return;
                var newNode = mRootNode.OwnerDocument.CreateElement (kSkillProjectElementName);
                skillItems = new BRIRERELScratchProjectSkillItem(newNode);
                var skillsNode = mRootNode.SelectSingleNode ("//" + kSkillsElementName);
                // If no skills element exists, the new element is never attached, so only the
                // cache holds the item and Save does not write it.
                if (skillsNode != null)
                {
                    skillsNode.AppendChild (newNode);
                }
            }
            else
            {
                skillItems = SkillItems [index];
            }
            // Reading SkillItems above guarantees mSkillItems is not null here.
            mSkillItems [index] = skillItems;
            skillItems.Guid = guid;
            skillItems.Index = index;
        }

        /// <summary>
        /// Removes the first cached item whose Guid matches, detaches its element and saves the
        /// file; an unknown guid changes nothing.
        /// </summary>
        public void UnsetSkill(string guid)
        {
            if (mRootNode == null)
            {
                return;
            }
            string removeIndex = "";
            BRIRERELScratchProjectSkillItem removeSkillItem = null;
            // Uses mSkillItems directly; a non-null mRootNode means a load has already set it.
            foreach (var skillItemKey in mSkillItems)
            {
                if (skillItemKey.Value.Guid == guid)
                {
                    removeIndex = skillItemKey.Key;
                    removeSkillItem = skillItemKey.Value;
                    break;
                }
            }
            if (removeIndex != "" && mSkillItems.ContainsKey (removeIndex))
            {
                mSkillItems.Remove(removeIndex);
            }
            else
            {
                return;
            }
            // An item whose element was never attached has no parent, so it leaves the cache but
            // nothing is saved.
            var parentNode = removeSkillItem.mRootNode.ParentNode;
            if (parentNode != null)
            {
                parentNode.RemoveChild (removeSkillItem.mRootNode);
                Save ();
            }
               
        }

        /// <summary>
        /// Returns "" when no item has this index.
        /// </summary>
        public string GetSkillGuidWithIndex(string index)
        {
            BRIRERELScratchProjectSkillItem skillItems;
            // Reads through SkillItems, so the cache is loaded from the file when needed.
            if (SkillItems.TryGetValue (index, out skillItems) && skillItems != null)
            {
                return skillItems.Guid;
            }
            return "";
        }

        /// <summary>
        /// Writes the whole skills document back to the same path it was read from.
        /// </summary>
        public void Save()
        {
            if (mRootNode == null)
            {
                Debug.Log ("DSP:save skill failed for no root node");
                return;
            }
            var document = mRootNode.OwnerDocument;
            if (document == null)
            {
                Debug.Log ("DSP:save skill failed for no document");
                return;
            }
            document.Save (SkillManagmentFilePath);
        }

        private Dictionary<string, BRIRERELScratchProjectSkillItem> loadSkillItemWithPath(string path)
        {
            Dictionary<string, BRIRERELScratchProjectSkillItem> skillItemsLoaded = new Dictionary<string, BRIRERELScratchProjectSkillItem> ();

            // File.ReadAllText and LoadXml throw on an absent file or malformed XML, and nothing
            // here catches them.
            var text = File.ReadAllText (path);
            XmlDocument doc = new XmlDocument ();
            doc.XmlResolver = null;
            doc.LoadXml (text);

            XmlNode dspNode = doc.SelectSingleNode ("/brirerel");
            mRootNode = dspNode;
            if (dspNode == null)
            {
                return skillItemsLoaded;
            }
            // "./" limits both lookups to direct children, following
            // brirerel/skills/skill_project.
            var skillsNode = dspNode.SelectSingleNode ("./" + kSkillsElementName);
            if (skillsNode == null)
            {
                return skillItemsLoaded;
            }
            var skillItemNodes = skillsNode.SelectNodes ("./" + kSkillProjectElementName);

            foreach (XmlNode skillItemNode in skillItemNodes)
            {
                BRIRERELScratchProjectSkillItem skillItem = new BRIRERELScratchProjectSkillItem (skillItemNode);
                // Items with empty guid or index text are skipped; when two items share an index,
                // the later element replaces the earlier one in the dictionary.
                if (skillItem.Guid == "" || skillItem.Index == "")
                {
                    continue;
                }
                skillItemsLoaded [skillItem.Index] = skillItem;
            }
            return skillItemsLoaded;
        }
    }


    /// <summary>
    /// BRIREREL Script 工程额外属性，比如程序对应的独特ID信息、是否在技能管理的信息、快捷指令等...
    /// </summary>
    public class BRIRERELScratchProjectSkillItem
    {
        /// <summary>
        /// The skill_project element this item reads and writes; the helper detaches it on unset.
        /// </summary>
        public XmlNode mRootNode;

        public string Guid
        {
            get
            {
                return GetValueWithElementName ("guid");
            }
            set
            {
                SetValueWithElementName ("guid", value);
            }
        }

        public string Index
        {
            get
            {
                return GetValueWithElementName ("index");
            }
            set
            {
                SetValueWithElementName ("index", value);
            }
        }

        public BRIRERELScratchProjectSkillItem(XmlNode rootNode)
        {
            mRootNode = rootNode;
        }

        /// <summary>
        /// Creates the child element on first write; a null root makes both accessors do nothing,
        /// with the getter returning "".
        /// </summary>
        void SetValueWithElementName(string elementName, string value)
        {
            if (mRootNode == null)
            {
                return;
            }

            XmlNode elementNode = mRootNode.SelectSingleNode ("./" + elementName);
            if (elementNode == null)
            {
                elementNode = mRootNode.OwnerDocument.CreateElement (elementName);
                mRootNode.AppendChild(elementNode);
            }
            elementNode.InnerText = value;
        }

        string GetValueWithElementName(string elementName)
        {
            if (mRootNode == null)
            {
                return "";
            }
			
            XmlNode elementNode = mRootNode.SelectSingleNode ("./" + elementName);
            if (elementNode == null)
            {
                return "";
            }
            return elementNode.InnerText;
        }
    }
}
