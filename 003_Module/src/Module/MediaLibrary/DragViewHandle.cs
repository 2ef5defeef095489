using System;
using BRIREREL.Foundations;
using COMMON;
using UnityEngine;

namespace Module.MediaLibrary
{
    /// <summary>
    /// The detail page of one media, which becomes the database's currentMedia: a picture on
    /// Photo (its thumbnail at once, the full picture once the album has loaded it), a recording on
    /// Video, ready to play. Leaving the page lets go of what it shows.
    /// </summary>
    public class DragViewHandle : MonoBehaviour
    {
        private PhotoDetail mPhoto;
        private VideoHandle mVideo;

        private void Awake()
        {
            mPhoto = transform.Find("Photo").GetComponent<PhotoDetail>();
            mVideo = transform.Find("Video").GetComponent<VideoHandle>();
        }

        /// <summary>index is the media's place in MediaDataBase.MediaEntities.</summary>
        public void Show(MediaEntity entity, int index)
        {
            Return();
            Singleton<MediaDataBase>.Instance.currentMedia = entity;
            mPhoto.gameObject.SetActive(entity.isPic);
            mVideo.gameObject.SetActive(!entity.isPic);
            if (!entity.isPic)
            {
                mVideo.LoadVideoFile(entity, false);
                return;
            }
            mPhoto.LoadImageTexture(entity, true);
            EventMachine.SendEvent(MediaLibraryEvent.Event_LoadMedia, entity, (Action<bool, string>)((loaded, path) =>
            {
                if (loaded && Singleton<MediaDataBase>.Instance.currentMedia == entity)
                {
                    mPhoto.LoadImageTexture(entity);
                }
            }));
        }

        private void OnDisable()
        {
            Return();
        }

        private void Return()
        {
            if (mPhoto.gameObject.activeSelf)
            {
                mPhoto.SendMessage("ScrollCellReturn");
            }
            if (mVideo.gameObject.activeSelf)
            {
                mVideo.SendMessage("ScrollCellReturn");
            }
        }
    }
}
