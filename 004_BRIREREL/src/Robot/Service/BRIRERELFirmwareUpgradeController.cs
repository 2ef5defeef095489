/*
 * Carries firmware-upgrade requests from the app to the robot through the native bridge, and
 * routes the robot's upgrade reports back to the app. Init registers this controller for
 * FirmwareUpgrade events and UnInit removes it. The send methods build an event whose subtype is
 * the command number and hand it to the bridge. OnEventCallback reads each report's payload as
 * soon as it arrives, so the main-thread work it queues carries a copied value rather than the
 * pointer. OnReport then picks the callback field for that subtype.
 */
using System;
using System.Runtime.InteropServices;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service.Internal;

namespace BRIREREL.Robot.Advance
{
    /// <summary>
    /// Subtypes of the FirmwareUpgrade event: the first four go from the app to the robot, the
    /// rest come from the robot.
    /// </summary>
    public enum FirmwareCommand
    {
        StartFirmwareUpgrade = 0,
        StartGamePadFirmwareUpgrade = 1,
        DeviceRequestUpgradeAck = 2,
        DownloadFirmwareTarLog = 3,
        DeviceCfg = 10,
        DeviceCfgStatus = 11,
        TransferProgress = 12,
        TransferStatus = 13,
        UpgradeProgress = 14,
        UpgradeStatus = 15,
        DeviceReboot = 16,
        GamePadUpgradeStatus = 17,
        FirmwareLogResult = 18,
    }

    /// <summary>
    /// Firmware upgrade over the bridge: the app names the firmware package (or the log file to
    /// write) by path, and the robot reports its configuration, the transfer and the upgrade. Each
    /// report reaches the one callback registered for it on the main thread. The final upgrade
    /// status is handed on once until ResetReceiveUpgradeResult, which the app calls when the
    /// robot goes away.
    /// </summary>
    public class BRIRERELFirmwareUpgradeController : IEventHandler
    {
        public bool mGamePadIsUpgrading;

        /// <summary>
        /// Set by the first UpgradeStatus report, and only ResetReceiveUpgradeResult clears it;
        /// Init leaves it as it is.
        /// </summary>
        private bool mReceivedUpgradeResult;
        /// <summary>
        /// This is the only callback that takes a string, because the DeviceCfg payload is text;
        /// every other report carries a 32-bit int.
        /// </summary>
        private Action<string> mCfgCallback;
        private Action<int> mCfgStatusCallback;
        /// <summary>
        /// Receives TransferProgress values; mTransforStatusCallback below receives TransferStatus
        /// values.
        /// </summary>
        private Action<int> mTransforCallback;
        private Action<int> mTransforStatusCallback;
        private Action<int> mProgressCallback;
        private Action<int> mStatusCallback;
        private Action<int> mRebootCallback;
        private Action<int> mGamePadStatusCallback;
        private Action<int> mLogResultCallback;

        public void Init()
        {
            // Only events of the FirmwareUpgrade type are asked for here.
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.FirmwareUpgrade);
        }

        public void UnInit()
        {
            // No event type is named here, so the handler is removed for every type. The callback
            // fields stay set, so a later Init delivers to them again.
            BRIRERELUnityBridge.Instance().UnregisterEventHandler(this);
        }

        public void SendStartFirmwarmUpgrade(string firmwarePath)
        {
            // The path goes as the event's string payload with tag 0, through Send.
            Send(FirmwareCommand.StartFirmwareUpgrade, firmwarePath);
        }

        public void SendStartGamePadFirmwareUpgrade(string firmwarePath)
        {
            Send(FirmwareCommand.StartGamePadFirmwareUpgrade, firmwarePath);
        }

        /// <summary>The answer to the robot's own request to upgrade: 1 agrees, 0 declines.</summary>
        public void DeviceRequestUpgradeAck(int ack)
        {
            // The subtype is the command number, 2, and the ack travels as the event's numeric
            // payload rather than as a string.
            var e = new BRIRERELUnityEvent(BRIRERELUnityEventType.FirmwareUpgrade, (uint)FirmwareCommand.DeviceRequestUpgradeAck);
            BRIRERELUnityBridge.Instance().SendEvent(e, (ulong)ack, 0);
        }

        public void ResetReceiveUpgradeResult()
        {
            // After this, the next UpgradeStatus report reaches mStatusCallback again.
            mReceivedUpgradeResult = false;
        }

        /// <summary>
        /// Each report type has one slot: Add replaces any earlier callback, and Remove takes no
        /// argument and clears the slot, whoever filled it.
        /// </summary>
        public void AddFirmwareUpgradeCfgCallback(Action<string> callback) { mCfgCallback = callback; }
        public void RemoveFirmwareUpgradeCfgCallback() { mCfgCallback = null; }
        public void AddFirmwareUpgradeCfgStatusCallback(Action<int> callback) { mCfgStatusCallback = callback; }
        public void RemoveFirmwareUpgradeCfgStatusCallback() { mCfgStatusCallback = null; }
        public void AddFirmwareUpgradeTransforCallback(Action<int> callback) { mTransforCallback = callback; }
        public void RemoveFirmwareUpgradeTransforCallback() { mTransforCallback = null; }
        public void AddFirmwareUpgradeTransforStatusCallback(Action<int> callback) { mTransforStatusCallback = callback; }
        public void RemoveFirmwareUpgradeTransforStatusCallback() { mTransforStatusCallback = null; }
        public void AddFirmwareUpgradeProgressCallback(Action<int> callback) { mProgressCallback = callback; }
        public void RemoveFirmwareUpgradeProgressCallback() { mProgressCallback = null; }
        public void AddFirmwareUpgradeStatusCallback(Action<int> callback) { mStatusCallback = callback; }
        public void RemoveFirmwareUpgradeStatusCallback() { mStatusCallback = null; }
        public void AddFirmwareUpgradeRebootCallback(Action<int> callback) { mRebootCallback = callback; }
        public void RemoveFirmwareUpgradeRebootCallback() { mRebootCallback = null; }
        public void AddGamePadFirmwareUpgradeStatusCallback(Action<int> callback) { mGamePadStatusCallback = callback; }
        public void RemoveGamePadFirmwareUpgradeStatusCallback() { mGamePadStatusCallback = null; }
        public void AddBRIRERELFirmwareUpgradeGetFirmwareLogResultCallback(Action<int> callback) { mLogResultCallback = callback; }
        public void RemoveBRIRERELFirmwareUpgradeGetFirmwareLogResultCallback() { mLogResultCallback = null; }

        public void OnEventCallback(BRIRERELUnityEvent e, IntPtr data, int length, ulong tag)
        {
            // A report with no payload is dropped before its subtype is examined, so no callback
            // runs for it.
            if (data == IntPtr.Zero)
            {
                return;
            }
            // The subtype is cast without a range check. A value that no case in OnReport names,
            // including the four app-to-robot commands, ends up doing nothing.
            var command = (FirmwareCommand)e.SubType;
            if (command == FirmwareCommand.DeviceCfg)
            {
                // The text is read now, on the calling thread, and the lambda captures the string.
                string cfg = BRIRERELTextCoding.StringFromPtr(data);
                BRIRERELThreading.Instance.DispatchOnMainThread(() => mCfgCallback?.Invoke(cfg));
                return;
            }
            // Every other subtype has its first four bytes read as an int here, whatever length
            // says.
            int value = Marshal.ReadInt32(data);
            BRIRERELThreading.Instance.DispatchOnMainThread(() => OnReport(command, value));
        }

        private void OnReport(FirmwareCommand command, int value)
        {
            switch (command)
            {
                case FirmwareCommand.DeviceCfgStatus: mCfgStatusCallback?.Invoke(value); break;
                case FirmwareCommand.TransferProgress: mTransforCallback?.Invoke(value); break;
                case FirmwareCommand.TransferStatus: mTransforStatusCallback?.Invoke(value); break;
                case FirmwareCommand.UpgradeProgress: mProgressCallback?.Invoke(value); break;
                case FirmwareCommand.UpgradeStatus:
                    // The latch is set even when no status callback is registered, so such a
                    // report is used up unseen. For example, statuses 1 then 2 give the callback 1
                    // only, until the next reset.
                    if (!mReceivedUpgradeResult)
                    {
                        mReceivedUpgradeResult = true;
                        mStatusCallback?.Invoke(value);
                    }
                    break;
                case FirmwareCommand.DeviceReboot: mRebootCallback?.Invoke(value); break;
                case FirmwareCommand.GamePadUpgradeStatus: mGamePadStatusCallback?.Invoke(value); break;
                case FirmwareCommand.FirmwareLogResult: mLogResultCallback?.Invoke(value); break;
            }
        }

        private void Send(FirmwareCommand command, string path)
        {
            var e = new BRIRERELUnityEvent(BRIRERELUnityEventType.FirmwareUpgrade, (uint)command);
            // Both string-carrying commands share this path, with tag 0.
            BRIRERELUnityBridge.Instance().SendEvent(e, path, 0);
        }
    }
}
