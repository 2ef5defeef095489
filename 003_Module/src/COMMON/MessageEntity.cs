using System.Collections.Generic;

namespace COMMON
{
    /// <summary>
    /// One robot exception code, read as the robot builds it: the upper 16 bits name the device
    /// (BRIRERELRobotDeviceType), bits 14-15 the level (0 debug, 1 normal, 2 warning, 3 error).
    /// Codes inside one range of the message table (Resources/MessageTable) share one message:
    /// its id is the range's start, and its text the language key of that id.
    /// </summary>
    public class MessageEntity
    {
        /// <summary>The message table's ranges, set by SystemMessageCenter when it loads the table.</summary>
        public static List<MyTuple<int, int>> scopeValues = new List<MyTuple<int, int>>();

        public int MessageCode;
        public int ModuleId;
        public int MessageType;
        public string MessageId;
        public string Description;

        public MessageEntity(int code)
        {
            MessageCode = code;
            ModuleId = (code >> 16) & 0xFFFF;
            MessageType = (code & 0xC000) >> 14;
            int id = code;
            foreach (var scope in scopeValues)
            {
                if (code >= scope.Item1 && code <= scope.Item2)
                {
                    id = scope.Item1;
                    break;
                }
            }
            MessageId = "0x" + id.ToString("X8");
            Description = Languages.GetTextByKey(MessageId);
        }
    }
}
