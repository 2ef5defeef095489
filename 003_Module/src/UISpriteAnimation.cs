using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A frame animation on an Image: shows mSprites one after another, mFPS frames a second. Play
/// runs them from the first frame forward, PlayReverse from the last frame backward; with mLoop
/// the animation starts over at the end, otherwise it stays on its last frame. Stop goes back to
/// the first frame.
/// </summary>
[RequireComponent(typeof(Image))]
public class UISpriteAnimation : MonoBehaviour
{
    public List<Sprite> mSprites = new List<Sprite>();
    public float mFPS = 12;
    public bool mLoop = true;

    private Image mImage;
    private int mFrame;
    private float mDelta;
    private bool mIsPlaying;
    private bool mIsForward = true;

    private void Awake()
    {
        mImage = GetComponent<Image>();
    }

    public void Play()
    {
        mIsForward = true;
        Begin(0);
    }

    public void PlayReverse()
    {
        mIsForward = false;
        Begin(mSprites.Count - 1);
    }

    public void Stop()
    {
        mIsPlaying = false;
        ShowFrame(0);
    }

    private void Begin(int frame)
    {
        mDelta = 0;
        mIsPlaying = mSprites.Count > 1 && mFPS > 0;
        ShowFrame(frame);
    }

    private void Update()
    {
        if (!mIsPlaying)
            return;
        mDelta += Time.deltaTime;
        float rate = 1f / mFPS;
        while (mDelta >= rate && mIsPlaying)
        {
            mDelta -= rate;
            int next = mFrame + (mIsForward ? 1 : -1);
            if (next < 0 || next >= mSprites.Count)
            {
                if (!mLoop)
                {
                    mIsPlaying = false;
                    return;
                }
                next = mIsForward ? 0 : mSprites.Count - 1;
            }
            ShowFrame(next);
        }
    }

    private void ShowFrame(int frame)
    {
        if (frame < 0 || frame >= mSprites.Count)
            return;
        mFrame = frame;
        mImage.sprite = mSprites[mFrame];
    }
}
