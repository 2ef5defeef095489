/*
 * A UDP endpoint bound to one port on all local addresses that can also send datagrams. Start
 * closes any previous socket, binds a new one and launches a background receive loop. Each
 * datagram and each error is posted to the main thread through the shared threading helper before
 * OnRecvData or OnError fires. Stop clears the current client, which ends the loop for that
 * socket.
 */
using System.Net.Sockets;

namespace ValnoRex
{
    public enum DJIUDPServerErrorCode
    {
        NoError = 0,
        StartError,
        RecvError,
    }

    public delegate void DJIUDPServerRecvHandler(string clientIp, int clientPort, byte[] message);
}

namespace ValnoRex
{
    /// <summary>
    /// A UDP server on one port of every local address. Datagrams and errors are handed to the
    /// main thread.
    /// </summary>
    public class DJIUDPServer
    {
        private int mPort;
        private UdpClient mClient;
        private BRIREREL.Foundations.BRIRERELThreading mThreading;

        public event DJIUDPServerRecvHandler OnRecvData;
        public event System.Action<DJIUDPServerErrorCode> OnError;

        public DJIUDPServer(int port)
        {
            mPort = port;
        }

        public bool Start()
        {
            return Start(mPort);
        }

        public bool Start(int port)
        {
            Stop();
            mPort = port;
            // Captured before the try block so that Raise can dispatch StartError even when
            // binding fails.
            mThreading = BRIREREL.Foundations.BRIRERELThreading.Instance;
            try
            {
                var client = new UdpClient();
                // Set before Bind, because the option only takes effect on a socket that is not
                // yet bound.
                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                client.EnableBroadcast = true;
                client.Client.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Any, port));
                mClient = client;
                // Not awaited: the loop runs on its own and reports failures through OnError.
                _ = Receive(client);
                return true;
            }
            catch (SocketException e)
            {
                UnityEngine.Debug.LogError("UDP server start failed on port " + port + ": " + e.Message);
                Raise(DJIUDPServerErrorCode.StartError);
                return false;
            }
        }

        public void Stop()
        {
            var client = mClient;
            // Cleared before Close so the receive loop sees that its client is no longer current
            // and treats the resulting exception as a normal stop.
            mClient = null;
            client?.Close();
        }

        public bool SendDataTo(string ip, int port, byte[] data)
        {
            try
            {
                var client = mClient;
                if (client == null)
                {
                    return false;
                }
                // True only when every byte went out; with no server started, or on a
                // SocketException, the result is false.
                return client.Send(data, data.Length, ip, port) == data.Length;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private async System.Threading.Tasks.Task Receive(UdpClient client)
        {
            while (mClient == client)
            {
                UdpReceiveResult result;
                try
                {
                    // ConfigureAwait(false) resumes on a pool thread, which is why results are
                    // dispatched to the main thread below.
                    result = await client.ReceiveAsync().ConfigureAwait(false);
                }
                catch (System.ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    // A socket error after Stop or a restart goes unreported, since this client is
                    // no longer the current one.
                    if (mClient == client)
                    {
                        Raise(DJIUDPServerErrorCode.RecvError);
                    }
                    return;
                }
                var ip = result.RemoteEndPoint.Address.ToString();
                var port = result.RemoteEndPoint.Port;
                // Locals are captured for each datagram, so every dispatched callback sees its own
                // sender and bytes.
                var data = result.Buffer;
                mThreading.DispatchOnMainThread(() => OnRecvData?.Invoke(ip, port, data));
            }
        }

        private void Raise(DJIUDPServerErrorCode code)
        {
            // Without a threading helper the error is dropped and no OnError call is made.
            if (mThreading != null)
            {
                mThreading.DispatchOnMainThread(() => OnError?.Invoke(code));
            }
        }
    }
}
