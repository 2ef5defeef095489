/*
 * Names forty-five secret slots by integer index, from DJIUCSecretKeyForDebug at 0 to
 * BRIRERELPopupNotificationSNKey at 44.
 */
namespace Base.AppService
{
    /// <summary>
    /// Members are indexes, not keys, and each value is its position counted from 0.
    /// BRIRERELAnalyticsEncodeKey is 36 and BRIRERELPopupNotificationSNKey is 44. Inserting or
    /// reordering members changes every later index, so add new entries at the end.
    /// </summary>
    public enum Enum_BRIRERELWhiteBoxKeyChainInfoIndex
    {
        DJIUCSecretKeyForDebug = 0,
        DJIUCSecretKeyForRelease,
        DJIUCParamEncryptVector,
        LoginSecretKey,
        BRIRERELScriptCakeForInternalJS,
        BRIRERELBugFeedbackEncryptKey,
        BRIRERELCakeSymmetricKey,
        BRIRERELDynamicServerLoadKey,
        /// <summary>
        /// Signature key slots 8 to 10 are versioned V2, V3 and V4 by name; a new version belongs
        /// at the end rather than beside them, so later indexes keep their values.
        /// </summary>
        BRIRERELActivateSignatureKeyV2Index,
        BRIRERELActivateSignatureKeyV3Index,
        BRIRERELDeActiveSignatureKeyV4Index,
        BRIRERELCareApiKeyIndex,
        DJIGEOFenceSignatureKey,
        BRIRERELFlightRecorderKey1,
        BRIRERELFlightRecorderKey2,
        BRIRERELFlightRecordMD5Suffix,
        BRIRERELFlightRecordGoggleSignature,
        BRIRERELRealNameDebugKey,
        BRIRERELRealNameReleaseKey,
        DJICABRealNameGatewaySignatureKey,
        DJICABFactoryIDDebugKey,
        DJICABFactoryIDKey,
        BRIRERELCommonProtocolSignatureKey,
        BRIRERELCommonProtocolSignatureKeyGO3,
        BRIRERELPopupNotifySignaturKey,
        BRIRERELTrustCertificateHash,
        DJISDKURLRequestKey,
        BRIRERELFlySafeCircleTFRPublicKey,
        BRIRERELFlySafeCircleDBSecretKey,
        BRIRERELDefaultAESKey,
        BRIRERELWarrantyAPIKeyDebug,
        BRIRERELWarrantyAPIKeyRelease,
        BRIRERELAirmapKey,
        BRIRERELAirmapSignatureKey,
        DJINFZSignatureKey,
        BRIRERELUserBehaviorEventAESKey,
        /// <summary>
        /// Worked count: 36 members come before this one, at indexes 0 to 35, which gives it index
        /// 36.
        /// </summary>
        BRIRERELAnalyticsEncodeKey,
        BRIRERELSupervisorCountryCodeWithIPAppKey,
        BRIRERELSupervisorPushAppKey,
        BRIRERELSupervisorDebugAppKey,
        BRIRERELSupervisorAppKey,
        BRIRERELAppForceUpdateSignKey,
        BRIRERELAreaCodeSignedDataPublicKey,
        BRIRERELKeyGenerateKeyIndex,
        /// <summary>
        /// Last slot at 44, so the enum holds 45 members and the next addition takes 45.
        /// </summary>
        BRIRERELPopupNotificationSNKey,
    }
}
