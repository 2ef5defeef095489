/*
 * Measures how fast the scroll content moves vertically each frame. When the speed crosses MinV,
 * 20 units per second, it switches isScroll and calls OnStartScroll or OnEndScroll once per
 * change; both hooks have empty bodies.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Video;
using UnityEngine.UI;
using COMMON;
using Base.TOOL;
using UnityEngineEx;

namespace Module.MediaLibrary
{
    public class ScrollViewHandle : MonoBehaviour
    {
        private RectTransform _Content;


        private bool isScroll;
        private const float MinV = 20;
        private float velocity;
        private float currentPosY;

        private void Awake()
        {
            _Content = transform.Find("Viewport/Content").GetComponent<RectTransform>();
        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // Speed is the change in y divided by the frame time, e.g. moving 1 unit in 1/60 s
            // gives 60, which counts as scrolling.
            velocity = Mathf.Abs((_Content.anchoredPosition.y - currentPosY) / Time.deltaTime);
            currentPosY = _Content.anchoredPosition.y;

            // The two checks fire only on a change, so each start or end hook runs once per
            // crossing and not on every frame.
            if (isScroll && velocity <= MinV)
            {
                isScroll = false;
                OnEndScroll();
            }
            if (!isScroll && velocity > MinV)
            {
                isScroll = true;
                OnStartScroll();
            }
        }

        private void OnStartScroll()
        {
        }

        private void OnEndScroll()
        {
        }
    }

}
