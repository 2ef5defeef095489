/*
 * Picks which robot address the native link should use by listening for UDP broadcasts from robots
 * and checking each robot's app id and MAC against a stored pairing. Init must run first: it loads
 * the saved interface type, wired SSID and device id, then Start creates the coroutine host,
 * follows the air-link connection key, applies the current SSID, follows Wi-Fi SSID changes and
 * starts the UDP listener. Each valid broadcast can call ResetConnection, which sends stop, host,
 * port and start commands through the native bridge. The paired device id is the active SSID
 * followed by the robot MAC, kept in player prefs. A second class packs Wi-Fi credentials and the
 * app id into an encrypted Base64 string for a QR code.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service.Internal;
using ValnoRex;

namespace BRIREREL.Robot.Service
{
    public class BRIRERELConnectionController
    {
        /// <summary>
        /// Port used to build the UDP listener in Start; ReStartUDP overwrites it before restarting
        /// the listener on the new port.
        /// </summary>
        public int             mRM_UDP_SERVER_PORT = 45678;

        /// <summary>
        /// Fallback address used as mDefaultIP in wireless mode; in Ethernet mode the fallback is
        /// an empty string instead.
        /// </summary>
        public static readonly string kRobotDefaultIP = "192.168.2.1";

        /// <summary>
        /// Player-prefs key for the stored paired device id, which is the SSID followed by the MAC.
        /// </summary>
        private static readonly string kRobotID = "RM_CONNECTED_DEVICE_ID_KEY";

        private static readonly string kWireConnectSSID = "kWireConnectSSID";

        private static readonly string kNetworkInterfaceType = "kNetworkInterfaceType";

        /// <summary>
        /// Address the native connection was last pointed at. Init sets it to empty, so in Ethernet
        /// mode (empty default) the first SSID change does not restart the link.
        /// </summary>
        private string          mConnectingIP;
        /// <summary>
        /// MAC of the robot being switched to; OnDeviceConnectionChanged turns it into the stored
        /// device id once the link reports connected, then sets it back to null.
        /// </summary>
        private string          mConnectingMac;
        /// <summary>
        /// Stored pairing (SSID followed by MAC); null means nothing is paired.
        /// </summary>
        private string          mConnectedDeviceID;
        /// <summary>
        /// SSID of the active interface, chosen by NetworkInterfaceType. Because it is part of the
        /// device id, the same robot seen on another network does not match the stored pairing.
        /// </summary>
        private string          mCurrentSSID;
        private string          mWiFiSSID;
        private string          mWireSSID;

        /// <summary>
        /// Address used when no paired robot is known; set by the NetworkInterfaceType setter.
        /// </summary>
        private string          mDefaultIP = kRobotDefaultIP;

        /// <summary>
        /// Last value reported on the air-link connection key; it decides which branch
        /// OnRecvBroadcastMessage takes for non-pairing broadcasts.
        /// </summary>
        private bool            mDeviceConnected;

        /// <summary>
        /// Consecutive UDP errors; any NoError report resets it to zero.
        /// </summary>
        private int             mUDPErrorCount;

        /// <summary>
        /// This app's id, compared with the id inside each broadcast and sent back as the pairing
        /// ACK.
        /// </summary>
        public ulong            AppID { get; set; }

        private DJIUDPServer    mUDPServer;

        private BRIRERELNetworkInterfaceType mNetworkInterfaceType;

        private BRIREREL.Base.Service.INetwork mBRIRERELNetworkManager;

        /// <summary>
        /// Created in Start. ReStartUDP and the error-restart path start coroutines on it, so they
        /// need Init to have run.
        /// </summary>
        private CoroutineTool   mCoroutineTool;

        // broadcast message list, key ssid
        private Dictionary<string, BRIRERELRobotBroadcastMessage> mBroadcastMessages = new Dictionary<string, BRIRERELRobotBroadcastMessage>();

        /// <summary>
        /// Raised only by ResetConnection when the target address actually changes, not when
        /// OnSSIDChanged falls back to the default address.
        /// </summary>
        public event Action<string> OnConnectIPChanged;

        /// <summary>
        /// Raised only when UDPServerError flips, which needs at least ten errors counted first.
        /// </summary>
        public event Action<bool> OnUDPServerError;

        /// <summary>
        /// Receives the live dictionary instance, not a copy, right after it has been cleared on an
        /// SSID change.
        /// </summary>
        public Action<Dictionary<string, BRIRERELRobotBroadcastMessage>> OnBroadcastMessageChanged;

        public bool UDPServerError { get; private set; }

        /// <summary>
        /// Raised with the robot's IP after the ACK is sent for a pairing broadcast from this app
        /// while already connected to that IP.
        /// </summary>
        public event Action<string> OnPairCompleted;

        public string CurrentSSID { get => mCurrentSSID; }

        public string CurrentConnectIP { get => mConnectingIP; }

        /// <summary>
        /// Setting this persists the value and, in Ethernet mode, makes it the current SSID.
        /// </summary>
        public string WireSSID { get => mWireSSID; set => OnWireSSIDChanged(value); }

        /// <summary>
        /// Setting this persists the type and chooses the default address, but leaves the current
        /// SSID and the connection unchanged.
        /// </summary>
        public BRIRERELNetworkInterfaceType NetworkInterfaceType { get => mNetworkInterfaceType; set => OnNetworkInterfaceTypeChanged(value); }
        /// <summary>
        /// Must be called once before anything else. The interface type is assigned first so that
        /// mDefaultIP is already correct when Start compares against it.
        /// </summary>
        public void Init(BRIREREL.Base.Service.INetwork pNetwork)
        {
            mBRIRERELNetworkManager = pNetwork;
            UDPServerError = false;
            // Defaults to Ethernet when nothing is stored. Assigning through the property writes
            // the value back to prefs.
            NetworkInterfaceType = (BRIRERELNetworkInterfaceType)BRIRERELPlayerPrefs.GetInt(kNetworkInterfaceType, (int)BRIRERELNetworkInterfaceType.Ethernet);
            AppID = BRIRERELHelper.GetAppID();
            mConnectedDeviceID = BRIRERELPlayerPrefs.GetString(kRobotID);
            mConnectingIP = string.Empty;
            mWireSSID = BRIRERELPlayerPrefs.GetString(kWireConnectSSID);
            mWiFiSSID = mBRIRERELNetworkManager.SSID;

            UnityEngine.Debug.Log($"[RDK] Conn: Init AppID: {AppID}\tDeviceID: {mConnectedDeviceID}\tWireSSID: {mWireSSID}\tWiFiSSID: {mWiFiSSID}\tNetworkType: {NetworkInterfaceType}");

           
            Start();
        }

        /// <summary>
        /// Order matters here: the initial SSID is applied before the UDP listener starts, so
        /// broadcasts are only handled once the current SSID and default address are in place.
        /// </summary>
        private void Start()
        {
            mCoroutineTool = CoroutineTool.CreateCoroutineTool(nameof(BRIRERELConnectionController));
            mCoroutineTool.StartCoroutine(CheckBroadcastMessageTimeout());
            // Only successful results update mDeviceConnected; failed reads are ignored.
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELAirLinkConnection, this, (result) =>
            {
                if (result.Succeeded)
                {
                    OnDeviceConnectionChanged(result.Value.BoolValue);
                }
            }, true);
            // 监听wifi切换
            if (NetworkInterfaceType == BRIRERELNetworkInterfaceType.Ethernet)
            {
                // Ethernet mode uses the stored wired SSID, because the network manager reports
                // only the Wi-Fi SSID.
                OnSSIDChanged(mWireSSID);
            }
            else
            {
                OnSSIDChanged(mWiFiSSID);
            }
            // Later Wi-Fi changes arrive here; OnWiFiSSIDChanged acts on them only in wireless
            // mode.
            mBRIRERELNetworkManager.OnSSIDChanged += OnWiFiSSIDChanged;

            mUDPServer = new DJIUDPServer(mRM_UDP_SERVER_PORT);
            // Every received datagram goes to OnRecvBroadcastMessage, and listener errors,
            // including NoError reports, go to OnRecvUDPServerError.
            mUDPServer.OnRecvData += OnRecvBroadcastMessage;
            mUDPServer.OnError += OnRecvUDPServerError;
            mUDPServer.Start();

           
        }

        /// <summary>
        /// Undoes Start's subscriptions and stops the listener. It uses mUDPServer directly, so
        /// Init must have run.
        /// </summary>
        public void UnInit()
        {
            mUDPServer.Stop();
            mUDPServer.OnRecvData -= OnRecvBroadcastMessage;
            mUDPServer.OnError -= OnRecvUDPServerError;
            BRIRERELCommandController.Instance().StopListening(this);
            mBRIRERELNetworkManager.OnSSIDChanged -= OnWiFiSSIDChanged;
        }

        /// <summary>
        /// Asks the native side to start the link at whatever host and port it currently holds.
        /// </summary>
        public void OpenConnection()
        {
            BRIRERELUnityEvent e = new BRIRERELUnityEvent(BRIRERELUnityEventType.Connection, (uint)BRIRERELConnectionCommandSubType.eConnectionCommand_Start);
            BRIRERELUnityBridge.Instance().SendEvent(e);
        }

        public void CloseConnection()
        {
            BRIRERELUnityEvent e = new BRIRERELUnityEvent(BRIRERELUnityEventType.Connection, (uint)BRIRERELConnectionCommandSubType.eConnectionCommand_Stop);
            BRIRERELUnityBridge.Instance().SendEvent(e);
        }

        /// <summary>
        /// Always stops the link first. Only a non-empty host then gets a host address, a fixed
        /// port value and a start command, so the empty Ethernet default leaves the link stopped.
        /// One event object is reused through Reset for every command.
        /// </summary>
        private void RestartDeviceConnection(string host)
        {
            var e = new BRIRERELUnityEvent();
            e.Reset(BRIRERELUnityEventType.Connection, (uint)BRIRERELConnectionCommandSubType.eConnectionCommand_Stop);
            BRIRERELUnityBridge.Instance().SendEvent(e);
            if (!string.IsNullOrEmpty(host))
            {
                e.Reset(BRIRERELUnityEventType.Connection, (uint)BRIRERELConnectionCommandSubType.eConnectionCommand_SetHostAddr);
                BRIRERELUnityBridge.Instance().SendEvent(e, host, 0);

                e.Reset(BRIRERELUnityEventType.Connection, (uint)BRIRERELConnectionCommandSubType.eConnectionCommand_ResetPort);
                BRIRERELUnityBridge.Instance().SendEvent(e, 10607ul, 0);

                e.Reset(BRIRERELUnityEventType.Connection, (uint)BRIRERELConnectionCommandSubType.eConnectionCommand_Start);
                BRIRERELUnityBridge.Instance().SendEvent(e);
            }
        }

        private bool IsMyAppID(ulong appid)
        {
            return AppID == appid;
        }

        /// <summary>
        /// Rebuilds the id from the current SSID and the broadcast MAC and compares it with the
        /// stored id. A null id never matches, even when nothing is stored, so an empty SSID or MAC
        /// cannot count as paired.
        /// </summary>
        private bool IsMyConnectedDevice(string mac)
        {
            var deviceId = MakeDeviceID(mCurrentSSID, mac);
            if (deviceId != mConnectedDeviceID || string.IsNullOrEmpty(deviceId))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Concatenates with no separator: SSID "Home" and MAC "1A:2B:3C:4D:5E:6F" give
        /// "Home1A:2B:3C:4D:5E:6F". Returns null when either part is null or empty.
        /// </summary>
        private string MakeDeviceID(string ssid, string mac)
        {
            if (string.IsNullOrEmpty(mac))
            {
                return null;
            }
            if (string.IsNullOrEmpty(ssid))
            {
                return null;
            }
            return ssid + mac;
        }
        #region Event handler

        /// <summary>
        /// The flag is checked before the count changes. Ten errors each restart the listener and
        /// raise the count from 0 to 10; the eleventh sees a count of 10, sets the flag and raises
        /// the event. A NoError report after that clears the flag and raises the event again before
        /// the count is reset.
        /// </summary>
        public void OnRecvUDPServerError(DJIUDPServerErrorCode code)
        {
            var isUDPError = code != DJIUDPServerErrorCode.NoError;
            if (mUDPErrorCount >= 10 && UDPServerError != isUDPError)
            {
                UDPServerError = isUDPError;
                OnUDPServerError?.Invoke(isUDPError);
            }
            if (isUDPError)
            {
                RestartUDPServer();
                mUDPErrorCount++;
            }
            else
            {
                mUDPErrorCount = 0;
            }
        }

        /// <summary>
        /// Each valid broadcast is judged by whether it is a pairing broadcast, whose app id it
        /// carries, and whether it comes from the address now targeted. The result is one of four
        /// outcomes: ACK a pairing, switch to a newly pairing robot, drop a robot that another app
        /// took over, or reconnect to the stored robot.
        /// </summary>
        public void OnRecvBroadcastMessage(string ip, int port, byte[] data)
        {
            var message = new BRIRERELRobotBroadcastMessage(data);
            if (!message.IsValid)
            {
                UnityEngine.Debug.LogFormat("[RDK] Conn: Broadcast Message Invalid Length = {0} !!! ", data.Length);
                return;
            }
            OnRecvNewBroadcastMessage(message);

            if (message.IsPairing)
            {
                // 执行配对流程
                if (IsMyAppID(message.AppID))
                {
                    if (mDeviceConnected && mConnectingIP == ip)
                    {
                        // The ACK is the 8-byte AppID in this machine's byte order, the same order
                        // the parser uses for the id inside a broadcast.
                        var flag = mUDPServer.SendDataTo(ip, port, BitConverter.GetBytes(AppID));
                        UnityEngine.Debug.Log($"[RDK] Conn: Send ACK To IP: {ip} Port: {port}" + (flag ? " Succeeded" : " Failed"));
                        OnPairCompleted?.Invoke(ip);
                    }
                    else
                    {
                        // A new pairing from this app wipes the stored id. The robot's MAC becomes
                        // the new stored id only once the link reports connected.
                        ResetConnection(ip, message.MAC, true);
                    }
                }
                else 
                {
                    // Another app is pairing with the robot this app is targeting and has stored
                    // as its pairing.
                    if (mConnectingIP == ip && IsMyConnectedDevice(message.MAC))
                    {
                        // Forgets that robot and returns to the default address.
                        ResetConnection(mDefaultIP, null, true);
                    }
                }
            }
            else
            {
                if (mDeviceConnected)
                {
                    // 遇到连接过appid不一样的手持端时，需要重新选择默认ip连接以用于配对操作
                    if (mConnectingIP == ip && !IsMyAppID(message.AppID))
                    {
                        // Keeps the stored id, so the robot can be reconnected later once its
                        // broadcasts carry this app's id again.
                        ResetConnection(mDefaultIP, null, false);
                    }
                }
                else
                {
                    // 需要配对过才可连接
                    if (IsMyAppID(message.AppID) && IsMyConnectedDevice(message.MAC))
                    {
                        // Passing the MAC makes OnDeviceConnectionChanged save the same id again
                        // once the link comes up.
                        ResetConnection(ip, message.MAC, false);
                    }
                }
            }
        }
        #endregion Event handler

        #region UDP connection handler

        /// <summary>
        /// Updates the port field before the coroutine runs, so later restarts also use the new
        /// port.
        /// </summary>
        public void ReStartUDP(int port)
        {
            mRM_UDP_SERVER_PORT = port;
            this.mCoroutineTool.StartCoroutine(IReStartUDP(this.mRM_UDP_SERVER_PORT));
        }

        private IEnumerator IReStartUDP(int port)
        {
            mUDPServer.Stop();
            // The one-second pause falls between stopping and starting the listener on the same
            // coroutine.
            yield return new UnityEngine.WaitForSeconds(1);
            UnityEngine.Debug.Log("[RDK] Conn: UDP Server Restart...");

			if(!mUDPServer.Start(port))
			{
				UnityEngine.Debug.LogError("[RDK] Conn: UDP Server Start Failed...");
			}
        }

        /// <summary>
        /// Used on every UDP error. It restarts through Start() without a port argument, unlike
        /// ReStartUDP.
        /// </summary>
        private void RestartUDPServer()
        {
            mCoroutineTool.StartCoroutine(RestartUDPServerWithDelay());
        }

        private IEnumerator RestartUDPServerWithDelay()
        {
            mUDPServer.Stop();
            yield return new UnityEngine.WaitForSeconds(1);
            UnityEngine.Debug.Log("[RDK] Conn: UDP Server Restart...");
            if (!mUDPServer.Start())
            {
                UnityEngine.Debug.Log("[RDK] Conn: UDP Server Restart Failed...");
            }
        }
        #endregion UDP connection handler


        /// <summary>
        /// Does nothing when ip is already the target, including the clearCache request, so
        /// repeated broadcasts from the same robot do not restart the link.
        /// </summary>
        private void ResetConnection(string ip, string mac, bool clearCache)
        {
            if (mConnectingIP != ip)
            {
                UnityEngine.Debug.Log("[RDK] Conn: Reset Connection: " + ip + "\tMacAddr: " + mac + "\tClearCache: " + clearCache);
                if (clearCache)
                {
                    UnityEngine.Debug.Log("[RDK] Conn: Clear DeviceId");
                    // A null MAC makes MakeDeviceID return null, which deletes the stored key.
                    ResetConnectedDeviceID(null);
                }

                mConnectingIP = ip;
                mConnectingMac = mac;
                RestartDeviceConnection(ip);
                OnConnectIPChanged?.Invoke(ip);
            }
        }


        #region SSID

        /// <summary>
        /// Only persists the type and picks the default address. The current SSID switches on the
        /// next wired or Wi-Fi SSID change.
        /// </summary>
        private void OnNetworkInterfaceTypeChanged(BRIRERELNetworkInterfaceType type)
        {
            UnityEngine.Debug.Log("[RDK] Conn: NetworkInterface Changed: " + type);
            mNetworkInterfaceType = type;
            BRIRERELPlayerPrefs.SetInt(kNetworkInterfaceType, (int)type);
            BRIRERELPlayerPrefs.Save();

            if (type == BRIRERELNetworkInterfaceType.Wireless)
            {
                mDefaultIP = kRobotDefaultIP;
            }
            else
            {
                // An empty default makes RestartDeviceConnection stop the link without starting it
                // again.
                mDefaultIP = "";
            }
        }

        /// <summary>
        /// Always records the new Wi-Fi SSID, so a later switch to wireless has it, but applies it
        /// only in wireless mode.
        /// </summary>
        public void OnWiFiSSIDChanged(string newSSID)
        {
            mWiFiSSID = newSSID;
            UnityEngine.Debug.Log("[RDK] Conn: WiFi SSID Changed: " + newSSID);
            if (NetworkInterfaceType == BRIRERELNetworkInterfaceType.Wireless)
            {
                OnSSIDChanged(mWiFiSSID);
            }
        }

        /// <summary>
        /// An empty SSID deletes the prefs key rather than storing an empty string.
        /// </summary>
        private void OnWireSSIDChanged(string newSSID)
        {
            mWireSSID = newSSID;
            UnityEngine.Debug.Log("[RDK] Conn: Ethernet SSID Changed: " + newSSID);
            if (string.IsNullOrEmpty(mWireSSID))
            {
                BRIRERELPlayerPrefs.DeleteKey(kWireConnectSSID);
            }
            else
            {
                BRIRERELPlayerPrefs.SetString(kWireConnectSSID, mWireSSID);
            }
            BRIRERELPlayerPrefs.Save();
            if (NetworkInterfaceType == BRIRERELNetworkInterfaceType.Ethernet)
            {
                OnSSIDChanged(mWireSSID);
            }
        }

        /// <summary>
        /// The same SSID again is a no-op. Otherwise the broadcast list is cleared and the link is
        /// pointed back at the default address, without raising OnConnectIPChanged or clearing
        /// mConnectingMac.
        /// </summary>
        private void OnSSIDChanged(string ssid)
        {
            if (mCurrentSSID != ssid)
            {
                mCurrentSSID = ssid;

                // clear broadcast message list
                mBroadcastMessages.Clear();
                OnBroadcastMessageChanged?.Invoke(mBroadcastMessages);

                // reset connection
                if (mConnectingIP != mDefaultIP)
                {
                    UnityEngine.Debug.Log("[RDK] Conn: Reset Connection To: " + mDefaultIP);
                    mConnectingIP = mDefaultIP;
                    // In Ethernet mode this only stops the link, because the default address is
                    // empty.
                    RestartDeviceConnection(mDefaultIP);
                }
            }
        }

        #endregion SSID

        /// <summary>
        /// The pending MAC is saved against the current SSID before mDeviceConnected is updated,
        /// and is cleared so that a later reconnect does not save it again.
        /// </summary>
        private void OnDeviceConnectionChanged(bool isConnected)
        {
            UnityEngine.Debug.Log("[RDK] Conn: Device Connection Changed " + isConnected);
            if (isConnected && mConnectingMac != null)
            {
                UnityEngine.Debug.Log("[RDK] Conn: Device Connected, Try Save DeviceId: " + mConnectingMac);
                ResetConnectedDeviceID(mConnectingMac);
                mConnectingMac = null;
            }
            mDeviceConnected = isConnected;
        }

        /// <summary>
        /// Writes to prefs only when the id actually changes. A null id, from a null MAC or empty
        /// SSID, deletes the key.
        /// </summary>
        private void ResetConnectedDeviceID(string mac)
        {
            var deviceId = MakeDeviceID(mCurrentSSID, mac);
            if (mConnectedDeviceID != deviceId)
            {
                UnityEngine.Debug.Log("[RDK] Conn: BRIRERELPlayerPrefs DeviceId Save Succeeded: " + deviceId);
                mConnectedDeviceID = deviceId;
                if (deviceId != null)
                {
                    BRIRERELPlayerPrefs.SetString(kRobotID, deviceId);
                }
                else
                {
                    BRIRERELPlayerPrefs.DeleteKey(kRobotID);
                }
                BRIRERELPlayerPrefs.Save();
            }
        }

        private void OnRecvNewBroadcastMessage(BRIRERELRobotBroadcastMessage message)
        {
        }

        private IEnumerator CheckBroadcastMessageTimeout()
        {
            yield return true;
        }

        /// <summary>
        /// Parses a decrypted robot broadcast: bytes 0 and 1 are the marker 0x5A 0x5B, bit 0 of
        /// byte 2 is the pairing flag, bytes 6 to 9 are the IP, bytes 10 to 15 are the MAC and
        /// bytes 16 to 23 are the app id, so at least 24 bytes are needed.
        /// </summary>
        public class BRIRERELRobotBroadcastMessage
        {
            /// <summary>
            /// 是否有效：开头广播标志
            /// </summary>
            public bool IsValid { get; set; }
            /// <summary>
            /// 是否在配对状态
            /// </summary>
            public bool IsPairing { get; set; }
            /// <summary>
            /// 广播IP
            /// </summary>
            public string IP { get; set; }
            /// <summary>
            /// 机器人MAC
            /// </summary>
            public string MAC { get; set; }
            /// <summary>
            /// 手机端AppID
            /// </summary>
            public ulong AppID { get; set; }
            /// <summary>
            /// 对象创建时间：用于过期判定
            /// </summary>
            public float UpdateTime { get; set; }

            public BRIRERELRobotBroadcastMessage(byte[] data)
            {
                // Returns with every property at its default, so IsValid stays false.
                if (data == null || data.Length < 2)
                {
                    return;
                }

                // The marker and length checks below apply to the decrypted bytes, not to the
                // received ones.
                data = BRIRERELCommonAlgorithm.SimpleDecrypt(data);

                if (data[0] != (byte)0x5A || data[1] != (byte)0x5B)
                {
                    IsValid = false;
                    return;
                }

                if(data.Length<24)
                {
                    IsValid = false;
                    return;
                }

                byte options = data[2];
                IsPairing = (options & 0x01) > 0;
                IP = string.Format("{0}.{1}.{2}.{3}", data[6], data[7], data[8], data[9]);
                // {0:X} does not pad, so byte 0x0A prints as "A" and the MAC reads like
                // "A:1B:C:…". Stored device ids were built in this same format.
                MAC = string.Format("{0:X}:{1:X}:{2:X}:{3:X}:{4:X}:{5:X}", data[10], data[11], data[12], data[13], data[14], data[15]);
                // Reads the id in this machine's byte order, the same order as the ACK sent in
                // OnRecvBroadcastMessage.
                AppID = BitConverter.ToUInt64(data, 16);
                UpdateTime = UnityEngine.Time.time; 
                IsValid = true;
            }

            /// <summary>
            /// UpdateTime and IsValid are ignored, so the same broadcast received at two different
            /// times compares equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is BRIRERELRobotBroadcastMessage another))
                {
                    return false;
                }
                if (another.IsPairing != IsPairing
                    || another.IP != IP
                    || another.AppID != AppID
                    || another.MAC != MAC)
                {
                    return false;
                }

                return true;
            }
            /// <summary>
            /// Combines the same four fields that Equals compares, so equal messages always get
            /// equal hash codes.
            /// </summary>
            public override int GetHashCode()
            {
                var hashCode = -1974140340;
                hashCode = hashCode * -1521134295 + IsPairing.GetHashCode();
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(IP);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(MAC);
                hashCode = hashCode * -1521134295 + AppID.GetHashCode();
                return hashCode;
            }
        }
    }
    /// <summary>
    /// Packs Wi-Fi credentials and this app's id into a Base64 string for a QR code. Decode
    /// reverses the layout and logs the fields it finds.
    /// </summary>
    public class BRIRERELNetworkQRMessage
    {
        public string SSID { get; set; }
        public string BSSID { get; set; }
        public string Password { get; set; }
        public string CountryCode { get; set; }

        public BRIRERELNetworkQRMessage()
        {
            SSID = string.Empty;
            BSSID = string.Empty;
            Password = string.Empty;
            // Decode always reads exactly two country-code bytes, so the code is expected to be
            // two ASCII letters.
            CountryCode = "CN";
        }

        public BRIRERELNetworkQRMessage(string ssid, string pwd, string bssid="")
        {
            SSID = ssid;
            BSSID = bssid;
            Password = pwd;
            CountryCode = "CN";
        }

        /// <summary>
        /// Returns an empty string when SSID is empty.
        /// </summary>
        public string GetQRMessage()
        {
            return Encode();
        }

        public void ParseQRMessage(string msg)
        {
            Decode(msg);
        }

        #region private
        /// <summary>
        /// Layout: a 2-byte length word, the 8-byte app id, the country code, the SSID, the
        /// password, then 6 BSSID bytes when a BSSID is set. The whole body is encrypted, then
        /// Base64-encoded.
        /// </summary>
        private string Encode()
        {
            if (!Valid())
            {
                return string.Empty;
            }
            var bssidBytes = GetBSSIDBytes();
            var appidBytes = BitConverter.GetBytes(BRIRERELHelper.GetAppID());

            var ssidBytes = Encoding.UTF8.GetBytes(SSID);
            var pwdBytes = Encoding.UTF8.GetBytes(Password);
            var ccBytes = Encoding.UTF8.GetBytes(CountryCode);

            var hasBSSID = HasBSSID() ? 1 : 0;
            var ssidLength = ssidBytes.Length;
            var pwdLength = pwdBytes.Length;
            // Bit 11 is the BSSID flag, bits 6 to 10 hold the password length and bits 0 to 5 hold
            // the SSID length. For example, "Home" (4 bytes), "secret12" (8 bytes) and a BSSID
            // give 2048 + 512 + 4 = 2564. An SSID longer than 63 bytes or a password longer than
            // 31 bytes spills into the next field.
            var lengthBytes = BitConverter.GetBytes((ushort)((hasBSSID << 11) | (pwdLength << 6) | ssidLength));
            // With no BSSID, GetBSSIDBytes returns an empty array, which adds nothing to the size.
            var body = new byte[lengthBytes.Length + appidBytes.Length + ssidBytes.Length + pwdBytes.Length + ccBytes.Length + bssidBytes.Length];
            int offset = 0;
            Array.Copy(lengthBytes, 0, body, offset, lengthBytes.Length); offset += lengthBytes.Length;
            Array.Copy(appidBytes, 0, body, offset, appidBytes.Length); offset += appidBytes.Length;
            Array.Copy(ccBytes, 0, body, offset, ccBytes.Length); offset += ccBytes.Length;
            Array.Copy(ssidBytes, 0, body, offset, ssidBytes.Length); offset += ssidBytes.Length;
            Array.Copy(pwdBytes, 0, body, offset, pwdBytes.Length); offset += pwdBytes.Length;
            if (HasBSSID())
            {
                Array.Copy(bssidBytes, 0, body, offset, bssidBytes.Length); offset += bssidBytes.Length;
            }

            body = BRIRERELCommonAlgorithm.SimpleEncrypt(body);

            return BRIRERELCommonAlgorithm.Base64Encode(body);
        }

        /// <summary>
        /// Reads from fixed offsets: the length word at 0, the app id at 2, the country code at 10
        /// and 11, the SSID from 12, then the password and the optional BSSID right after it.
        /// </summary>
        private void Decode(string msg)
        {
            var body = BRIRERELCommonAlgorithm.SimpleDecrypt(BRIRERELCommonAlgorithm.Base64Decode(msg));
            var lenInfo = BitConverter.ToUInt16(body, 0);

            var ssidLen = (ushort)(lenInfo & 0x003F);
            var pwdLen = (ushort)((lenInfo >> 6) & 0x1F);
            // These masks mirror the shifts used in Encode: 6 bits for the SSID length, 5 bits for
            // the password length and 1 bit for the flag.
            var hasBSSID = ((lenInfo >> 11) & 1) > 0;

            var appid = BitConverter.ToUInt64(body, 2);


            var ccBytes = new byte[2];
            Array.Copy(body, 10, ccBytes, 0, 2);
            var cc = System.Text.Encoding.UTF8.GetString(ccBytes);

            var ssidBytes = new byte[ssidLen];
            Array.Copy(body, 12, ssidBytes, 0, ssidLen);
            var ssid = Encoding.UTF8.GetString(ssidBytes);

            var pwdBytes = new byte[pwdLen];
            Array.Copy(body, 12 + ssidLen, pwdBytes, 0, pwdLen);
            var pwd = Encoding.UTF8.GetString(pwdBytes);

            var bssidBytes = new byte[6];
            if (hasBSSID)
            {
                Array.Copy(body, 12 + ssidLen + pwdLen, bssidBytes, 0, 6);
            }
            var bssid = Encoding.UTF8.GetString(bssidBytes);

            // The password is logged only as asterisks of the same length.
            UnityEngine.Debug.LogFormat("QRInfo: AppID: {0}, SSID: {1}, Pwd: {2}, CC: {3}, BSSID: {4}", appid, ssid, new string('*', pwd.Length), cc, bssid);
        }

        /// <summary>
        /// SSID is the only required field; an empty password is accepted.
        /// </summary>
        private bool Valid()
        {
            if (string.IsNullOrEmpty(SSID))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits on ':' or '-' and parses the first six parts as hex, so "AA:BB:CC:DD:EE:FF" gives
        /// 0xAA through 0xFF. Fewer than six parts leave six zero bytes, and a part that is not
        /// valid hex makes Convert.ToByte throw FormatException.
        /// </summary>
        private byte[] GetBSSIDBytes()
        {
            if(string.IsNullOrEmpty(BSSID))
            {
                return new byte[0];
            }

            var bssidBytes = new byte[6];
            var splits = BSSID.Split(':', '-');
            if (splits.Length >= 6)
            {
                for (int i = 0; i < 6; i++)
                {
                    bssidBytes[i] = Convert.ToByte(splits[i], 16);
                }
            }
            return bssidBytes;
        }

        private bool HasBSSID()
        {
            return !string.IsNullOrEmpty(BSSID);
        }
        #endregion private
    }

}
