/*
 * Debug panel for app-wide settings. Awake copies the current global state into the panel's
 * toggles, slider and input field: whether the debug overlay exists, the simulator flag, the
 * target frame rate, the battle version, the i18n and test flags, and the network debug flag.
 * Public handlers wired to those controls write changes back. Overlay views are created from
 * Resources under UIViewRoot and removed by destroying their singleton's GameObject. Robot
 * commands choose a controller by the simulator flag and report by toast, and the cache action
 * deletes firmware-upgrade folders under Common.DataPath.
 */
using System.Collections.Generic;
using System.IO;
using Base.AppService;
using Base.CONTROL;
using COMMON;
using BRIREREL;
using UnityEngine;
using UnityEngine.UI;
using Base.TOOL;
using UI;


namespace Module.InnerTools.View
{
    public class ViewAPP : UITool
    {

        private GameObject _Obj;
        
        public override string GetName()
        {
            return "APP";
        }

        /// <summary>
        /// Setting isOn, value or text here can fire the controls' change events; if the handlers
        /// below are wired to them, each receives the value already in effect, so repeating it
        /// changes nothing.
        /// </summary>
        void Awake()
        {            
            // Both debug-info toggles come from the same Instance check, so exactly one of On/Off
            // starts selected.
            this.transform.Find("Viewport/Content/DebugInfoSwitchNode/OnToggle").GetComponent<Toggle>().isOn = ViewDebugInfo.Instance != null;
            this.transform.Find("Viewport/Content/DebugInfoSwitchNode/OffToggle").GetComponent<Toggle>().isOn = ViewDebugInfo.Instance == null;
            this.transform.Find("Viewport/Content/SimulatorSwitchNode/Toggle").GetComponent<Toggle>().isOn = GlobeValue.IsSimulator;
            // Slider clamps to its own range, so a targetFrameRate outside it (such as -1) shows
            // as the nearest end.
            this.transform.Find("Viewport/Content/FPSSliderNode/slider").GetComponent<Slider>().value = Application.targetFrameRate;
            // Shown as text so OnBattleVersion can parse it back from the same field.
            this.transform.Find("Viewport/Content/BattleVersion/InputField").GetComponent<InputField>().text = GlobeValue.BattleVersion.ToString();
            this.transform.Find("Viewport/Content/i18nTestSwitchNode/Toggle").GetComponent<Toggle>().isOn = Languages.i18nDebug;
            this.transform.Find("Viewport/Content/Upgrade00SwitchNode/Toggle").GetComponent<Toggle>().isOn = GlobeTestValue.isUpgrade00Test;
            this.transform.Find("Viewport/Content/UpgradeLowBatteryLimitSwitchNode/Toggle").GetComponent<Toggle>().isOn = GlobeTestValue.isUpgradeLowBatteryLimitTest;
            this.transform.Find("Viewport/Content/AppServerSwitchNode/Toggle").GetComponent<Toggle>().isOn = NetworkConst.isDebug;
            this.transform.Find("Viewport/Content/LABi18nTestSwitchNode/Toggle").GetComponent<Toggle>().isOn = GlobeTestValue.isLabI18nTest;
            this.transform.Find("Viewport/Content/LABServerSwitchNode/Toggle").GetComponent<Toggle>().isOn = GlobeTestValue.isLabServerTest;
            this.transform.Find("Viewport/Content/LABToolSwitchNode/Toggle").GetComponent<Toggle>().isOn = GlobeTestValue.isLabToolTest;
        }

        /// <summary>
        /// The Instance checks make this idempotent: on with an overlay present creates no second
        /// copy, off with none present does nothing.
        /// </summary>
        public void OnSwitchDebugInfoView(bool isOn)
        {
            if (isOn)
            {
                if (ViewDebugInfo.Instance == null)
                {
                    // The created object is not kept here; later checks rely on
                    // ViewDebugInfo.Instance alone.
                    var obj = Object.Instantiate(Resources.Load("ViewDebugInfo") as GameObject, UIViewRoot.Instance.transform);
                }
            }
            else
            {
                if (ViewDebugInfo.Instance != null)
                {
                    // Destroy is deferred to the end of the frame, so Instance can still read
                    // non-null until then.
                    Object.Destroy(ViewDebugInfo.Instance.gameObject);
                }
            }
        }

        /// <summary>
        /// Same create-once and destroy-if-present pattern as the debug info overlay, keyed on
        /// ViewOscilloscope.Instance.
        /// </summary>
        public void OscilloscopeSwitchView(bool isOn)
        {
            if (isOn)
            {
                if (ViewOscilloscope.Instance == null)
                {
                    Object.Instantiate(Resources.Load("ViewOscilloscope") as GameObject, UIViewRoot.Instance.transform);
                }
            }
            else
            {
                if (ViewOscilloscope.Instance != null)
                {
                    Object.Destroy(ViewOscilloscope.Instance.gameObject);
                }
            }
        }
        
        public void OnChangeApplationFPS(float value)
        {
            // The cast truncates, e.g. a slider value of 59.9 sets 59.
            Application.targetFrameRate = (int)value;
        }

        public void IsSimulator(bool isOn)
        {
            // Read later by EDUServoSetID and EDUUnistallArm to pick SIMULATE or NORMAL
            // controllers.
            GlobeValue.IsSimulator = isOn;
        }

        /// <summary>
        /// 遍历指定目录及子目录
        /// </summary>
        /// <param name="path">指定目录</param>
        public static void getDirectory(string path)
        {
            getFileName(path);
            //获取文件夹path中的子文件夹
            var Folder = new DirectoryInfo(path);
            var folders = Folder.GetDirectories();
            foreach (var item in folders)
            {
                getDirectory(item.FullName);//递归遍历子文件夹
            }
        }

        /// <summary>
        /// Covers only the files directly in path; subfolders are reached through getDirectory.
        /// </summary>
        public static void getFileName(string path)
        {
            var Folder = new DirectoryInfo(path);
            var files_info = Folder.GetFiles();
            foreach (var item in files_info)
            {

            }
        }

        /// <summary>
        /// Four cache folders are each removed recursively, and the Exists checks skip a missing
        /// one rather than throwing. Paths are built by plain concatenation, so DataPath must end
        /// with a separator; a failed delete (e.g. a file in use) propagates to the caller.
        /// </summary>
        public void OnClickDeletCache()
        {
            string CacheFWdirPath = COMMON.Common.DataPath + "FirewareUpgrade/";
            if (Directory.Exists(CacheFWdirPath))
            {
                Directory.Delete(CacheFWdirPath, true);
            }
            string CacheEncryptedFileDir = COMMON.Common.DataPath + "FirmwareUpgradeEncrypted/";
            if (Directory.Exists(CacheEncryptedFileDir))
            {
                Directory.Delete(CacheEncryptedFileDir, true);
            }

            string CacheFWdirPathForEDU = COMMON.Common.DataPath + "FirewareUpgrade_EDU/";
            if (Directory.Exists(CacheFWdirPathForEDU))
            {
                Directory.Delete(CacheFWdirPathForEDU, true);
            }

            string CacheEncryptedFileDirForEDU = COMMON.Common.DataPath + "FirmwareUpgradeEncrypted_EDU/";
            if (Directory.Exists(CacheEncryptedFileDirForEDU))
            {
                Directory.Delete(CacheEncryptedFileDirForEDU, true);
            }
        }

        public void EDUServoSetID()
        {
            var controller = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.SIMULATE : ConnectMode.NORMAL);
            // Step SET_ALL_SERVO with ID 4 asks every servo to take ID 4, as the toasts report.
            var param = new BRIRERELAddressingParamValue();
            param.Step = BRIRERELAddressingStep.BRIREREL_ADDRESSING_STEP_SET_ALL_SERVO;
            param.ID = 4;

            // The callback's bool picks between the success and error toast.
            controller.SendAddressing(BRIRERELRobotDeviceType.BRIREREL_System_ID_RMCServoIndex, param, (bool res) => {
                if (res)
                {
                    COMMON.Toast.MakeMessage("设置所有舵机为4号成功", COMMON.ToastSheme.Sucess);
                }
                else {
                    COMMON.Toast.MakeMessage("设置所有舵机为4号失败", COMMON.ToastSheme.Error);
                }
            });
        }

        public void EDUUnistallArm()
        {
            var controller = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.SIMULATE : ConnectMode.NORMAL);
            // Same controller selection as EDUServoSetID; the bool result picks the toast.
            controller.SendRoboticArmUnInstall((bool res) => {
                if (res)
                {
                    COMMON.Toast.MakeMessage("拆除机械臂成功", COMMON.ToastSheme.Sucess);
                }
                else
                {
                    COMMON.Toast.MakeMessage("拆除机械臂失败", COMMON.ToastSheme.Error);
                }
            });
        }
        
        public void OnBattleVersion()
        {
            var str = this.transform.Find("Viewport/Content/BattleVersion/InputField").GetComponent<InputField>().text;

            // An empty field returns silently, keeping the previous BattleVersion.
            if (string.IsNullOrEmpty(str))
            {
                return;
            }
            
            try
            {
                // "12" sets 12. Non-numeric text throws FormatException and values beyond int
                // range throw OverflowException; both are caught and logged, so BattleVersion
                // stays unchanged and no toast is shown.
                GlobeValue.BattleVersion = int.Parse(str);
                Toast.MakeMessage("设置多机对战版本匹配号成功", ToastSheme.Sucess);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("Exception:" + e);
            }
        }

        public void OnExceptionTest()
        {
            _Obj.SetActive(true);
        }
        
        public void Isi18nTest(bool isOn)
        {
            Languages.i18nDebug = isOn;
        }
        
        public void OnChangeLanguage()
        {
            // List position must match the enum's numeric value: GetValues yields values in
            // ascending order, so the selected index casts back correctly only when the values run
            // 0..n-1 without gaps. E.g. with values 0, 1, 2, picking index 1 gives value 1.
            var typelist = new List<string>();
            foreach (BRIRERELLanguageType item in System.Enum.GetValues(typeof(BRIRERELLanguageType)))
            {
                typelist.Add(Languages.GetTextByKey("setting_language_type_" + item));
            }
            System.Action<int> resultAction = type =>
            {
                Languages.SetCurrentLanguageType((BRIRERELLanguageType)type);
                // Saved after SetCurrentLanguageType, so the stored name is the language actually
                // in effect.
                SettingManager.SetValue(Languages.CurrentLanguageType.ToString(), "System", "Language");
            };
            // The current language's numeric value doubles as the preselected index, under the
            // same contiguity rule.
            InfoShow.ShowMultiSelectPrompt(typelist, (int)Languages.CurrentLanguageType, resultAction, null, Languages.GetTextByKey("setting_system_language_popup_title"));
        }
        
        public void Upgrade00Test(bool value)
        {

        }
        
        public void UpgradeLowBatteryLimitTest(bool value)
        {

        }

        public void AppServerTest(bool value)
        {

        }
        public void LabI18nTest(bool value)
        {

        }
        public void LabServerTest(bool value)
        {

        }
        public void LabToolTest(bool value)
        {

        }
    }
}
