/*
 * Passes the x, y and z of each native accelerometer sample to every subscribed callback; with no
 * subscribers the sample is dropped.
 */
using System;
using AOT;

namespace BRIREREL.Native.iOS.Internal
{
    public static class BRIRERELAccelerometerUpdateHandler
    {
        public static Action<float, float, float> Handler;
        [MonoPInvokeCallback(typeof(DJIiOSNativeAccelerometerUpdateCallback))]
        public static void OnAccelerometerUpdates(float x, float y, float z)
        {
            Handler?.Invoke(x, y, z);
        }
    }
}
