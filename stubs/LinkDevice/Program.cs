/*
 * Stand-in for the Link device, not its firmware: it plays the device on one end of a serial line
 * (the device end of a socat pseudo-terminal pair) so that the library can be run and tested.
 * It reads request frames by their count bytes, keeps written settings in memory and answers each
 * frame with one reply line: ACK with the kept value for a read, NACK 33 for a setting never
 * written, ACK with no payload for a write, a command or an update.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace LinkDevice
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Mêmes réglages que UsbManager.Init
            SerialPort port = new SerialPort(args[0], 115200, Parity.None, 8, StopBits.One)
            {
                Handshake = Handshake.None,
                Encoding = System.Text.Encoding.GetEncoding("iso-8859-1"),
            };
            port.Open();
            Dictionary<string, byte[]> settings = new Dictionary<string, byte[]>();

            while (true)
            {
                if (port.ReadByte() != 0x02)
                    continue;

                // 02, count on two bytes big-endian, count bytes, 03
                int count = port.ReadByte() << 8 | port.ReadByte();
                byte[] frame = new byte[count];
                for (int i = 0; i < count; i++)
                    frame[i] = (byte)port.ReadByte();
                port.ReadByte();

                char type = (char)frame[0];
                string key = (char)frame[1] + "" + (char)frame[2];
                // The payload follows the 20 byte
                byte[] payload = count > 4 ? frame[4..] : new byte[0];
                Console.WriteLine("{0} {1} {2} {3}", type, (char)frame[1], (char)frame[2], Convert.ToHexString(payload));

                string reply = "06";
                if (type == 'W')
                {
                    settings[key] = payload;
                }
                else if (type == 'R')
                {
                    byte[] value;
                    reply = settings.TryGetValue(key, out value) ? "06" + Convert.ToHexString(value) : "1533";
                }
                port.Write("USB: 02" + reply + "03\n");
            }
        }
    }
}
