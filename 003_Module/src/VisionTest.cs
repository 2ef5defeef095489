/*
 * Each frame, turns pos and scale, given as screen fractions, into pixels with y negated, and
 * places mRect as a HeadAndShoulder shape against a 1920x1080 reference.
 */
using UI;
using UnityEngine;

public class VisionTest : MonoBehaviour
{
    public Vector2 pos;
    public Vector2 scale;
    public VisionRect mRect;

   
    void Update () {
      mRect.SetPose(new Vector2(pos.x * Screen.width, -pos.y * Screen.height), new Vector2(scale.x * Screen.width, scale.y * Screen.height), VisionDrawType.HeadAndShoulder, new Vector2(1920, 1080));

    }
}
