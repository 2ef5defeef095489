/*
 * Opens and closes view prefabs under a UI root that persists across scenes, in response to open
 * and close events. An instance for which IsSingle is false destroys itself at once. The surviving
 * root registers both handlers, clears its children, builds an EventSystem and caps the frame
 * rate. Opening maps a ModuleType such as MT_Camera to a prefab named ViewCamera in Resources and
 * instantiates it under the root or an optional parent; closing looks up the same name and
 * destroys it. Start picks the canvas scaling axis from the aspect ratio and fixes the fullscreen
 * resolution, which is repeated whenever focus returns.
 */
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using System;
using System.Xml.Schema;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// UI根节点，每个场景静态存在，随时从 Resources 目录调取UIView预制体,
    /// </summary>
    public class UIViewRoot : U3DSingleton<UIViewRoot>
    {
        // Use this for initialization
        private void Awake()
        {
            // The early return also stops duplicates from registering handlers, which is why
            // OnDestroy unregisters only when IsSingle holds.
            if (!IsSingle)//不是单例往上级传递,由最上面一个负责消毁
            {
                Destroy(gameObject);
                return;
            }

            //初始化Event
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            EventMachine.Register(CommonEventID.Event_UIView_Close, OnUIViewClose);

            // Kept across scene loads so the registered handlers and any open child views outlive
            // the scene that created them.
            DontDestroyOnLoad(gameObject);

            // Destroy is deferred to the end of the frame, so childCount stays stable while the
            // loop indexes children, and the EventSystem created below is not in the set being
            // destroyed.
            for (int i = 0; i < transform.childCount; i++)//销毁所有物体
            {
                Destroy(transform.GetChild(i).gameObject);
            }

            // The object initializer parents the new EventSystem under this root, so it persists
            // along with the root.
            GameObject eventsystem = new GameObject("EventSystem")
            {
                transform = { parent = transform }
            };
            eventsystem.AddComponent<UnityEngine.EventSystems.EventSystem>();
            eventsystem.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
            // Caps rendering at 30 frames per second for the whole application.
            Application.targetFrameRate = 30;
        }

        private void Start()
        {
            // Example: 2340x1080 gives 2.17 > 1.78, so the scaler matches height (1); 1920x1080 or
            // a 4:3 screen matches width (0).
            if (Screen.width * 1.0f / Screen.height > (16.0f / 9.0f))
            {
                UnityEngine.UI.CanvasScaler canvasScaler = transform.GetComponent<UnityEngine.UI.CanvasScaler>();
                if (canvasScaler != null) { canvasScaler.matchWidthOrHeight = 1f; }
            }
            else
            {
                UnityEngine.UI.CanvasScaler canvasScaler = transform.GetComponent<UnityEngine.UI.CanvasScaler>();
                if (canvasScaler != null) { canvasScaler.matchWidthOrHeight = 0f; }
            }
            //延时0.5s等待RectTransform渲染
            Singleton<ClockMachine>.It.CreateClock(0.5f, () =>
            {
                // Common.ScreenZize is therefore not set from this RectTransform until 0.5 s after
                // Start.
                Common.ScreenZize = GetComponent<RectTransform>().sizeDelta;
            });
           //获取刘海屏高度
            GlobeValue.NotchHeight = BRIREREL.BRIRERELControllerManager.Instance().GetNativeController().GetNotchHeight()*2;
            Debug.Log("UIVIewRoot----->NotchHeight:"+GlobeValue.NotchHeight);
            FixCurrentResolution();
        }

        private void OnDestroy()
        {
            // A duplicate never registered anything, so only the surviving instance unregisters.
            if (!IsSingle) { return; }
            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnUIViewClose);
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnUIViewOpen);
        }

        /// <summary>
        /// Regaining focus re-applies the resolution fix, for example after switching back into the
        /// fullscreen app.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                FixCurrentResolution();
            }
        }
        
        /// <summary>
        /// In windowed mode nothing changes; in fullscreen the screen is forced to the last entry
        /// of Screen.resolutions, or to 1920x1080 when none are listed.
        /// </summary>
        private void FixCurrentResolution()
        {
            if (!Screen.fullScreen)
            {
                return;
            }
            
            if (Screen.resolutions.Length > 0)
            {
                var maxResolution = Screen.resolutions.Length - 1;
                // SetResolution is called only when the current mode differs, so repeated focus
                // events do not trigger a mode switch every time.
                if (Screen.currentResolution.width != Screen.resolutions[maxResolution].width ||
                    Screen.currentResolution.height != Screen.resolutions[maxResolution].height)
                {
                    Screen.SetResolution(
                        Screen.resolutions[maxResolution].width,
                        Screen.resolutions[maxResolution].height,
                        true
                    );
                }
            }
            else
            {
                Screen.SetResolution(1920, 1080, true);
            }
        }


        /// <summary>
        /// 根据ModuleType在Resources下加载View
        /// </summary>
        /// <param name="args"></param>
        private void OnUIViewOpen(params object[] args)
        {
            // args[0] must be a ModuleType whose name starts with a three-character prefix; an
            // optional args[1] must be a GameObject. Example: MT_Camera becomes "ViewCamera", used
            // both as the prefab path and as the child name.
            ModuleType modelType = (ModuleType)args[0];
            string view = "View" + modelType.ToString().Substring("MT_".Length);   //获取类名
            try
            {
                Type type = Type.GetType("UI.UIView");
            }
            catch
            {
                throw new ArgumentException("UIViewClose Exception : " + "[" + view + "]" + " class is not exist or not subclass of [UIView].");
            }

            // The duplicate check searches only the root's direct children.
            if (transform.Find(view) != null)
            {
                Debug.LogError("UIViewOpen Exception : [" + view + "] has Exist！");
                return;
            }
            GameObject viewPrefab = Resources.Load<GameObject>(view);
            if (viewPrefab == null)
            {
                Debug.LogError("UIViewOpen Exception : [" + view + ".prefab] not Exist，or error path");
                return;
            }

            Debug.Log("UIViewOpen : [" + view + "]");
            // Renaming to the prefab name removes Unity's "(Clone)" suffix, so transform.Find by
            // the view name works in OnUIViewClose and ViewIsExist.
            GameObject uiViewGo = Instantiate(viewPrefab, transform);
            uiViewGo.name = viewPrefab.name;
            // With exactly two arguments, the view is moved under the given object; SetParent
            // keeps its world position.
            if (args.Length == 2)
            {
                GameObject newParent = (GameObject)args[1];
                uiViewGo.transform.SetParent(newParent.transform);
            }
            // As the last sibling, the view draws on top of the other UI under the same parent.
            uiViewGo.transform.SetAsLastSibling();
        }

        /// <summary>
        /// 根据ModuleType获取View并销毁
        /// </summary>
        /// <param name="args"></param>
        private void OnUIViewClose(params object[] args)
        {
            ModuleType modelType = (ModuleType)args[0];
            // The name mapping is the same as in OnUIViewOpen, so a view closes under the name it
            // was opened with.
            string view = "View" + modelType.ToString().Substring("MT_".Length);
            try
            {
                Type type = Type.GetType("UI.UIView");
            }
            catch
            {
                throw new ArgumentException("UIViewClose Exception : " + "[" + view + "]" + " class is not exist or not subclass of [UIView].");
            }
            //获取根下的子物体
            Transform viewTrans = transform.Find(view);

            // When a parent is passed, only that parent's children are searched, replacing the
            // root lookup above.
            if (args.Length == 2)
            {
                //获取传来的带有UIView预制体的物体
                GameObject p = (GameObject)args[1];
                viewTrans = p.transform.Find(view);
            }

            if (viewTrans == null)
            {
                Debug.LogError("UIViewClose Exception : [" + view + "] dose not Exist!");
                return;
            }
            viewTrans.gameObject.SetActive(false);
            // DestroyImmediate removes the view within this call, so a Find or ViewIsExist later
            // in the same frame no longer sees it.
            DestroyImmediate(viewTrans.gameObject);
            Debug.Log("UIViewClose : [" + view + "]");
        }

        /// <summary>
        /// 判断对应类型的view是否存在
        /// </summary>
        /// <param name="Type"></param>
        /// <returns></returns>
        public bool ViewIsExist(ModuleType Type)
        {
            // Only the root's direct children are checked, so a view opened under another parent
            // reports false.
            string view = "View" + Type.ToString().Substring("MT_".Length);   //获取类名
            return transform.Find(view) != null;
        }
    }
}
