using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    /// <summary>
    /// The host's network heartbeat, a diagnostic: while the room's server runs it logs, every few
    /// seconds, how many connections and players it holds. It lives on the network manager and
    /// goes with it.
    /// </summary>
    public class NetHeartbetTest : MonoBehaviour
    {
        private const float Interval = 5f;

        public static void CreateNetHeartbet()
        {
            if (NetworkManager.singleton != null && NetworkManager.singleton.GetComponent<NetHeartbetTest>() == null)
            {
                NetworkManager.singleton.gameObject.AddComponent<NetHeartbetTest>();
            }
        }

        private void Start()
        {
            InvokeRepeating("Beat", Interval, Interval);
        }

        private void Beat()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            int connections = 0;
            foreach (NetworkConnection conn in NetworkServer.connections)
            {
                connections += conn != null && conn.isConnected ? 1 : 0;
            }
            Debug.Log("Battle heartbeat: " + connections + " connections, " + NetworkManager.singleton.numPlayers + " players");
        }
    }
}
