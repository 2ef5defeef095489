/*
 * Loads settings from XML in Start and then, each frame, reads Control/Controller as a number that
 * is appended to the setting key names. Keys 1, 2 and 4 log the current values of the matching
 * keys. Keypad 1, 2 and 4 write fixed values, and keypad Enter saves the settings back to XML.
 */
using COMMON;
using UnityEngine;

public class SettingTest1 : MonoBehaviour {
    void Start()
    {
        SettingManager.LoadSettingFormXML();
    }

    void Update()
    {
        // Example: v 2 picks keys such as "MoveFBSensitivity2", so each controller keeps its own
        // values.
        int v = SettingManager.GetValue<int>("Control", "Controller");

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            Base.TOOL.IDataNode data = SettingManager.GetSettingData("Control", "MoveFBSensitivity" + v);
            Debug.Log("Data : [" + data.GetKey() + "]\tValue : " + data.GetValue<int>());
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            Base.TOOL.IDataNode data = SettingManager.GetSettingData("Control", "MoveLRSensitivity" + v);
            Debug.Log("Data : [" + data.GetKey() + "]\tValue : " + data.GetValue<int>());
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            Base.TOOL.IDataNode data = SettingManager.GetSettingData("Control", "UnitTest" + v);
            Debug.Log("Data : [" + data.GetKey() + "]\tValue : " + data.GetValue<int>());
        }

        if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            // Keypad 1 and 2 write 100 and keypad 4 writes 20000, but only to the current
            // controller's keys.
            SettingManager.SetValue(100, "Control", "MoveFBSensitivity" + v);
        }
        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            SettingManager.SetValue(100, "Control", "MoveLRSensitivity" + v );
        }
        if (Input.GetKeyDown(KeyCode.Keypad4))
        {
            SettingManager.SetValue(20000, "Control", "UnitTest" + v);
        }

        if (Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            SettingManager.SaveSettingToXML();
        }


    }
}
