using UnityEngine;

namespace Base.TOOL
{
    public static class MathHelpers
    {
        /// <summary>Angle in degrees from v1 to v2 (-180..180), signed by the turn about n.</summary>
        public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
        {
            return Vector3.SignedAngle(v1, v2, n);
        }

        /// <summary>Angle in degrees from v1 to v2 (-180..180), positive counter-clockwise.</summary>
        public static float AngleSigned(Vector2 v1, Vector2 v2)
        {
            return Vector2.SignedAngle(v1, v2);
        }

        /// <summary>"#RRGGBB" or "#RRGGBBAA" (the '#' may be left out) as a colour; alpha 1 when not given.</summary>
        public static Color String2Color(string hex)
        {
            hex = hex.TrimStart('#');
            float r = System.Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
            float g = System.Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
            float b = System.Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
            float a = hex.Length >= 8 ? System.Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;
            return new Color(r, g, b, a);
        }
    }
}
