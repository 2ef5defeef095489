/*
 * Names numbered key-chain slots 0 through 16, then gives several of them second names that share
 * the same number. Because an alias and its slot are one value, a switch on this enum can use only
 * one of them per case label, and ToString on such a value may return either name.
 */
using BRIREREL.Robot.Service.Internal;


namespace BRIREREL.Robot.Service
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

        BRIRERELAnalyticsEncryptKey = 9,

        BRIRERELMasterBoardEncryptKeyForDebug = 10,

        BRIRERELMasterBoardEncryptKeyForRelease = 11,

        BRIRERELLogSystemEncryptKey = 12,

        BRIRERELLogSystemEncryptVector = 13,

        BRIRERELBattleSystemConfigEncryptKey = 14,

        BRIRERELPushSecretForDebug = 15,

        BRIRERELPushSecretForRelease = 16,

        // Other spellings of the slots above that the app's parts use.
        DJIKEYChainIndexUserCenterUatAppSecretKey = DJIUCSecretKeyForDebug,
        DJIKEYChainIndexUserCenterAppSecretKey = DJIUCSecretKeyForRelease,
        DJIKEYChainIndexUserCenterAppSecretVector = DJIUCParamEncryptVector,
        WiFiAlliance = BRIRERELGamePadActivateSignatureKey,
        DspEncryptKey = BRIRERELDspEncryptKey,
        DspEncryptVector = BRIRERELDspEncryptVector,
        /// <summary>
        /// kJUdpProtocol and DspEncryptKey both equal slot 5, so a lookup through either name reads
        /// the same entry, and renumbering BRIRERELDspEncryptKey moves all three.
        /// </summary>
        kJUdpProtocol = BRIRERELDspEncryptKey,
        kJUdpProtocol_Vector = BRIRERELDspEncryptVector,
        URLLogin = BRIRERELBulletinSignatureKey,
        BRIRERELDevice_Agreement = BRIRERELBulletinSecretID,
        BRIRERELAnalyticsEncodeKey = BRIRERELAnalyticsEncryptKey,
        INDEX_MASTERY_TRACKING_DEBUG = BRIRERELMasterBoardEncryptKeyForDebug,
        INDEX_MASTERY_TRACKING = BRIRERELMasterBoardEncryptKeyForRelease
    }
}
