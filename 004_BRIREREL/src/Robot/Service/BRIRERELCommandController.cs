/*
 * Carries get, set, action and listen requests from Unity code to the native side through
 * BRIRERELUnityBridge, and sends the replies back to the callers. Init stores the singleton and
 * registers for replies. Each outgoing call resets a reused event object to the key's numeric
 * value and sends it along with a sequence number from CallbackDictionary. Replies arrive in
 * OnEventCallback and are copied into strings. They then run on the main thread, where they go
 * either to the one-shot getter or setter callback that matches their sequence number, or to every
 * listener registered for the key. Listening is reference-counted per key: the first listener
 * sends StartListening, and an empty list sends StopListening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service.Internal;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;
using Newtonsoft.Json;

namespace BRIREREL.Robot.Service
{
    public class BRIRERELCommandController : IEventHandler
    {
        private static BRIRERELCommandController mInstance;

        /// <summary>
        /// Returns null until Init has been called on some instance.
        /// </summary>
        public static BRIRERELCommandController Instance()
        {
            return mInstance;
        }

        /// <summary>
        /// Only GetValue, SetValue, PerformAction and StartListening replies are delivered here.
        /// GetAvailableValue is read synchronously, and StopListening expects no reply.
        /// </summary>
        public void Init()
        {
            mInstance = this;
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.GetValue);
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.SetValue);
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.PerformAction);
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.StartListening);
        }

        public void UnInit()
        {
            // Unregisters from the bridge but leaves mInstance pointing at this object.
            BRIRERELUnityBridge.Instance().UnregisterEventHandler(this);
        }

        public void OnEventCallback(BRIRERELUnityEvent e, IntPtr ptr, int length, UInt64 tag)
        {
            // The top byte of the tag (bits 56–63) selects the payload format. The lower 32 bits
            // are later cast out as the sequence number. Data types other than String and Number
            // are dropped.
            var dataType = (BRIRERELUnityDataType)((tag >> 56) & 0xFF);
            switch (dataType)
            {
                case BRIRERELUnityDataType.String:
                {
                    // The payload is read from ptr here, before dispatching, so the main-thread
                    // lambda captures only a managed string or long and never the pointer.
                    var value = BRIRERELTextCoding.StringFromPtr(ptr);
                    BRIRERELThreading.Instance.DispatchOnMainThread(() =>
                    {
                        OnCommandEventCallback(e, value, tag);
                    });
                    break;
                }
                case BRIRERELUnityDataType.Number:
                {
                    // Numbers arrive as 8 bytes read as a signed long and are passed on as decimal
                    // text, so every reply handler works on strings.
                    long value = Marshal.ReadInt64(ptr);
                    BRIRERELThreading.Instance.DispatchOnMainThread(() =>
                    {
                        OnCommandEventCallback(e, value.ToString(), tag);
                    });
                    break;
                }
            }
        }

        /// <summary>
        /// A null callback or listener is ignored silently, and a key that is not readable throws.
        /// A listener is identified by its type name together with its callback delegate, so the
        /// same pair added twice is stored once.
        /// </summary>
        public void StartListeningOnKey(BRIRERELKeys key, object listener, Action<BRIRERELResult> callback, Boolean fetchFromCache = true)
        {
            if (callback == null || listener == null)
            {
                return;
            }
            if (!BRIRERELKeyHelper.HasAccessType(key, KeyAccessType.AccessType_Read))
            {
                throw new Exception("Listen key failed. Key " + key.GetType().Name + " can not read.");
            }

            bool firstListened = false;
            ArrayList listenerList = null;
            if (!mListenerDictionary.TryGetValue(key, out listenerList))
            {
                listenerList = new ArrayList();
                mListenerDictionary.Add(key, listenerList);
            }
            // Lists are never removed from the dictionary, so a list that StopListening emptied
            // also counts as a first listen and sends StartListening again.
            if (listenerList.Count == 0)
            {
                firstListened = true;
            }

            BRIRERELListener brireRelListener = new BRIRERELListener(listener.GetType().Name, callback);
            if (!listenerList.Contains(brireRelListener))
            {
                listenerList.Add(brireRelListener);
                Debug.Log("RM: StartListening " + key + " ListenerNum: " + listenerList.Count);
            }

            // The native side is told to start only once per key, however many listeners join
            // afterwards.
            if (firstListened)
            {
                uint keyValue = BRIRERELKeyHelper.GetKeyValueByKey(key);
                m_StartListeningEvent.ResetSubType(keyValue);
                BRIRERELUnityBridge.Instance().SendEvent(m_StartListeningEvent);
            }

            if (fetchFromCache)
            {
                // The cached value is fetched synchronously and handed only to this new callback.
                // A callback whose Target is null, such as a static method, or whose Target's
                // ToString returns "null", does not get it.
                BRIRERELResult cache = GetAvailableValueForKey(key);
                if (cache.Succeeded && callback != null
                    && callback.Target != null
                    && callback.Target.ToString() != "null")
                {
                    callback.Invoke(cache);
                }
            }
        }

        /// <summary>
        /// Matches by type name alone, so this removes every listener from any instance of the
        /// listener's class, on every key. A null listener throws at GetType.
        /// </summary>
        public void StopListening(object listener)
        {
            string listenerName = listener.GetType().Name;
            foreach (BRIRERELKeys brirerelKey in mListenerDictionary.Keys)
            {
                ArrayList listenerList = mListenerDictionary[brirerelKey];
                for (int i = 0; i < listenerList.Count; i++)
                {
                    BRIRERELListener brireRelListener = (BRIRERELListener)listenerList[i];
                    if (brireRelListener.Name == listenerName)
                    {
                        // Stepping i back after Remove keeps the loop on the element that moved
                        // down into the freed slot.
                        listenerList.Remove(brireRelListener);
                        i--;
                        Debug.Log("RM: StopListen:" + brireRelListener.Name);
                    }
                }
                // StopListening is sent for every key whose list is empty after the pass,
                // including keys that were already empty before it.
                if (listenerList.Count == 0)
                {
                    uint keyValue = BRIRERELKeyHelper.GetKeyValueByKey(brirerelKey);
                    m_StopListeningEvent.ResetSubType(keyValue);
                    BRIRERELUnityBridge.Instance().SendEvent(m_StopListeningEvent);
                }
            }
        }

        public void StopListening(BRIRERELKeys key, object listener)
        {
           
            // Removes only from the given key's list. A key that was never listened to returns
            // without sending anything.
            string listenerName = listener.GetType().Name;
            ArrayList listenerList = null;
            if (!mListenerDictionary.TryGetValue(key, out listenerList))
            {
                return;
            }
            for (int i = 0; i < listenerList.Count; i++)
            {
                BRIRERELListener brireRelListener = (BRIRERELListener)listenerList[i];
                if (brireRelListener.Name == listenerName)
                {
                    listenerList.Remove(brireRelListener);
                    i--;
                    Debug.Log("RM: StopListen2:" + brireRelListener.Name);
                }
            }

            // The stop event is sent whenever the list ends up empty, even if nothing matched this
            // listener.
            if (listenerList.Count == 0)
            {
                uint keyValue = BRIRERELKeyHelper.GetKeyValueByKey(key);
                m_StopListeningEvent.ResetSubType(keyValue);
                BRIRERELUnityBridge.Instance().SendEvent(m_StopListeningEvent);
            }
        }

        /// <summary>
        /// Holds the pending one-shot get, set and action callbacks, keyed by sequence number.
        /// </summary>
        private CallbackDictionary callbackDelegate = new CallbackDictionary();
        /// <summary>
        /// Maps each key to an ArrayList of BRIRERELListener entries.
        /// </summary>
        private Dictionary<BRIRERELKeys, ArrayList> mListenerDictionary = new Dictionary<BRIRERELKeys, ArrayList>();
        /// <summary>
        /// These event objects are reused for every call. Each call resets the subtype right before
        /// sending, so an event always carries the key of the latest call.
        /// </summary>
        private readonly BRIRERELUnityEvent m_GetEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.GetValue);
        private readonly BRIRERELUnityEvent m_GetAvalialbleEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.GetAvailableValue);
        private readonly BRIRERELUnityEvent m_SetEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.SetValue);
        private readonly BRIRERELUnityEvent m_ActionEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.PerformAction);
        private readonly BRIRERELUnityEvent m_StartListeningEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.StartListening);
        private readonly BRIRERELUnityEvent m_StopListeningEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.StopListening);

        /// <summary>
        /// Synchronous read: the bridge returns the string at once and no sequence number or
        /// callback is involved. Keys that are not readable throw.
        /// </summary>
        public BRIRERELResult GetAvailableValueForKey(BRIRERELKeys key)
        {
            if (!BRIRERELKeyHelper.HasAccessType(key, KeyAccessType.AccessType_Read))
            {
                throw new Exception("Get value failed. Key " + key.GetType().Name + " can not read.");
            }

            uint keyValue = BRIRERELKeyHelper.GetKeyValueByKey(key);

            m_GetAvalialbleEvent.ResetSubType(keyValue);
            return new BRIRERELResult(BRIRERELUnityBridge.Instance().GetStringValueWithEvent(m_GetAvalialbleEvent));
        }

        public void GetValueForKey(BRIRERELKeys key, Action<BRIRERELResult> callback)
        {
            if (!BRIRERELKeyHelper.HasAccessType(key, KeyAccessType.AccessType_Read))
            {
                throw new Exception("Get failed. Key " + key.GetType().Name + " can not read.");
            }
            uint keyValue = BRIRERELKeyHelper.GetKeyValueByKey(key);

            // The callback is stored before the event is sent, so a reply can always find it. A
            // null callback still takes a sequence number, and its reply then finds nothing to
            // invoke.
            UInt32 seq = callbackDelegate.addAction(CallbackType.Getter, callback);
            
            m_GetEvent.ResetSubType(keyValue);
            BRIRERELUnityBridge.Instance().SendEvent(m_GetEvent, IntPtr.Zero, seq);
        }

        /// <summary>
        /// The type check passes when the key's declared DataType is paramValue's own type or
        /// derives from it. For example, a BRIRERELLongParamValue passes for a key declared as
        /// BRIRERELLongParamValue.
        /// </summary>
        public void SetValueForKey(BRIRERELKeys key, BRIRERELParamValue paramValue, Action<BRIRERELResult> callback = null)
        {
            if (!BRIRERELKeyHelper.HasAccessType(key, KeyAccessType.AccessType_Write))
            {
                throw new Exception("Set Value Error. Key " + key.GetType().Name + " can not write.");
            }

            KeyPropertyAttribute keyProperty = BRIRERELKeyHelper.GetKeyProperty(key);

            if (!paramValue.GetType().IsAssignableFrom(keyProperty.DataType))
            {
                throw new Exception("Set Value Error: Parameter Type Error");
            }

            uint keyValue = BRIRERELKeyHelper.GetKeyValueByKey(key);

            UInt32 seq = callbackDelegate.addAction(CallbackType.Setter, callback);

            m_SetEvent.ResetSubType(keyValue);
            // The payload format follows paramValue.EncodeType: a string, a pointer to unmanaged
            // struct memory, or a 64-bit number.
            if (paramValue.EncodeType == BRIRERELParamValueType.String)
            {
                string value = paramValue.Encode();
                BRIRERELUnityBridge.Instance().SendEvent(m_SetEvent, value, seq);
            }
            else if (paramValue.EncodeType == BRIRERELParamValueType.Struct)
            {
                IntPtr value = paramValue.EncodeStruct();
                BRIRERELUnityBridge.Instance().SendEvent(m_SetEvent, value, seq);
                // The unmanaged buffer is freed as soon as SendEvent returns, so the struct data
                // is only valid during that call.
                Marshal.FreeHGlobal(value);
            }
            else if (paramValue.EncodeType == BRIRERELParamValueType.Number)
            {
                UInt64 value = paramValue.EncodeNumber();
                BRIRERELUnityBridge.Instance().SendEvent(m_SetEvent, value, seq);
            }
        }

        /// <summary>
        /// Wraps a raw long in the first parameter type the key's DataType accepts, checking Long,
        /// Bool, Float and String in that order. The result is always sent as its encoded string.
        /// </summary>
        public void SetValueForKey(BRIRERELKeys key, long value, Action<BRIRERELResult> callback = null)
        {
            if (!BRIRERELKeyHelper.HasAccessType(key, KeyAccessType.AccessType_Write))
            {
                throw new Exception("Set Value Error: Key " + key.GetType().Name + " can not write.");
            }

            uint keyValue = BRIRERELKeyHelper.GetKeyValueByKey(key);

            UInt32 seq = callbackDelegate.addAction(CallbackType.Setter, callback);

            KeyPropertyAttribute keyProperty = BRIRERELKeyHelper.GetKeyProperty(key);

            BRIRERELParamValue paramValue;
            if (keyProperty.DataType.IsAssignableFrom(typeof(BRIRERELLongParamValue)))
            {
                paramValue = new BRIRERELLongParamValue(value);
            }
            else if (keyProperty.DataType.IsAssignableFrom(typeof(BRIRERELBoolParamValue)))
            {
                // For bool keys any positive value means true. For example, 5 gives true, while 0
                // and -1 give false.
                paramValue = new BRIRERELBoolParamValue(value > 0);
            }
            else if (keyProperty.DataType.IsAssignableFrom(typeof(BRIRERELFloatParamValue)))
            {
                paramValue = new BRIRERELFloatParamValue(value);
            }
            else if (keyProperty.DataType.IsAssignableFrom(typeof(BRIRERELStringParamValue)))
            {
                paramValue = new BRIRERELStringParamValue(value.ToString());
            }
            else
            {
                throw new Exception("Set Value Error: Parameter Type Error");
            }

            string valueStr = paramValue.Encode();

            m_SetEvent.ResetSubType(keyValue);
            BRIRERELUnityBridge.Instance().SendEvent(m_SetEvent, valueStr, seq);
        }

        /// <summary>
        /// Sends the action with no payload (IntPtr.Zero). Its reply goes to the setter table
        /// because the callback is registered as Setter.
        /// </summary>
        public void performAction(BRIRERELKeys key, Action<BRIRERELResult> callback = null)
        {
            if (!BRIRERELKeyHelper.HasAccessType(key, KeyAccessType.AccessType_Action))
            {
                throw new Exception("Perform action failed. Key has no access type of AccessType_Action");
            }

            UInt32 seq = callbackDelegate.addAction(CallbackType.Setter, callback);

            uint keyValue = BRIRERELKeyHelper.GetKeyValueByKey(key);

            m_ActionEvent.ResetSubType(keyValue);
            BRIRERELUnityBridge.Instance().SendEvent(m_ActionEvent, IntPtr.Zero, seq);
        }

        /// <summary>
        /// An action with a value and no callback. It is generic so that a bare null argument still
        /// binds to the callback overload above.
        /// </summary>
        public void performAction<T>(BRIRERELKeys key, T paramValue) where T : BRIRERELParamValue
        {
            performAction(key, paramValue, null);
        }

        /// <summary>
        /// This overload does no access check of its own; the long overload checks before it
        /// forwards here. It registers the callback and resets the subtype before the type check,
        /// which throws when the key's DataType is not paramValue's type or derived from it.
        /// </summary>
        public void performAction(BRIRERELKeys key, BRIRERELParamValue paramValue, Action<BRIRERELResult> callback)
        {
            UInt32 seq = callbackDelegate.addAction(CallbackType.Setter, callback);

            uint keyValue = BRIRERELKeyHelper.GetKeyValueByKey(key);
            m_ActionEvent.ResetSubType(keyValue);

            KeyPropertyAttribute keyProperty = BRIRERELKeyHelper.GetKeyProperty(key);
            if (!paramValue.GetType().IsAssignableFrom(keyProperty.DataType))
            {
                throw new Exception("Perform Action Error: Parameter Type Error");
            }

            if (paramValue.EncodeType == BRIRERELParamValueType.String)
            {
                string value = string.Empty;
                if (paramValue != null)
                {
                    value = paramValue.Encode();
                }
                BRIRERELUnityBridge.Instance().SendEvent(m_ActionEvent, value, seq);
            }
            else if (paramValue.EncodeType == BRIRERELParamValueType.Struct)
            {
                IntPtr value = IntPtr.Zero;
                if (paramValue != null)
                {
                    value = paramValue.EncodeStruct();
                }
                BRIRERELUnityBridge.Instance().SendEvent(m_ActionEvent, value, seq);
                // As in SetValueForKey, the struct memory is released right after the send.
                Marshal.FreeHGlobal(value);
            }
            else
            {
                // Every EncodeType other than String and Struct is sent through this number path.
                UInt64 value = 0;
                if (paramValue != null)
                {
                    value = paramValue.EncodeNumber();
                }
                BRIRERELUnityBridge.Instance().SendEvent(m_ActionEvent, value, seq);
            }
        }

        /// <summary>
        /// Checks the action access type, wraps the long the same way SetValueForKey does, and then
        /// uses the typed overload.
        /// </summary>
        public void performAction(BRIRERELKeys key, long value, Action<BRIRERELResult> callback = null)
        {
            if (!BRIRERELKeyHelper.HasAccessType(key, KeyAccessType.AccessType_Action))
            {
                throw new Exception("Perform action failed. Key has no access type of AccessType_Action");
            }

            KeyPropertyAttribute keyProperty = BRIRERELKeyHelper.GetKeyProperty(key);

            BRIRERELParamValue paramValue;
            if (keyProperty.DataType.IsAssignableFrom(typeof(BRIRERELLongParamValue)))
            {
                paramValue = new BRIRERELLongParamValue(value);
            }
            else if (keyProperty.DataType.IsAssignableFrom(typeof(BRIRERELBoolParamValue)))
            {
                paramValue = new BRIRERELBoolParamValue(value > 0);
            }
            else if (keyProperty.DataType.IsAssignableFrom(typeof(BRIRERELFloatParamValue)))
            {
                paramValue = new BRIRERELFloatParamValue(value);
            }
            else if (keyProperty.DataType.IsAssignableFrom(typeof(BRIRERELStringParamValue)))
            {
                paramValue = new BRIRERELStringParamValue(value.ToString());
            }
            else
            {
                throw new Exception("Set Value Error: Parameter Type Error");
            }

            performAction(key, paramValue, callback);
        }

        //Perform a action without a callback.
        public void directSendValue(BRIRERELKeys key, UInt64 value)
        {
            // Sequence 0 is never returned by addAction, because its counter is incremented before
            // use, so a reply to this send matches no stored callback. No access check is made.
            uint keyValue = BRIRERELKeyHelper.GetKeyValueByKey(key);
            m_ActionEvent.ResetSubType(keyValue);
            BRIRERELUnityBridge.Instance().SendEvent(m_ActionEvent, value, 0);
        }

        private void OnCommandEventCallback(BRIRERELUnityEvent e, string value, UInt64 tag)
        {
            // SetValue and PerformAction replies share one handler because both kinds of call
            // register their callbacks under CallbackType.Setter.
            switch (e.Type)
            {
                case BRIRERELUnityEventType.GetValue:
                    {
                        OnGetValueCallback(value, tag);
                        break;
                    }
                case BRIRERELUnityEventType.SetValue:
                case BRIRERELUnityEventType.PerformAction:
                    {
                        OnSetValueCallback(value, tag);
                        break;
                    }
                case BRIRERELUnityEventType.StartListening:
                    {
                        OnListeningUpdates(value, tag);
                        break;
                    }
            }
        }

        /// <summary>
        /// The callback is found by the SequenceNumber parsed from the reply, but removed by the
        /// low 32 bits of the tag. Removing it after invoking means each one-shot callback runs at
        /// most once.
        /// </summary>
        private void OnGetValueCallback(string value, UInt64 tag)
        {
            BRIRERELResult param = new BRIRERELResult(value);
            callbackDelegate.invoke(CallbackType.Getter, param);
            callbackDelegate.removeAction(CallbackType.Getter, (UInt32)tag);
        }

        private void OnSetValueCallback(string value, UInt64 tag)
        {
            BRIRERELResult param = new BRIRERELResult(value);
            callbackDelegate.invoke(CallbackType.Setter, param);
            callbackDelegate.removeAction(CallbackType.Setter, (UInt32)tag);
        }

        /// <summary>
        /// Empty updates are ignored. Others are parsed and sent to every listener of the key named
        /// in the result.
        /// </summary>
        private void OnListeningUpdates(string value, UInt64 tag)
        {
            if (String.IsNullOrEmpty(value))
            {
                return;
            }
            BRIRERELResult param = new BRIRERELResult(value);
            callbackListening(param);
        }

        private void callbackListening(BRIRERELResult param)
        {
            ArrayList listenerList = null;
            // Updates for keys with no entry are only logged. Listeners are called in the order
            // they were added.
            if (!mListenerDictionary.TryGetValue(param.Key, out listenerList))
            {
                Debug.Log("RM: callbackListening " + param.Key + " Not Found!");
                return;
            }
            
            for (int i = 0; i < listenerList.Count; i++)
            {
                BRIRERELListener listener = (BRIRERELListener)listenerList[i];
                listener.Callback.Invoke(param);
            }
        }

        /// <summary>
        /// Two listeners are equal when their type name and callback delegate match, which is what
        /// lets ArrayList.Contains skip duplicates in StartListeningOnKey.
        /// </summary>
        private class BRIRERELListener : object
        {
            public string Name { get; set; }
            public Action<BRIRERELResult> Callback { get; set; }
            public BRIRERELListener(string name, Action<BRIRERELResult> callback)
            {
                Name = name;
                Callback = callback;
            }
            public override int GetHashCode()
            {
                // XOR is skipped when both hashes are equal, because it would give 0. For example,
                // with Name hash 7 and Callback hash 7 the result stays 7 and does not become 0.
                int hash = Name.GetHashCode();
                if (hash != Callback.GetHashCode())
                {
                    hash = hash ^ Callback.GetHashCode();
                }

                return hash;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                // The cast throws if obj is not a BRIRERELListener.
                BRIRERELListener otherListener = (BRIRERELListener)obj;
                if (otherListener.Name == Name && otherListener.Callback == Callback)
                {
                    return true;
                }

                // Falls back to reference equality when name or callback differ.
                return base.Equals(obj);
            }
        }

        /// <summary>
        /// Each value is used as an index into CallbackDictionary's table list and counters: Getter
        /// 0, Setter 1.
        /// </summary>
        private enum CallbackType
        {
            Getter = 0,
            Setter = 1,
        }

        /// <summary>
        /// Keeps one sequence-number-to-delegate table per callback type, each with its own
        /// counter. Getter and setter numbers are independent, so getter 1 and setter 1 can be
        /// pending at the same time.
        /// </summary>
        private class CallbackDictionary
        {
            private List<Dictionary<UInt32, Delegate>> mlist = new List<Dictionary<uint, Delegate>>();

            private UInt32[] DicCount = new UInt32[3];
            
            public CallbackDictionary()
            {
                for (int i = 0; i < 3; i++)
                {
                    Dictionary<UInt32, Delegate> dic = new Dictionary<uint, Delegate>();
                    mlist.Add(dic);
                    DicCount[i] = 0;
                }
            }

            /// <summary>
            /// The counter is incremented before use, so the first call for a type returns 1, then
            /// 2, 3 and so on; the UInt32 wraps after its maximum. A null action still takes a
            /// number but stores nothing.
            /// </summary>
            public UInt32 addAction(CallbackType type, Delegate action)
            {
                DicCount[(UInt32)type]++;
                
                if (action != null)
                {
                    mlist[(int)type][DicCount[(UInt32)type]] = action;
                }
                return DicCount[(UInt32)type];
            }

            /// <summary>
            /// Stores under a sequence number chosen by the caller and leaves the counter
            /// unchanged. A null action is ignored.
            /// </summary>
            public void addAction(CallbackType type, UInt32 seq, Delegate action)
            {
                if (action == null)
                {
                    return;
                }
                mlist[(int)type][seq] = action;
            }

            public void removeAction(CallbackType type, UInt32 seq)
            {
                // Removing a sequence number that is not stored does nothing.
                if (mlist[(int)type].ContainsKey(seq))
                {
                    mlist[(int)type].Remove(seq);
                }
            }

            public void invoke(CallbackType type, BRIRERELResult param)
            {
                Delegate _d = null;
                if (mlist[(int)type].TryGetValue(param.SequenceNumber, out _d))
                {
                    // A stored delegate that is not an Action<BRIRERELResult> is skipped silently.
                    Action<BRIRERELResult> _action = _d as Action<BRIRERELResult>;
                    if (_action != null)
                    {
                        _action(param);
                    }
                }
            }

            /// <summary>
            /// Drops all pending callbacks and resets the counters, so sequence numbers start again
            /// at 1.
            /// </summary>
            public void clear()
            {
                for (int i = 0; i < 3; i++)
                {
                    DicCount[i] = 0;
                    mlist[i].Clear();
                }
            }
        }
    }
}
