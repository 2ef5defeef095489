/*
 * Describes a vision rectangle for Newtonsoft.Json. Two fields share the integer Info, one in each
 * 16-bit half, and GetID and GetDistance extract them.
 */
using Newtonsoft.Json;
namespace BRIREREL
{
    public class BRIRERELVisionRect
    {
        [JsonProperty]
        public float X { get; set; }
        [JsonProperty]
        public float Y { get; set; }
        [JsonProperty]
        public float Width { get; set; }
        [JsonProperty]
        public float Height { get; set; }
        [JsonProperty]
        public int Info { get; set; }
        
        // inside info
        public int GetID()
        {
            // The low 16 bits give the ID. For Info = 0x00320007 this is 0x0007, which is 7.
            return Info & 0xFFFF;
        }
        
        public int GetDistance()
        {
            // The high 16 bits give the distance. Masking after the arithmetic shift keeps the
            // result in 0–65535 even when Info is negative. For 0x00320007 it is 0x32, which is
            // 50.
            return (Info >> 16) & 0xFFFF;
        }
    }
}
