using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service.Internal;
using COMMON;
using Module.MediaLibrary;
using UnityEngine;

namespace BRIREREL
{
    /// <summary>
    /// The photos and videos taken from the robot's camera, kept in the album folder
    /// (persistentDataPath/Media/), each with its thumbnail beside it, a picture named as the
    /// media's own picture would be ("name.jpg.thum.jpg" for "name.jpg" or "name.mp4"), as the
    /// simulator's photos and the media cells name it. Taking a photo or recording is asked of the
    /// robot bridge (LocalAblum events), which writes the files into the folder it is given; the
    /// recording's time it reports goes on to the app as Event_RecordVideoTimeUpdate.
    /// </summary>
    public class BRIRERELLocalAlbumController : IEventHandler
    {
        private const string kThumbnailSuffix = ".thum.jpg";

        public BRIRERELLocalAlbumController()
        {
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.LocalAblum);
        }

        public void OnEventCallback(BRIRERELUnityEvent e, IntPtr data, int length, ulong tag)
        {
            if (e.SubType == (uint)BRIRERELLocalAblumKeys.RecordTime)
            {
                ulong time = (ulong)Marshal.ReadInt64(data);
                BRIRERELThreading.Instance.DispatchOnMainThread(() => EventMachine.SendEvent(CommonEventID.Event_RecordVideoTimeUpdate, time));
            }
        }

        public static string AlbumPath
        {
            get { return Application.persistentDataPath + Path.DirectorySeparatorChar + "Media" + Path.DirectorySeparatorChar; }
        }

        public void StartTakePhoto()
        {
            Send(BRIRERELLocalAblumKeys.StartTakePhoto);
        }

        public void StartRecording()
        {
            Send(BRIRERELLocalAblumKeys.StartRecording);
        }

        public void StopRecording()
        {
            Send(BRIRERELLocalAblumKeys.StopRecording);
        }

        public List<AlbumFileEntity> LoadAlbumFiles()
        {
            var files = new List<AlbumFileEntity>();
            if (!Directory.Exists(AlbumPath))
            {
                return files;
            }
            foreach (var path in Directory.GetFiles(AlbumPath))
            {
                if (path.EndsWith(kThumbnailSuffix, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string extension = Path.GetExtension(path).ToLowerInvariant();
                files.Add(new AlbumFileEntity
                {
                    filePath = path,
                    thumbnailPath = path.Replace(".mp4", ".jpg") + kThumbnailSuffix,
                    fileName = Path.GetFileName(path),
                    isPicture = extension == ".jpg" || extension == ".png",
                    videoLength = extension == ".mp4" ? VideoLength(path) : 0,
                });
            }
            return files;
        }

        public void DeleteFiles(List<AlbumFileEntity> files)
        {
            foreach (var file in files)
            {
                File.Delete(file.filePath);
                File.Delete(file.thumbnailPath);
            }
        }

        /// <summary>Calls back with whether the full file is there, and its path.</summary>
        public void LoadOrignalFile(AlbumFileEntity file, Action<bool, string> completion)
        {
            completion?.Invoke(File.Exists(file.filePath), file.filePath);
        }

        /// <summary>A recording's length in whole seconds, from its movie header (mvhd, version 0).</summary>
        private static int VideoLength(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            for (int i = 0; i + 24 <= data.Length; i++)
            {
                if (data[i] == 'm' && data[i + 1] == 'v' && data[i + 2] == 'h' && data[i + 3] == 'd' && data[i + 4] == 0)
                {
                    long scale = ReadUInt32(data, i + 16), duration = ReadUInt32(data, i + 20);
                    return scale == 0 ? 0 : (int)(duration / scale);
                }
            }
            return 0;
        }

        private static long ReadUInt32(byte[] data, int at)
        {
            return ((long)data[at] << 24) | ((long)data[at + 1] << 16) | ((long)data[at + 2] << 8) | data[at + 3];
        }

        private static void Send(BRIRERELLocalAblumKeys key)
        {
            Directory.CreateDirectory(AlbumPath);
            var bridge = BRIRERELUnityBridge.Instance();
            bridge.SendEvent(new BRIRERELUnityEvent(BRIRERELUnityEventType.LocalAblum, (uint)BRIRERELLocalAblumKeys.Path), AlbumPath, 0);
            bridge.SendEvent(new BRIRERELUnityEvent(BRIRERELUnityEventType.LocalAblum, (uint)key), AlbumPath, 0);
        }
    }
}
