/*
 * Orbits and zooms a camera rig around a selected target. Each frame the rig eases toward
 * targetPos, yaws itself and pitches its child "Pitch" from accumulated mouse drag, and scales
 * itself from the scroll wheel. targetPos is taken from targetList by product type in Start, and
 * again whenever the product manager raises its change event, so the list needs two entries for
 * those types. OnDestroy removes that subscription.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraControl : MonoBehaviour {

    public List<Transform> targetList = new List<Transform>();

    Vector3 targetPos;

    Transform _Yaw, _Pitch;

    /// <summary>
    /// Zoom goal set by the scroll wheel and kept within 0.2 to 0.45; mCurrDistance eases toward it
    /// and becomes the rig's uniform scale.
    /// </summary>
    private float mDistance = 0.2f;

    private float mCurrDistance = 0.45f;

    private Vector3 mMosuePos;

    /// <summary>
    /// Summed drag in pixels; x becomes yaw and y becomes pitch, at 0.1 degrees per pixel.
    /// </summary>
    private Vector3 mOffset;

    private Vector3 mCurrOffset;

    private Vector3 mTemp;

    private Vector2 mCurrTouchPos;

    private Vector2 mTouchPos;

    private float mTouchDis;
    private int mTouchCount;

    void Start()
    {
        switch (BRIREREL.ProductIdentifyManager.defaultManager().ProductType)
        {
            case BRIREREL.BRIRERELProductType.Brirerel_KanKanAdmiral:
                {
                    targetPos = targetList[0].position + Vector3.up * 0.05f;
                }
                break;
            case BRIREREL.BRIRERELProductType.Brirerel_KanKanAdolf:
                {
                    targetPos = targetList[1].position + Vector3.up * 0.05f;
                }
                break;
            default:
                break;
        }

        BRIREREL.ProductIdentifyManager.defaultManager().OnProductChangedAction += OnProductTypeChanged;
        _Yaw = transform;
        _Pitch = transform.Find("Pitch");
    }

    private void OnDestroy()
    {
        BRIREREL.ProductIdentifyManager.defaultManager().OnProductChangedAction -= OnProductTypeChanged;
    }

    void Update()
    {
        // A factor of deltaTime*5 closes a fixed share of the gap each frame, about 8% at 60 fps.
        transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * 5);


        if (Input.GetMouseButtonDown(0))
        {
            mMosuePos = Input.mousePosition;
        }

        if (Input.GetMouseButton(0))
        {
            // Clamping x to ±100 pixels caps the yaw added in one frame at 10 degrees.
            mTemp = Input.mousePosition - mMosuePos;
            mTemp.x = Mathf.Clamp(mTemp.x, -100, 100);

            mOffset += mTemp;
        }

        // Refreshed every frame, whether or not the button is held, so each delta is measured from
        // the previous frame.
        mMosuePos = Input.mousePosition;

        
        if (Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            mDistance -= 0.1f;
        }
        if (Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            mDistance += 0.1f;
        }
        mDistance = Mathf.Clamp(mDistance, 0.2f, 0.45f);
        mCurrDistance = Mathf.Lerp(mCurrDistance, mDistance, Time.deltaTime * 5);
        


        // Once multiplied by 0.1, pitch stays between -36 and 2.5 degrees.
        mOffset.y = Mathf.Clamp(mOffset.y, -360, 25);
        
        mCurrOffset = Vector3.Lerp(mCurrOffset, mOffset, Time.deltaTime * 5);
        _Yaw.localRotation = Quaternion.Euler(0, mCurrOffset.x * 0.1f, 0);
        _Pitch.localRotation = Quaternion.Euler(mCurrOffset.y * 0.1f, 0, 0);

        transform.localScale = Vector3.one * mCurrDistance;
    }

    void OnProductTypeChanged(BRIREREL.BRIRERELProductCategory category, BRIREREL.BRIRERELProductType productType)
    {
        switch (productType)
        {
            case BRIREREL.BRIRERELProductType.Brirerel_KanKanAdmiral:
            case BRIREREL.BRIRERELProductType.Brirerel_KanKanUmbriel:
                {
                    targetPos = targetList[0].position + transform.up * 0.05f;
                }
                break;
            case BRIREREL.BRIRERELProductType.Brirerel_KanKanAdolf:
                {
                    targetPos = targetList[1].position + transform.up * 0.05f;
                }
                break;
            default:
                break;
        }
    }
}
