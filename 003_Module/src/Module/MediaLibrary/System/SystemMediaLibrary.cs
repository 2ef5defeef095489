/*
 * Runs the media library module. On start it reads the device album, groups the files by calendar
 * day into MediaDataBase, subscribes to the library's events and the native save, share and
 * permission callbacks, and opens the module's view. View events for delete, share and load are
 * turned into AlbumFileEntity requests for the local album or native controller. Native results
 * come back as toasts. Stop undoes every subscription, restores the frame rate and multi-touch
 * settings saved at start, and releases shared resources and the database.
 */
using System;
using System.Collections.Generic;
using COMMON;
using BRIREREL;
using BRIREREL.Foundations;
using BRIREREL.Native;
using UnityEngine;
using UnityEngine.UI;
using File=System.IO.File;

namespace Module.MediaLibrary.System
{
    public class SystemMediaLibrary : LOGIC.ISystem
    {
        /// <summary>
        /// Frame rate in force before start, put back by stop.
        /// </summary>
        private int originFrameRate;
        /// <summary>
        /// Multi-touch setting in force before start, put back by stop.
        /// </summary>
        private bool multiTouchEnabledValue;
        // 开始媒体库模块
        public void start()
        {
            COMMON.Loading.SetTipInfo(ModuleType.MT_MediaLibrary);
            // Both global settings are saved before they are overridden, so stop can restore them.
            originFrameRate = Application.targetFrameRate;
            Application.targetFrameRate = 60;
            multiTouchEnabledValue = Input.multiTouchEnabled;
            Input.multiTouchEnabled = false;
            EventMachine.Register(MediaLibraryEvent.Event_DeleteMedia, OnDeleteMedia);
            EventMachine.Register(MediaLibraryEvent.Event_ShareMedia, OnShareMedia);
            EventMachine.Register(MediaLibraryEvent.Event_LoadMedia, OnLoadMedia);
            // The database is filled before the open event is sent because the view reads
            // MediaEntities and MediaDayLists in its Awake to size the list and show the empty
            // label.
            LoadMediaDataToDataBase();
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_MediaLibrary);
            BRIRERELControllerManager.Instance().GetNativeController().OnSaveFileResult += OnSaveFileResult;
            // Share results use the same handler as save results, so they show the same save
            // toasts.
            BRIRERELControllerManager.Instance().GetNativeController().OnShareFileResult += OnSaveFileResult;
            BRIRERELControllerManager.Instance().GetNativeController().OnRequestWriteStoragePermissionCallback += OnRequestWriteStoragePermissionCallback;
        }
        
        // 结束
        public void stop()
        {
            // Teardown mirrors start: close the view, drop every event and native subscription,
            // restore the globals, then release resources and the database.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_MediaLibrary);
            EventMachine.Unregister(MediaLibraryEvent.Event_DeleteMedia, OnDeleteMedia);
            EventMachine.Unregister(MediaLibraryEvent.Event_ShareMedia, OnShareMedia);
            EventMachine.Unregister(MediaLibraryEvent.Event_LoadMedia, OnLoadMedia);
            BRIRERELControllerManager.Instance().GetNativeController().OnSaveFileResult -= OnSaveFileResult;
            BRIRERELControllerManager.Instance().GetNativeController().OnShareFileResult -= OnSaveFileResult;
            BRIRERELControllerManager.Instance().GetNativeController().OnRequestWriteStoragePermissionCallback -= OnRequestWriteStoragePermissionCallback;
            Application.targetFrameRate = originFrameRate;
            Input.multiTouchEnabled = multiTouchEnabledValue;
            ResourceManager.Instance.Release();
            Singleton<MediaDataBase>.Instance.Release();
        }
        
        // 更新
        public void update()
        {
        }
        
        #region 逻辑处理

        // 加载媒体文件数据
        private void LoadMediaDataToDataBase()
        {
            // Builds one MediaDayList per calendar day: each file is put in the first group whose
            // day matches, or starts a new group. After sorting, the groups and a flattened entity
            // list are published to MediaDataBase.
            List<MediaDayList> mediaDayLists = new List<MediaDayList>();
            List<AlbumFileEntity> fileEntities = BRIRERELControllerManager.Instance().GetLocalAlbumController().LoadAlbumFiles();
            for (int i = 0; i < fileEntities.Count; i++)
            {
                AlbumFileEntity fileEntity = fileEntities[i];
                MediaEntity mediaEntity = new MediaEntity();
                mediaEntity.isPic = fileEntity.isPicture;
                mediaEntity.videoLength = fileEntity.videoLength;
                mediaEntity.filePathAndName = fileEntity.filePath;
                mediaEntity.thumbnailPathAndName = fileEntity.thumbnailPath;
                mediaEntity.fileName = fileEntity.fileName;
                // The creation time comes from the thumbnail file, not the media file itself.
                global::System.IO.FileInfo fileInfo = new global::System.IO.FileInfo(mediaEntity.thumbnailPathAndName);
                mediaEntity.fileCreateTime = fileInfo.CreationTime;
                
                int j = 0;
                // Linear search over the existing day groups; a break leaves j below Count on a
                // match.
                for (; j < mediaDayLists.Count; j++)
                {
                    if (isDateTimeEqual(mediaDayLists[j].dayTime, mediaEntity.fileCreateTime))
                    {
                        mediaDayLists[j].mediaList.Add(mediaEntity);
                        break;
                    }
                }
                // j equal to Count means no group matched, so a new one is made, keyed on midnight
                // of the file's day.
                if (j == mediaDayLists.Count)
                {
                    MediaDayList mediaDayList = new MediaDayList();
                    mediaDayList.mediaList.Add(mediaEntity);
                    mediaDayList.dayTime = new DateTime(mediaEntity.fileCreateTime.Year, mediaEntity.fileCreateTime.Month, mediaEntity.fileCreateTime.Day);
                    mediaDayLists.Add(mediaDayList);
                }
            }
            //排序mediaDayLists日期
            int SortDayTime(MediaDayList daylist1, MediaDayList daylist2)
            {
                if (daylist1.dayTime.Year > daylist2.dayTime.Year)
                {
                    return -1;
                }
                else if (daylist1.dayTime.Year == daylist2.dayTime.Year)
                {
                    if (daylist1.dayTime.Month > daylist2.dayTime.Month )
                    {
                        return -1;
                    }
                    else if (daylist1.dayTime.Year == daylist2.dayTime.Year && daylist1.dayTime.Month == daylist2.dayTime.Month)
                    {
                        if (daylist1.dayTime.Day > daylist2.dayTime.Day)
                        {
                            return -1;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    return 1;
                }
            }
            //排序mediaDayLists里的mediaList时间
            int SortTime(MediaEntity entity1, MediaEntity entity2)
            {
                if (entity1.fileCreateTime > entity2.fileCreateTime)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            // Groups are sorted before publishing, and each group's entries are sorted before
            // being appended. MediaEntities therefore runs newest day first, newest file first
            // within each day.
            mediaDayLists.Sort(SortDayTime);
            Singleton<MediaDataBase>.Instance.MediaDayLists = mediaDayLists;
            for (int i = 0; i < mediaDayLists.Count; i++)
            {
                mediaDayLists[i].mediaList.Sort(SortTime);
                // Appends onto whatever MediaEntities already holds, in the same order the
                // overview rows show.
                Singleton<MediaDataBase>.Instance.MediaEntities.AddRange(mediaDayLists[i].mediaList);
            }
        }

        /// <summary>
        /// True when both values fall on the same calendar date, ignoring the time of day.
        /// </summary>
        private static bool isDateTimeEqual(DateTime date1, DateTime date2)
        {
            if (date1.Year == date2.Year && date1.Month == date2.Month && date1.Day == date2.Day)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Turns a native save or share result into a toast. A cancel shows nothing, and any result
        /// not listed is also ignored.
        /// </summary>
        public void OnSaveFileResult(BRIRERELNativeResult result)
        {
            switch (result)
            {
                case BRIRERELNativeResult.Succeeded:
                    Toast.MakeDirectMessage(Languages.GetTextByKey("common_save_file_sucess"), ToastSheme.Sucess);
                    break;
                case BRIRERELNativeResult.Failed:
                    Toast.MakeDirectMessage(Languages.GetTextByKey("common_save_file_failed"), ToastSheme.Error);
                    break;
                case BRIRERELNativeResult.Canceled:
                    break;
                case BRIRERELNativeResult.NoPermission:
                    // Unlike the other cases, this uses MakeMessage rather than MakeDirectMessage.
                    Toast.MakeMessage(Languages.GetTextByKey("media_toast_share_no_permission"), ToastSheme.Error);
                    break;
            }
        }
        

        //删除媒体文件
        private void OnDeleteMedia(params object[] args)
        {
            if (args != null && args.Length == 1)
            {
                List<MediaEntity> entities = (List<MediaEntity>)args[0];
                List<AlbumFileEntity> fileEntities = new List<AlbumFileEntity>();
                for (int i = 0; i < entities.Count; i++)
                {
                    MediaEntity entity = entities[i];
                    AlbumFileEntity fileEntity = new AlbumFileEntity();
                    fileEntity.isPicture = entity.isPic;
                    fileEntity.fileName = entity.fileName;
                    fileEntity.filePath = entity.filePathAndName;
                    fileEntity.thumbnailPath = entity.thumbnailPathAndName;
                    fileEntities.Add(fileEntity);
                }
                BRIRERELControllerManager.Instance().GetLocalAlbumController().DeleteFiles(fileEntities);
            }
        }
        
        //分享媒体文件
        private void OnShareMedia(params object[] args)
        {
            if (args != null && args.Length == 1)
            {
                MediaEntity entity = (MediaEntity)args[0];
                AlbumFileEntity fileEntity = new AlbumFileEntity();
                fileEntity.isPicture = entity.isPic;
                fileEntity.fileName = entity.fileName;
                fileEntity.filePath = entity.filePathAndName;
                fileEntity.thumbnailPath = entity.thumbnailPathAndName;
                if (!string.IsNullOrEmpty(fileEntity.filePath) && File.Exists(fileEntity.filePath))
                {
                    ShareMediaFileWithPath(fileEntity.filePath);
                }
                else if (!string.IsNullOrEmpty(fileEntity.thumbnailPath) && File.Exists(fileEntity.thumbnailPath))
                {
                    ShareMediaFileWithPath(fileEntity.thumbnailPath);
                }
            }
        }

        /// <summary>
        /// Only logs the answer; a refusal is not acted on here.
        /// </summary>
        private void OnRequestWriteStoragePermissionCallback(bool allow)
        {
            Debug.Log("OnRequestWriteStoragePermissionCallback:" + allow);
            if (!allow)
            {
                Debug.Log("未打开写存储权限");
            }
        }

        /// <summary>
        /// Opens the native save-file dialog for the path; the outcome comes back through
        /// OnSaveFileResult.
        /// </summary>
        public void ShareMediaFileWithPath(string filePath)
        {
            BRIRERELControllerManager.Instance().GetNativeController().ShowSaveFileDialog(filePath);
        }
        
        //加载媒体原文件
        private void OnLoadMedia(params object[] args)
        {
            if (args != null && args.Length == 2)
            {
                MediaEntity entity = (MediaEntity)args[0];
                AlbumFileEntity fileEntity = new AlbumFileEntity();
                fileEntity.isPicture = entity.isPic;
                fileEntity.fileName = entity.fileName;
                fileEntity.filePath = entity.filePathAndName;
                fileEntity.thumbnailPath = entity.thumbnailPathAndName;
                BRIRERELControllerManager.Instance().GetLocalAlbumController().LoadOrignalFile(fileEntity, (Action<bool, string>)args[1]);
            }
        }
        
        #endregion
    }
}
