/*
 * Shows one photo or video thumbnail in a grid grouped by day, and tracks whether that item is
 * selected for multi-delete. When a cell is given an index, it looks up its entity in the shared
 * MediaDataBase using its parent column's day index. It works out the item's position across all
 * days and wires click to open the detail view and long press to broadcast multi-delete mode.
 * LoadImageTexture needs the entity to be assigned first; it keeps the previous texture so
 * ScrollCellReturn can destroy the loaded thumbnail and restore it. The delete toggle mirrors
 * membership in the shared MulDelMedias list.
 */
using BRIREREL.Foundations;
using COMMON;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Module.MediaLibrary
{
    //作为cell的组成单元
    public class MediaSingleCell : MonoBehaviour
    {
        public LayoutElement element;

        //组件
        private Text _timeText;
        private RawImage _rawImage;
        private Toggle _toggle;

        //数据
        private MediaEntity SelfMediaEntity;
        /// <summary>
        /// Day list that holds SelfMediaEntity; onDeleteMediaUI uses it to find the entity's new
        /// position after other items are removed.
        /// </summary>
        private MediaDayList ParentMediaDayList;
        /// <summary>
        /// Position of the entity inside its own day list.
        /// </summary>
        private int Index;
        /// <summary>
        /// Position across all day lists joined in order, e.g. with days of 3 and 5 items, day 2
        /// item 1 gives 3 + 5 + 1 = 9; it is sent with Event_ShowDetail.
        /// </summary>
        private int IndexAtTotal;
        /// <summary>
        /// Texture shown before the thumbnail was loaded; while it is non-null, the texture on
        /// _rawImage is treated as one this cell created and must destroy.
        /// </summary>
        private Texture oldTex;

        private void Awake()
        {
            _timeText = transform.Find("TimeText").GetComponent<Text>();
            _rawImage = transform.Find("RawImage").GetComponent<RawImage>();
            _toggle = transform.Find("DelToggle").GetComponent<Toggle>();


            // The listener is added once here and not in OnEnable, so re-enabling the cell never
            // adds a second copy.
            _toggle.onValueChanged.AddListener(OnDelToggleVauleChanged);

            // The toggle stays hidden until multi-delete mode is broadcast.
            _toggle.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            // Handlers get events only while the cell is active; OnDisable removes exactly these
            // two, so registrations never pile up.
            EventMachine.Register(MediaLibraryEvent.Event_DeleteMediaUI, onDeleteMediaUI);
            EventMachine.Register(MediaLibraryEvent.Event_ShowMulDeleteUI, OnShowMulDeleteUI);

        }


        private void OnDisable()
        {
            EventMachine.Unregister(MediaLibraryEvent.Event_DeleteMediaUI, onDeleteMediaUI);
            EventMachine.Unregister(MediaLibraryEvent.Event_ShowMulDeleteUI, OnShowMulDeleteUI);

        }


        /// <summary>
        /// Destroys the loaded thumbnail at teardown; the shared default image is left alone.
        /// </summary>
        private void OnDestroy()
        {
            //释放掉所有当前的Texture
            if (_rawImage != null)
            {
                Texture texTemp = _rawImage.texture;
                if (texTemp != null && oldTex != null)
                {
                    UnityEngine.Object.Destroy(texTemp);
                }
            }

        }

        //当该cell首次滚动出来时
        private void ScrollCellIndex(int idx)
        {
            //根据给定的idx对cell进行赋值
            string nameAddition = this.name = "Cell " + idx;
            // Day index comes from the MediaColCell two levels up, so the cell must sit under a
            // container under that column.
            int parentIndex = transform.parent.parent.GetComponent<MediaColCell>().Index;
            // An out-of-range index logs an error and returns before any data, text or listener is
            // changed, leaving the previous assignment in place.
            if (idx < 0 || idx > Singleton<MediaDataBase>.Instance.MediaDayLists[parentIndex].mediaList.Count)
            {
                Debug.LogError("MediaSingleCell-----> fatal error idx :" + idx + ", max idx:" + Singleton<MediaDataBase>.Instance.MediaDayLists[parentIndex].mediaList.Count);
                return;
            }

            //设置一些数据
            Index = idx;
            // Sums the sizes of all earlier days and then adds the local index, which gives
            // IndexAtTotal.
            int indexCal = 0;
            for (int i = 0; i < parentIndex; i++)
            {
                indexCal += Singleton<MediaDataBase>.Instance.MediaDayLists[i].mediaList.Count;
            }
            indexCal += Index;
            IndexAtTotal = indexCal;
            ParentMediaDayList = Singleton<MediaDataBase>.Instance.MediaDayLists[parentIndex];
            MediaEntity entity = ParentMediaDayList.mediaList[idx];
            //根据mp4还是jpg来确定右下角是否显示时间
            if (entity.isPic)
            {
                _timeText.gameObject.SetActive(false);
            }
            else
            {
                _timeText.gameObject.SetActive(true);

                // videoLength is in seconds, e.g. 3725 gives 62 % 60 = 2 minutes and 5 seconds,
                // shown as "02:05"; whole hours are not shown.
                int second = entity.videoLength % 60;
                int min = (entity.videoLength / 60) % 60;
                _timeText.text = string.Format("{0:D2}:{1:D2}", min, second);
            }

            this.SelfMediaEntity = entity;
            //添加按键事件
            GetComponent<ButtonPress>().onClick.RemoveAllListeners();
            // Listeners are cleared first because a cell is reused for other items. The handler
            // reads SelfMediaEntity and IndexAtTotal when clicked, so values updated by
            // onDeleteMediaUI are used.
            GetComponent<ButtonPress>().onClick.AddListener(() =>
            {
                Debug.Log("MediaLibrary----->Show Detail:" + entity.filePathAndName);
                //进入详情
                EventMachine.SendEvent(MediaLibraryEvent.Event_ShowDetail, SelfMediaEntity, IndexAtTotal);

            });
            GetComponent<ButtonPress>().onLongPress.RemoveAllListeners();
            GetComponent<ButtonPress>().onLongPress.AddListener(() =>
            {
                Debug.Log("MediaLibrary----->onLongPress:" + entity.filePathAndName);
                //显示多个删除的Toggle组件
                EventMachine.SendEvent(MediaLibraryEvent.Event_ShowMulDeleteUI, true);

            });


            // A cell scrolled in while multi-delete mode is already on shows the toggle and
            // restores the checked state from MulDelMedias. Setting isOn goes through
            // OnDelToggleVauleChanged, whose Contains checks keep the list unchanged.
            if (Singleton<MediaDataBase>.Instance.isMulDeling)
            {
                OnShowMulDeleteUI(true);

                if (Singleton<MediaDataBase>.Instance.MulDelMedias.Contains(SelfMediaEntity))
                {
                    _toggle.isOn = true;
                }
                else
                {
                    _toggle.isOn = false;
                }
            }
            else
            {
                OnShowMulDeleteUI(false);
            }

        }

        //加载图片
        public void LoadImageTexture()
        {
            // Swapping ".mp4" for ".jpg" makes a video's thumbnail path point at its image file; a
            // missing file logs and leaves the current texture.
            string filePath = SelfMediaEntity.thumbnailPathAndName;
            filePath = filePath.Replace(".mp4", ".jpg");
            if (!File.Exists(filePath))
            {
                Debug.LogError("MediaSingleCell----->加载了不存在的图片: path: " + filePath);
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

                // Starting size only; Texture2D.LoadImage resizes the texture to the decoded
                // image.
                int width = 320 / 2;
                int height = 192 / 2;

                Texture2D loadedTexture = new Texture2D(width, height);
                loadedTexture.LoadImage(bytes);
                RawImage rawImage = _rawImage;
                // The previous texture is kept so ScrollCellReturn can put it back. White shows
                // the thumbnail in full colour; the restored default is tinted gray.
                oldTex = rawImage.texture;
                rawImage.texture = loadedTexture;
                rawImage.color = Color.white;
            }
            catch (Exception e)
            {
                Debug.LogError("MediaSingleCell----->catch exception:" + e);
            }
        }



        //当该cell滚动出滚动窗口时
        private void ScrollCellReturn()
        {
            //remove all listeners,avoid late execution when the detail open
            GetComponent<ButtonPress>().onClick.RemoveAllListeners();
            // Both press events are cleared along with click, so a recycled cell cannot fire for
            // an item it no longer shows.
            GetComponent<ButtonPress>().onLongPress.RemoveAllListeners();

            if (_rawImage != null)
            {
                Texture buildInUI = _rawImage.texture;
                // Only when a thumbnail was loaded (oldTex set) is the current texture destroyed
                // and the default put back, which keeps the shared default from being destroyed.
                if (buildInUI != null && oldTex != null)
                {
                    UnityEngine.Object.Destroy(buildInUI);
                    //换回默认图
                    _rawImage.texture = oldTex;
                    _rawImage.color = Color.gray;
                }
            }

            //just clear it for debugger display
            oldTex = null;
            SelfMediaEntity = null;
            ParentMediaDayList = null;
        }





        /// <summary>
        /// Recomputes IndexAtTotal after a delete by finding the entity's current position in its
        /// day list and that day's position in MediaDayLists. If the entity is not found, Index
        /// keeps its old value; if the day is not found, day 0 is used.
        /// </summary>
        private void onDeleteMediaUI(params object[] args)
        {
            //当前Cell还没被赋值
            if (SelfMediaEntity == null)
            {
                // Cells that were never assigned, or were returned, have no entity and ignore the
                // event.
                return;
            }

            List<MediaEntity> deleteMedias = (List<MediaEntity>)args[0];
            //判断当前cell对应的mediaEntity是否被删除了(包括删除该条媒体或者删除了该日期下的整体媒体)
            for (int i = 0; i < ParentMediaDayList.mediaList.Count; i++)
            {
                if (SelfMediaEntity == ParentMediaDayList.mediaList[i])
                {
                    Index = i;
                    break;
                }
            }
            int indexParent = 0;
            for (int i = 0; i < Singleton<MediaDataBase>.Instance.MediaDayLists.Count; i++)
            {
                if (ParentMediaDayList == Singleton<MediaDataBase>.Instance.MediaDayLists[i])
                {
                    indexParent = i;
                    break;
                }
            }

            int indexCal = 0;
            for (int i = 0; i < indexParent; i++)
            {
                indexCal += Singleton<MediaDataBase>.Instance.MediaDayLists[i].mediaList.Count;
            }
            indexCal += Index;

            Debug.Log("IndexAtTotal Change: " + IndexAtTotal + "------>" + indexCal);
            IndexAtTotal = indexCal;

        }

        /// <summary>
        /// args[0] is a bool. Hiding also sets isOn false, which removes this entity from
        /// MulDelMedias through the toggle listener and sends the count update.
        /// </summary>
        private void OnShowMulDeleteUI(params object[] args)
        {
            if ((bool)args[0])
            {
                _toggle.gameObject.SetActive(true);
            }
            else
            {
                _toggle.gameObject.SetActive(false);
                _toggle.isOn = false;
            }
        }

        /// <summary>
        /// Keeps MulDelMedias in step with the toggle. The Contains checks stop duplicate entries,
        /// and Event_UpdateMulDelSelectNum is sent only when the list really changed.
        /// </summary>
        private void OnDelToggleVauleChanged(bool value)
        {
            if (value)
            {
                if (!Singleton<MediaDataBase>.Instance.MulDelMedias.Contains(SelfMediaEntity))
                {
                    Singleton<MediaDataBase>.Instance.MulDelMedias.Add(SelfMediaEntity);
                    EventMachine.SendEvent(MediaLibraryEvent.Event_UpdateMulDelSelectNum);
                }
            }
            else
            {
                if (Singleton<MediaDataBase>.Instance.MulDelMedias.Contains(SelfMediaEntity))
                {
                    Singleton<MediaDataBase>.Instance.MulDelMedias.Remove(SelfMediaEntity);
                    EventMachine.SendEvent(MediaLibraryEvent.Event_UpdateMulDelSelectNum);

                }
            }
        }
    }
}
