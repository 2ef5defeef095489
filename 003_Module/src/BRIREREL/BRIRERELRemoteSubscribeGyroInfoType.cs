/*
 * Internal choice of gyro data to subscribe to: Rotation 0, Attidude 1.
 */
using UnityEngine;

namespace BRIREREL
{
    internal enum BRIRERELRemoteSubscribeGyroInfoType
    {
        Rotation = 0,
        Attidude,
    }
}
