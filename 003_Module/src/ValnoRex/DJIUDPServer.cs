using System.Net.Sockets;

namespace ValnoRex
{
    /// <summary>
    /// NoError is 0; StartError is 1 and RecvError is 2.
    /// </summary>
    public enum DJIUDPServerErrorCode
    {
        NoError = 0,
        StartError,
        RecvError,
    }

    public delegate void DJIUDPServerRecvHandler(string clientIp, int clientPort, byte[] message);
}
