
namespace Module.MediaLibrary
{
    /// <summary>
    /// ShowDetail is 0 and LoadMedia is 7.
    /// </summary>
    public enum MediaLibraryEvent
    {
        /// <summary>
        /// 放大显示图片或视频事件
        /// </summary>
        Event_ShowDetail = 0,

        /// <summary>
        /// 隐藏放大显示图片或视频事件
        /// </summary>
        Event_DetailFullScreen,

        /// <summary>
        /// UI显示删除按钮
        /// </summary>
        Event_DeleteMediaUI,
        /// <summary>
        /// UI确认删除
        /// </summary>
        Event_DeleteMedia,

        /// <summary>
        /// UI多选删除
        /// </summary>
        Event_ShowMulDeleteUI,
        /// <summary>
        /// UI更新多选数量
        /// </summary>
        Event_UpdateMulDelSelectNum,

        /// <summary>
        /// UI分享
        /// </summary>
        Event_ShareMedia,

        //加载文件到媒体库
        Event_LoadMedia
    }
}
