/*
 * Rebuilds the UILineRenderer's points every frame, also in the editor, by sampling a curve every
 * 4 units across the rect width. OnChangeOffset and OnChangeSlope set the two curve parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;

[ExecuteInEditMode]
public class EXPTest : MonoBehaviour
{
    private float mSlope = 1;

    private float mOffset = 0;



    void Start()
    {

    }

    void Update()
    {
        UILineRenderer target = GetComponent<UILineRenderer>();
        float width = target.rectTransform.rect.width;
        float height = target.rectTransform.rect.height;

        List<Vector2> ps = new List<Vector2>();

        for (int i = 0; i < width; i+= 4)
        {
            // y = max(i(1+offset)/width - offset, 0)^slope × height. Example: offset 0.5, width
            // 100, i 20 gives -0.2, which is clamped to 0.
            float y = Mathf.Pow(Mathf.Max(((i * (1 + mOffset) / width) - mOffset),0), mSlope) * height;
            ps.Add(new Vector2(i, y));
        }
        target.Points = ps.ToArray();

    }

    public void OnChangeOffset(float offset)
    {
        mOffset = offset;
    }

    public void OnChangeSlope(float slope)
    {
        mSlope = slope;
    }
}
