using UnityEngine;

using Robomaster.GameLogic;
using Robomaster.Networking;
using Robomaster.Scene;

using BRIREREL.EventDispatcher;
using BRIREREL.GameData;
using BRIREREL.GameData.EventCode;
using Social;

using Module.RMConnection;
using Communication.ProtocolMessage;
using Communication.ProtocolMessageSet;
using ProtocolStructures;
using ProtocolStructures.Common;

namespace Module.RMConnection.View
{
    /// <summary>
    /// AP, SDR and Station are 0 to 2; None is 4, leaving 3 unused.
    /// </summary>
    public enum RMWifiMode
    {
        AP,
        SDR,
        Station,
        None = 4
    }
}
