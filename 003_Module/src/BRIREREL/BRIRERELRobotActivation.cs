/*
 * Wraps a BRIRERELRobotActivationHandler created along with this object. Setters, start and cancel
 * calls and the status properties pass straight through to it, its two events are re-raised so
 * callers subscribe here, and Destroy passes on to it.
 */
using COMMON;
using BRIREREL;
using BRIREREL.Activation;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service;
using System;
using System.Security.Cryptography;
using UnityEngine;

namespace BRIREREL
{
    public class BRIRERELRobotActivation : BRIRERELActivationBase
    {
        private BRIRERELRobotActivationHandler mActivationHandler = new BRIRERELRobotActivationHandler();

        public event Action<string> OnRecvRobotActivateRequest;

        /// <summary>
        /// This and the following properties query the handler on each read rather than storing
        /// values, so they reflect its state at that moment.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return mActivationHandler.GetSerialNumber();
            }
        }

        public bool isServerActivateCompleted
        {
            get
            {
                return mActivationHandler.isServerActivateCompleted;
            }
        }

        public bool isRobotActivateCompleted
        {
            get
            {
                return mActivationHandler.isRobotActivateCompleted;
            }
        }

        public RMActivationErrorCode errorCode
        {
            get
            {
                return mActivationHandler.errorCode;
            }
        }

        public BRIRERELRobotActivation()
        {
            // Handler events are forwarded through lambdas, so subscribers added to this object
            // later still receive them; nothing is raised while no one is subscribed.
            mActivationHandler.OnRecvRobotActivationRequest += (string obj) =>
            {
                if (OnRecvRobotActivateRequest != null)
                {
                    OnRecvRobotActivateRequest(obj);
                }
            };
            // Status changes reach the controller's log through the inherited delegate, the same
            // one the gamepad activation uses.
            mActivationHandler.OnOfflineActivateStatusChanged += (BRIRERELOfflineActivateStatus status, string message) =>
            {
                if (OnOfflineActivateStatusChanged != null)
                {
                    OnOfflineActivateStatusChanged(status, message);
                }
            };
        }

        public void Destroy()
        {
            mActivationHandler.Destroy();
        }

        public void SetUserToken(string token)
        {
            mActivationHandler.SetUserToken(token);
        }

        public void SetFirmwarePackageVersion(string version)
        {
            mActivationHandler.SetFirmwarePackageVersion(version);
        }

        public void SetProductType(string productType)
        {
            mActivationHandler.SetProductType(productType);
        }

        public void StartServerActivate()
        {
            mActivationHandler.StartServerActivate();
        }

        public void StartRobotActivate()
        {
            mActivationHandler.StartRobotActivate();
        }

        public void CancelRobotActivate()
        {
            mActivationHandler.CancelRobotActivate();
        }
    }
}
