/*
 * On Awake, hides the placeholder image and places an instance of the RobotInfo prefab from
 * Resources under this object, at unit scale, positioned on its anchors and named RobotInfo.
 */
using Base.TOOL;
using COMMON;
using BRIREREL;
using UnityEngine;

namespace Module.RMConnection.View
{
    public class RobotInfoSpawner : MonoBehaviour
    {
        private void Awake()
        {
            transform.Find("PlaceHolderImage").gameObject.SetActive(false);
            GameObject robotInfoPrefab = Resources.Load<GameObject>("RobotInfo");
            GameObject robotInfo = Instantiate(robotInfoPrefab, transform);
            robotInfo.transform.localScale = Vector3.one;
            robotInfo.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            robotInfo.name = "RobotInfo";
        }
    }
}
