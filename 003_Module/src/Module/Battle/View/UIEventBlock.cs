/*
 * Debounces button events with a static flag: EventBlock sets it and a ClockMachine timer clears
 * it after clock seconds, optionally showing the waiting indicator meanwhile.
 */
using Base.TOOL;
using COMMON;
using UnityEngine;

namespace Module.Battle.View
{
    class UIEventBlock
    {
        //按钮事件阻塞
        public static bool mIsEventBlock = false;
        public static bool EventBlock(bool wiat = false, float clock = 0.5f)
        {
            if (!mIsEventBlock)
            {
                mIsEventBlock = true;
                if (wiat)
                    Waitting.ShowWaitting();
                Singleton<ClockMachine>.It.CreateClock(clock, () =>
                {
                    mIsEventBlock = false;
                    if (wiat)
                        Waitting.CloseWitting();

                });
            }

            // Returns true both when this call starts a block and when a block is already active.
            return mIsEventBlock;
        }
    }
}
