/*
 * Lab test tool that switches the lab and course environments, edits their custom URLs, and
 * converts local DSP project files. Awake syncs both dropdowns and URL fields from
 * BRIRERELLabManager and GlobeTestValue without firing change handlers. The Set handlers write
 * dropdown choices back and copy the URL field only when Custom is chosen. DecryptDsp and
 * EncryptDsp run AES over files under the persistent data path with a key and vector fetched by
 * keychain index. BlockDspToPythonDsp converts every non-Python scratch project to Python in place
 * and saves it.
 */
using Base.AppService;
using COMMON;
using BRIREREL;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
    /// <summary>
    /// 实验室工具
    /// </summary>
    public class ViewLab : UITool
    {
        private Dropdown mLabEnvironmentDropdown;

        private Dropdown mCourseEnvironmentDropDown;

        public override string GetName()
        {
            return "实验室";
        }

        void Awake()
        {
            mLabEnvironmentDropdown = transform.Find("Viewport/Content/LabEnvironmentNode/Dropdown").GetComponent<Dropdown>();
            mCourseEnvironmentDropDown = transform.Find("Viewport/Content/CourseEnvironmentNode/Dropdown").GetComponent<Dropdown>();

            // SetValueWithoutNotify keeps SetLabEnvironment and SetCourseEnvironment from running
            // during setup. The enum value is used as the option index, so the option order must
            // follow LabEnvironment.
            mLabEnvironmentDropdown.SetValueWithoutNotify((int)BRIRERELLabManager.Instance.mLabEnvironment);
            mCourseEnvironmentDropDown.SetValueWithoutNotify((int)BRIRERELLabManager.Instance.mCourseEnvironment);

            transform.Find("Viewport/Content/LabEnvironmentUrlNode/InputField").GetComponent<InputField>().text = GlobeTestValue.LabCustomUrlCode;
            transform.Find("Viewport/Content/CourseEnvironmentUrlNode/InputField").GetComponent<InputField>().text = GlobeTestValue.LabCustomUrlCourse;
        }

        void OnDestroy()
        {

        }

        public void SetLabEnvironment(int value)
        {
            // The custom URL is copied from the input field only at the moment Custom is selected;
            // later edits to the field are not stored until the dropdown changes again.
            BRIRERELLabManager.Instance.mLabEnvironment = (LabEnvironment)value;
            if(BRIRERELLabManager.Instance.mLabEnvironment == LabEnvironment.DevelopmentEnvironment_Custom)
            {
                GlobeTestValue.LabCustomUrlCode = transform.Find("Viewport/Content/LabEnvironmentUrlNode/InputField").GetComponent<InputField>().text;
            }
        }

        public void SetCourseEnvironment(int value)
        {
            // Same rule as SetLabEnvironment, applied to the course environment and its own URL
            // field.
            BRIRERELLabManager.Instance.mCourseEnvironment = (LabEnvironment)value;
            if (BRIRERELLabManager.Instance.mCourseEnvironment == LabEnvironment.DevelopmentEnvironment_Custom)
            {
                GlobeTestValue.LabCustomUrlCourse = transform.Find("Viewport/Content/CourseEnvironmentUrlNode/InputField").GetComponent<InputField>().text;
            }
        }

        public void DecryptDsp()
        {
            // Only the top level of dsp_projects is read; Directory.GetFiles does not recurse, so
            // files inside the decrypted_project subfolder are not picked up as input.
            string encryptFilePath = Common.GetPersistentDataPath+ "/dsp_projects";
            string decryptFilePath = encryptFilePath + "/decrypted_project";

            string key = GetDspEncryptKey();
            string vector = GetDspEncryptVector();

            // Creating the subfolder also creates dsp_projects when it is missing, so GetFiles
            // below does not throw on a missing folder.
            Directory.CreateDirectory(decryptFilePath);
            string[] filePaths = Directory.GetFiles(encryptFilePath);
            foreach (string path in filePaths)
            {
                // The name match is case-sensitive on exactly dsp or DSP, so a name like
                // Project.Dsp is skipped.
                if (Path.GetFileName(path).Contains("dsp") || Path.GetFileName(path).Contains("DSP"))
                {
                    // The whole file is read as text, and the decrypted text is written under the
                    // same file name, replacing any earlier output.
                    string decryptString = AESCrypt.decryptAES(File.ReadAllText(path), key, vector, false);
                    string decryptPath = decryptFilePath + "/" + Path.GetFileName(path);
                    File.WriteAllText(decryptPath, decryptString);
                    Debug.Log("Decrypt：decryptFilePath:" + decryptPath);
                }
            }
            Debug.Log("Decrypt：Complete");
        }

        public void EncryptDsp()
        {
            // Input and output folder are the same, so each matching file's plain text is replaced
            // by its encrypted text in place.
            string decryptFilePath = Common.GetPersistentDataPath + "/dsp_projects/decrypted_project";
            string encryptFilePath = decryptFilePath;

            string key = GetDspEncryptKey();
            string vector = GetDspEncryptVector();

            Directory.CreateDirectory(encryptFilePath);
            string[] filePaths = Directory.GetFiles(decryptFilePath);
            foreach (string path in filePaths)
            {
                if (Path.GetFileName(path).Contains("dsp") || Path.GetFileName(path).Contains("DSP"))
                {
                    string encryptString = AESCrypt.encryptAES(File.ReadAllText(path), key, vector, false);
                    string encryptPath = encryptFilePath + "/" + Path.GetFileName(path);
                    File.WriteAllText(encryptPath, encryptString);
                    Debug.Log("Encrypt：encryptFilePath:" + encryptPath);
                }
            }
            Debug.Log("Encrypt：Complete");
        }


        public void BlockDspToPythonDsp()
        {
            for (int i = 0; i < BRIRERELLabManager.Instance.ScratchProjects.Count; i++)
            {
                var project = BRIRERELLabManager.Instance.ScratchProjects[i];

                // Projects that are already Python are left untouched, so a second run converts
                // nothing.
                if (project.CodeType != DspCodeType.Python)
                {
                    project.CodeType = DspCodeType.Python;
                    // Each conversion assigns a fresh GUID in N format: 32 hex digits without
                    // hyphens.
                    project.GuidNum = System.Guid.NewGuid().ToString("N");

                    // Remove Comment code
                    Regex regex = new Regex(@"(^|\n)[\s]*#[^\n]+(\n|$)");
                    // The pattern removes lines whose first non-blank character is #, e.g. "a\n  #
                    // note\nb" becomes "a\nb"; a # that follows code on the same line is kept.
                    string code = project.PythonCode;
                    project.PythonCode = regex.Replace(code, "\n");
                    // Each converted project is saved immediately inside the loop.
                    BRIRERELLabManager.Instance.SaveProject(project);

                    Debug.Log("BlockDspToPythonDsp: Saved pyProject: " + project.Title + ",index:" + i);
                }
            }
            Debug.Log("BlockDspToPythonDsp: Complete");
        }

        /// <summary>
        /// Both DSP helpers use the key and vector stored under these keychain indexes.
        /// </summary>
        public static string GetDspEncryptKey()
        {
            return BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.kJUdpProtocol);
        }

        public static string GetDspEncryptVector()
        {
            return BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.kJUdpProtocol_Vector);
        }
    }
}
