/*
 * Shows a still image in the detail view, sized by Common.GetFPVSize(true). It loads either the
 * small thumbnail or the full file into a new texture. A thumbnail load records the texture that
 * was on the image before, so the original can be restored later. Each load also records the
 * texture it made, and ScrollCellReturn destroys those, puts the original back and unloads unused
 * assets.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using UnityEngine.Networking;
using Base.TOOL;
using System;
using COMMON;
namespace Module.MediaLibrary
{
    public class PhotoDetail : MonoBehaviour
    {
        private RawImage image;
        private Texture originalTex;
        private Texture oldThumbTex;
        private Texture oldMediaTex;
        private void Awake()
        {
            image = transform.Find("Image").GetComponent<RawImage>();

            image.GetComponent<RectTransform>().sizeDelta = Common.GetFPVSize(true);
        }
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }


        /// <summary>
        /// Reads the whole file into memory and decodes it with LoadImage; a missing file logs and
        /// leaves the image unchanged, and read or decode errors are caught and logged.
        /// </summary>
        public void LoadImageTexture(MediaEntity mediaEntity, bool isThumb = false)
        {
            string filePath;
            int width;
            int height;
            if (isThumb)
            {
                // The original texture is captured only on thumbnail loads, so ScrollCellReturn
                // can restore it only if a thumbnail was loaded before the full image.
                originalTex = image.mainTexture;
                filePath = mediaEntity.thumbnailPathAndName;
                width = 320 / 2;
                height = 192 / 2;
            }
            else
            {
                filePath = mediaEntity.filePathAndName;
                // Starting sizes only: 160x96 for thumbnails, 2560x1440 for full images; LoadImage
                // replaces them with the decoded size.
                width = (int)(1280 * 2);
                height = (int)(720 * 2);
            }

            if (!File.Exists(filePath))
            {
                Debug.LogError("PhotoDetail----->加载了不存在的图片: isThumb:" + isThumb + " path: " + filePath);
                return;
            }

            try
            {
                FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                fileStream.Seek(0, SeekOrigin.Begin);
                byte[] bytes = new byte[fileStream.Length];
                fileStream.Read(bytes, 0, (int)fileStream.Length);
                fileStream.Close();
                fileStream.Dispose();
                fileStream = null;


                //创建Texture
                Texture2D loadedTexture = new Texture2D(width, height);
                loadedTexture.LoadImage(bytes);

                image.texture = loadedTexture;
                //尝试进行释放
                if (isThumb)
                {
                    // Right after the assignment this is the texture just created, recorded so
                    // ScrollCellReturn can destroy it.
                    oldThumbTex = image.mainTexture;
                }
                else
                {
                    oldMediaTex = image.mainTexture;
                }

            }
            catch (Exception e)
            {
                Debug.LogError("PhotoDetail----->catch exception:" + e);
            }



        }






        //当该UI滚出滚动窗口时,此脚本必须要设置到该UI(即根据UI状态决定贴图的加载)
        private void ScrollCellReturn()
        {
            //释放掉所有当前的Texture
            if (oldThumbTex != null)
            {

                Destroy(oldThumbTex);

                oldThumbTex = null;
            }
            //释放掉所有当前的Texture
            if (oldMediaTex != null)
            {
                Destroy(oldMediaTex);

                oldMediaTex = null;
            }

            if (image != null)
            {
                if (originalTex != null)
                {
                    image.texture = originalTex;
                    originalTex = null;
                }
            }
            // Run after the textures are destroyed and the original restored, so assets no longer
            // referenced can be freed.
            Resources.UnloadUnusedAssets();
        }







    }
}
