/*
 * Compares the connected robot's firmware version with the versions listed in a text file under
 * the streaming assets path. It publishes the outcome in GlobeValue.VersionComparison: -1 when the
 * robot is newer, 1 when it is older, 0 after a disconnect. The firmware string arrives by
 * Event_RobotDeviceCfg. A change to connected starts a product-revision pull, and a successful
 * pull runs the comparison, which then sends Event_Logic_VersionComparison. Other code asks
 * through events for a prompt about the result or for a minimum-version check for a feature.
 */
using LOGIC;
using Base;
using UnityEngine;

using COMMON;
using System.IO;
using Base.CONTROL;
using BRIREREL;
using System;
using Base.TOOL;

namespace Module.VersionComparison.System
{
    public class SystemVersionComparison : ISystem
    {
        /// <summary>
        /// Text file of name[version] entries, each ending in a comma, read by GetMatchVersion.
        /// </summary>
        static string mPath = Common.GetStreamingAssetsPath + "/AppVerisonsCfg.txt";
        /// <summary>
        /// "none" means no firmware version is known. It is set at start and on disconnect and
        /// replaced by Event_RobotDeviceCfg; VersionMatched and the feature check both stop early
        /// on it.
        /// </summary>
        private string mFirmwareVersion = "none";
        IControl mController;
        /// <summary>
        /// Built on first use: the Comm connect mode when GlobeValue.IsSimulator is set, otherwise
        /// Real.
        /// </summary>
        IControl Controlller
        {
            get
            {
                if (mController == null)
                {
                    
                    mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Comm : ConnectMode.Real);
                }
                return mController;
            }
        }

        ProductIdentifyManager mProductManager { get { return ProductIdentifyManager.defaultManager(); } }
        BRIRERELProductType ProductType;
        bool _isConnect = false;

        public void start()
        {
            mProductManager.OnProductChangedAction += OnProductChanged;
            // Calling the handler once with the current values fills ProductType before any change
            // event arrives.
            OnProductChanged(mProductManager.Category, mProductManager.ProductType);
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobotConnect);
            EventMachine.Register(CommonEventID.Event_RobotDeviceCfg, OnGetDeviceCfg);
            EventMachine.Register(CommonEventID.Event_Logic_VersionComparisonInfoShow, OnInfoShow);
            EventMachine.Register(CommonEventID.Event_CheckFunctionVersionIsVaild, OnCheckFunctionVersionIsVaild);

            // Gets -1 if the file is missing or has no RMS1_Battle entry.
            GlobeValue.BattleVersion = GetMatchVersion("RMS1_Battle");
        }

        public void stop()
        {
            mProductManager.OnProductChangedAction -= OnProductChanged;
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobotConnect);
            EventMachine.Unregister(CommonEventID.Event_RobotDeviceCfg, OnGetDeviceCfg);
            EventMachine.Unregister(CommonEventID.Event_Logic_VersionComparisonInfoShow, OnInfoShow);
            EventMachine.Unregister(CommonEventID.Event_CheckFunctionVersionIsVaild, OnCheckFunctionVersionIsVaild);
        }

        public void update()
        {

        }

        void OnProductChanged(BRIRERELProductCategory category, BRIRERELProductType productType)
        {
            this.ProductType = productType;
        }

        void OnRobotConnect(params object[] args)
        {
            // Acts only when the bool in args[0] differs from the last one, so a repeated connect
            // event does nothing.
            if(_isConnect != (bool)args[0])
                _isConnect = (bool)args[0];
            else
                return;
            if (!_isConnect)
            {
                GlobeValue.VersionComparison = 0;
                mFirmwareVersion = "none";
                return;
            }
            // A connect during guidance or upgrading is not compared; the next comparison needs
            // another change of connect state.
            if(GlobeValue.IsInGuidanceState)
            {
                return;
            }
            if(GlobeValue.IsInUpgrading)
            {
                return;
            }
            // The comparison runs only when the revision pull reports success; a failed pull
            // leaves VersionComparison as it was.
            Controlller.PullValue(BRIRERELKeys.DIJKey_For_Revison_Of_Product, (result) =>
            {
                if (((BRIRERELResult)result[0]).Succeeded)
                {
                    VersionMatched();
                }
            });
        }

        void OnGetDeviceCfg(params object[] args)
        {
            mFirmwareVersion = (string)args[0];
        }


        void OnInfoShow(params object[] args)
        {
            // args[0] says whether confirming the prompt goes back to the menu. A
            // VersionComparison of 0 shows no prompt.
            bool isBack2Menu = (bool)args[0];
            if (GlobeValue.VersionComparison == -1)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("version_comparison_info1"), ()=> {
                    if(isBack2Menu)
                    {
                        EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);
                    }
                }, Languages.GetTextByKey("version_comparison_info_title"), Languages.GetTextByKey("version_comparison_info_btn"));
            }
            else if (GlobeValue.VersionComparison == 1)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("version_comparison_info2"), () => {
                    if (isBack2Menu)
                    {
                        EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);
                    }
                }, Languages.GetTextByKey("version_comparison_info_title"), Languages.GetTextByKey("version_comparison_info_btn"));
            }
        }

        void VersionMatched()
        {
            if (mFirmwareVersion == "none")
            {
                return;
            }
            // Reads the two characters at index 3 and 4 as the number to compare; a string with
            // "12" there gives 12. A shorter string or non-digits there make Substring or
            // int.Parse throw.
            int firmwareVersion = int.Parse(mFirmwareVersion.Substring(3, 2));
            int firmwareVersionMatch = GetMatchVersion("RMS1_Firmware");
            // Game4 products compare against RMS1_EDU_Firmware; Game1 and any other product type
            // use RMS1_Firmware.
            switch(ProductType)
            {
                    case BRIRERELProductType.BRIRERELProductType_Game1:        

                    firmwareVersionMatch = GetMatchVersion("RMS1_Firmware");
                    break;

                    case BRIRERELProductType.BRIRERELProductType_Game4:
                    firmwareVersionMatch = GetMatchVersion("RMS1_EDU_Firmware");
                    break;
            }
            // -1 means the file was missing or had no entry for that name; the method returns
            // without changing VersionComparison or sending the event.
            if (firmwareVersionMatch == -1)
            {
                Debuger.LogError("无法找到文件：" + mPath);
                return;
            }

            // Example: a robot at 12 against a listed 10 gives -1, and a robot at 8 gives 1. Equal
            // values leave VersionComparison unchanged, but the event is still sent.
            if (firmwareVersion > firmwareVersionMatch)
            {
                GlobeValue.VersionComparison = -1;
            }
            else if (firmwareVersion < firmwareVersionMatch)
            {
                GlobeValue.VersionComparison = 1;
            }
            EventMachine.SendEvent(CommonEventID.Event_Logic_VersionComparison);
            
        }

        /// <summary>
        /// Scans the comma-ended entries from the start and returns the first whose name before '['
        /// equals device, parsing the text between '[' and ']'. Example:
        /// "RMS1_Firmware[10],RMS1_Battle[3]," with device "RMS1_Battle" returns 3. Text after the
        /// last comma is never read, and -1 is returned when nothing matches.
        /// </summary>
        private int GetMatchVersion(string device)
        {            
            int version = -1;
            if (File.Exists(mPath))
            {
                string context = File.ReadAllText(mPath);
                int start = 0;
                int end = context.IndexOf(",", start);
                while (end != -1)
                {
                    string temp = context.Substring(start, end - start);
                    // Each scanned entry needs both '[' and ']', since a missing one makes
                    // Substring throw.
                    string n  = temp.Substring(0,temp.IndexOf("["));
                    string v = temp.Substring(temp.IndexOf("[") + 1, temp.IndexOf(']') - temp.IndexOf("[") - 1);
                    if (n == device)
                    {
                        version = int.Parse(v);
                        break;
                    }
                    start = end + 1;
                    end = context.IndexOf(",", start);
                }
            }
            return version;
        }


        /// <summary>
        /// 检查功能是否需要固件版本支持：参数:最低版本号 eg："007001"
        /// </summary>
        void OnCheckFunctionVersionIsVaild(params object[] args)
        {
            // args[0] is the minimum version string. args[1], when given, is an Action<bool> that
            // receives the answer.
            string lowLimitVersion = (string)args[0];
            Action<bool> callback = null;
            if (args.Length >= 2)
            {
                callback = (Action<bool>)args[1];
            }
            // With no firmware version known, the answer is false and no prompt is shown.
            if (mFirmwareVersion == "none")
            {
                if (callback != null)
                    callback(false);
                return;
            }
            int result = FirmwareUpgrade.FirmwareUtils.CompareVersion(mFirmwareVersion, lowLimitVersion);
            Debug.Log("SystemVersionComparison-----> 当前机器人的固件版本号：" + mFirmwareVersion);
            // A non-negative result from CompareVersion counts as meeting the minimum. Otherwise
            // the older-firmware prompt appears and the callback gets false.
            if (result >= 0)
            {
                Debug.Log("SystemVersionComparison-----> 固件版本号满足功能要求：" + lowLimitVersion);
                if (callback != null)
                {
                    callback(true);
                }
            }
            else
            {
                Debug.Log("SystemVersionComparison-----> 固件版本号不满足功能要求: " + lowLimitVersion);
                InfoShow.ShowPrompt(Languages.GetTextByKey("version_comparison_info2"), null, Languages.GetTextByKey("version_comparison_info_title"), Languages.GetTextByKey("version_comparison_info_btn"));
                if (callback != null)
                {
                    callback(false);
                }
            }

        }



    }
}
