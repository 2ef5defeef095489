/*
 * Keeps a chain of UI rectangles laid along a closed path of points, one rectangle per segment,
 * updated every frame. Awake appends the first point again so that the last segment returns to the
 * start. Each rectangle is placed at its segment's start, stretched to the segment's length, 5
 * units thick, and turned to face the next point.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrawLineTest : MonoBehaviour
{
    public RectTransform[] mEdges = null;

    private void Awake()
    {
        // With 4 points the list grows to 5, so at most 4 edges can be drawn; mEdges.Length must
        // not exceed points.Count - 1.
        points.Add(points[0]);
    }

    void Update()
    {
        {
            Vector2 p1, p2;
            for (int i = 0; i < mEdges.Length; i++)
            {
                p1 = points[i];
                p2 = points[i + 1];
                // The y values are negated, so point y grows downward in anchored space.
                p1.y *= -1;
                p2.y *= -1;


                mEdges[i].anchoredPosition = p1;
                mEdges[i].sizeDelta = new Vector2(Vector2.Distance(p1, p2), 5);

                // -Vector2.left is (1,0), so the angle is measured from +x.
                float angle = AngleSigned(-Vector2.left, p2 - p1);
                mEdges[i].eulerAngles = new Vector3(0, 0, angle);
            }
        }
    }

    public List<Vector2> points = new List<Vector2>();

    public float AngleSigned(Vector2 v1, Vector2 v2)
    {
        v1.Normalize();
        v2.Normalize();
        // v3 is v1 turned 90° counterclockwise; the returned angle is negative when v2 lies on
        // v3's opposite side. Example: v1 (1,0), v2 (0,-1) gives -90.
        Vector2 v3 = new Vector2(-v1.y / Mathf.Sqrt((v1.x * v1.x) + (v1.y * v1.y)), v1.x / Mathf.Sqrt((v1.x * v1.x) + (v1.y * v1.y)));
        float dotv = Vector2.Dot(v1, v2) > 0 ? 1 : -1;
        float dotv3 = Vector2.Dot(v3, v2) > 0 ? 1 : -1;
        if ((dotv > 0 && dotv3 < 0) || (dotv < 0 && dotv3 < 0))
        {
            return -Vector2.Angle(v1, v2);
        }
        else
        {
            return Vector2.Angle(v1, v2);
        }

    }

}
