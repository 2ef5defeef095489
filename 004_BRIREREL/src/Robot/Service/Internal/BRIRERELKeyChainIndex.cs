/*
 * Holds a shorter key-chain slot enum, numbered 0 to 8, in the Internal namespace. It is a
 * separate type from the outer enum of the same name, so converting between them needs a cast.
 */
using UnityEngine;
using BRIREREL;


using UInt16 = System.UInt16;
using UInt8 = System.Byte;


namespace BRIREREL.Robot.Service.Internal
{
    public enum BRIRERELKeyChainIndex
    {
        DJIUCSecretKeyForDebug = 0,

        DJIUCSecretKeyForRelease = 1,

        DJIUCParamEncryptVector = 2,

        BRIRERELRobotActivateSignatureKey = 3,

        BRIRERELGamePadActivateSignatureKey = 4,

        BRIRERELDspEncryptKey = 5,

        BRIRERELDspEncryptVector = 6,

        BRIRERELBulletinSignatureKey = 7,

        BRIRERELBulletinSecretID = 8,

        // Another spelling of a slot above that the app's parts use.
        BRIRERELKeyChainIndex_HTTP_Access = BRIRERELRobotActivateSignatureKey
    }
}
