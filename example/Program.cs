/*
 * The library's example: arguments are the port, an SSID, an IP address and a server port.
 * It writes the three values, reads each back, sends the buzzer command and prints what comes back.
 */
using LinkCommunication.Communication;
using LinkCommunication.Core;
using LinkCommunication.Core.Request;
using System;
using System.Threading;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            IManager manager = new UsbManager();
            Console.WriteLine("Ports: " + string.Join(", ", manager.ListDevices()));

            Debugger.Instance.Start();
            manager.Connect(args[0]);
            manager.StartListening();

            // Une réponse ou une erreur par requête
            CountdownEvent pending = new CountdownEvent(7);
            Func<string, Action<string>> done = name => value =>
            {
                Console.WriteLine(name + ": " + value);
                pending.Signal();
            };
            Func<string, Action<ErrorCodes, RequestData>> failed = name => (error, request) =>
            {
                Console.WriteLine(name + ": " + error);
                pending.Signal();
            };

            manager.WriteWifiSSID(done("WriteWifiSSID"), args[1], failed("WriteWifiSSID"));
            manager.WriteEthIP(done("WriteEthIP"), args[2], failed("WriteEthIP"));
            manager.WritePltfServerPort(done("WritePltfServerPort"), args[3], failed("WritePltfServerPort"));
            manager.ReadWifiSSID(done("ReadWifiSSID"), failed("ReadWifiSSID"));
            manager.ReadEthIP(done("ReadEthIP"), failed("ReadEthIP"));
            manager.ReadPltfServerPort(done("ReadPltfServerPort"), failed("ReadPltfServerPort"));
            manager.SendCmdBuzzer(done("SendCmdBuzzer"), true, failed("SendCmdBuzzer"));

            pending.Wait();
            manager.Close();
            Debugger.Instance.Stop();
        }
    }
}
