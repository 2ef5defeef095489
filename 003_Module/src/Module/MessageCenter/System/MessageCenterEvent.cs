/*
 * Message center event ids 0 to 2: receive, clear all, close the UI.
 */
namespace Module.MessageCenter.System
{
    public enum MessageCenterEvent
    {
        ReceiveMessage = 0,         //收到消息
        ClearAllMessage = 1,        //清空所有消息
        CloseMessageCenterUI = 2    //关闭消息中心界面
    }
}
