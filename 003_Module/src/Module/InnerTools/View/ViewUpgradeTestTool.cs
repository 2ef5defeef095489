/*
 * Drives the screen for a repeated firmware upgrade test by mirroring a SystemUpgradeTestTool
 * component kept on LogicRoot, so the test's progress and settings outlive this view. Awake hooks
 * the component's state and log callbacks and draws the current state at once. Each state change
 * resets every control to visible and interactable, then narrows them for that state. The handlers
 * write the operator's choices (repeat count, failure exit, version pair, two-version mode) back
 * into the component and forward button clicks to it. OnDestroy must unhook the callbacks because
 * the component stays alive after the view.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LOGIC;
using UnityEngineEx;
using DG.Tweening;

namespace Module.InnerTools.View
{
    /// <summary>
    /// Every widget is located by its path under Viewport/Content each time it is used. If a node
    /// in the prefab is renamed, the matching Find returns null and the call chained on it throws.
    /// </summary>
    public class ViewUpgradeTestTool : UITool
    {



        /// <summary>
        /// Found or created on LogicRoot in Awake, so a reopened view picks up the same counters
        /// and settings rather than starting a new test.
        /// </summary>
        private SystemUpgradeTestTool mSystemTestTool;

        public override string GetName()
        {
            return "升级测试工具";
        }

        /// <summary>
        /// Set by the first InitVersionListUI call and never cleared. The version dropdowns are
        /// therefore filled from the list only once per view instance; later states rebuild them
        /// through UpdateVersionList.
        /// </summary>
        bool misInit = false;

        void Awake()
        {
            // Reuse the component if one is already attached and add it only otherwise, so a
            // single test persists across openings of the view.
            mSystemTestTool = LogicRoot.Instance.GetComponent<SystemUpgradeTestTool>();
            if (mSystemTestTool == null)
            {
                mSystemTestTool = LogicRoot.Instance.AddComponent<SystemUpgradeTestTool>();
            }
            mSystemTestTool.StateChangeCallback = StateChange;
            // The callback fires only on the next change, so the panel is drawn here for the state
            // the component is already in.
            StateChange(mSystemTestTool.mUpgradeState);

            mSystemTestTool.LogCallBack = LogCallback;

            // Whenever any UI view opens, OnCreateUIView moves this tool back above it.
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_UIView_Open, OnCreateUIView);
        }


        void OnDestroy()
        {
            // The component lives on after this view is destroyed; clearing both callbacks stops
            // it from calling into a destroyed object.
            mSystemTestTool.LogCallBack = null;
            mSystemTestTool.StateChangeCallback = null;
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_UIView_Open, OnCreateUIView);
        }


        //UI显示在最上层
        void OnCreateUIView(params object[] args)
        {
            // Reorders the grandparent transform rather than this panel, so the whole container
            // holding the tool is drawn last among its siblings.
            transform.parent.parent.SetAsLastSibling();
        }
        /// <summary>
        /// Reached only through the eInit case of StateChange, after StateChange has shown the
        /// selectors and buttons. This method hides them again, which works only because it runs
        /// after that reset.
        /// </summary>
        void InitUI()
        {
            transform.Find("Viewport/Content/TimesSetNode/InputField").GetComponent<InputField>().text = mSystemTestTool.mRepeatNum.ToString();
            transform.Find("Viewport/Content/FaildExitSwitch/Toggle").GetComponent<Toggle>().isOn = mSystemTestTool.mFaildExit;
            transform.Find("Viewport/Content/TwoExchangeSwitch/Toggle").GetComponent<Toggle>().isOn = mSystemTestTool.mTwoVersionExchange;
            transform.Find("Viewport/Content/FirmwareLowVersionSelectNode").gameObject.SetActive(false);
            transform.Find("Viewport/Content/FirmwareHightVersionSelectNode").gameObject.SetActive(false);
            transform.Find("Viewport/Content/DownButton").gameObject.SetActive(false);
            transform.Find("Viewport/Content/UpButton").gameObject.SetActive(false);
            transform.Find("Viewport/Content/InfoNode").GetComponent<Text>().text = "初始化...";

            Debug.Log("InitUI");
        }

        /// <summary>
        /// Only status 0 shows the tip under the failure-exit switch; any other value is ignored.
        /// The sequence fades the tip in over 0.2 s, holds it for 1.5 s and fades it out over 0.2
        /// s, about 1.9 s in all. A call made while one sequence runs starts a second sequence on
        /// the same CanvasGroup.
        /// </summary>
        void LogCallback(int status)
        {
            if (status != 0)
            {
                return;
            }
            CanvasGroup tips = transform.Find("Viewport/Content/FaildExitSwitch/DownTIps").GetComponent<CanvasGroup>();
            // Returns without animating when the tip node has no CanvasGroup.
            if (tips == null)
            {
                return;
            }

            Sequence seq = DOTween.Sequence();
            var t1 = tips.DOFade(1, 0.2f);
            seq.Append(t1);

            seq.AppendInterval(1.5f);

            var t2 = tips.DOFade(0, 0.2f);
            seq.Append(t2);
        }

        /// <summary>
        /// Redraws the whole panel for one state. It first copies the component's settings into the
        /// inputs and enables everything. Each case then disables or rewrites only what differs
        /// from that baseline.
        /// </summary>
        void StateChange(SystemUpgradeTestTool.UpgradeState state)
        {
            //初始化控件
            transform.Find("Viewport/Content/TimesSetNode/InputField").GetComponent<InputField>().text = mSystemTestTool.mRepeatNum.ToString();
            transform.Find("Viewport/Content/FaildExitSwitch/Toggle").GetComponent<Toggle>().isOn = mSystemTestTool.mFaildExit;
            transform.Find("Viewport/Content/TwoExchangeSwitch/Toggle").GetComponent<Toggle>().isOn = mSystemTestTool.mTwoVersionExchange;
            transform.Find("Viewport/Content/FirmwareLowVersionSelectNode").gameObject.SetActive(true);
            transform.Find("Viewport/Content/FirmwareHightVersionSelectNode").gameObject.SetActive(true);
            transform.Find("Viewport/Content/TimesSetNode/InputField").GetComponent<InputField>().interactable = true;
            transform.Find("Viewport/Content/FaildExitSwitch/Toggle").GetComponent<Toggle>().interactable = true;
            transform.Find("Viewport/Content/TwoExchangeSwitch/Toggle").GetComponent<Toggle>().interactable = true;
            transform.Find("Viewport/Content/FirmwareLowVersionSelectNode/Dropdown").GetComponent<Dropdown>().interactable = true;
            transform.Find("Viewport/Content/FirmwareHightVersionSelectNode/Dropdown").GetComponent<Dropdown>().interactable = true;
            // The high-version selector is shown only in two-version mode; single mode uses only
            // the low one.
            if (mSystemTestTool.mTwoVersionExchange)
            {
                transform.Find("Viewport/Content/FirmwareLowVersionSelectNode").gameObject.SetActive(true);
                transform.Find("Viewport/Content/FirmwareHightVersionSelectNode").gameObject.SetActive(true);
            }
            else
            {
                transform.Find("Viewport/Content/FirmwareLowVersionSelectNode").gameObject.SetActive(true);
                transform.Find("Viewport/Content/FirmwareHightVersionSelectNode").gameObject.SetActive(false);
            }
            transform.Find("Viewport/Content/DownButton").GetComponent<Button>().interactable = true;
            transform.Find("Viewport/Content/UpButton").GetComponent<Button>().interactable = true;
            transform.Find("Viewport/Content/DownButton").gameObject.SetActive(true);
            transform.Find("Viewport/Content/UpButton").gameObject.SetActive(true);
            switch (state)
            {
                case SystemUpgradeTestTool.UpgradeState.eInit:
                    Debug.Log("状态更新:" + state);
                    InitUI();
                    break;
                case SystemUpgradeTestTool.UpgradeState.eWaitDownload:
                    Debug.Log("状态更新:" + state);
                    //更新固件版本列表
                    InitVersionListUI();
                    // An upgrade needs a downloaded package, so Upgrade is disabled while Download
                    // stays enabled.
                    transform.Find("Viewport/Content/UpButton").GetComponent<Button>().interactable = false;
                    transform.Find("Viewport/Content/InfoNode").GetComponent<Text>().text = "请下载固件包";
                    break;
                case SystemUpgradeTestTool.UpgradeState.eDownloading:
                    Debug.Log("状态更新:" + state);
                    // The lists are rebuilt and reselected to the component's stored versions.
                    // Every setting control is then locked so nothing can change during the
                    // download.
                    UpdateVersionList();
                    transform.Find("Viewport/Content/DownButton").GetComponent<Button>().interactable = false;
                    transform.Find("Viewport/Content/UpButton").GetComponent<Button>().interactable = false;
                    transform.Find("Viewport/Content/InfoNode").GetComponent<Text>().text = "正在下载固件包...";
                    transform.Find("Viewport/Content/TimesSetNode/InputField").GetComponent<InputField>().interactable = false;
                    transform.Find("Viewport/Content/FaildExitSwitch/Toggle").GetComponent<Toggle>().interactable = false;
                    transform.Find("Viewport/Content/TwoExchangeSwitch/Toggle").GetComponent<Toggle>().interactable = false;
                    transform.Find("Viewport/Content/FirmwareLowVersionSelectNode/Dropdown").GetComponent<Dropdown>().interactable = false;
                    transform.Find("Viewport/Content/FirmwareHightVersionSelectNode/Dropdown").GetComponent<Dropdown>().interactable = false;
                    break;
                case SystemUpgradeTestTool.UpgradeState.eWaitUpgrade:
                    //更新固件版本列表
                    Debug.Log("状态更新:" + state);
                    InitVersionListUI();
                    // A package is present, so Download is disabled and Upgrade stays enabled from
                    // the baseline.
                    transform.Find("Viewport/Content/DownButton").GetComponent<Button>().interactable = false;
                    transform.Find("Viewport/Content/InfoNode").GetComponent<Text>().text = "等待升级";
                    break;
                case SystemUpgradeTestTool.UpgradeState.eUpgrading:

                    UpdateVersionList();
                    Debug.Log("状态更新:" + state);
                    transform.Find("Viewport/Content/DownButton").GetComponent<Button>().interactable = false;
                    transform.Find("Viewport/Content/UpButton").GetComponent<Button>().interactable = false;
                    // In two-version mode one loop is an upgrade each way, so the loop number is
                    // half the upgrade count rounded up: 1 gives 1, 3 gives 2, 4 gives 2.
                    // Otherwise each upgrade is its own loop.
                    int tNum = 0;
                    if (mSystemTestTool.mTwoVersionExchange)
                    {
                        tNum = (mSystemTestTool.mUpgradeNum + 1) / 2;
                    }
                    else
                    {
                        tNum = mSystemTestTool.mUpgradeNum;
                    }
                    // Only the loop number goes through the {0} placeholder. The counters are
                    // concatenated into the format string as text, and the device version is
                    // appended after formatting.
                    string texture = string.Format("正在升级...\n" + "第 {0} 次循环\n" + "升级次数：" + mSystemTestTool.mUpgradeNum + "      升级成功次数：" + mSystemTestTool.mSuccessNum + "       升级失败次数" + mSystemTestTool.mFaildNum + "       传输失败次数" + mSystemTestTool.mTransporFaildNum + "\n", tNum);
                    texture += "小车固件版本:" + mSystemTestTool.mDeviceVersion;
                    transform.Find("Viewport/Content/InfoNode").GetComponent<Text>().text = texture;

                    transform.Find("Viewport/Content/TimesSetNode/InputField").GetComponent<InputField>().interactable = false;
                    transform.Find("Viewport/Content/FaildExitSwitch/Toggle").GetComponent<Toggle>().interactable = false;
                    transform.Find("Viewport/Content/TwoExchangeSwitch/Toggle").GetComponent<Toggle>().interactable = false;
                    transform.Find("Viewport/Content/FirmwareLowVersionSelectNode/Dropdown").GetComponent<Dropdown>().interactable = false;
                    transform.Find("Viewport/Content/FirmwareHightVersionSelectNode/Dropdown").GetComponent<Dropdown>().interactable = false;
                    break;
                // Both buttons stay disabled, but unlike during an upgrade the setting controls
                // keep the interactable state from the baseline.
                case SystemUpgradeTestTool.UpgradeState.eUpgradFinish:
                    Debug.Log("状态更新:" + state);
                    transform.Find("Viewport/Content/DownButton").GetComponent<Button>().interactable = false;
                    transform.Find("Viewport/Content/UpButton").GetComponent<Button>().interactable = false;
                    int tNum1 = 0;
                    if (mSystemTestTool.mTwoVersionExchange)
                    {
                        tNum1 = (mSystemTestTool.mUpgradeNum + 1) / 2;
                    }
                    else
                    {
                        tNum1 = mSystemTestTool.mUpgradeNum;
                    }
                    string texture1 = string.Format("升级完成\n" + "第 {0} 次循环\n" + "升级次数：" + mSystemTestTool.mUpgradeNum + "      升级成功次数：" + mSystemTestTool.mSuccessNum + "       升级失败次数" + mSystemTestTool.mFaildNum + "       传输失败次数" + mSystemTestTool.mTransporFaildNum + "\n", tNum1);
                    texture1 += "小车固件版本:" + mSystemTestTool.mDeviceVersion;
                    transform.Find("Viewport/Content/InfoNode").GetComponent<Text>().text = texture1;
                    break;
                default:
                    // Any state not listed above throws, so a new UpgradeState member needs its
                    // own case here.
                    throw new System.ArgumentOutOfRangeException("state", state, null);
            }
        }

        void Start()
        {
        }

        //设置测试次数
        public void OnChangeNum()
        {
            // int.Parse throws FormatException for empty or non-numeric text and OverflowException
            // outside the int range. In either case mRepeatNum keeps its old value.
            mSystemTestTool.mRepeatNum = int.Parse(transform.Find("Viewport/Content/TimesSetNode/InputField").GetComponent<InputField>().text);
            Debug.Log("设置重复次数:" + mSystemTestTool.mRepeatNum);
        }

        //更新
        public void OnClickUpgrade()
        {
            mSystemTestTool.OnClickUpgrade();
        }

        //下载
        public void OnClickDownload()
        {
            mSystemTestTool.OnClickDowload();
        }

        //获取设备日志
        public void OnClickDownloadDeviceLog()
        {
            mSystemTestTool.OnDownDeviceLog();
        }


        //设置升级的固件版本
        public void OnChangeVersion()
        {
            Dropdown mFirmwareLowVersionSelectDropdown = transform.Find("Viewport/Content/FirmwareLowVersionSelectNode/Dropdown").GetComponent<Dropdown>();
            Dropdown mFirmwareHighVersionSelectDropdown = transform.Find("Viewport/Content/FirmwareHightVersionSelectNode/Dropdown").GetComponent<Dropdown>();

            // Takes the visible text of the selected option, which is a product_version string
            // filled in by InitVersionListUI or UpdateVersionList. Both dropdowns must already
            // hold options.
            mSystemTestTool.mLowVersion = mFirmwareLowVersionSelectDropdown.options[mFirmwareLowVersionSelectDropdown.value].text;
            mSystemTestTool.mHighVersion = mFirmwareHighVersionSelectDropdown.options[mFirmwareHighVersionSelectDropdown.value].text;
            // The component is told about the new pair only while it waits to download or to
            // upgrade; in other states the names are only stored.
            if (mSystemTestTool.mUpgradeState == SystemUpgradeTestTool.UpgradeState.eWaitDownload || mSystemTestTool.mUpgradeState == SystemUpgradeTestTool.UpgradeState.eWaitUpgrade)
            {
                mSystemTestTool.OnChangeVersion();
            }
        }


        //设置两个版本来回升级
        public void OnTwoExchangeToggle()
        {
            Dropdown mFirmwareLowVersionSelectDropdown = transform.Find("Viewport/Content/FirmwareLowVersionSelectNode/Dropdown").GetComponent<Dropdown>();
            Dropdown mFirmwareHighVersionSelectDropdown = transform.Find("Viewport/Content/FirmwareHightVersionSelectNode/Dropdown").GetComponent<Dropdown>();

            mSystemTestTool.mLowVersion = mFirmwareLowVersionSelectDropdown.options[mFirmwareLowVersionSelectDropdown.value].text;
            mSystemTestTool.mHighVersion = mFirmwareHighVersionSelectDropdown.options[mFirmwareHighVersionSelectDropdown.value].text;
            // Both versions are saved before the toggle is read, so they are stored whatever the
            // mode.
            mSystemTestTool.mTwoVersionExchange = transform.Find("Viewport/Content/TwoExchangeSwitch/Toggle").GetComponent<Toggle>().isOn;
            if (mSystemTestTool.mTwoVersionExchange)
            {
                transform.Find("Viewport/Content/FirmwareLowVersionSelectNode").gameObject.SetActive(true);
                transform.Find("Viewport/Content/FirmwareHightVersionSelectNode").gameObject.SetActive(true);
            }
            else
            {
                transform.Find("Viewport/Content/FirmwareLowVersionSelectNode").gameObject.SetActive(true);
                transform.Find("Viewport/Content/FirmwareHightVersionSelectNode").gameObject.SetActive(false);
                // With the high selector hidden, the high version mirrors the low one, so the
                // component sees a single version.
                mSystemTestTool.mHighVersion = mSystemTestTool.mLowVersion;
            }
            if (mSystemTestTool.mUpgradeState == SystemUpgradeTestTool.UpgradeState.eWaitDownload || mSystemTestTool.mUpgradeState == SystemUpgradeTestTool.UpgradeState.eWaitUpgrade)
            {
                mSystemTestTool.OnChangeVersion();
            }
        }

        //失败退出开关
        public void OnFailExitToggle()
        {
            mSystemTestTool.mFaildExit = transform.Find("Viewport/Content/FaildExitSwitch/Toggle").GetComponent<Toggle>().isOn;
        }

        void InitVersionListUI()
        {
            if (misInit)
            {
                return;
            }

            misInit = true;
            Dropdown Person = transform.Find("Viewport/Content/FirmwareLowVersionSelectNode/Dropdown").GetComponent<Dropdown>();
            Person.options.Clear();

            Dropdown mFirmwareHighVersionSelectDropdown = transform.Find("Viewport/Content/FirmwareHightVersionSelectNode/Dropdown").GetComponent<Dropdown>();
            mFirmwareHighVersionSelectDropdown.options.Clear();
            List<string> fileNameList = new List<string>();

            // An empty list leaves both dropdowns empty. Because misInit is already set, a later
            // call does not try again.
            if (mSystemTestTool.mVersionFileList.Count > 0)
            {
                // Walks the component's list backwards, so its last entry becomes the first
                // option.
                for (int i = mSystemTestTool.mVersionFileList.Count - 1; i >= 0; i--)
                {
                    fileNameList.Add(mSystemTestTool.mVersionFileList[i].product_version);
                }
                Person.AddOptions(fileNameList);
                mFirmwareHighVersionSelectDropdown.AddOptions(fileNameList);

                // The low dropdown selects the second option and the high dropdown the first. For
                // example, the list [a, b, c] gives options [c, b, a], with low b and high c.
                Person.value = 1;
                mFirmwareHighVersionSelectDropdown.value = 0;
            }
        }

        /// <summary>
        /// Rebuilds both dropdowns in the same reversed order and reselects the stored versions. An
        /// index stays 0, the list's last entry, when no name matches. With duplicate names, the
        /// later iteration overwrites, so the match nearest the start of the list wins. For
        /// example, [a, b, c] with low a and high c gives low index 2 and high index 0.
        /// </summary>
        void UpdateVersionList()
        {
            Dropdown mFirmwareLowVersionSelectDropdown = transform.Find("Viewport/Content/FirmwareLowVersionSelectNode/Dropdown").GetComponent<Dropdown>();
            mFirmwareLowVersionSelectDropdown.options.Clear();

            Dropdown mFirmwareHighVersionSelectDropdown = transform.Find("Viewport/Content/FirmwareHightVersionSelectNode/Dropdown").GetComponent<Dropdown>();
            mFirmwareHighVersionSelectDropdown.options.Clear();
            int index1 = 0;
            int index2 = 0;
            List<string> fileNameList = new List<string>();
            int index = 0;
            for (int i = mSystemTestTool.mVersionFileList.Count - 1; i >= 0; i--)
            {
                fileNameList.Add(mSystemTestTool.mVersionFileList[i].product_version);
                if (mSystemTestTool.mVersionFileList[i].product_version.Equals(mSystemTestTool.mLowVersion))
                {
                    index1 = index;
                }
                if (mSystemTestTool.mVersionFileList[i].product_version.Equals(mSystemTestTool.mHighVersion))
                {
                    index2 = index;
                }
                index++;
            }
            mFirmwareLowVersionSelectDropdown.AddOptions(fileNameList);
            mFirmwareHighVersionSelectDropdown.AddOptions(fileNameList);

            mFirmwareLowVersionSelectDropdown.value = index1;
            mFirmwareHighVersionSelectDropdown.value = index2;
        }

    }
}
