/*
 * Exercises the robot protocol end to end. RobotTests starts the main-thread dispatcher and the
 * service manager, then talks to the robot's native side through the command controller, the Unity
 * bridge and the UDP connection, stepping the host until answers arrive. Answers and pushes must
 * come back through callbacks, and events must reach only the handler registered for their type. A
 * pairing broadcast must be accepted only when encrypted, full-length and carrying this app's id.
 * Dispose uninitializes the manager and destroys its kept coroutine object, and RobotKeyTests
 * checks the key table by reflection alone.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Reflection;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service.Internal;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>J71-J73: the robot protocol through the service manager, against the robot stand-in.</summary>
    public class RobotTests : StandInTest
    {
        /// <summary>
        /// Taken on the thread that constructs the test, to compare with the thread a listener runs
        /// on in J72.
        /// </summary>
        private readonly int mMainThread = Environment.CurrentManagedThreadId;

        public RobotTests()
        {
            // As the app's start does: the main-thread dispatcher first, then the services.
            new GameObject("LogicRoot").AddComponent<BRIRERELThreading>();
            BRIRERELServiceManager.Instance.Init();
        }

        public override void Dispose()
        {
            BRIRERELServiceManager.Instance.UnInitSingleton();
            // The connection controller's coroutine object is kept across scenes; this test made it.
            GameObject tool;
            while ((tool = Host.Find("CoroutineTool_BRIRERELConnectionController")) != null)
            {
                UnityEngine.Object.DestroyImmediate(tool);
            }
            base.Dispose();
        }

        private class Recorder : IEventHandler
        {
            /// <summary>
            /// Locked when adding and when the test reads it, since the bridge may call in from
            /// another thread than the test's.
            /// </summary>
            public readonly List<uint> SubTypes = new List<uint>();
            public void OnEventCallback(BRIRERELUnityEvent e, IntPtr data, int length, ulong tag)
            {
                lock (SubTypes) SubTypes.Add(e.SubType);
            }
        }

        private static byte[] Broadcast(ulong appId, bool pairing, int length = 24)
        {
            var data = new byte[length];
            data[0] = 0x5A;
            data[1] = 0x5B;
            data[2] = (byte)(pairing ? 1 : 0);
            new byte[] { 127, 0, 0, 1 }.CopyTo(data, 6);
            new byte[] { 0x60, 0x60, 0x1F, 0x00, 0x00, 0x01 }.CopyTo(data, 10);
            if (length >= 24) BitConverter.GetBytes(appId).CopyTo(data, 16);
            return data;
        }

        private static void SendToApp(byte[] packet)
        {
            using (var udp = new UdpClient())
            {
                // Sent to the port the connection's UDP server currently listens on, which J73
                // moves first.
                udp.Send(packet, packet.Length, "127.0.0.1", BRIRERELServiceManager.Instance.Connection.mRM_UDP_SERVER_PORT);
            }
        }

        [Fact]
        public void J71_get_set_listen_and_action_through_the_command_controller()
        {
            var command = BRIRERELServiceManager.Instance.Command;
            var key = BRIRERELKeys.BRIRERELRobomasterSystemSpeakerVolumn;
            var pushed = new List<long>();
            // The listener records pushed values; the set of 7 must both be answered and come back
            // as a push.
            command.StartListeningOnKey(key, this, r => { if (r.Succeeded) pushed.Add(r.Value.LongValue); });

            BRIRERELResult set = null, got = null, acted = null;
            command.SetValueForKey(key, new BRIRERELLongParamValue(7), r => set = r);
            Assert.True(Host.RunUntil(() => set != null && pushed.Contains(7), 60));
            Assert.True(set.Succeeded);

            command.GetValueForKey(key, r => got = r);
            // The get and the action are sent back to back and awaited together.
            command.performAction(BRIRERELKeys.BRIRERELCameraStartShootPhoto, r => acted = r);
            Assert.True(Host.RunUntil(() => got != null && acted != null, 60));
            Assert.Equal(7, got.Value.LongValue);
            Assert.True(acted.Succeeded);
        }

        [Fact]
        public void J72_bridge_events_reach_the_handler_of_their_type_and_the_main_thread()
        {
            var activation = new Recorder();
            var connection = new Recorder();
            var bridge = BRIRERELUnityBridge.Instance();
            bridge.RegisterEventHandler(activation, BRIRERELUnityEventType.Activation);
            bridge.RegisterEventHandler(connection, BRIRERELUnityEventType.Connection);
            int listenedOn = -1;
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemConnection, this,
                r => { if (r.Succeeded && r.Value.BoolValue) listenedOn = Environment.CurrentManagedThreadId; });

            // The host address is set before Start; after that the activation handler must get the
            // serial number, then the activation status, while the connection handler gets
            // nothing.
            bridge.SendEvent(new BRIRERELUnityEvent(BRIRERELUnityEventType.Connection, (uint)BRIRERELConnectionCommandSubType.eConnectionCommand_SetHostAddr), "127.0.0.1", 0);
            bridge.SendEvent(new BRIRERELUnityEvent(BRIRERELUnityEventType.Connection, (uint)BRIRERELConnectionCommandSubType.eConnectionCommand_Start));

            Assert.True(Host.RunUntil(() => { lock (activation.SubTypes) return listenedOn != -1 && activation.SubTypes.Count >= 2; }, 60));
            // The listener must run on the thread that built the test, reached through the
            // dispatcher made in the constructor.
            Assert.Equal(mMainThread, listenedOn);
            lock (activation.SubTypes)
            {
                Assert.Equal(new uint[] { (uint)BRIRERELActivationEventSubTypes.RecvSerialNumber, (uint)BRIRERELActivationEventSubTypes.RobotActivateStatus },
                    activation.SubTypes);
            }
            Assert.Empty(connection.SubTypes);
            bridge.UnregisterEventHandler(activation);
            bridge.UnregisterEventHandler(connection);
        }

        [Fact]
        public void J73_a_pairing_broadcast_with_this_apps_id_points_the_robot_at_its_sender()
        {
            var connection = BRIRERELServiceManager.Instance.Connection;
            // Every Player on this machine binds the app's port too: the server moves to a free one.
            bool restarted = false;
            Application.logMessageReceived += (text, stack, type) => restarted |= text.Contains("UDP Server Restart");
            // ReStartUDP is given a port that the borrowed socket still holds; the socket lets go
            // at the end of the using, and the test waits for the restart log line before sending.
            using (var free = new UdpClient(0)) connection.ReStartUDP(((System.Net.IPEndPoint)free.Client.LocalEndPoint).Port);
            Assert.True(Host.RunUntil(() => restarted, 60));
            var pointedAt = new List<string>();
            connection.OnConnectIPChanged += pointedAt.Add;
            bool linked = false;
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELAirLinkConnection, this,
                r => linked = r.Succeeded && r.Value.BoolValue);

            // None of these three may be accepted: an encrypted packet too short to hold the id, a
            // full one left unencrypted, and an encrypted one with another app's id.
            SendToApp(BRIRERELCommonAlgorithm.SimpleEncrypt(Broadcast(connection.AppID, true, 20)));
            SendToApp(Broadcast(connection.AppID, true));
            SendToApp(BRIRERELCommonAlgorithm.SimpleEncrypt(Broadcast(connection.AppID + 1, true)));
            Host.Run(0.5);
            Assert.Empty(pointedAt);
            Assert.False(linked);

            SendToApp(BRIRERELCommonAlgorithm.SimpleEncrypt(Broadcast(connection.AppID, true)));
            Assert.True(Host.RunUntil(() => linked, 60));
            Assert.Equal(new[] { "127.0.0.1" }, pointedAt);
            Assert.Equal("127.0.0.1", connection.CurrentConnectIP);
        }

        [Fact]
        public void A_key_the_robot_does_not_know_is_answered_with_an_error_that_reaches_the_callback_as_failed()
        {
            var command = BRIRERELServiceManager.Instance.Command;
            BRIRERELResult got = null, set = null;
            // Both arm keys get error answers, and afterwards GetAvailableValueForKey reports no
            // value for the key.
            command.GetValueForKey(BRIRERELKeys.BRIRERELRobomasterArmConnection, r => got = r);
            command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterArmControlMode, 1, r => set = r);
            Assert.True(Host.RunUntil(() => got != null && set != null, 60));
            Assert.False(got.Succeeded);
            Assert.NotEqual(0, got.ErrorCode);
            Assert.False(set.Succeeded);
            Assert.False(command.GetAvailableValueForKey(BRIRERELKeys.BRIRERELRobomasterArmConnection).Succeeded);
        }
    }

    /// <summary>The key table the protocol rests on: ids and the other spellings of keys.</summary>
    public class RobotKeyTests
    {
        [Fact]
        public void Every_key_has_its_own_wire_id_and_its_other_spellings_resolve_to_it()
        {
            var seen = new HashSet<uint>();
            // Walks every public static field of the key enum, skipping None and Count.
            foreach (var field in typeof(BRIRERELKeys).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var key = (BRIRERELKeys)field.GetValue(null);
                if (key == BRIRERELKeys.BRIRERELKeyNone || key == BRIRERELKeys.BRIRERELKeysCount) continue;
                var property = BRIRERELKeyHelper.GetKeyProperty(key);
                Assert.NotNull(property);
                Assert.Equal(key, BRIRERELKeyHelper.GetKeyByKeyValue(property.Value));
                // Ids must be unique only among fields carrying KeyPropertyAttribute; a field
                // without it is another spelling whose id may repeat one already seen, and the
                // field's name is the failure message.
                if (field.IsDefined(typeof(KeyPropertyAttribute), false)) Assert.True(seen.Add(property.Value), field.Name);
            }
            Assert.True(BRIRERELKeyHelper.HasAccessType(BRIRERELKeys.ConnectionState, KeyAccessType.AccessType_Read));
        }
    }
}
