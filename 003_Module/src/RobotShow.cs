/*
 * Detaches the assigned camera to the scene root on Start with its scale reset, and destroys it
 * here because once detached it no longer goes away with this object.
 */
using UnityEngine;

public class RobotShow : MonoBehaviour
{
    [SerializeField] private Transform mCamera;
    void Start()
    {
        if(mCamera != null)
        {
            mCamera.transform.parent = null;
            mCamera.transform.localScale = Vector3.one;
        }
    }

    private void OnDestroy()
    {
        if (mCamera != null)
        {
            Destroy(mCamera.gameObject);
        }
    }
}
