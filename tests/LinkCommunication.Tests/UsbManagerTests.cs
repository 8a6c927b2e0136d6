/*
 * Integration tests that drive a real UsbManager over the socat pair against LinkDevice, which
 * ACKs every write, command and firmware block and echoes stored settings on reads. Every call
 * goes through FakeManager.Run, which blocks until the callback or error callback fires and
 * returns the value or the error name. A pair with nothing on its device end covers the retry and
 * time-out path.
 */
using LinkCommunication.Communication;
using LinkCommunication.Core;
using LinkCommunication.Core.Enum;
using LinkCommunication.Core.Request;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Xunit;

namespace LinkCommunication.Tests
{
    // Each job through UsbManager, against the device stand-in on a socat pair
    public class UsbManagerTests : IClassFixture<DeviceLine>
    {
        /// <summary>
        /// One line is shared by the class's tests, so settings written by one stay in LinkDevice's
        /// memory for the others.
        /// </summary>
        private readonly DeviceLine line;

        public UsbManagerTests(DeviceLine line)
        {
            this.line = line;
        }

        private static UsbManager Connect(string port)
        {
            UsbManager manager = new UsbManager();
            manager.Connect(port);
            manager.StartListening();
            return manager;
        }

        [Fact]
        public void ListDevicesTracesEachPortInNaturalOrder()
        {
            UsbManager manager = new UsbManager();
            List<string> traced = new List<string>();
            manager.DispatchTrace += traced.Add;

            List<string> ports = manager.ListDevices();

            List<string> expected = new List<string>(SerialPort.GetPortNames());
            expected.Sort(new PortsComparer());
            Assert.Equal(expected, ports);
            // Every returned port, and nothing else, is traced, in the same order.
            Assert.Equal(ports, traced);
        }

        [Fact]
        public void ConnectOpensThePortAndCloseStopsIt()
        {
            UsbManager manager = new UsbManager();
            List<string> events = new List<string>();
            manager.OnConnectionChanged += (port, connected, error) => events.Add(port + " " + connected + " " + (error ?? "null"));

            manager.Connect(this.line.Port);
            manager.StartListening();
            // Connecting raises OnConnectionChanged exactly once, with True and no error.
            Assert.Equal(new[] { this.line.Port + " True null" }, events);
            // LinkDevice answers anything that is not a read with a bare ACK, so the value is 06.
            Assert.Equal("06", FakeManager.Run((cb, err) => manager.SendCmdReset(cb, err)));

            manager.Close();
            Assert.False(manager.IsRunning);
        }

        [Fact]
        public void SettingsReadBackAsWritten()
        {
            UsbManager manager = Connect(this.line.Port);
            // Each entry pairs a write with its read as method groups, plus a value to round-trip.
            var settings = new (Action<Action<string>, string, Action<ErrorCodes, RequestData>> write,
                Action<Action<string>, Action<ErrorCodes, RequestData>> read, string value)[]
            {
                (manager.WriteWifiSSID, manager.ReadWifiSSID, "MyNet"),
                (manager.WriteEthIP, manager.ReadEthIP, "10.0.0.7"),
                (manager.WritePltfServerPort, manager.ReadPltfServerPort, "8080"),
                (manager.WriteWifiAuthentication, manager.ReadWifiAuthentication, "3"),
                (manager.WriteProdProductID, manager.ReadProdProductID, "ABCDEF"),
                (manager.WriteEthDHCP, manager.ReadEthDHCP, "01"),
            };
            foreach (var setting in settings)
            {
                Assert.Equal("06", FakeManager.Run((cb, err) => setting.write(cb, setting.value, err)));
                // The read value must equal the written text, so each format decodes back: 8080 is
                // sent as 1F 90 and read back as 8080.
                Assert.Equal(setting.value, FakeManager.Run((cb, err) => setting.read(cb, err)));
            }
            manager.Close();
        }

        [Fact]
        public void CommandsAndFirmwareAreAcknowledged()
        {
            UsbManager manager = Connect(this.line.Port);
            // A 200-byte block, 00 to C7, is sent as start, intermediate and end blocks for the
            // Alarm device type.
            byte[] block = Enumerable.Range(0, 200).Select(i => (byte)i).ToArray();

            Assert.Equal("06", FakeManager.Run((cb, err) => manager.SendCmdBuzzer(cb, true, err)));
            Assert.Equal("06", FakeManager.Run((cb, err) => manager.SendCmdTracking(new byte[20], cb, true, err)));
            Assert.Equal("06", FakeManager.Run((cb, err) => manager.SendFirmwareStart(block, DeviceType.Alarm, cb, err)));
            Assert.Equal("06", FakeManager.Run((cb, err) => manager.SendFirmwareIntermediate(block, DeviceType.Alarm, cb, err)));
            Assert.Equal("06", FakeManager.Run((cb, err) => manager.SendFirmwareEnd(block, DeviceType.Alarm, cb, err)));
            Assert.Equal("06", FakeManager.Run((cb, err) => manager.SendFirmwareNanoSpy("NANO1", cb, err)));
            manager.Close();
        }

        [Fact]
        public void DeviceErrorAndBadValue()
        {
            UsbManager manager = Connect(this.line.Port);
            // Nothing writes the GPRS APN, so LinkDevice answers NACK 33, reported as
            // IdentifierIncorrect.
            Assert.Equal("IdentifierIncorrect", FakeManager.Run((cb, err) => manager.ReadGprsAPN(cb, err)));
            // 1.2.3 fails to encode, so Wrong_Format comes from encoding, not from the device.
            Assert.Equal("Wrong_Format", FakeManager.Run((cb, err) => manager.WriteEthIP(cb, "1.2.3", err)));
            manager.Close();
        }

        [Fact]
        public void NoAnswerTimesOutAfterThreeTries()
        {
            // Nothing runs on this pair's device end, so no request is ever answered.
            using (DeviceLine silent = new DeviceLine(false))
            {
                UsbManager manager = Connect(silent.Port);
                ConcurrentQueue<string> logs = new ConcurrentQueue<string>();
                manager.DispatchLog += (message, args) => logs.Enqueue(string.Format(message, args));
                Stopwatch watch = Stopwatch.StartNew();

                Assert.Equal("TimeOut", FakeManager.Run((cb, err) => manager.SendCmdReset(cb, err)));

                // The three tries together must take at least 8.5 seconds before TimeOut is
                // reported.
                Assert.True(watch.Elapsed.TotalSeconds >= 8.5);
                // Only log lines for the first send and the second and third tries are expected,
                // in that order.
                Assert.Equal(new[] { "Send message", "Try #2", "Try #3" }, logs.Where(l => l.StartsWith("Send") || l.StartsWith("Try")));

                // Without an error callback, the time-out leaves the connection open
                while (manager.IsBusy)
                {
                    Thread.Sleep(10);
                }
                // Subscribing after the earlier request went idle keeps its busy-false event from
                // setting idle.
                ManualResetEventSlim idle = new ManualResetEventSlim();
                manager.OnBusyChanged += busy => { if (!busy) idle.Set(); };
                manager.SendCmdReset(value => { }, null);
                Assert.True(idle.Wait(15000));
                // Even after this time-out with no error callback, IsRunning stays true.
                Assert.True(manager.IsRunning);
                manager.Close();
            }
        }

        [Fact]
        public void BusyWhileRequestsWaitAndEveryLineTraced()
        {
            UsbManager manager = Connect(this.line.Port);
            ConcurrentQueue<bool> busy = new ConcurrentQueue<bool>();
            ConcurrentQueue<string> traced = new ConcurrentQueue<string>();
            manager.OnBusyChanged += busy.Enqueue;
            manager.DispatchTrace += traced.Enqueue;

            // Both requests are queued before either answer arrives.
            CountdownEvent pending = new CountdownEvent(2);
            manager.SendCmdRelay(value => pending.Signal(), true, (error, request) => { });
            manager.SendCmdLedPwr(value => pending.Signal(), false, (error, request) => { });
            Assert.True(pending.Wait(15000));
            // Polls up to 100 × 20 ms for the second busy event, which need not have arrived when
            // the callbacks did.
            for (int i = 0; i < 100 && busy.Count < 2; i++)
            {
                Thread.Sleep(20);
            }

            // Busy turns true once and false once for both requests, so it stays set while the
            // second waits.
            Assert.Equal(new[] { true, false }, busy);
            // LinkDevice's reply line, USB: 02 06 03, is traced once per request.
            Assert.Equal(new[] { "USB: 020603", "USB: 020603" }, traced);
            manager.Close();
        }
    }
}
