/*
 * Sends and receives the judge's three client RPCs over UNet without attributes. Each RPC has a
 * fixed hash, and the static constructor binds each hash to a receiver that reads the arguments in
 * the order its CallRpc sender wrote them. Subclasses add their own receivers through RegisterRpc.
 * A sender gets a message from RpcWriter, appends its argument and hands it to SendRPCInternal on
 * channel 0, so only the server sends, and receivers run only where a client is active.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    /// <summary>
    /// The members UNet's weaver generates for BattleJudge's [ClientRpc]s (there is no weaver):
    /// the CallRpc senders, the receivers and their registration; and the same for the judges'
    /// own RPCs through RpcWriter and RegisterRpc.
    /// </summary>
    public abstract partial class BattleJudge
    {
        /// <summary>
        /// These hashes name the RPCs on the wire, so every peer must use the same values, and no
        /// two RPCs registered under BattleJudge, subclasses' included, may share one.
        /// </summary>
        private const int kRpcRpcChangeJudgeState = 1142858612;
        private const int kRpcRpcSyncConfiguration = -1826406271;
        private const int kRpcRpcSyncBattleInfo = 1387231880;

        static BattleJudge()
        {
            RegisterRpc(kRpcRpcChangeJudgeState, (judge, reader) => judge.RpcChangeJudgeState((int)reader.ReadPackedUInt32()));
            RegisterRpc(kRpcRpcSyncConfiguration, (judge, reader) => judge.RpcSyncConfiguration(reader.ReadString()));
            RegisterRpc(kRpcRpcSyncBattleInfo, (judge, reader) => judge.RpcSyncBattleInfo(reader.ReadString()));
            // Enters the type in UNet's script CRC check, which compares the behaviours known to
            // both peers.
            NetworkCRC.RegisterBehaviour("BattleJudge", 0);
        }

        protected static void RegisterRpc(int hash, global::System.Action<BattleJudge, NetworkReader> invoke)
        {
            // Every receiver is registered under typeof(BattleJudge) and casts the object back to
            // BattleJudge before invoking.
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudge), hash, (obj, reader) =>
            {
                if (!NetworkClient.active)
                {
                    Debug.LogError("RPC called on server.");
                    return;
                }
                invoke((BattleJudge)obj, reader);
            });
        }

        /// <summary>An RPC's message to every client; null (and an error) off the server.</summary>
        protected NetworkWriter RpcWriter(int hash)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function called on client.");
                return null;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            // Header: a zero size that the send fills in, then UNet's RPC message type. The hash
            // and this object's netId follow, and the receiving peer uses them to find the object
            // and the delegate.
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)hash);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            return networkWriter;
        }

        public void CallRpcChangeJudgeState(int value)
        {
            NetworkWriter w = RpcWriter(kRpcRpcChangeJudgeState);
            // Off the server, RpcWriter has already logged an error; nothing is sent and the RPC
            // does not run locally either.
            if (w == null) return;
            w.WritePackedUInt32((uint)value);
            SendRPCInternal(w, 0, "RpcChangeJudgeState");
        }

        public void CallRpcSyncConfiguration(string value)
        {
            NetworkWriter w = RpcWriter(kRpcRpcSyncConfiguration);
            if (w == null) return;
            w.Write(value);
            SendRPCInternal(w, 0, "RpcSyncConfiguration");
        }

        public void CallRpcSyncBattleInfo(string value)
        {
            NetworkWriter w = RpcWriter(kRpcRpcSyncBattleInfo);
            if (w == null) return;
            w.Write(value);
            SendRPCInternal(w, 0, "RpcSyncBattleInfo");
        }
    }
}
