using UnityEngine;

using UI;

using BRIREREL.EventDispatcher;
using BRIREREL.GameData;
using BRIREREL.GameData.Response;
using BRIREREL.GameData.EventCode;

using Robomaster.Scene;
using Robomaster.Robot.Singleton;
using ProtocolStructures;
using ProtocolStructures.Common;
using Robomaster.Robot;

using Robomaster.Communication;
using Robomaster.UI.Component;
using Module.Battle;

namespace Module.InnerTools.View
{
    /// <summary>
    /// Mode values 0 to 2; "many" sits between a single shot and continuous fire.
    /// </summary>
    enum GunFireMode
    {
        single = 0,
        many = 1,
        continuous = 2

    }
}
