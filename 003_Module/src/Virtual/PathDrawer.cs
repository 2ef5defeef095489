using System.Collections.Generic;
using Base.TOOL;
using UnityEngine;

namespace Virtual
{
    /// <summary>
    /// Draws where a simulated robot drives, as a program's pen: StartDrawPath puts the pen down (a
    /// line that follows the robot from where it stands), StopDrawPath lifts it (the line stays),
    /// SetColorRGB picks the pen's colour (a line being drawn goes on in the new colour from where
    /// the robot is), ClearPath removes every line drawn for the robot.
    /// </summary>
    public class PathDrawer : U3DSingleton<PathDrawer>
    {
        /// <summary>A point is added once the robot has moved this far from the last one.</summary>
        private const float MinDistance = 0.01f;

        private class Pen
        {
            public Color color = Color.white;
            public LineRenderer line;
            public readonly List<Vector3> points = new List<Vector3>();
            public readonly List<LineRenderer> lines = new List<LineRenderer>();
        }

        private readonly Dictionary<Transform, Pen> mPens = new Dictionary<Transform, Pen>();

        public void StartDrawPath(Transform target)
        {
            Pen pen = GetPen(target);
            if (pen.line != null)
                return;
            pen.line = new GameObject("Path_" + target.name).AddComponent<LineRenderer>();
            pen.line.transform.SetParent(transform, false);
            pen.line.material.color = pen.color;
            pen.lines.Add(pen.line);
            pen.points.Clear();
            AddPoint(pen, target.position);
        }

        public void StopDrawPath(Transform target)
        {
            Pen pen;
            if (mPens.TryGetValue(target, out pen))
                pen.line = null;
        }

        public void SetColorRGB(Transform target, float r, float g, float b)
        {
            Pen pen = GetPen(target);
            pen.color = new Color(r, g, b);
            if (pen.line != null)
            {
                pen.line = null;
                StartDrawPath(target);
            }
        }

        public void ClearPath(Transform target)
        {
            Pen pen;
            if (!mPens.TryGetValue(target, out pen))
                return;
            foreach (LineRenderer line in pen.lines)
            {
                if (line != null)
                    Destroy(line.gameObject);
            }
            mPens.Remove(target);
        }

        private void Update()
        {
            foreach (KeyValuePair<Transform, Pen> pair in mPens)
            {
                Pen pen = pair.Value;
                if (pen.line == null || pair.Key == null)
                    continue;
                Vector3 position = pair.Key.position;
                if (Vector3.Distance(position, pen.points[pen.points.Count - 1]) >= MinDistance)
                    AddPoint(pen, position);
            }
        }

        private Pen GetPen(Transform target)
        {
            Pen pen;
            if (!mPens.TryGetValue(target, out pen))
            {
                pen = new Pen();
                mPens.Add(target, pen);
            }
            return pen;
        }

        private static void AddPoint(Pen pen, Vector3 position)
        {
            pen.points.Add(position);
            pen.line.positionCount = pen.points.Count;
            pen.line.SetPosition(pen.points.Count - 1, position);
        }
    }
}
