/*
 * Packs an event type and subtype into the 64-bit code exchanged with the native bridge. The type
 * sits in the high 32 bits and the subtype in the low 32. The code constructor reverses this
 * packing, and Reset lets one instance be reused across several sends.
 */
using System;
using UnityEngine;
namespace BRIREREL.Robot.Service.Internal
{
    public class BRIRERELUnityEvent
    {
        public BRIRERELUnityEventType Type { get; private set; }
        public UInt32 SubType { get; private set; }

        /// <summary>
        /// For example, type value 2 with subtype 5 gives 0x0000000200000005.
        /// </summary>
        public UInt64 GetCode()
        {
            return ((UInt64)Type << 32) | SubType;
        }


        /// <summary>
        /// Defaults to SetValue with subtype 0; callers usually Reset it before sending.
        /// </summary>
        public BRIRERELUnityEvent()
        {
            Type = BRIRERELUnityEventType.SetValue;
            SubType = 0;
        }

        /// <summary>
        /// Splits a native code back into its type (high half) and subtype (low half).
        /// </summary>
        public BRIRERELUnityEvent(UInt64 code)
        {
            Type = (BRIRERELUnityEventType)(code >> 32);
            SubType = (UInt32)(code & 0xffffffff);
        }

        public BRIRERELUnityEvent(BRIRERELUnityEventType type, UInt32 subType)
        {
            Type = type;
            SubType = subType;
        }

        public BRIRERELUnityEvent(BRIRERELUnityEventType type)
        {
            Type = type;
            SubType = 0;
        }

        public void Reset(BRIRERELUnityEventType type, UInt32 subType)
        {
            Type = type;
            SubType = subType;
        }

        public void ResetSubType(UInt32 subType)
        {
            this.SubType = subType;
        }
    }
}
