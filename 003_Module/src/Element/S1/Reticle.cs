/*
 * Shows one of two reticle images over the FPV view and keeps it placed and styled. Awake hides
 * both images, picks one from the Display/ReticleType setting, sizes the view from the
 * FPVFullDisplay setting, and subscribes to fire, zoom, safe-mode and sight-position updates, all
 * of which OnDestroy removes. Position is recomputed from the stored sight offset, FPV size and
 * zoom whenever any of the three changes, and type, zoom and offset changes are announced with
 * Event_ReticleTypeChange. Firing turns the reticle red and enlarged, and Update eases it back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using COMMON;
using Base.CONTROL;
using BRIREREL;
using BRIREREL.Foundations;
using Base.TOOL;

namespace Element.S1
{
    public class Reticle : MonoBehaviour
    {
        /// <summary>
        /// The resting colour that Update fades the reticle back to after a shot.
        /// </summary>
        Color mReticleCol = new Color(1,1,1,0.8f);
        Color mHitedCol = new Color(1,0,0,0);

        Image mReticleA;
        Image mReticleB;

        /// <summary>
        /// Found on first use, so Awake and the setters can call it in any order.
        /// </summary>
        Image ReticleA
        {
            get
            {
                if (mReticleA == null)
                {
                    mReticleA = transform.Find("reticleA").GetComponent<Image>();
                }
                return mReticleA;
            }
        }

        Image ReticleB
        {
            get
            {
                if (mReticleB == null)
                {
                    mReticleB = transform.Find("reticleB").GetComponent<Image>();
                }
                return mReticleB;
            }
        }

        Image mCurrReticle;        //当前准心控件

        IControl mController;

        IDataNode mSafeMode;
        IDataNode mReticleTypeData;

        IDataNode SafeMode
        {
            get
            {
                if (mSafeMode == null)
                {
                    mSafeMode = SettingManager.GetSettingData("Control", "SafeMode");
                }
                return mSafeMode;
            }
		}

        IDataNode ReticleTypeData
        {
            get
            {
                if (mReticleTypeData == null)
                {
                    mReticleTypeData = SettingManager.GetSettingData("Display", "ReticleType");
                }
                return mReticleTypeData;
            }
        }

        void Awake()
        {
            EventMachine.Register (CommonEventID.Event_RobotFire, OnRobotFire);
            EventMachine.Register (CommonEventID.Event_RobotCameraDigitalZoom, OnRobotCameraDigitalZoom);
            EventMachine.Register (ElementEventID.Event_SafeModeLock, OnSafeModeChange);

            // Simulator builds read a virtual controller and other builds the product one;
            // sight-position updates from it reposition the reticle.
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Virtual : ConnectMode.Product);
            mController.AddListener (BRIRERELKeys.Sight_Position, OnSightPositionUpdate, this);

            // 隐藏准星
            ReticleA.gameObject.SetActive(false);
            ReticleB.gameObject.SetActive(false);

            // SetReticleType always assigns mCurrReticle, which Update and the event handlers rely
            // on.
            SetReticleType(ReticleTypeData.GetValue<int>());

            ReticleTypeData.StartListener(OnReticleTypeChange);

            IDataNode fpvFullDisplay = SettingManager.GetSettingData("Display", "FPVFullDisplay");

            SetFPVSize (fpvFullDisplay.GetValue<bool>());

            fpvFullDisplay.StartListener(OnFPVFullDisplayChange);
        }

        void OnReticleTypeChange(object i)
        {
            SetReticleType((int)i);
        }

        void OnFPVFullDisplayChange(object i)
        {
            SetFPVSize((bool)i);
        }

        void OnDestroy()
        {
            EventMachine.Unregister (CommonEventID.Event_RobotFire, OnRobotFire);
            EventMachine.Unregister (CommonEventID.Event_RobotCameraDigitalZoom, OnRobotCameraDigitalZoom);
            EventMachine.Unregister (ElementEventID.Event_SafeModeLock, OnSafeModeChange);
            mController.RemoveListener (BRIRERELKeys.Sight_Position, OnSightPositionUpdate, this);
            ReticleTypeData.StopListener(OnReticleTypeChange);
            // The FPV node is looked up again here because Awake kept it only in a local variable.
            SettingManager.GetSettingData("Display", "FPVFullDisplay").StopListener(OnFPVFullDisplayChange);
        }

        void Update()
        {
            // Eases colour and scale toward rest; with t = deltaTime * 10 at 60 fps, each frame
            // closes about a sixth of the gap.
            mCurrReticle.color = Color.Lerp (mCurrReticle.color, mReticleCol, Time.deltaTime * 10);
            mCurrReticle.transform.localScale = Vector3.Lerp (mCurrReticle.transform.localScale, Vector3.one, Time.deltaTime * 10);
        }

        void OnRobotFire(params object[] args)
        {
            // Jumps to red at 1.5 times size, and Update fades it back over the following frames.
            mCurrReticle.color =  Color.red;
            mCurrReticle.transform.localScale = Vector3.one * 1.5f;
        }

        void OnSafeModeChange(params object[] args)
        {
            // A true argument means locked, so the reticle is hidden.
            mCurrReticle.gameObject.SetActive(!(bool)args[0]);
        }

        void OnRobotCameraDigitalZoom(params object[] args)
        {
            int zoom = (int)args[0];
            SetZoomReticle(zoom);
        }

        void OnSightPositionUpdate(params object[] args)
        {
            Vector2 offset = (Vector2)args [0];
            SetReticleOffset(offset);
        }

        /// <summary>
        /// Polls every 0.25 s for the device command channel or, in the simulator, for an object
        /// tagged VirtualCamera, then pulls the current sight position once.
        /// </summary>
        IEnumerator Connect()
        {
            if (!GlobeValue.IsSimulator)
            {
                while (BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command == null)
                {
                    yield return new WaitForSeconds(0.25f);
                }
            }
            else
            {
                GameObject camobj = GameObject.FindGameObjectWithTag("VirtualCamera");

                while (camobj == null)
                {
                    yield return new WaitForSeconds(0.25f);
                    camobj = GameObject.FindGameObjectWithTag("VirtualCamera");
                }
            }

            mController.PullValue(BRIRERELKeys.Sight_Position, OnSightPositionUpdate);
        }

        /// <summary>
        /// Zoom in percent; 100 leaves the offset unscaled.
        /// </summary>
        int mZoom = 100;

        public void SetReticleType(int i)
        {
            if (mCurrReticle != null)
            {
                mCurrReticle.gameObject.SetActive(false);
            }
            // 0 selects reticleA, 1 selects reticleB and any other value falls back to reticleA;
            // the event still carries the value as given.
            if (i == 0)
            {
                mCurrReticle = ReticleA;
            }
            else if (i == 1)
            {
                mCurrReticle = ReticleB;
            }
            else
            {
                mCurrReticle = ReticleA;
            }
            mCurrReticle.gameObject.SetActive(true);
            EventMachine.SendEvent (CommonEventID.Event_ReticleTypeChange, (ReticleType)i, mCurrReticle.transform);
        }

        Vector2 mFPVSize;

        public void SetFPVSize(bool value)
        {
            mFPVSize = Common.GetFPVSize(value);
            GetComponent<RectTransform>().sizeDelta = mFPVSize;
            // Both reticles are placed so that switching type keeps the position. Example: offset
            // (0.2,-0.1), FPV size (1920,1080) and zoom 100 give (192,-54); zoom 200 doubles it to
            // (384,-108).
            ReticleA.GetComponent<RectTransform> ().anchoredPosition =  new Vector2 (mReticleOffeset.x * mFPVSize.x * 0.5f * (mZoom / 100f), mReticleOffeset.y * mFPVSize.y * 0.5f * (mZoom / 100f));
            ReticleB.GetComponent<RectTransform> ().anchoredPosition =  new Vector2 (mReticleOffeset.x * mFPVSize.x * 0.5f * (mZoom / 100f), mReticleOffeset.y * mFPVSize.y * 0.5f * (mZoom / 100f));
        }

        public void SetZoomReticle(int zoom)
        {
            // Values below 100 are multiplied by ten, so 15 becomes 150, while 100 and above are
            // kept.
            if (zoom < 100)
            {
                zoom *= 10;
            }
            mZoom = zoom;
            ReticleA.GetComponent<RectTransform> ().anchoredPosition =  new Vector2 (mReticleOffeset.x * mFPVSize.x * 0.5f * (mZoom / 100f), mReticleOffeset.y * mFPVSize.y * 0.5f * (mZoom / 100f));
            ReticleB.GetComponent<RectTransform> ().anchoredPosition =  new Vector2 (mReticleOffeset.x * mFPVSize.x * 0.5f * (mZoom / 100f), mReticleOffeset.y * mFPVSize.y * 0.5f * (mZoom / 100f));
            if (mCurrReticle != null)
            {
                // The announced type comes from the stored setting, not from mCurrReticle.
                EventMachine.SendEvent (CommonEventID.Event_ReticleTypeChange, (ReticleType)ReticleTypeData.GetValue<int>(), mCurrReticle.transform);
            }
        }

        /// <summary>
        /// The sight offset as reported by the controller, scaled by half the FPV size; zero keeps
        /// the reticle at its anchor.
        /// </summary>
        Vector2 mReticleOffeset;


        public void SetReticleOffset(Vector2 value)
        {
            mReticleOffeset = value;
            ReticleA.GetComponent<RectTransform> ().anchoredPosition =  new Vector2 (mReticleOffeset.x * mFPVSize.x * 0.5f * (mZoom / 100f), mReticleOffeset.y * mFPVSize.y * 0.5f * (mZoom / 100f));
            ReticleB.GetComponent<RectTransform> ().anchoredPosition =  new Vector2 (mReticleOffeset.x * mFPVSize.x * 0.5f * (mZoom / 100f), mReticleOffeset.y * mFPVSize.y * 0.5f * (mZoom / 100f));
            if (mCurrReticle != null)
            {
                // Here the type comes from which image is shown: reticleA is reported as Sight and
                // any other image as Crosshairs.
                EventMachine.SendEvent (CommonEventID.Event_ReticleTypeChange, (mCurrReticle == mReticleA ? ReticleType.Sight : ReticleType.Crosshairs), mCurrReticle.transform);
            }
        }
    }
}
