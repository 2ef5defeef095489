/*
 * Configures a game's player limit, team count and this player's ID; maxPlayer starts at 16 unless
 * a caller or deserialized JSON sets it.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELGameRoleConfigParamValue :BRIRERELParamValue
    {
        private const int MaxPlayersSupported = 16;
        public BRIRERELGameRoleConfigParamValue () {
            maxPlayer = MaxPlayersSupported;
        }

        [JsonProperty]
        public int maxPlayer { get; set; }
        [JsonProperty]
        public int numberOfTeams { get; set; }
        [JsonProperty]
        public int playerID { get; set; }
    }
}
