/*
 * Wires the gamepad and robot activation objects to account, device-config and product-type
 * signals, and gathers their offline-activation status messages into one log. The constructor
 * creates both activators and subscribes to their status delegates. It then registers for login
 * and firmware events and listens for the product parameter. Login data and firmware versions are
 * pushed into the activators as they arrive, and product types are mapped to server product
 * strings. Destroy undoes each registration the constructor makes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using BRIREREL.Base.Service;
using BRIREREL.Robot.Service;
using COMMON;
using Base.CONTROL;
using Base.AppService;
using BRIREREL.Foundations;
using BRIREREL.Activation;

namespace BRIREREL
{
    public class BRIRERELActivationBase
    {
        public Action<BRIRERELOfflineActivateStatus, string> OnOfflineActivateStatusChanged;
        protected void UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus status, string message)
        {
            if (OnOfflineActivateStatusChanged != null)
            {
                OnOfflineActivateStatusChanged(status, message);
            }
        }
    }

    public class BRIRERELActivationController
    {
        /// <summary>
        /// Product strings sent to the robot activator; only the two product types handled in
        /// OnProductTypeChanged map to them.
        /// </summary>
        internal static class ActivateServerProductType
        {
            public static string RoboMaster = "XW0607";
            public static string RoboMasterEDU = "xw0607edu";
        }

        private BRIRERELGamePadActivation mGamePadActivation;
        private BRIRERELRobotActivation mRobotActivation;

        public event Action<List<string>> OnOfflineActivateLogChanged;
        /// <summary>
        /// Shared log list: the same instance is handed to listeners and returned by
        /// GetOfflineActivateLogs, so later additions and clears show through any reference already
        /// held.
        /// </summary>
        private List<string> mOfflineLogs = new List<string>();

        public BRIRERELActivationController()
        {
            mGamePadActivation = new BRIRERELGamePadActivation();
            mGamePadActivation.OnOfflineActivateStatusChanged += OnOfflineActivateStatusChanged;
            mRobotActivation = new BRIRERELRobotActivation();
            mRobotActivation.OnOfflineActivateStatusChanged += OnOfflineActivateStatusChanged;
            EventMachine.Register(CommonEventID.Event_Logic_LoginSucess, OnLoginSucess);
            // Called once directly so that an account signed in before this controller existed
            // still gets its credentials passed on; the handler returns early while token or user
            // id is empty.
            OnLoginSucess();
            EventMachine.Register(CommonEventID.Event_RobotDeviceCfg, OnGetFirmwareVersion);

            // Each successful product parameter update re-maps the product type; values that are
            // not a BRIRERELProductParamValue are ignored.
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.ProductParam, this, (result) =>
            {
                if (result.Succeeded)
                {
                    BRIRERELProductParamValue productParamValue = result.Value as BRIRERELProductParamValue;
                    if (productParamValue != null)
                    {
                        OnProductTypeChanged(productParamValue.productType);
                    }
                }
            }, true);
        }

        public void Destroy()
        {
            mRobotActivation.Destroy();
            mGamePadActivation.Destroy();
            EventMachine.Unregister(CommonEventID.Event_Logic_LoginSucess, OnLoginSucess);
            EventMachine.Unregister(CommonEventID.Event_RobotDeviceCfg, OnGetFirmwareVersion);
            BRIRERELServiceManager.Instance.Command.StopListening(this);
        }

        private void OnLoginSucess(params object[] args)
        {
            string token = AccountManager.Instance.SignProfileModel.token;
            string userid = AccountManager.Instance.SignProfileModel.user_id;
            string email = AccountManager.Instance.SignProfileModel.email;
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(userid))
            {
                return;
            }
            // Token and user id must both be non-empty, but email may be empty and is passed on as
            // is.
            mGamePadActivation.SetUserInfo(userid, email, token);
            mRobotActivation.SetUserToken(token);
        }

        private void OnGetFirmwareVersion(params object[] args)
        {
            // The firmware event carries the version as its first argument, cast to string; an
            // event with no arguments is ignored.
            if (args.Length == 0)
            {
                return;
            }
            string firmwareVersion = (string)args[0];
            mRobotActivation.SetFirmwarePackageVersion(firmwareVersion);
        }

        private void OnProductTypeChanged(BRIRERELProductType type)
        {
            // Any product type other than these two leaves the product string previously set on
            // the robot activator unchanged.
            if (type == BRIRERELProductType.RoboMaster_S1)
            {
                mRobotActivation.SetProductType(ActivateServerProductType.RoboMaster);
            }
            else if (type == BRIRERELProductType.RoboMaster_S1_EDU)
            {
                mRobotActivation.SetProductType(BRIRERELActivationController.ActivateServerProductType.RoboMasterEDU);
            }
        }

        public BRIRERELGamePadActivation GetGamePadActivation()
        {
            return mGamePadActivation;
        }

        public BRIRERELRobotActivation GetRobotActivation()
        {
            return mRobotActivation;
        }

        public void OnGamePadServerActivationCompleted(string sn, string result)
        {
        }

        public void ClearOfflineActivateLog()
        {
            // Listeners are notified only when something was actually removed, so clearing an
            // empty log raises no event.
            if (mOfflineLogs.Count > 0)
            {
                mOfflineLogs.Clear();
                if (OnOfflineActivateLogChanged != null)
                {
                    OnOfflineActivateLogChanged(mOfflineLogs);
                }
            }
        }

        public List<string> GetOfflineActivateLogs()
        {
            return mOfflineLogs;
        }

        private void OnOfflineActivateStatusChanged(BRIRERELOfflineActivateStatus status, string message)
        {
            // Every status change from either activator appends its message, whatever the status
            // value, and listeners receive the whole list.
            mOfflineLogs.Add(message);
            if (OnOfflineActivateLogChanged != null)
            {
                OnOfflineActivateLogChanged(mOfflineLogs);
            }
        }

    }
}
