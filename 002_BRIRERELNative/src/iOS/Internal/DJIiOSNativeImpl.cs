/*
 * Declares the iOS native functions, bound through "__Internal" to code linked into the app
 * binary, plus the enums that cross that boundary as ints. Enum values travel as declaration
 * indexes, so member order here is part of the contract with native code, and inserting or
 * reordering members shifts every later number.
 */
using System.Runtime.InteropServices;

namespace BRIREREL.Native.iOS.Internal
{
    public class DJIiOSNativeImpl
    {
        /// <summary>
        /// String returns use default marshaling, which copies the native text into a managed
        /// string.
        /// </summary>
        [DllImport ("__Internal")]
        public static extern string GetWiFiSSID();
        
        [DllImport ("__Internal")]
        public static extern string GetWiFiBSSID();

        [DllImport ("__Internal")]
        public static extern void SetWiFiChangedCallback(DJIiOSNativeCallback callback);
        
        [DllImport ("__Internal")]
        public static extern void SetAppStatusChangedCallback(DJIiOSNativeCallback callback);
        
        [DllImport ("__Internal")]
        public static extern void SetRecvDSPCallback(DJIiOSNativeCallback callback);

        [DllImport("__Internal")]
        public static extern string GetBuildVersion();

        [DllImport("__Internal")]
        public static extern void PlaySystemSound(int systemSoundId);

        [DllImport("__Internal")]
        public static extern string GetCountryCode();
        
        [DllImport("__Internal")]
        public static extern string GetCountryName();

        [DllImport("__Internal")]
        public static extern string GetBrand();

        [DllImport("__Internal")]
        public static extern int GetNotchHeight();

        [DllImport("__Internal")]
        public static extern int GetBrightness();
        
        /// <summary>
        /// Takes a float, while the managed wrapper passes an int that converts implicitly.
        /// </summary>
        [DllImport("__Internal")]
        public static extern void SetBrightness(float brightness);

        [DllImport("__Internal")]
        public static extern void OpenSettingsView();

        [DllImport("__Internal")]
        public static extern bool GetLocationServiceEnabled();

        [DllImport("__Internal")]
        public static extern int GetServiceAuthorizationStatus(int service);

        /// <summary>
        /// The callback status comes back through the authorization handler as a
        /// ServiceAuthorizationStatus index.
        /// </summary>
        [DllImport("__Internal")]
        public static extern void RequestServiceAuthorization(int service, DJIiOSNativeCallback callback);

        [DllImport("__Internal")]
        public static extern void ShareFile(string filepath, DJIiOSNativeCallback callback);

        /// <summary>
        /// Uses its own delegate type because samples arrive as three floats, not as a status and a
        /// message.
        /// </summary>
        [DllImport("__Internal")]
        public static extern void StartAccelerometerUpdates(DJIiOSNativeAccelerometerUpdateCallback callback);

        [DllImport("__Internal")]
        public static extern void StopAccelerometerUpdates();

        /// <summary>
        /// The stop and dispose paths call this with null.
        /// </summary>
        [DllImport("__Internal")]
        public static extern void SetScreenshotCallback(DJIiOSNativeCallback callback);
    }
    
    /// <summary>
    /// Decoded from the native status in the app-status handler: 0 Active, 1 InActive, 2
    /// Background.
    /// </summary>
    public enum AppStatus {
        Active,
        InActive,
        Background
    }
    
    /// <summary>
    /// Sent as its index by PlaySystemSound; Vibrate is 0, and MailSwish, the last member, is 76.
    /// </summary>
    public enum DJIiOSSystemSound {
        Vibrate,
		NewMail,
		MailSent,
		VoiceMail,
		ReceiveMessage,
		SendMessage,
		CalendarAlert,
		LowPower,
		SmsReceivedVibrate1,
		SmsReceived1,
		SmsReceived2,
		SmsReceived3,
		SmsReceived4,
		SmsReceived5,
		SmsReceived6,
		SmsReceived7,
		SmsReceived8,
		SmsReceived9,
		SmsReceived10,
		SmsReceived11,
		SmsReceived12,
		SmsReceived13,
		AnticipateRingtone,
		BloomRingtone,
		CalypsoRingtone,
		ChooChooRingtone,
		DescentRingtone,
		FanfareRingtone,
		LadderRingtone,
		MinuetRingtone,
		NewsFlashRingtone,
		NoirRingtone,
		QuadraPhonicRingtone,
		SherwoodForestRingtone,
		SpellRingtone,
		SuspenseRingtone,
		TelegraphRingtone,
		ToneTrainRingtone,
		TweetnetRingtone,
		WelcomeRingtone,
		ScifiRingtone,
		TokyoRingtone,
		VintageMusicBoxRingtone,
		BalladicGuitarRingtone,
		RetroRingtone,
		ArpegiatorRingtone,
		Tock1,
		Tick1,
		USToneDtmf0,
		USToneDtmf1,
		USToneDtmf2,
		USToneDtmf3,
		USToneDtmf4,
		USToneDtmf5,
		USToneDtmf6,
		USToneDtmf7,
		USToneDtmf8,
		USToneDtmf9,
		USToneDtmfStar,
		USToneDtmfDash,
		USToneRingback,
		USTonebusy,
		SystemSoundVibrateAlt,
		AdjustVolumePlus,
		AdjustVolumeMinus,
		KbdVanish,
		HapticPop,
		HapticPeek,
		UnlockLocked,
		UnlockUnlocked,
		UnlockFailVoicegetnavcmderror,
		UnlockFailmute,
		NewSmsNotification,
		SmsPop,
		SmsSwish,
		MailPop,
		MailSwish,
    }
    
    /// <summary>
    /// Passed as an int to the status query and the authorization request: Camera is 0 through
    /// LocalNetwork at 7.
    /// </summary>
    public enum Service {
        Camera,
        ScreenSafe,
        Record,
        Location,
        Notification,
        PhotoLibrary,
        PhotoLibraryAdd,
        LocalNetwork
    }
    
    /// <summary>
    /// Read back from native ints in both the status query and the authorization callback, from
    /// Ready at 0 to Restricted at 4.
    /// </summary>
    public enum ServiceAuthorizationStatus {
        Ready,
        Authorized,
        Authorizing,
        Denied,
        Restricted
    }
}
