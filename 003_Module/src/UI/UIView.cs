using UnityEngine;


namespace UI
{
    /// <summary>
    /// Abstract base MonoBehaviour for UI views, with an empty OnGUI.
    /// </summary>
    public abstract class UIView : MonoBehaviour
    {

        void OnGUI()
        {
        }

    }

}
