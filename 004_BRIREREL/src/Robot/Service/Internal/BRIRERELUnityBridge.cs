/*
 * Wraps the native "unitybridge" library as a singleton. Init allocates a reply buffer, creates
 * and initializes the native bridge, and registers one static callback for every event type.
 * Native callbacks pass through the static UnityEventCallback to a holder event and then to
 * OnRecvEventCallback, which hands each event to the IEventHandlers registered for its type;
 * PrintLog events go to the Unity log instead. Outgoing events travel as 64-bit codes with a
 * pointer, number or string payload, and the Get methods read replies from the shared buffer. Init
 * must come first, because it creates both the handler dictionary and the buffer.
 */
using System;
using System.Collections.Generic;
using AOT;
using System.Runtime.InteropServices;
using BRIREREL.Foundations;
using UnityEngine;

namespace BRIREREL.Robot.Service.Internal
{
    public class BRIRERELUnityBridge
    {
        private const string UnityBridgeLibName = "unitybridge";
        /// <summary>
        /// Size in bytes of the unmanaged reply buffer that the Get methods pass to native code and
        /// read back.
        /// </summary>
        private const int MAX_AVAILABLE_VALUE_LENGTH = 2048;

        // import DLL
        #region Import DLL

        [DllImport(UnityBridgeLibName)]
        private static extern void CreateUnityBridge(string name, bool debugable, string logpath);
        [DllImport(UnityBridgeLibName)]
        private static extern void DestroyUnityBridge();
        [DllImport(UnityBridgeLibName)]
        private static extern bool UnityBridgeInitialize();
        [DllImport(UnityBridgeLibName)]
        private static extern void UnityBridgeUninitialze();
        [DllImport(UnityBridgeLibName)]
        private static extern void UnitySetEventCallback(UInt64 e, UnityEventCallbackFunc callback);
        [DllImport(UnityBridgeLibName)]
        private static extern void UnitySendEvent(UInt64 e, IntPtr info, UInt64 tag);
        [DllImport(UnityBridgeLibName)]
        private static extern void UnitySendEventWithString(UInt64 e, string info, UInt64 tag);
        [DllImport(UnityBridgeLibName)]
        private static extern void UnitySendEventWithNumber(UInt64 e, UInt64 info, UInt64 tag);
        #endregion import DLL


        // singleton
        #region Singleton
        private static BRIRERELUnityBridge mInstance = new BRIRERELUnityBridge();

        /// <summary>
        /// The instance is created when the class is first used, and every caller gets that same
        /// object.
        /// </summary>
        public static BRIRERELUnityBridge Instance()
        {
            return mInstance;
        }
        #endregion singleton


        // interface
        #region Interface
        public void Init()
        {
            // The holder is subscribed before native callbacks are registered, so events fired
            // during native initialization already reach this instance.
            UnityBridgeCallbackHolder.Callback += OnRecvEventCallback;
            mGetAvailableValuePtr = Marshal.AllocHGlobal(MAX_AVAILABLE_VALUE_LENGTH);
            // The dictionary is created here, so calling Register or Unregister before Init makes
            // lock(null) throw ArgumentNullException.
            m_EventHandlers = new Dictionary<BRIRERELUnityEventType, List<IEventHandler>>();
            CreateUnityBridge("Robomaster", false, null);
            // Callbacks are registered between creating the bridge and initializing it.
            RegisterCallbacks();
            UnityBridgeInitialize();

            Debug.Log("Unity Bridge Initialized...");
        }

        /// <summary>
        /// Tears down in reverse order: the managed subscription first, then the native callbacks,
        /// then the bridge itself.
        /// </summary>
        public void UnInit()
        {
            UnityBridgeCallbackHolder.Callback -= OnRecvEventCallback;

            UnregisterCallback();
            UnityBridgeUninitialze();
            DestroyUnityBridge();

            Debug.Log("Unity Bridge Uninitialized ...");
        }

        /// <summary>
        /// Adds a handler once per type. The same handler can sit under several types, and a
        /// duplicate registration for one type is ignored.
        /// </summary>
        public void RegisterEventHandler(IEventHandler handler, BRIRERELUnityEventType type)
        {
            lock (m_EventHandlers)
            {
                List<IEventHandler> handlerlist = null;
                if (m_EventHandlers.ContainsKey(type))
                {
                    handlerlist = m_EventHandlers[type];
                }
                else
                {
                    handlerlist = new List<IEventHandler>();
                }
                if (!handlerlist.Contains(handler))
                {
                    handlerlist.Add(handler);
                }
                m_EventHandlers[type] = handlerlist;
            }
        }

        /// <summary>
        /// Removes the handler from every type. Emptied lists stay in the dictionary, so later
        /// events of that type find the key and log no missing-handler error.
        /// </summary>
        public void UnregisterEventHandler(IEventHandler handler)
        {
            lock (m_EventHandlers)
            {
                foreach (var pair in m_EventHandlers)
                {
                    var list = pair.Value;
                    if (list.Contains(handler))
                    {
                        list.Remove(handler);
                    }
                }
            }
        }
        #endregion interface


        // extern callback and sending event function
        #region external function
        private void OnRecvEventCallback(ulong e, IntPtr ptr, int length, ulong tag)
        {
            // Handlers run on whichever thread the native side calls from, with the lock held, so
            // registration from other threads waits until dispatch finishes.
            lock (m_EventHandlers)
            {

                BRIRERELUnityEvent unityEvent = new BRIRERELUnityEvent(e);

                if (unityEvent.Type == BRIRERELUnityEventType.PrintLog)
                {
                    // The text is copied out of the pointer now, so the delayed main-thread
                    // closure holds a managed string instead of the pointer.
                    var log = BRIRERELTextCoding.StringFromPtr(ptr);
                    MonoSingleton<BRIRERELThreading>.Instance.DispatchOnMainThread(() =>
                    {
                        Debug.Log("[RDK]" + log);
                    });
                    return;
                }

                if (m_EventHandlers.ContainsKey(unityEvent.Type))
                {
                    foreach (var item in m_EventHandlers[unityEvent.Type])
                    {
                        item.OnEventCallback(unityEvent, ptr, length, tag);
                    }
                }
                else
                {
                    // Only these four types are reported when they have no handler; events of
                    // other types without handlers are dropped silently.
                    if (unityEvent.Type == BRIRERELUnityEventType.StartListening || unityEvent.Type == BRIRERELUnityEventType.GetValue || unityEvent.Type == BRIRERELUnityEventType.OnevtData || unityEvent.Type == BRIRERELUnityEventType.PerformAction)
                    {
                        Debug.LogError("UnityBridge Error: Can't find event callback: Type: " + unityEvent.Type + "   SubType: " + unityEvent.SubType);
                    }
                }
            }

        }

        // private

        private void RegisterCallbacks()
        {
            // One event object is reused. Each enum member is registered with subtype 0, so its
            // code is the type value shifted left 32 bits.
            var e = new BRIRERELUnityEvent();
            foreach (var item in Enum.GetNames(typeof(BRIRERELUnityEventType)))
            {
                var type = (BRIRERELUnityEventType)Enum.Parse(typeof(BRIRERELUnityEventType), item);
                e.Reset(type, 0);
                // register
                UnitySetEventCallback(e.GetCode(), sUnityEventCallback);
            }
        }

        /// <summary>
        /// Passing null for each type clears the native registrations made by RegisterCallbacks.
        /// </summary>
        private void UnregisterCallback()
        {
            var e = new BRIRERELUnityEvent();
            foreach (var item in Enum.GetNames(typeof(BRIRERELUnityEventType)))
            {
                var type = (BRIRERELUnityEventType)Enum.Parse(typeof(BRIRERELUnityEventType), item);
                e.Reset(type, 0);
                // unregister
                UnitySetEventCallback(e.GetCode(), null);
            }

        }

        public void SendEvent(BRIRERELUnityEvent e, IntPtr data, ulong tag)
        {
            UnitySendEvent(e.GetCode(), data, tag);
        }

        public void SendEvent(BRIRERELUnityEvent e, IntPtr data)
        {
            UnitySendEvent(e.GetCode(), data, 0);
        }

        /// <summary>
        /// Sends no payload: a zero pointer and a zero tag.
        /// </summary>
        public void SendEvent(BRIRERELUnityEvent e)
        {
            UnitySendEvent(e.GetCode(), IntPtr.Zero, 0);
        }

        /// <summary>
        /// The number goes to the native number entry point instead of a pointer.
        /// </summary>
        public void SendEvent(BRIRERELUnityEvent e, ulong data, ulong tag)
        {
            UnitySendEventWithNumber(e.GetCode(), (ulong)data, tag);
        }

        public void SendEvent(BRIRERELUnityEvent e, string data, ulong tag)
        {
            UnitySendEventWithString(e.GetCode(), (string)data, tag);
        }

        /// <summary>
        /// The native call must write its reply into the shared buffer before it returns, because
        /// the buffer is read right afterwards. Every Get call uses that one buffer.
        /// </summary>
        public string GetStringValueWithEvent(BRIRERELUnityEvent e)
        {
            UnitySendEvent(e.GetCode(), mGetAvailableValuePtr, 0);
            var str = BRIRERELTextCoding.StringFromPtr(mGetAvailableValuePtr);
            return str;
        }

        /// <summary>
        /// Reads only the first four bytes of the buffer, as an Int32.
        /// </summary>
        public int GetIntValueWithEvent(BRIRERELUnityEvent e)
        {
            UnitySendEvent(e.GetCode(), mGetAvailableValuePtr, 0);
            var str = Marshal.ReadInt32(mGetAvailableValuePtr);
            return str;
        }
        #endregion external function


        // properetys
        private Dictionary<BRIRERELUnityEventType, List<IEventHandler>> m_EventHandlers;

        private IntPtr mGetAvailableValuePtr = IntPtr.Zero;


        // callback
        private delegate void UnityEventCallbackFunc(ulong e, IntPtr data, int length, ulong tag);
        
        // One delegate kept for the life of the program: the native side holds its pointer, and a
        // delegate made anew for each registration could be collected while still registered.
        private static readonly UnityEventCallbackFunc sUnityEventCallback = UnityEventCallback;

        /// <summary>
        /// Unity's AOT builds can hand native code only static methods marked this way, so this
        /// static method forwards the call to the instance through the holder.
        /// </summary>
        [MonoPInvokeCallback(typeof(UnityEventCallbackFunc))]
        private static void UnityEventCallback(ulong e, IntPtr ptr, int length, ulong tag)
        {
            UnityBridgeCallbackHolder.OnEventCallback(e, ptr, length, tag);
        }

        
        /// <summary>
        /// A static event that links the static native entry point to the singleton's instance
        /// handler.
        /// </summary>
        private static class UnityBridgeCallbackHolder

        {
            public static event UnityEventCallbackFunc Callback;

            public static void OnEventCallback(ulong e, IntPtr ptr, int length, ulong tag)

            {
                Callback?.Invoke(e, ptr, length, tag);
            }
        }
    }

}
