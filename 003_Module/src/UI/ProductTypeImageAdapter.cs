/*
 * Switches one UI element between two asset sets depending on the detected product type. Start
 * subscribes to the product manager's change event and applies the current type once; OnDestroy
 * unsubscribes. On each change it sets the sprite, toggles two objects, sets the text, and swaps
 * and plays the video clip. EP uses the EP_ fields, and every other type uses the S1_ fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using BRIREREL;

namespace UI
{
    public class ProductTypeImageAdapter : MonoBehaviour
    {
        /// <summary>
        /// Any asset field left null is skipped, so that component keeps its current value.
        /// </summary>
        public Sprite S1_Sprite;
        public Sprite EP_Sprite;

        public GameObject S1_Object; // 两种不同的按钮   做显示开关
        public GameObject EP_Object;

        public string S1_String;
        public string EP_String;

        public VideoClip S1_VideoClip;
        public VideoClip EP_VideoClip;

        void Start()
        {
            BRIREREL.ProductIdentifyManager.defaultManager().OnProductChangedAction += OnProductTypeChanged;
            OnProductTypeChanged(BRIREREL.ProductIdentifyManager.defaultManager().Category, BRIREREL.ProductIdentifyManager.defaultManager().ProductType);
        }

        private void OnDestroy()
        {
            BRIREREL.ProductIdentifyManager.defaultManager().OnProductChangedAction -= OnProductTypeChanged;
        }

        /// <summary>
        /// Both parameters go unread; each branch reads ProductType from the manager again.
        /// </summary>
        void OnProductTypeChanged(BRIRERELProductCategory category, BRIRERELProductType productType)
        {

            // image adapter
            Image image = GetComponent<Image>();

            if (image != null)
            {
                if (BRIREREL.ProductIdentifyManager.defaultManager().ProductType == BRIREREL.BRIRERELProductType.EP)
                {
                    if (EP_Sprite != null)
                    {
                        image.sprite = EP_Sprite;
                    }
                }
                else
                {
                    if (S1_Sprite != null)
                    {
                        image.sprite = S1_Sprite;
                    }
                }
            }

            // object adapter
            if (BRIREREL.ProductIdentifyManager.defaultManager().ProductType == BRIREREL.BRIRERELProductType.EP)
            {
                if (EP_Object != null)
                {
                    EP_Object.SetActive(true);
                }

                if (S1_Object != null)
                {
                    S1_Object.SetActive(false);
                }
            }
            else
            {
                if (EP_Object != null)
                {
                    EP_Object.SetActive(false);
                }

                if (S1_Object != null)
                {
                    S1_Object.SetActive(true);
                }

            }

            // text adapter
            Text text = GetComponent<Text>();

            if (text != null)
            {
                if (BRIREREL.ProductIdentifyManager.defaultManager().ProductType == BRIREREL.BRIRERELProductType.EP)
                {
                    if (EP_String != null)
                    {
                        text.text = EP_String;
                    }
                }
                else
                {
                    if (S1_String != null)
                    {
                        text.text = S1_String;
                    }
                }

            }

            VideoPlayer video = GetComponent<VideoPlayer>();

            if (video != null)
            {
                // Play is called only when a clip is assigned, which starts the new clip on every
                // product change.
                if (BRIREREL.ProductIdentifyManager.defaultManager().ProductType == BRIREREL.BRIRERELProductType.EP)
                {
                    if (EP_VideoClip != null)
                    {
                        video.clip = EP_VideoClip;
                        video.Play();
                    }
                }
                else
                {
                    if (S1_VideoClip != null)
                    {
                        video.clip = S1_VideoClip;
                        video.Play();
                    }
                }
            }


        }
    }

}
