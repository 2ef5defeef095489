
namespace Module.RobotFactory.System
{
    /// <summary>
    /// Request 0 and result 1.
    /// </summary>
    public enum FactoryEventID
    {
        //UI 交互
        Event_SendCrossActivate = 0,        //发送激活工具

        //逻辑通知
        Event_CrossActivateResult,          //交叉激活结果
    }
}
