/*
 * Factory tool panel whose Awake sets a toggle from FactoryGlobalValue.isCrossActivate.
 */
using COMMON;
using Module.RobotFactory.System;
using UnityEngine;
using UnityEngine.UI;

namespace Module.InnerTools
{
    public class ViewRobotFactory : UITool
    {
        public override string GetName()
        {
            // Fixed display name returned for this tool.
            return "工厂工具";
        }
        void Awake()
        {
            Transform crossActivateTF = transform.Find("Viewport/Content/CrossActivateSwitchNode/Toggle");
            Toggle crossActivateSwitch = crossActivateTF.GetComponent<Toggle>();

            // Setting isOn from code fires the Toggle's onValueChanged when the value changes. The
            // toggle is read from the global value only once, in Awake.
            crossActivateSwitch.isOn = FactoryGlobalValue.isCrossActivate;
        }

        void Update()
        {
        
        }

        public void OnCrossActivateSwitchNode(bool value)
        {
        }
    
    }
}
