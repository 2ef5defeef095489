/*
 * Holds the media library's shared in-memory state as a singleton: a flat list of media files, the
 * same files grouped by day, the selection for batch deletion, the media shown full size and the
 * batch-delete flag.
 */
using System;
using System.Collections.Generic;
using BRIREREL.Foundations;

namespace Module.MediaLibrary
{
    public class MediaDataBase : Singleton<MediaDataBase>
    {
        public List<MediaEntity> MediaEntities = new List<MediaEntity>();
        public List<MediaDayList> MediaDayLists = new List<MediaDayList>();
        public List<MediaEntity> MulDelMedias = new List<MediaEntity>();
        public MediaEntity currentMedia;//当前大图展示Media
        public bool isMulDeling;//是否在批量删除模式

        void Start()
        {
            
        }

        void Update()
        {
            
        }

        public void Release()
        {
            // Assigns new lists rather than clearing the old ones, so code still holding an old
            // list keeps its contents; currentMedia and isMulDeling are left unchanged.
            MediaEntities = new List<MediaEntity>();
            MediaDayLists = new List<MediaDayList>();
            MulDelMedias = new List<MediaEntity>();
        }
    }

    public class MediaEntity
    {
        public bool isPic;
        public string filePathAndName;
        public string thumbnailPathAndName;
        public string fileName;
        public DateTime fileCreateTime;
        public int videoLength;
    }

    public class MediaDayList
    {
        public DateTime dayTime;
        public List<MediaEntity> mediaList = new List<MediaEntity>();
    }
}
