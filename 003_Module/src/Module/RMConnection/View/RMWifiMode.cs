/*
 * AP is 0, SDR 1 and Station 2; None is 4, so 3 names no mode.
 */
using UnityEngine;



using Module.RMConnection;

namespace Module.RMConnection.View
{
    public enum RMWifiMode
    {
        AP,
        SDR,
        Station,
        None = 4
    }
}
