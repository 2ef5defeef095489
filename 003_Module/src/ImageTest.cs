/*
 * Each frame, copies the parent's size into the shared screen size and then sizes rect from
 * Common.GetFPVSize(true).
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageTest : MonoBehaviour {
    public RectTransform rect;

    void Start () {

    }
	
	void Update () {
        COMMON.Common.ScreenZize = transform.parent.GetComponent<RectTransform>().sizeDelta;
        
        rect.sizeDelta = COMMON.Common.GetFPVSize(true);
    }
}
