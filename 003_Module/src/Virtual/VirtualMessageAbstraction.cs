/*
 * Base for handlers of web-page messages. Each instance registers Stop for
 * VirtualControlEvent.Stop when it is constructed, and OnDestroyAbstraction unregisters it.
 * Subclasses override OnReceivedMessage and Stop, using mControl and webView to reach the robot
 * and the page.
 */
using Base.CONTROL;
using COMMON;
using BRIREREL;
using UnityEngine;

namespace Virtual
{
    public class VirtualMessageAbstraction
    {
        //这里就是为了知道 这一类消息事件需要指定的控制器
        public IControl mControl { get; set; }
        public WebViewObject webView { get; set; }
		public VirtualMessageAbstraction()
        {
            EventMachine.Register(VirtualControlEvent.Stop, Stop);
        }

        public virtual void OnDestroyAbstraction()
        {
			EventMachine.Unregister(VirtualControlEvent.Stop, Stop);
        }

        public virtual void OnReceivedMessage(VirtualWebMessage msg)
        {
        }

        public virtual void Stop(params object[] args)
        { }
    }
}
