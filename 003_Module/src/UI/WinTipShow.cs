/*
 * Calls SetActive(true) on its own GameObject when Awake runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class WinTipShow : MonoBehaviour
    {
        void Awake()
        {
            gameObject.SetActive(true);
        }
    }
}
