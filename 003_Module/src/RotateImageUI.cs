/*
 * Spins this RectTransform clockwise about Z at 250 degrees per second.
 */
using UnityEngine;

public class RotateImageUI : MonoBehaviour
{
    RectTransform mRect;

    void Start()
    {
        mRect = GetComponent<RectTransform>();
    }
    
    void Update()
    {
        mRect.Rotate(0, 0, -Time.deltaTime * 250);
    }
}
