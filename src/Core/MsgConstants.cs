/*
 * Text fragments for matching device responses. START, CONNECT, COMM_ACK and COMM_NACK each begin
 * with HEADER then STX and end with ETX; the two COMM replies differ only in one byte pair.
 */
namespace LinkCommunication.Core
{
    public static class MsgConstants
    {
        public struct Response
        {
            public static string HEADER = "USB: ";
            public static string STX = "02";
            public static string ETX = "03";
            public static string ACK = "06";
            public static string NACK = "15";
            public static string TRUE = "01";
            public static string FALSE = "00";
            public static string START = "USB: 0245534103";
            public static string CONNECT = "USB: 0245434103";
            /// <summary>
            /// Unlike the full replies, this one has no HEADER and starts with a space.
            /// </summary>
            public static string PUSH_BTN = " Appui BOUTON TACTILE";
            public static string COMM_ACK = "USB: 0245414103";
            public static string COMM_NACK = "USB: 0245414203";
        }
    }
}
