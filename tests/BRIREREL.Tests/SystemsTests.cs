/*
 * Runs the robot activation flow end to end against the app's real handlers. The constructor joins
 * the logic root, threading component, service manager, controller manager and a RealController
 * child in the order the app uses. The test starts SystemDeviceActivation, feeds an encrypted
 * pairing broadcast into the connection, then waits first for the guidance step event and then for
 * the activation info event. Dispose resets the static and singleton state and destroys the named
 * helper objects, so the next test starts clean.
 */
using System;
using System.Collections.Generic;
using Base.CONTROL;
using BRIREREL.Foundations;
using COMMON;
using LOGIC;
using Module.DeviceActivation;
using Module.DeviceActivation.System;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>J17: the robot's activation request, through the app's activation handler and system.</summary>
    public class SystemsTests : StandInTest
    {
        /// <summary>
        /// An empty RegisterStates lets the logic root run with no states of its own.
        /// </summary>
        private class Root : LogicRoot
        {
            protected override void RegisterStates() { }
        }

        private readonly Root mRoot;

        public SystemsTests()
        {
            // As the app's StateInitialize joins them: dispatcher, services, controller manager, robot control.
            mRoot = new GameObject("LogicRoot").AddComponent<Root>();
            mRoot.gameObject.AddComponent<BRIRERELThreading>();
            BRIRERELServiceManager.Instance.Init();
            mRoot.gameObject.AddComponent<BRIRERELControllerManager>();
            new GameObject("Control").AddComponent<RealController>().transform.parent = mRoot.transform;
        }

        public override void Dispose()
        {
            SystemManager.StopSystem<SystemDeviceActivation>();
            GlobeValue.IsInGuidanceState = false;
            BRIRERELServiceManager.Instance.UnInitSingleton();
            EventMachine.SetNull();
            // The coroutine tools and the manager are created under these names, so they are found
            // by name to be removed.
            foreach (var name in new[] { "CoroutineTool_BRIRERELConnectionController", "CoroutineTool_BRIRERELRobotActivationHandler", "BRIRERELControllerManager" })
            {
                GameObject tool;
                while ((tool = Host.Find(name)) != null) UnityEngine.Object.DestroyImmediate(tool);
            }
            UnityEngine.Object.DestroyImmediate(mRoot.gameObject);
            base.Dispose();
        }

        private static byte[] PairingBroadcast(ulong appId)
        {
            var data = new byte[24];
            data[0] = 0x5A;
            data[1] = 0x5B;
            data[2] = 1;
            // These four address bytes match the sender address the test passes with the
            // broadcast.
            new byte[] { 127, 0, 0, 1 }.CopyTo(data, 6);
            new byte[] { 0x60, 0x60, 0x1F, 0x00, 0x00, 0x01 }.CopyTo(data, 10);
            // The eight bytes of the app id fill offsets 16 to 23, which is exactly the end of the
            // 24-byte buffer.
            BitConverter.GetBytes(appId).CopyTo(data, 16);
            // The whole buffer is encrypted before it reaches the connection, as it would arrive
            // from the robot.
            return BRIRERELCommonAlgorithm.SimpleEncrypt(data);
        }

        [Fact]
        public void J17_the_robots_activation_request_reaches_device_activation_which_opens_its_view_with_the_serial_number()
        {
            var steps = new List<string>();
            // The handler joins the first two arguments with a space, so step "DeviceActivation"
            // with value 1 is recorded as "DeviceActivation 1".
            EventMachine.Register(CommonEventID.Event_GuidanceStep, a => steps.Add(a[0] + " " + a[1]));
            SystemManager.StartSystem<SystemDeviceActivation>();

            // The robot pairs with the app; on connection it asks for its activation.
            var connection = BRIRERELServiceManager.Instance.Connection;
            connection.OnRecvBroadcastMessage("127.0.0.1", 0, PairingBroadcast(connection.AppID));
            Assert.True(Host.RunUntil(() => steps.Contains("DeviceActivation 1"), 60));
            Assert.True(GlobeValue.IsInGuidanceState);

            // The guidance's activation step opens the activation view with the robot's serial number.
            var info = new List<object[]>();
            EventMachine.Register(DeviceActivationEventID.Event_DeviceActivationInfo, a => info.Add(a));
            EventMachine.SendEvent(CommonEventID.Event_Guidance, "DeviceActivation");
            Assert.True(Host.RunUntil(() => info.Count == 1, 60));
            // The third argument of the info event carries the robot's serial number.
            Assert.Equal("STANDIN00000001", info[0][2]);
            var activation = BRIRERELControllerManager.Instance().GetActivationController().GetRobotActivation();
            Assert.Equal(RMActivationErrorCode.None, activation.errorCode);
            // The guidance is expected to stay on its first activation step, with no error
            // reported.
            Assert.DoesNotContain("DeviceActivation 2", steps);
        }
    }
}
