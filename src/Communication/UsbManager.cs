/*
 * Talks to a device over a serial port. Init builds the port with fixed line settings. Connect
 * names and opens the port, then reports the connection. StartListening hooks the port's data
 * event so each arrival drains complete text lines into the base trace. Outgoing strings, bytes or
 * chars go straight to the port, so Connect must succeed first. A read failure reports lost
 * communication while running, then closes; Close shuts an open port, reports disconnection and
 * swallows errors, and the finalizer calls it too.
 */
using LinkCommunication.Core;
using LinkCommunication.Core.Enum;
using LinkCommunication.Core.Request;
using System;
using System.Collections.Generic;
using System.IO.Ports;
namespace LinkCommunication.Communication
{
    public class UsbManager : AbstractManager
    {
        /// <summary>
        /// Built once by Init and reused across connections; only PortName changes per Connect.
        /// </summary>
        private SerialPort _serialPort;
        public UsbManager()
        {
            Init();
        }
        ~UsbManager()
        {
            Close();
        }
        public override void Init()
        {
            // 8N1 at 115200 baud with no flow control; ISO-8859-1 maps each byte 0-255 to one
            // char, so strings and char arrays carry byte values unchanged. A write blocked longer
            // than 3000 ms throws.
            this._serialPort = new SerialPort
            {
                BaudRate = 115200,
                Parity = Parity.None,
                DataBits = 8,
                StopBits = StopBits.One,
                Handshake = Handshake.None,
                DtrEnable = false,
                RtsEnable = false,
                Encoding = System.Text.Encoding.GetEncoding("iso-8859-1"),
                WriteTimeout = 3000,
            };
        }
        public override void Close()
        {
            base.Close();
            Debugger.Instance.Log(this.deviceId, "Close");
            try
            {
                this.StopListening();
                // This guard makes a second Close, or one on a never-opened port, skip the
                // disconnect event.
                if (this._serialPort.IsOpen)
                {
                    this._serialPort.DataReceived -= new SerialDataReceivedEventHandler(this._serialPort_DataReceived);
                    this._serialPort.Close();
                    base.FireConnectionChanged(false, null);
                }
            }
            catch (Exception)
            {
            }
        }
        public override List<string> ListDevices()
        {
            List<string> list = new List<string>(SerialPort.GetPortNames());
            list.Sort(new PortsComparer());
            list.ForEach(delegate(string p)
            {
                base.Trace(p);
            });
            return list;
        }
        public override void Connect(string deviceId)
        {
            Debugger.Instance.Log(deviceId, "Connecting");
            this._serialPort.PortName = deviceId;
            // Open throws if the port is missing or busy; the exception reaches the caller and no
            // connected event fires.
            this._serialPort.Open();
            Debugger.Instance.Log(deviceId, "Opened " + this._serialPort.IsOpen);
            base.Connect(deviceId);
            base.FireConnectionChanged(true, null);
        }
        protected override void ReadMessage()
        {
            try
            {
                // Drains every buffered line; ReadLine blocks until the default newline arrives,
                // so a partial line holds this loop.
                while (base.IsRunning && this._serialPort.BytesToRead > 0)
                {
                    base.Trace(this._serialPort.ReadLine());
                }
            }
            catch (Exception)
            {
                Debugger.Instance.Log(this.deviceId, "ReadMessage exception");
                // Loss is only reported while the base still runs.
                if (base.IsRunning)
                {
                    base.FireConnectionChanged(false, "Perte de la communication");
                }
                this.Close();
            }
        }
        protected override void SendMessage(string message)
        {
            Debugger.Instance.Log(this.deviceId, "Write string");
            this._serialPort.WriteLine(message);
            Debugger.Instance.Log(this.deviceId, "Wrote string");
        }
        protected override void SendMessage(byte[] message)
        {
            Debugger.Instance.Log(this.deviceId, "Write byte[]");
            this._serialPort.Write(message, 0, message.Length);
            Debugger.Instance.Log(this.deviceId, "Wrote byte[]");
        }
        protected override void SendMessage(char[] message)
        {
            Debugger.Instance.Log(this.deviceId, "Write char[]");
            this._serialPort.Write(message, 0, message.Length);
            Debugger.Instance.Log(this.deviceId, "Wrote char[]");
        }
        public override void StartListening()
        {
            // The guard stops a second subscription, which would run ReadMessage twice per event.
            if (!this._isListening)
            {
                Debugger.Instance.Log(this.deviceId, "Starting message listening");
                this.Log("Starting message listening");
                this._serialPort.DataReceived += new SerialDataReceivedEventHandler(this._serialPort_DataReceived);
                this._isListening = true;
            }
        }
        public override void StopListening()
        {
            if (this._isListening)
            {
                Debugger.Instance.Log(this.deviceId, "Stoping message listening");
                base.Log("Stoping message listening");
                this._serialPort.DataReceived -= new SerialDataReceivedEventHandler(this._serialPort_DataReceived);
                this._isListening = false;
            }
        }
        /// <summary>
        /// SerialPort raises this on a worker thread, so reads and a failure-driven Close run off
        /// the caller's thread.
        /// </summary>
        private void _serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            this.ReadMessage();
        }
    }
}
