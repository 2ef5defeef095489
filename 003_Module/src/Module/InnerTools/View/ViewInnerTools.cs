/*
 * Builds the inner tools screen at load time. Each prefab in the InnerToolsView resources folder
 * except 0RobotFactoryScrollView is placed under RightBar. A copy of the template menu toggle is
 * made for it, labelled with the tool's GetName, and the tool is shown only while that toggle is
 * on.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
namespace Module.InnerTools.View{
public class ViewInnerTools : UIView
{
    
    void Awake()
    {
        var content = this.transform.Find("RightBar");
        var toggle = this.transform.Find("MenuScrollView/Viewport/Content/Toggle");
        var objs = Resources.LoadAll("InnerToolsView");
        for (int i= 0;i < objs.Length; i++) {
            if (((GameObject)objs[i]).name == "0RobotFactoryScrollView") {
                continue;
            }
            // Each loaded asset must be a GameObject with a UITool component, or the cast or the
            // GetName call fails.
            var go = Instantiate((GameObject)objs[i], content);
            var tool = go.GetComponent<UITool>();
            var itoggle = Instantiate(toggle.gameObject, toggle.parent).GetComponent<UnityEngine.UI.Toggle>();
            itoggle.transform.Find("UpText").GetComponent<Text>().text = tool.GetName();
            itoggle.transform.Find("DownText").GetComponent<Text>().text = tool.GetName();
            itoggle.onValueChanged.AddListener((b) => { tool.gameObject.SetActive(b); });
            itoggle.gameObject.SetActive(true);
            // Only the asset at index 0 starts selected; if that asset is the skipped one, no
            // toggle starts on.
            itoggle.isOn = i == 0;
        }
    }
    


        public void OnClose()
    {

    }
}
}
