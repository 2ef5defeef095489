// Stand-in for Unity's UNet high-level API (UnityEngine.Networking, removed from Unity in 2019.1),
// not Unity's code. A plain working network: a server listens on TCP (networkPort) and a client
// connects to it; messages are UNet's frames ([size][msgType][body]) written by NetworkWriter.
// A host is its own client: its local connection hands messages over in-process, and it shares
// the server's objects. Spawned objects are made on clients from the Resources path of their
// prefab; [SyncVar]s reach clients through the dirty bits and OnSerialize/OnDeserialize the
// weaver would have generated (the app's code carries them); commands and RPCs go through the
// Send*Internal calls and delegates those members register. There is no weaver: a Cmd/Rpc method
// the app calls directly runs where it is called. NetworkDiscovery broadcasts on this machine's
// loopback broadcast address (UDP), so every Player on it hears a room. Messages are handled on
// the main thread once a frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { public string hook; }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { public int channel; }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { public int channel; }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkSettingsAttribute : Attribute { public int channel; public float sendInterval = 0.1f; }

    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        public NetworkInstanceId(uint value) { Value = value; }
        public uint Value { get; }
        public bool IsEmpty() { return Value == 0; }
        public static NetworkInstanceId Invalid { get { return new NetworkInstanceId(uint.MaxValue); } }
        public bool Equals(NetworkInstanceId other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is NetworkInstanceId o && Equals(o); }
        public override int GetHashCode() { return (int)Value; }
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.Value == b.Value; }
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.Value != b.Value; }
        public override string ToString() { return Value.ToString(); }
    }

    public class MsgType
    {
        public const short ObjectDestroy = 1, Rpc = 2, ObjectSpawn = 3, Command = 5, UpdateVars = 8;
        public const short Ready = 35, AddPlayer = 37, Scene = 39, LobbyAddPlayerFailed = 45;
    }

    public static class NetworkCRC
    {
        private static readonly Dictionary<string, int> sBehaviours = new Dictionary<string, int>();
        public static void RegisterBehaviour(string name, int channel) { lock (sBehaviours) sBehaviours[name] = channel; }
    }

    public class NetworkWriter
    {
        private readonly MemoryStream mStream = new MemoryStream();
        private readonly BinaryWriter mWriter;
        public NetworkWriter() { mWriter = new BinaryWriter(mStream, Encoding.UTF8); }
        public short Position { get { return (short)mStream.Position; } }
        public byte[] ToArray() { return mStream.ToArray(); }
        public void StartMessage(short msgType) { mStream.SetLength(0); Write((short)0); Write(msgType); }
        /// <summary>Writes the body's size into the frame's first two bytes.</summary>
        public void FinishMessage()
        {
            long end = mStream.Position;
            mStream.Position = 0;
            mWriter.Write((ushort)(end - 4));
            mStream.Position = end;
        }
        public void Write(byte value) { mWriter.Write(value); }
        public void Write(short value) { mWriter.Write(value); }
        public void Write(ushort value) { mWriter.Write(value); }
        public void Write(int value) { mWriter.Write(value); }
        public void Write(uint value) { mWriter.Write(value); }
        public void Write(float value) { mWriter.Write(value); }
        public void Write(bool value) { mWriter.Write(value); }
        /// <summary>
        /// Strings go out as BinaryWriter writes them: a 7-bit-encoded length, then the UTF-8
        /// bytes. UNet prefixes a ushort byte count instead. A null string still becomes an empty
        /// string, as in UNet.
        /// </summary>
        public void Write(string value) { mWriter.Write(value ?? ""); }
        public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
        /// <summary>
        /// The length goes out packed, and a null buffer throws here. UNet writes a ushort length,
        /// and writes a zero length for null.
        /// </summary>
        public void WriteBytesFull(byte[] buffer) { WritePackedUInt32((uint)buffer.Length); mWriter.Write(buffer); }
        /// <summary>
        /// Writes seven bits per byte, low bits first, with the top bit set while more bytes
        /// follow; 300 gives 0xAC then 0x02. UNet's packing puts values up to 240 in one byte, so
        /// these bytes do not match UNet's.
        /// </summary>
        public void WritePackedUInt32(uint value)
        {
            do
            {
                byte b = (byte)(value & 0x7f);
                value >>= 7;
                mWriter.Write(value != 0 ? (byte)(b | 0x80) : b);
            } while (value != 0);
        }
    }

    public class NetworkReader
    {
        private readonly BinaryReader mReader;
        public NetworkReader(byte[] buffer) { mReader = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8); }
        public byte ReadByte() { return mReader.ReadByte(); }
        public short ReadInt16() { return mReader.ReadInt16(); }
        public ushort ReadUInt16() { return mReader.ReadUInt16(); }
        public int ReadInt32() { return mReader.ReadInt32(); }
        public uint ReadUInt32() { return mReader.ReadUInt32(); }
        public float ReadSingle() { return mReader.ReadSingle(); }
        public bool ReadBoolean() { return mReader.ReadBoolean(); }
        public string ReadString() { return mReader.ReadString(); }
        public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }
        public byte[] ReadBytesAndSize() { return mReader.ReadBytes((int)ReadPackedUInt32()); }
        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = mReader.ReadByte();
                value |= (uint)(b & 0x7f) << shift;
                if ((b & 0x80) == 0) return value;
            }
        }
    }

    /// <summary>A link between the server and one client: a TCP socket, or the host's local link.</summary>
    public class NetworkConnection
    {
        public int connectionId;
        public string address;
        public bool isReady;
        internal TcpClient mTcp;
        internal NetworkConnection mLocalPeer;
        internal bool mClosed;
        internal GameObject mPlayer;
        internal ConcurrentQueue<KeyValuePair<NetworkConnection, byte[]>> mInbox;

        public bool isConnected { get { return !mClosed; } }

        /// <summary>
        /// channelId is ignored. Every frame goes in order over the one TCP stream or in-process
        /// queue, where UNet sends on the quality of service of the given channel.
        /// </summary>
        public virtual bool SendWriter(NetworkWriter writer, int channelId)
        {
            return SendBytes(writer.ToArray());
        }

        internal bool SendBytes(byte[] frame)
        {
            if (mClosed) return false;
            if (mLocalPeer != null)
            {
                mLocalPeer.mInbox.Enqueue(new KeyValuePair<NetworkConnection, byte[]>(mLocalPeer, frame));
                return true;
            }
            try
            {
                lock (this) mTcp.GetStream().Write(frame, 0, frame.Length);
                return true;
            }
            catch (Exception) { return false; }
        }

        public void Disconnect()
        {
            if (mClosed) return;
            mClosed = true;
            try { mTcp?.Close(); } catch (Exception) { }
            mInbox?.Enqueue(new KeyValuePair<NetworkConnection, byte[]>(this, null));
        }

        /// <summary>Reads frames from the socket on a thread of its own into the inbox; null marks the end.</summary>
        internal void StartReading()
        {
            var thread = new Thread(() =>
            {
                try
                {
                    var stream = mTcp.GetStream();
                    var header = new byte[4];
                    while (true)
                    {
                        if (!ReadFull(stream, header, 4)) break;
                        int size = header[0] | header[1] << 8;
                        var frame = new byte[size + 4];
                        Array.Copy(header, frame, 4);
                        if (!ReadFull(stream, frame, size, 4)) break;
                        mInbox.Enqueue(new KeyValuePair<NetworkConnection, byte[]>(this, frame));
                    }
                }
                catch (Exception) { }
                mClosed = true;
                mInbox.Enqueue(new KeyValuePair<NetworkConnection, byte[]>(this, null));
            }) { IsBackground = true, Name = "UNet read " + address };
            thread.Start();
        }

        private static bool ReadFull(Stream stream, byte[] buffer, int count, int offset = 0)
        {
            int done = 0;
            while (done < count)
            {
                int n = stream.Read(buffer, offset + done, count - done);
                if (n <= 0) return false;
                done += n;
            }
            return true;
        }
    }

    /// <summary>Runs the network once a frame on the main thread, after the scripts.</summary>
    internal static class UNetLoop
    {
        private static bool sHooked;
        internal static void Ensure()
        {
            if (sHooked) return;
            sHooked = true;
            Engine.FrameEnd += () =>
            {
                try
                {
                    NetworkServer.Update();
                    ClientScene.Update();
                    NetworkManager.singleton?.UpdateScene();
                }
                catch (Exception e) { Debug.LogException(e); }
            };
        }
    }

    public static class NetworkTransport
    {
        public static bool IsStarted { get; private set; }
        /// <summary>
        /// Only marks the transport as started; UNet's Init also starts its native transport layer.
        /// </summary>
        public static void Init() { IsStarted = true; }
        public static void Shutdown()
        {
            IsStarted = false;
            foreach (var d in NetworkDiscovery.sRunning.ToArray()) d.StopBroadcast();
        }
        public static bool IsBroadcastDiscoveryRunning() { return NetworkDiscovery.sRunning.Any(d => d.isServer); }
    }

    public static class NetworkServer
    {
        private static TcpListener sListener;
        private static readonly List<NetworkConnection> sConnections = new List<NetworkConnection>();
        internal static readonly Dictionary<uint, NetworkIdentity> sSpawned = new Dictionary<uint, NetworkIdentity>();
        internal static readonly ConcurrentQueue<KeyValuePair<NetworkConnection, byte[]>> sInbox = new ConcurrentQueue<KeyValuePair<NetworkConnection, byte[]>>();
        private static uint sNextNetId = 1;

        public static bool active { get; private set; }
        public static bool localClientActive { get; private set; }
        public static NetworkConnection localConnection { get { return sConnections.Count > 0 ? sConnections[0] : null; } }
        public static ReadOnlyCollection<NetworkConnection> connections { get { return sConnections.AsReadOnly(); } }

        internal static bool Listen(int port)
        {
            try
            {
                sListener = new TcpListener(IPAddress.Any, port);
                sListener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("UNet: the server cannot listen on port " + port + ": " + e.Message);
                sListener = null;
                return false;
            }
            active = true;
            sConnections.Clear();
            sConnections.Add(null);
            UNetLoop.Ensure();
            var listener = sListener;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var tcp = listener.AcceptTcpClient();
                        tcp.NoDelay = true;
                        var conn = new NetworkConnection { mTcp = tcp, mInbox = sInbox, address = ((IPEndPoint)tcp.Client.RemoteEndPoint).Address.ToString() };
                        sInbox.Enqueue(new KeyValuePair<NetworkConnection, byte[]>(conn, new byte[0]));
                        conn.StartReading();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true, Name = "UNet accept" }.Start();
            return true;
        }

        /// <summary>The host's own client: a pair of local connections handing messages over in-process.</summary>
        internal static NetworkConnection AddLocalClient()
        {
            var toClient = new NetworkConnection { connectionId = 0, address = "localhost", mInbox = sInbox };
            var toServer = new NetworkConnection { connectionId = 0, address = "localhost", mInbox = ClientScene.sInbox };
            toClient.mLocalPeer = toServer;
            toServer.mLocalPeer = toClient;
            sConnections[0] = toClient;
            localClientActive = true;
            NetworkManager.singleton?.OnServerConnect(toClient);
            ClientScene.sInbox.Enqueue(new KeyValuePair<NetworkConnection, byte[]>(toServer, new byte[0]));
            return toServer;
        }

        public static void Shutdown()
        {
            try { sListener?.Stop(); } catch (Exception) { }
            sListener = null;
            foreach (var c in sConnections.ToArray()) c?.Disconnect();
            sConnections.Clear();
            sSpawned.Clear();
            while (sInbox.TryDequeue(out _)) { }
            active = false;
            localClientActive = false;
        }

        public static void Spawn(GameObject obj) { SpawnObject(obj, null); }

        internal static void SpawnObject(GameObject obj, NetworkConnection owner)
        {
            if (!active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active."); return; }
            // NetworkIdentity.Of adds an identity to an object that has none, so the spawn goes
            // ahead. UNet logs an error and does not spawn such an object.
            var id = NetworkIdentity.Of(obj);
            if (id.netId.IsEmpty()) id.netId = new NetworkInstanceId(sNextNetId++);
            id.isServer = true;
            id.connectionToClient = owner;
            sSpawned[id.netId.Value] = id;
            foreach (var nb in id.Behaviours) nb.OnStartServer();
            foreach (var conn in sConnections) if (conn != null && conn.isReady) SendSpawn(id, conn);
        }

        /// <summary>
        /// Only calls Object.Destroy; the ObjectDestroy message goes out later, from
        /// NetworkIdentity.OnDestroy through Unspawn. UNet's NetworkServer.Destroy sends that
        /// message itself before destroying the object.
        /// </summary>
        public static void Destroy(GameObject obj) { Object.Destroy(obj); }

        internal static void Unspawn(NetworkIdentity id)
        {
            if (!sSpawned.Remove(id.netId.Value)) return;
            var w = new NetworkWriter();
            w.StartMessage(MsgType.ObjectDestroy);
            w.Write(id.netId);
            w.FinishMessage();
            SendToReady(w.ToArray(), false);
        }

        internal static void SendSpawn(NetworkIdentity id, NetworkConnection conn)
        {
            var state = new NetworkWriter();
            foreach (var nb in id.Behaviours) nb.OnSerialize(state, true);
            var w = new NetworkWriter();
            w.StartMessage(MsgType.ObjectSpawn);
            w.Write(id.gameObject.resourcePath ?? "");
            w.Write(id.netId);
            w.Write(id.connectionToClient == conn);
            w.WriteBytesFull(state.ToArray());
            w.FinishMessage();
            conn.SendBytes(w.ToArray());
        }

        internal static void SendToReady(byte[] frame, bool local)
        {
            foreach (var conn in sConnections)
                if (conn != null && conn.isReady && (local || conn.mLocalPeer == null)) conn.SendBytes(frame);
        }

        public static void SetClientReady(NetworkConnection conn)
        {
            if (conn.isReady) return;
            conn.isReady = true;
            foreach (var id in sSpawned.Values.ToArray()) if (id != null && id.gameObject.activeInHierarchy) SendSpawn(id, conn);
        }

        public static void SetAllClientsNotReady()
        {
            foreach (var conn in sConnections) if (conn != null) conn.isReady = false;
        }

        /// <summary>The connection's player object becomes obj, owned by it and spawned to the clients.</summary>
        public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            // playerControllerId is ignored, so each connection holds one player object. UNet
            // keeps a player controller for each id on a connection.
            conn.mPlayer = player;
            var id = NetworkIdentity.Of(player);
            if (sSpawned.ContainsKey(id.netId.Value))
            {
                id.connectionToClient = conn;
                if (conn.isReady) SendSpawn(id, conn);
            }
            else SpawnObject(player, conn);
            return true;
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            return ReplacePlayerForConnection(conn, player, playerControllerId);
        }

        internal static void Update()
        {
            while (sInbox.TryDequeue(out var item))
            {
                var conn = item.Key;
                if (item.Value == null) { Disconnected(conn); continue; }
                if (item.Value.Length == 0)
                {
                    if (conn.mLocalPeer != null || !active) continue;
                    conn.connectionId = sConnections.Count;
                    sConnections.Add(conn);
                    NetworkManager.singleton?.OnServerConnect(conn);
                    continue;
                }
                if (conn.mClosed || !sConnections.Contains(conn)) continue;
                Handle(conn, item.Value);
            }
            if (!active) return;
            foreach (var id in sSpawned.Values.ToArray())
            {
                if (id == null) continue;
                var behaviours = id.Behaviours;
                if (!behaviours.Any(nb => nb.syncVarDirtyBits != 0)) continue;
                var w = new NetworkWriter();
                w.StartMessage(MsgType.UpdateVars);
                w.Write(id.netId);
                foreach (var nb in behaviours) nb.OnSerialize(w, false);
                w.FinishMessage();
                SendToReady(w.ToArray(), false);
                foreach (var nb in behaviours) nb.ClearAllDirtyBits();
            }
        }

        private static void Disconnected(NetworkConnection conn)
        {
            int index = sConnections.IndexOf(conn);
            if (index < 0) return;
            conn.mClosed = true;
            sConnections[index] = null;
            NetworkManager.singleton?.OnServerDisconnect(conn);
        }

        internal static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (var id in sSpawned.Values.ToArray())
                if (id != null && id.connectionToClient == conn) Object.Destroy(id.gameObject);
        }

        private static void Handle(NetworkConnection conn, byte[] frame)
        {
            var reader = new NetworkReader(frame);
            reader.ReadUInt16();
            short type = reader.ReadInt16();
            switch (type)
            {
                case MsgType.Ready:
                    NetworkManager.singleton?.OnServerReady(conn);
                    break;
                case MsgType.AddPlayer:
                    NetworkManager.singleton?.OnServerAddPlayer(conn, reader.ReadInt16());
                    break;
                case MsgType.Command:
                {
                    int hash = (int)reader.ReadPackedUInt32();
                    uint netId = reader.ReadPackedUInt32();
                    if (!sSpawned.TryGetValue(netId, out var id) || id == null) break;
                    if (id.connectionToClient != conn)
                    {
                        Debug.LogWarning("Command for object without authority [netId=" + netId + "]");
                        break;
                    }
                    NetworkBehaviour.Invoke(NetworkBehaviour.sCommands, hash, id, reader);
                    break;
                }
            }
        }
    }

    /// <summary>The client's side: the objects the server spawned here, and its messages.</summary>
    internal static class ClientScene
    {
        internal static readonly Dictionary<uint, NetworkIdentity> sObjects = new Dictionary<uint, NetworkIdentity>();
        internal static readonly ConcurrentQueue<KeyValuePair<NetworkConnection, byte[]>> sInbox = new ConcurrentQueue<KeyValuePair<NetworkConnection, byte[]>>();
        internal static NetworkConnection readyConnection;
        internal static NetworkIdentity localPlayer;

        /// <summary>
        /// Ready and AddPlayer are internal, like the whole class. UNet's ClientScene and these two
        /// methods are public, so app code can call them there but not against this stub.
        /// </summary>
        internal static void Ready(NetworkConnection conn)
        {
            readyConnection = conn;
            Send(conn, MsgType.Ready, null);
        }

        internal static void AddPlayer(NetworkConnection conn)
        {
            Send(conn, MsgType.AddPlayer, w => w.Write((short)0));
        }

        private static void Send(NetworkConnection conn, short type, Action<NetworkWriter> body)
        {
            var w = new NetworkWriter();
            w.StartMessage(type);
            body?.Invoke(w);
            w.FinishMessage();
            conn.SendBytes(w.ToArray());
        }

        internal static void DestroyAllClientObjects()
        {
            foreach (var id in sObjects.Values.ToArray())
                if (id != null && !id.isServer) Object.Destroy(id.gameObject);
            sObjects.Clear();
            localPlayer = null;
            readyConnection = null;
            while (sInbox.TryDequeue(out _)) { }
        }

        internal static void Update()
        {
            while (sInbox.TryDequeue(out var item))
            {
                var conn = item.Key;
                var client = NetworkManager.singleton?.client;
                if (client == null || client.connection != conn) continue;
                if (item.Value == null) { client.isConnected = false; NetworkManager.singleton.OnClientDisconnect(conn); continue; }
                if (item.Value.Length == 0) { client.isConnected = true; NetworkManager.singleton.OnClientConnect(conn); continue; }
                Handle(conn, item.Value, conn.mLocalPeer != null);
            }
        }

        private static void Handle(NetworkConnection conn, byte[] frame, bool local)
        {
            var reader = new NetworkReader(frame);
            reader.ReadUInt16();
            short type = reader.ReadInt16();
            switch (type)
            {
                case MsgType.ObjectSpawn:
                    Spawned(reader.ReadString(), reader.ReadPackedUInt32(), reader.ReadBoolean(), reader.ReadBytesAndSize(), local);
                    break;
                case MsgType.ObjectDestroy:
                {
                    uint netId = reader.ReadPackedUInt32();
                    if (local || !sObjects.TryGetValue(netId, out var id)) break;
                    sObjects.Remove(netId);
                    if (id == null) break;
                    foreach (var nb in id.Behaviours) nb.OnNetworkDestroy();
                    Object.Destroy(id.gameObject);
                    break;
                }
                case MsgType.Rpc:
                {
                    int hash = (int)reader.ReadPackedUInt32();
                    uint netId = reader.ReadPackedUInt32();
                    var id = Find(netId, local);
                    if (id != null) NetworkBehaviour.Invoke(NetworkBehaviour.sRpcs, hash, id, reader);
                    break;
                }
                case MsgType.UpdateVars:
                {
                    var id = local ? null : Find(reader.ReadPackedUInt32(), false);
                    if (id == null) break;
                    foreach (var nb in id.Behaviours) nb.OnDeserialize(reader, false);
                    break;
                }
                case MsgType.Scene:
                    if (!local) NetworkManager.singleton?.ClientChangeScene(reader.ReadString());
                    break;
                case MsgType.LobbyAddPlayerFailed:
                    (NetworkManager.singleton as NetworkLobbyManager)?.OnLobbyClientAddPlayerFailed();
                    break;
            }
        }

        private static NetworkIdentity Find(uint netId, bool local)
        {
            NetworkIdentity id;
            if (local) NetworkServer.sSpawned.TryGetValue(netId, out id);
            else sObjects.TryGetValue(netId, out id);
            return id;
        }

        private static void Spawned(string assetId, uint netId, bool isLocal, byte[] state, bool local)
        {
            NetworkIdentity id;
            if (local)
            {
                if (!NetworkServer.sSpawned.TryGetValue(netId, out id) || id == null) return;
            }
            else
            {
                if (!sObjects.TryGetValue(netId, out id) || id == null)
                {
                    var prefab = Resources.Load<GameObject>(assetId);
                    if (prefab == null) { Debug.LogError("UNet: no prefab " + assetId + " to spawn"); return; }
                    var go = Object.Instantiate(prefab);
                    go.name = prefab.name;
                    id = NetworkIdentity.Of(go);
                    id.netId = new NetworkInstanceId(netId);
                    id.connectionToServer = readyConnection;
                    sObjects[netId] = id;
                }
                var reader = new NetworkReader(state);
                foreach (var nb in id.Behaviours) nb.OnDeserialize(reader, true);
            }
            bool becameLocal = isLocal && !id.isLocalPlayer;
            if (isLocal)
            {
                id.isLocalPlayer = true;
                id.hasAuthority = true;
                localPlayer = id;
            }
            if (!id.isClient)
            {
                id.isClient = true;
                foreach (var nb in id.Behaviours) { nb.PreStartClient(); nb.OnStartClient(); }
            }
            if (becameLocal) foreach (var nb in id.Behaviours) nb.OnStartLocalPlayer();
        }
    }

    public class NetworkClient
    {
        public static bool active { get; internal set; }
        public bool isConnected { get; internal set; }
        public NetworkConnection connection { get; internal set; }

        /// <summary>
        /// Internal here, while UNet's NetworkClient.Connect is public, so app code cannot connect
        /// a client it made itself.
        /// </summary>
        internal void Connect(string address, int port)
        {
            var conn = new NetworkConnection { address = address, mInbox = ClientScene.sInbox, mTcp = new TcpClient { NoDelay = true } };
            connection = conn;
            UNetLoop.Ensure();
            new Thread(() =>
            {
                try
                {
                    conn.mTcp.Connect(address, port);
                    ClientScene.sInbox.Enqueue(new KeyValuePair<NetworkConnection, byte[]>(conn, new byte[0]));
                    conn.StartReading();
                }
                catch (Exception)
                {
                    conn.mClosed = true;
                    ClientScene.sInbox.Enqueue(new KeyValuePair<NetworkConnection, byte[]>(conn, null));
                }
            }) { IsBackground = true, Name = "UNet connect" }.Start();
        }

        public void Disconnect()
        {
            isConnected = false;
            connection?.Disconnect();
        }
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId { get; internal set; }
        public bool isServer { get; internal set; }
        public bool isClient { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
        public bool hasAuthority { get; internal set; }
        public NetworkConnection connectionToClient { get; internal set; }
        public NetworkConnection connectionToServer { get; internal set; }
        /// <summary>
        /// Always 0 in this stub. In UNet it is the id of the local player controller the object
        /// belongs to.
        /// </summary>
        public short playerControllerId { get { return 0; } }
        /// <summary>
        /// A Resources path string here, which spawning on clients loads by. UNet's assetId is a
        /// NetworkHash128 matched against registered prefabs.
        /// </summary>
        public string assetId { get { return gameObject.resourcePath; } }

        internal NetworkBehaviour[] Behaviours { get { return GetComponents<NetworkBehaviour>(); } }

        internal static NetworkIdentity Of(GameObject go)
        {
            return go.GetComponent<NetworkIdentity>() ?? go.AddComponent<NetworkIdentity>();
        }

        private void OnDestroy()
        {
            if (isServer) NetworkServer.Unspawn(this);
            if (isClient && !isServer) ClientScene.sObjects.Remove(netId.Value);
        }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        internal static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> sCommands = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();
        internal static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> sRpcs = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();

        private uint mSyncVarDirtyBits;
        protected bool syncVarHookGuard { get; set; }
        public uint syncVarDirtyBits { get { return mSyncVarDirtyBits; } }

        private NetworkIdentity Identity { get { return NetworkIdentity.Of(gameObject); } }
        public bool isServer { get { return Identity.isServer && NetworkServer.active; } }
        public bool isClient { get { return Identity.isClient; } }
        public bool isLocalPlayer { get { return Identity.isLocalPlayer; } }
        public bool hasAuthority { get { return Identity.hasAuthority; } }
        public NetworkInstanceId netId { get { return Identity.netId; } }
        public NetworkConnection connectionToClient { get { return Identity.connectionToClient; } }
        public NetworkConnection connectionToServer { get { return Identity.connectionToServer; } }
        public short playerControllerId { get { return 0; } }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
        {
            lock (sCommands) sCommands[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func);
        }

        protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
        {
            lock (sRpcs) sRpcs[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func);
        }

        internal static void Invoke(Dictionary<int, KeyValuePair<Type, CmdDelegate>> table, int hash, NetworkIdentity id, NetworkReader reader)
        {
            if (!table.TryGetValue(hash, out var entry)) { Debug.LogError("UNet: no handler for hash " + hash); return; }
            var target = id.Behaviours.FirstOrDefault(nb => entry.Key.IsInstanceOfType(nb));
            if (target != null) entry.Value(target, reader);
        }

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (Equals(value, fieldValue)) return;
            fieldValue = value;
            SetDirtyBit(dirtyBit);
        }

        public void SetDirtyBit(uint dirtyBit) { mSyncVarDirtyBits |= dirtyBit; }
        public void ClearAllDirtyBits() { mSyncVarDirtyBits = 0; }

        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            if (!isLocalPlayer && !hasAuthority) { Debug.LogWarning("Trying to send command for object without authority."); return; }
            if (ClientScene.readyConnection == null) { Debug.LogError("Send command attempted with no client running [client=" + ClientScene.readyConnection + "]."); return; }
            writer.FinishMessage();
            ClientScene.readyConnection.SendWriter(writer, channelId);
        }

        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
        {
            if (!isServer) { Debug.LogWarning("ClientRpc call on un-spawned object"); return; }
            writer.FinishMessage();
            NetworkServer.SendToReady(writer.ToArray(), true);
        }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            if (!initialState) writer.WritePackedUInt32(0);
            return false;
        }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
            if (!initialState) reader.ReadPackedUInt32();
        }

        public virtual void PreStartClient() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnNetworkDestroy() { }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public static string networkSceneName = "";

        public int networkPort = 7777;
        public string networkAddress = "localhost";
        public bool dontDestroyOnLoad = true;
        public bool autoCreatePlayer = true;
        public NetworkClient client;
        public bool isNetworkActive;
        private AsyncOperation mLoadingScene;

        public int numPlayers
        {
            get { return NetworkServer.connections.Count(c => c != null && c.mPlayer != null); }
        }

        private void Awake()
        {
            if (singleton != null && singleton != this) { Destroy(gameObject); return; }
            singleton = this;
            if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
            UNetLoop.Ensure();
        }

        private void OnDestroy()
        {
            if (singleton == this) singleton = null;
        }

        public static void Shutdown()
        {
            if (singleton == null) return;
            singleton.StopHost();
            singleton = null;
        }

        public NetworkClient StartHost()
        {
            OnStartHost();
            if (!StartServer()) return null;
            client = new NetworkClient();
            NetworkClient.active = true;
            client.connection = NetworkServer.AddLocalClient();
            OnStartClient(client);
            return client;
        }

        public bool StartServer()
        {
            if (!NetworkServer.Listen(networkPort)) return false;
            OnStartServer();
            isNetworkActive = true;
            return true;
        }

        public NetworkClient StartClient()
        {
            client = new NetworkClient();
            NetworkClient.active = true;
            client.Connect(networkAddress, networkPort);
            OnStartClient(client);
            isNetworkActive = true;
            return client;
        }

        public void StopHost()
        {
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            NetworkServer.Shutdown();
            isNetworkActive = false;
        }

        public void StopClient()
        {
            OnStopClient();
            client?.Disconnect();
            client = null;
            NetworkClient.active = false;
            ClientScene.DestroyAllClientObjects();
            isNetworkActive = NetworkServer.active;
        }

        public virtual void ServerChangeScene(string newSceneName)
        {
            NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;
            mLoadingScene = SceneManager.LoadSceneAsync(newSceneName);
            var w = new NetworkWriter();
            w.StartMessage(MsgType.Scene);
            w.Write(newSceneName);
            w.FinishMessage();
            foreach (var conn in NetworkServer.connections) if (conn != null && conn.mLocalPeer == null) conn.SendBytes(w.ToArray());
        }

        internal void ClientChangeScene(string newSceneName)
        {
            networkSceneName = newSceneName;
            mLoadingScene = SceneManager.LoadSceneAsync(newSceneName);
        }

        /// <summary>Once a scene load the server or the client began is done, tells both sides.</summary>
        internal void UpdateScene()
        {
            if (mLoadingScene == null || !mLoadingScene.isDone) return;
            mLoadingScene = null;
            if (NetworkServer.active) OnServerSceneChanged(networkSceneName);
            if (client != null && client.isConnected) OnClientSceneChanged(client.connection);
        }

        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { NetworkServer.DestroyPlayersForConnection(conn); }
        public virtual void OnServerReady(NetworkConnection conn) { NetworkServer.SetClientReady(conn); }
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }
        public virtual void OnServerSceneChanged(string sceneName) { }
        public virtual void OnClientConnect(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            if (autoCreatePlayer) ClientScene.AddPlayer(conn);
        }
        public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }
        public virtual void OnClientSceneChanged(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            if (autoCreatePlayer && ClientScene.localPlayer == null) ClientScene.AddPlayer(conn);
        }
        public virtual void OnStartHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopClient() { }
    }

    public class NetworkLobbyManager : NetworkManager
    {
        public int maxPlayers = 4;
        public int minPlayers;
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        public GameObject gamePlayerPrefab;
        public string lobbyScene = "";
        public string playScene = "";
        public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[0];

        public override void OnServerConnect(NetworkConnection conn)
        {
            if (numPlayers >= maxPlayers || SceneManager.GetActiveScene().name != lobbyScene)
            {
                conn.Disconnect();
                return;
            }
            base.OnServerConnect(conn);
        }

        public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (SceneManager.GetActiveScene().name != lobbyScene) return;
            int slot = Array.FindIndex(lobbySlots, p => p == null);
            if (slot < 0 && lobbySlots.Length < maxPlayers)
            {
                slot = lobbySlots.Length;
                Array.Resize(ref lobbySlots, slot + 1);
            }
            if (slot < 0 || lobbyPlayerPrefab == null)
            {
                var w = new NetworkWriter();
                w.StartMessage(MsgType.LobbyAddPlayerFailed);
                w.FinishMessage();
                conn.SendBytes(w.ToArray());
                return;
            }
            var player = Instantiate(lobbyPlayerPrefab.gameObject).GetComponent<NetworkLobbyPlayer>();
            player.slot = (byte)slot;
            lobbySlots[slot] = player;
            NetworkServer.AddPlayerForConnection(conn, player.gameObject, playerControllerId);
        }

        public override void OnServerDisconnect(NetworkConnection conn)
        {
            base.OnServerDisconnect(conn);
            for (int i = 0; i < lobbySlots.Length; i++)
                if (lobbySlots[i] != null && lobbySlots[i].connectionToClient == conn) lobbySlots[i] = null;
            OnLobbyServerDisconnect(conn);
        }

        public override void OnServerReady(NetworkConnection conn)
        {
            var lobbyPlayer = lobbySlots.FirstOrDefault(p => p != null && p.connectionToClient == conn);
            if (SceneManager.GetActiveScene().name != lobbyScene && lobbyPlayer != null && gamePlayerPrefab != null)
                NetworkServer.ReplacePlayerForConnection(conn, Instantiate(gamePlayerPrefab), 0);
            base.OnServerReady(conn);
        }

        public override void OnServerSceneChanged(string sceneName)
        {
            OnLobbyServerSceneChanged(sceneName);
        }

        public override void ServerChangeScene(string sceneName)
        {
            if (sceneName == lobbyScene)
            {
                foreach (var player in lobbySlots)
                {
                    if (player == null || player.connectionToClient == null) continue;
                    var game = player.connectionToClient.mPlayer;
                    if (game != null && game != player.gameObject) Destroy(game);
                    player.readyToBegin = false;
                    NetworkServer.ReplacePlayerForConnection(player.connectionToClient, player.gameObject, 0);
                }
            }
            base.ServerChangeScene(sceneName);
        }

        public void ServerReturnToLobby()
        {
            if (!NetworkServer.active) { Debug.Log("ServerReturnToLobby called on client"); return; }
            ServerChangeScene(lobbyScene);
        }

        public override void OnClientConnect(NetworkConnection conn)
        {
            CallOnClientEnterLobby();
            base.OnClientConnect(conn);
        }

        public override void OnClientDisconnect(NetworkConnection conn)
        {
            OnLobbyClientDisconnect(conn);
            StopClient();
        }

        public override void OnClientSceneChanged(NetworkConnection conn)
        {
            if (SceneManager.GetActiveScene().name == lobbyScene)
            {
                if (client.isConnected) CallOnClientEnterLobby();
            }
            else CallOnClientExitLobby();
            base.OnClientSceneChanged(conn);
        }

        private void CallOnClientEnterLobby()
        {
            OnLobbyClientEnter();
            foreach (var player in FindObjectsOfType<NetworkLobbyPlayer>())
            {
                player.readyToBegin = false;
                player.OnClientEnterLobby();
            }
        }

        private void CallOnClientExitLobby()
        {
            OnLobbyClientExit();
            foreach (var player in FindObjectsOfType<NetworkLobbyPlayer>()) player.OnClientExitLobby();
        }

        /// <summary>
        /// Nothing in this stub calls this, and its body is empty. In UNet the lobby manager calls
        /// it once every lobby player is ready to begin, and the default body changes the server to
        /// playScene.
        /// </summary>
        public virtual void OnLobbyServerPlayersReady() { }
        public virtual void OnLobbyServerDisconnect(NetworkConnection conn) { }
        public virtual void OnLobbyServerSceneChanged(string sceneName) { }
        public virtual void OnLobbyClientEnter() { }
        public virtual void OnLobbyClientExit() { }
        public virtual void OnLobbyClientDisconnect(NetworkConnection conn) { }
        public virtual void OnLobbyClientAddPlayerFailed() { }
    }

    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public byte slot;
        public bool readyToBegin;

        public override void OnStartClient()
        {
            readyToBegin = false;
            OnClientEnterLobby();
        }

        public virtual void OnClientEnterLobby() { }
        public virtual void OnClientExitLobby() { }

        public override bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            writer.WritePackedUInt32(1);
            writer.Write(slot);
            writer.Write(readyToBegin);
            return true;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            if (reader.ReadPackedUInt32() == 0) return;
            slot = reader.ReadByte();
            readyToBegin = reader.ReadBoolean();
        }
    }

    /// <summary>Rooms announced over UDP broadcast on this machine (127.255.255.255): a server sends
    /// broadcastData every broadcastInterval ms, a client hears every server's data.</summary>
    public class NetworkDiscovery : MonoBehaviour
    {
        internal static readonly List<NetworkDiscovery> sRunning = new List<NetworkDiscovery>();

        public int broadcastPort = 47777;
        public int broadcastKey = 2222;
        public int broadcastVersion = 1;
        public int broadcastSubVersion = 1;
        public int broadcastInterval = 1000;
        public string broadcastData = "HELLO";
        public bool running { get; private set; }
        public bool isServer { get; private set; }
        public bool isClient { get; private set; }
        private UdpClient mSocket;
        private float mNextSend;
        private byte[] mPacket;

        /// <summary>
        /// Always returns true. UNet's Initialize logs an error and returns false when
        /// broadcastData is too long for a broadcast packet.
        /// </summary>
        public bool Initialize()
        {
            if (!NetworkTransport.IsStarted) NetworkTransport.Init();
            var data = Encoding.Unicode.GetBytes(broadcastData);
            var head = new NetworkWriter();
            head.Write(broadcastKey);
            head.Write(broadcastVersion);
            head.Write(broadcastSubVersion);
            mPacket = head.ToArray().Concat(data).ToArray();
            return true;
        }

        public bool StartAsServer()
        {
            if (running) { Debug.LogWarning("NetworkDiscovery StartAsServer already started"); return false; }
            mSocket = new UdpClient { EnableBroadcast = true };
            running = isServer = true;
            mNextSend = 0;
            sRunning.Add(this);
            return true;
        }

        public bool StartAsClient()
        {
            if (running) { Debug.LogWarning("NetworkDiscovery StartAsClient already started"); return false; }
            try
            {
                mSocket = new UdpClient { ExclusiveAddressUse = false };
                mSocket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                mSocket.Client.Bind(new IPEndPoint(IPAddress.Any, broadcastPort));
            }
            catch (SocketException e)
            {
                Debug.LogError("NetworkDiscovery StartAsClient cannot listen on port " + broadcastPort + ": " + e.Message);
                mSocket?.Close();
                mSocket = null;
                return false;
            }
            running = isClient = true;
            sRunning.Add(this);
            return true;
        }

        public void StopBroadcast()
        {
            if (!running) { Debug.LogWarning("StopBroadcast not running"); return; }
            mSocket?.Close();
            mSocket = null;
            running = isServer = isClient = false;
            sRunning.Remove(this);
        }

        private void Update()
        {
            if (!running || mSocket == null) return;
            if (isServer && Time.realtimeSinceStartup >= mNextSend)
            {
                mNextSend = Time.realtimeSinceStartup + broadcastInterval / 1000f;
                try { mSocket.Send(mPacket, mPacket.Length, new IPEndPoint(IPAddress.Parse("127.255.255.255"), broadcastPort)); }
                catch (SocketException e) { Debug.LogWarning("NetworkDiscovery broadcast: " + e.Message); }
            }
            while (isClient && mSocket != null && mSocket.Available > 0)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                var packet = mSocket.Receive(ref from);
                if (packet.Length < 12) continue;
                var head = new NetworkReader(packet);
                if (head.ReadInt32() != broadcastKey || head.ReadInt32() != broadcastVersion || head.ReadInt32() != broadcastSubVersion) continue;
                OnReceivedBroadcast("::ffff:" + from.Address, Encoding.Unicode.GetString(packet, 12, packet.Length - 12));
            }
        }

        private void OnDestroy()
        {
            if (running) StopBroadcast();
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }
    }
}
