/*
 * Draws a four-sided outline for each marker result. The four corner points are scaled from a
 * 1280x720 frame to 1920x1080, and each child RectTransform is placed, stretched and rotated into
 * one edge. Start pairs each child with a point slot, so the panel needs at least four children;
 * with exactly four, edge 3 closes back to point 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using Base.TOOL;

namespace Module.InnerTools.View
{
    public class ViewDrawMark : U3DSingleton<ViewDrawMark>
    {
        private List<Vector2> points = new List<Vector2>();
        private List<RectTransform> mEdges = new List<RectTransform>();

        void Start()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                mEdges.Add(transform.GetChild(i).GetComponent<RectTransform>());
                points.Add(Vector2.zero);
            }

            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.PerceptionMarkerResult, this, (rest) =>
            {
                if (rest.Succeeded)
                {
                    BRIRERELPerceptionMarkerResultParamValue result = rest.Value as BRIRERELPerceptionMarkerResultParamValue;

                    // The scale factor is 1.5 on both axes: a point at (640, 360) becomes (960,
                    // 540).
                    points[0] = new Vector2(result.point1.x * 1920 / 1280f, result.point1.y * 1080 / 720f);
                    points[1] = new Vector2(result.point2.x * 1920 / 1280f, result.point2.y * 1080 / 720f);
                    points[2] = new Vector2(result.point3.x * 1920 / 1280f, result.point3.y * 1080 / 720f);
                    points[3] = new Vector2(result.point4.x * 1920 / 1280f, result.point4.y * 1080 / 720f);

                    for (int i = 0; i < mEdges.Count; i++)
                    {
                        Vector2 start = points[i];
                        Vector2 end = (i == points.Count - 1) ? points[0] : points[i + 1];

                        // Negating y makes a larger point y sit lower on screen, so (960, 540) is
                        // placed at (960, -540).
                        start.y *= -1;
                        end.y *= -1;

                        mEdges[i].anchoredPosition = start;
                        // Edge length is the distance between the two points and thickness is
                        // fixed at 5 units; the z rotation is the angle that
                        // MathHelpers.AngleSigned returns from the +x direction to the edge
                        // vector.
                        mEdges[i].sizeDelta = new Vector2(Vector2.Distance(start, end), 5);

                        float degree = MathHelpers.AngleSigned(-Vector2.left, end - start);
                        mEdges[i].eulerAngles = new Vector3(0, 0, degree);
                    }
                }
            }, true);
        }

        void OnDestroy()
        {
            BRIRERELServiceManager.Instance.Command.StopListening(this);
        }
    }
}
