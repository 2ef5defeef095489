/*
 * Plays a random section of this object's timeline when the object is clicked. A mouse press is
 * raycast from the main camera, and a hit on this object's own collider starts a coroutine that
 * seeks the PlayableDirector to the chosen clip's start and pauses it after the clip's end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Module.Menu.View
{
    public class AutoDirector : MonoBehaviour
    {
        public clip[] mAnimClips;

        [Serializable]
        public struct clip
        {
            public float start;
            public float end;
            public clip(float s, float e)
            {
                this.start = s;
                this.end = e;
            }
        }

        private PlayableDirector mPlayableDirector;
        private bool isPlaying;

        private void Update()
        {
            #region easy test
            if (Input.GetMouseButtonDown(0))
            {
                if (Camera.main == null)
                {
                    return;
                }
                RaycastHit hit;
                Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit);
                if (hit.collider == null)
                {
                    return;
                }
                if (hit.collider.gameObject == this.gameObject)
                {
                    // Random.Range with int arguments excludes the upper bound, so any index from
                    // 0 to Length - 1 can be picked.
                    clip tmp = mAnimClips[UnityEngine.Random.Range(0, mAnimClips.Length)];
                    StartCoroutine(PlayTimelineClip(tmp.start, tmp.end));
                }
            }
            #endregion
        }

        IEnumerator PlayTimelineClip(double start, double end)
        {
            // A click during playback is ignored rather than restarting the timeline.
            if (isPlaying)
            {
                yield break;
            }
            isPlaying = true;
            if (mPlayableDirector == null)
            {
                mPlayableDirector = this.GetComponent<PlayableDirector>();
            }
            mPlayableDirector.time = start;
            mPlayableDirector.Play();
            // Stops half a second past end: a clip of 2 to 4 plays from 2 and pauses on the first
            // frame whose time exceeds 4.5.
            while (mPlayableDirector.time <= end + 0.5)
            {
                yield return null;
            }
            mPlayableDirector.Pause();
            isPlaying = false;
        }
    }
}
