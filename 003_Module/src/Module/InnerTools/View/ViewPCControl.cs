/*
 * Panel for a PC control tool: Awake calls initUI, which binds a Toggle and eight Text labels
 * found by fixed child paths under Viewport/Content and sets the toggle from a static flag.
 * SetHightlight recolors one label yellow or white.
 */
using BRIREREL;
using BRIREREL.Foundations;
using UnityEngine;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
    public class ViewPCControl : UITool
    {
        private Toggle mControlSwitch;
        private Text mKeyW, mKeyA, mKeyS, mKeyD;
        private Text mMouseLeft, mMouseRight;
        private Text mMouseX, mMouseY;
        /// <summary>
        /// Because this is static, every instance of this panel shares the value and it outlives
        /// any one of them; initUI copies it into the toggle when a panel is created.
        /// </summary>
        private static bool mIsOn = false;

        public override string GetName()
        {
            return "鼠标控制";
        }

        private void Awake()
        {
            initUI();
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// Each lookup needs the prefab hierarchy to match its path exactly. transform.Find returns
        /// null for a missing child, and GetComponent on that null then throws, which stops initUI
        /// partway through.
        /// </summary>
        private void initUI()
        {
            mControlSwitch = transform.Find("Viewport/Content/PCControlEnableNode/Toggle").GetComponent<Toggle>();
            mControlSwitch.isOn = mIsOn;
            
            
            mKeyW = transform.Find("Viewport/Content/KeyPadNode/TextW").GetComponent<Text>();
            mKeyA = transform.Find("Viewport/Content/KeyPadNode/TextA").GetComponent<Text>();
            mKeyS = transform.Find("Viewport/Content/KeyPadNode/TextS").GetComponent<Text>();
            mKeyD = transform.Find("Viewport/Content/KeyPadNode/TextD").GetComponent<Text>();
            
            mMouseLeft = transform.Find("Viewport/Content/MouseClickNode/MouseLeft").GetComponent<Text>();
            mMouseRight = transform.Find("Viewport/Content/MouseClickNode/MouseRight").GetComponent<Text>();
            
            mMouseX = transform.Find("Viewport/Content/MousePositionNode/MouseX").GetComponent<Text>();
            mMouseY = transform.Find("Viewport/Content/MousePositionNode/MouseY").GetComponent<Text>();
        }

        public void OnToggleValueChanged(bool isOn)
        {
        }

        public void onMessageUpdates(DJIPCControlParamValue paramValue)
        {
        }

        /// <summary>
        /// True paints the label yellow, and false paints it white.
        /// </summary>
        private void SetHightlight(ref Text text, bool hightlight)
        {
            if (hightlight)
            {
                text.color = Color.yellow;
            }
            else
            {
                text.color = Color.white;
            }
        }
    }
}
