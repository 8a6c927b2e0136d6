/*
 * Drives a request-response link with a host device: each public Read, Write, SendCmd and
 * SendFirmware call builds a RequestData and appends it to a synchronized queue, and the loop
 * started by Connect hands one request at a time to SendRequest. SendRequest writes the request
 * bytes through the derived class's SendMessage and waits up to three seconds per attempt, for up
 * to three attempts. Derived classes pass received text to Trace, whose DispatchTrace event
 * reaches ParseResponse, which decodes ACK or NACK replies into the request's Callback or
 * CallbackError. The shared _requestInProgress and _endResponse flags keep exchanges one at a
 * time, and Close stops both loops by clearing IsRunning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using LinkCommunication.Core;

using LinkCommunication.Core.Enum;
using LinkCommunication.Core.Request;

using LinkCommunication.Core.Request.Enum;
using LinkCommunication.Exceptions;

namespace LinkCommunication.Communication
{
    /// <summary>
    /// Derived classes supply the transport through the abstract members (device listing,
    /// listening, sending raw messages), while this base owns queuing, retries, timeouts and reply
    /// decoding. Connect must be called for queued requests to be sent at all, since only its loop
    /// dequeues them.
    /// </summary>
    public abstract class AbstractManager : IManager
    {
        #region Constant

        /// <summary>
        /// Seconds SendRequest waits for a reply after each send before trying again; with
        /// MAX_ATTEMPT at 3, an unanswered request gets its TimeOut callback after roughly 3 × 3 =
        /// 9 seconds.
        /// </summary>
        private const double TIME_OUT_SECONDS = 3;

        #endregion

        #region Variables

        /// <summary>
        /// The request that ParseResponse matches replies against; SendRequest sets it and
        /// ParseResponse reads it on whatever thread raises DispatchTrace, which works because only
        /// one request is in flight at a time.
        /// </summary>
        private RequestData _currentRequest;
        /// <summary>
        /// FIFO of pending RequestData, wrapped with Queue.Synchronized because callers enqueue on
        /// their own threads while the Connect loop dequeues on a task; requests go out in the
        /// order they were added, one at a time.
        /// </summary>
        private Queue _requestQueue;

        /// <summary>
        /// Indicates whether the manager is running.
        /// </summary>
        public bool IsRunning;

        #endregion

        #region Constructors

        /// <summary>
        /// Starts idle: nothing is sent until Connect starts the dispatch loop, but the queue
        /// already exists, so requests added before Connect simply wait.
        /// </summary>
        public AbstractManager()
        {
            _requestQueue = Queue.Synchronized(new Queue());
            IsRunning = false;
            _requestInProgress = false;
            _isListening = false;
            _endResponse = false;
        }

        /// <summary>
        /// On finalization drops any pending requests and stops the listener if _isListening is
        /// still true; it does not raise OnConnectionChanged or call Close.
        /// </summary>
        ~AbstractManager()
        {
            _requestQueue.Clear();
            if (_isListening)
                StopListening();
        }

        #endregion

        #region Methods

        #region Interaction with Host Device

        /// <summary>
        /// Transport-specific setup supplied by the derived class; nothing in this base calls it,
        /// so callers must invoke it themselves.
        /// </summary>
        public abstract void Init();

        /// <summary>
        /// Returns device identifiers from the derived transport; Connect takes a deviceId string,
        /// which it stores for logging and for OnConnectionChanged.
        /// </summary>
        public abstract List<string> ListDevices();

        public abstract void StartListening();

        /// <summary>
        /// Also called by the finalizer when _isListening is true, in which case it runs on the
        /// finalizer thread.
        /// </summary>
        public abstract void StopListening();

        /// <summary>
        /// Not called by this base; received text reaches ParseResponse only through Trace.
        /// </summary>
        protected abstract void ReadMessage();

        /// <summary>
        /// Of the three SendMessage overloads, SendRequest calls only the byte[] one, passing the
        /// frame from RequestData.ToBytes; a BadFormatException thrown from it is reported as
        /// Wrong_Format and ends the request, while any other exception ends the send task in the
        /// Faulted state and closes the manager.
        /// </summary>
        protected abstract void SendMessage(string message);

        protected abstract void SendMessage(byte[] message);

        protected abstract void SendMessage(char[] message);

        #endregion

        #region Case Link Communication

        /// <summary>
        /// Stops the Connect dispatch loop and any send loop at their next check of IsRunning,
        /// discards pending requests without calling their error callbacks, and detaches every
        /// OnConnectionChanged subscriber, so callers must resubscribe after reconnecting. A
        /// request already being sent leaves its loop and receives a TimeOut callback if no reply
        /// had arrived. Setting IsBusy false raises OnBusyChanged(false) if it was busy.
        /// </summary>
        public virtual void Close()
        {
            IsRunning = false;
            _requestInProgress = false;
            IsBusy = false;
            OnConnectionChanged = null;
            _requestQueue.Clear();
        }

        private bool _isBusy;
        /// <summary>
        /// True from the moment the Connect loop dequeues a request until it finds the queue empty
        /// with no request in progress, so it stays true across back-to-back requests;
        /// OnBusyChanged fires only on actual transitions.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            // Only the Connect loop and Close change it; the equality check keeps OnBusyChanged
            // from firing again when the loop reassigns true for each dequeued request.
            private set
            {
                if (value != _isBusy)
                {
                    _isBusy = value;
                    if (OnBusyChanged != null)
                        OnBusyChanged(value);
                }
            }
        }

        /// <summary>
        /// Records deviceId and starts a background task that polls the queue about every
        /// millisecond while IsRunning is true. Queued requests are sent only while this loop runs.
        /// </summary>
        public virtual void Connect(string deviceId)
        {
            Debugger.Instance.Log(deviceId, "Connect");
            this.deviceId = deviceId;
            Task
                .Factory
                .StartNew(() =>
                {
                    // Set inside the task, so IsRunning still reads false until the task has
                    // actually started.
                    IsRunning = true;

                    do
                    {
                        // Dequeues only when the previous request has fully finished:
                        // SendRequest's task clears _requestInProgress after its reply, error or
                        // timeout, which keeps exactly one request on the wire.
                        if (!_requestInProgress && _requestQueue.Count > 0)
                        {
                            // Busy is raised before the request is dequeued and sent, so
                            // OnBusyChanged(true) subscribers hear about it first.
                            IsBusy = true;
                            _requestInProgress = true;
                            // The cast holds because AddRequestInQueue is the only place that
                            // enqueues, and it takes a RequestData.
                            RequestData request = (RequestData)_requestQueue.Dequeue();
                            SendRequest(request);
                        }
                        else if (IsBusy && !_requestInProgress && _requestQueue.Count == 0)
                        {
                            // Reached once the last queued request completes and nothing new was
                            // added; besides Close, this is the only place that clears IsBusy.
                            Debugger.Instance.Log(deviceId, "Busy end");
                            IsBusy = false;
                        }
                        // The short sleep keeps the polling loop from spinning a core while still
                        // picking up new requests almost at once.
                        System.Threading.Thread.Sleep(1);
                    } while (IsRunning);
                    
                    // Logged when Close, directly or through a send failure, clears IsRunning and
                    // the loop exits normally; this path does not raise OnConnectionChanged.
                    Debugger.Instance.Log(deviceId, "DoEnd");
                })
                .ContinueWith(t =>
                {
                    // Runs only if the dispatch loop itself throws, for example from an
                    // OnBusyChanged handler; it reports the connection as lost and closes the
                    // manager, which also clears all pending requests.
                    Debugger.Instance.Log(deviceId, "ConnectTask.ContinueWith");
                    Debugger.Instance.Log(deviceId, t.Exception.InnerException.Message);
                    Debugger.Instance.Log(deviceId, t.Exception.InnerException.StackTrace);

                    FireConnectionChanged(false, "Perte de la communication");
                    Close();
                }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Raises OnConnectionChanged with the stored deviceId; does nothing when no handler is
        /// attached, which is the case after Close until someone resubscribes.
        /// </summary>
        protected void FireConnectionChanged(bool status, string errorMessage = null)
        {
            if (OnConnectionChanged != null)
                OnConnectionChanged.Invoke(deviceId, status, errorMessage);
        }

        /// <summary>
        /// Receives the format string and arguments from Log unformatted; subscribers do the
        /// formatting.
        /// </summary>
        public event DispatchLogEventHandler DispatchLog;
        /// <summary>
        /// Carries raw text passed to Trace; while a request attempt is pending, SendRequest
        /// temporarily adds ParseResponse here, so every traced string is also checked for a reply.
        /// </summary>
        public event DispatchTraceEventHandler DispatchTrace;
        /// <summary>
        /// Set to null by Close, so subscriptions do not survive a close.
        /// </summary>
        public event ConnectionChanged OnConnectionChanged;
        /// <summary>
        /// Raised from whichever thread changes IsBusy, normally the Connect task rather than the
        /// caller's thread.
        /// </summary>
        public event BusyChanged OnBusyChanged;

        /// <summary>
        /// Read requests are the only kind whose Format varies: ParseResponse uses it to turn the
        /// reply's hex data into text, while every other factory here fixes Format to ACK.
        /// Protected so derived classes can build reads the same way.
        /// </summary>
        protected RequestData GetRequestRead(Structure structure, Identifier identifier, Action<string> callback, MsgFormat format, Action<ErrorCodes, RequestData> callbackError)
        {
            return new RequestData()
            {
                Type = RequestType.Read,
                Structure = structure,
                Identifier = identifier,
                Callback = callback,
                Format = format,
                CallbackError = callbackError
            };
        }
        /// <summary>
        /// Format is ACK, so on success the callback receives the ACK constant rather than the
        /// written value; the value's own encoding travels in ValueFormat and its size class in
        /// ValueLength.
        /// </summary>
        private RequestData GetRequestWrite(Structure structure, Identifier identifier, Action<string> callback, string value, ParamLength length, Action<ErrorCodes, RequestData> callbackError, MsgFormat valueFormat)
        {
            return new RequestData()
            {
                Type = RequestType.Write,
                Structure = structure,
                Identifier = identifier,
                Callback = callback,
                Format = MsgFormat.ACK,
                Value = value,
                ValueLength = length,
                ValueFormat = valueFormat,
                CallbackError = callbackError
            };
        }
        /// <summary>
        /// Command with no payload: only Structure and Identifier select the action, and success is
        /// reported as the ACK constant.
        /// </summary>
        private RequestData GetRequestCmd(Structure structure, Identifier identifier, Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            return new RequestData()
            {
                Type = RequestType.Cmd,
                Structure = structure,
                Identifier = identifier,
                Callback = callback,
                Format = MsgFormat.ACK,
                CallbackError = callbackError
            };
        }
        /// <summary>
        /// Command variant that carries a caller-supplied byte buffer in RawData, tagged with the
        /// TrackingBuffer length.
        /// </summary>
        private RequestData GetRequestCmd(Structure structure, Identifier identifier, Action<string> callback, byte[] buffer, Action<ErrorCodes, RequestData> callbackError)
        {
            return new RequestData()
            {
                Type = RequestType.Cmd,
                Structure = structure,
                Identifier = identifier,
                Callback = callback,
                Format = MsgFormat.ACK,
                ValueLength = ParamLength.TrackingBuffer,
                RawData = buffer,
                CallbackError = callbackError
            };
        }
        /// <summary>
        /// Firmware chunk request: the caller's buffer goes in RawData with the UpdateBuffer
        /// length, and structure selects the target device.
        /// </summary>
        private RequestData GetRequestUpdate(Structure structure, Identifier identifier, Action<string> callback, byte[] buffer, Action<ErrorCodes, RequestData> callbackError)
        {
            return new RequestData()
            {
                Type = RequestType.Update,
                Structure = structure,
                Identifier = identifier,
                Callback = callback,
                Format = MsgFormat.ACK,
                ValueLength = ParamLength.UpdateBuffer,
                RawData = buffer,
                CallbackError = callbackError
            };
        }
        /// <summary>
        /// Update request whose payload is the target string in Value rather than raw bytes, always
        /// addressed to the UpdateFlash structure with the UpdateNano length.
        /// </summary>
        private RequestData GetRequestUpdateDevice(Identifier identifier, Action<string> callback, string target, Action<ErrorCodes, RequestData> callbackError)
        {
            return new RequestData()
            {
                Type = RequestType.Update,
                Structure = Structure.UpdateFlash,
                Identifier = identifier,
                Callback = callback,
                Format = MsgFormat.ACK,
                ValueLength = ParamLength.UpdateNano,
                Value = target,
                CallbackError = callbackError
            };
        }

        /// <summary>
        /// Each Read method queues one read and returns at once; the value arrives later on the
        /// callback, on the thread that raised DispatchTrace, converted by the format given here:
        /// ASCII decoded to text, INT as decimal text, IP through MsgHelper.HexToIpAddress, and HEX
        /// or BOOL as the raw data characters.
        /// </summary>
        public void ReadProdVersionSoft(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteProd, Identifier.ProdVersionSoft, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadProdVersionHard(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteProd, Identifier.ProdVersionHard, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadProdCodeOUI(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            // Because Trace raises DispatchTrace, this line reaches trace subscribers and, while
            // another request is pending, ParseResponse too, which ignores it unless it contains
            // the response header.
            Trace("[" + deviceId + "] ReadProdCodeOUI");
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteProd, Identifier.ProdCodeOUI, callback, MsgFormat.HEX, callbackError));
        }
        public void ReadProdRTC(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteProd, Identifier.ProdRTC, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadProdDeviceType(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteProd, Identifier.ProdProductType, callback, MsgFormat.INT, callbackError));
        }
        public void ReadProdProductID(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteProd, Identifier.ProdProductID, callback, MsgFormat.HEX, callbackError));
        }
        public void ReadProdProductStatus(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteProd, Identifier.ProdProductStatus, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadProdModemRelayID(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteProd, Identifier.ProdModemRelayID, callback, MsgFormat.HEX, callbackError));
        }


        /// <summary>
        /// MAC-structure reads; the IMEI, IMSI and MAC identifiers use HEX, so the callback gets
        /// the data characters exactly as received.
        /// </summary>
        public void ReadMacDaughterboardType(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteMAC, Identifier.MacDaughterboardType, callback, MsgFormat.INT, callbackError));
        }
        public void ReadMacIMEI(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteMAC, Identifier.MacIMEI, callback, MsgFormat.HEX, callbackError));
        }
        public void ReadMacIMSI(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteMAC, Identifier.MacIMSI, callback, MsgFormat.HEX, callbackError));
        }
        public void ReadMacMac(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteMAC, Identifier.MacMac, callback, MsgFormat.HEX, callbackError));
        }

        /// <summary>
        /// ETH reads: DHCP comes back as the raw BOOL data, and every address field uses the IP
        /// format, so the callback gets the text produced by MsgHelper.HexToIpAddress.
        /// </summary>
        public void ReadEthDHCP(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteETH, Identifier.EthDHCP, callback, MsgFormat.BOOL, callbackError));
        }
        public void ReadEthIP(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteETH, Identifier.EthIP, callback, MsgFormat.IP, callbackError));
        }
        public void ReadEthMASK(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteETH, Identifier.EthMASK, callback, MsgFormat.IP, callbackError));
        }
        public void ReadEthGateway(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteETH, Identifier.EthGateway, callback, MsgFormat.IP, callbackError));
        }
        public void ReadEthDns1(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteETH, Identifier.EthDns1, callback, MsgFormat.IP, callbackError));
        }
        public void ReadEthDns2(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteETH, Identifier.EthDns2, callback, MsgFormat.IP, callbackError));
        }

        public void ReadWifiSSID(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteWifi, Identifier.WifiSSID, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadWifiKeyWPA(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteWifi, Identifier.WifiKeyWPA, callback, MsgFormat.ASCII, callbackError));
        }
        /// <summary>
        /// WifiKeyWEP is read as HEX, the data characters unchanged, while SSID and WPA key are
        /// decoded to ASCII text.
        /// </summary>
        public void ReadWifiKeyWEP(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteWifi, Identifier.WifiKeyWEP, callback, MsgFormat.HEX, callbackError));
        }
        public void ReadWifiAuthentication(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteWifi, Identifier.WifiAuthentication, callback, MsgFormat.INT, callbackError));
        }
        public void ReadWifiEncryption(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteWifi, Identifier.WifiEncryption, callback, MsgFormat.INT, callbackError));
        }
        public void ReadWifiRSSI(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteWifi, Identifier.WifiRSSI, callback, MsgFormat.INT, callbackError));
        }

        /// <summary>
        /// GPRS fields are all decoded from the reply's hex data to ASCII text before reaching the
        /// callback.
        /// </summary>
        public void ReadGprsAPN(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteGPRS, Identifier.GprsAPN, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadGprsNumber(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteGPRS, Identifier.GprsNumber, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadGprsPIN(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteGPRS, Identifier.GprsPIN, callback, MsgFormat.ASCII, callbackError));
        }

        /// <summary>
        /// BLE enable and mode come back as decimal text through MsgHelper.HexToInt, while name and
        /// PIN come back as ASCII.
        /// </summary>
        public void ReadBleEnable(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteBLE, Identifier.BleEnable, callback, MsgFormat.INT, callbackError));
        }
        public void ReadBleName(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteBLE, Identifier.BleName, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadBlePIN(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteBLE, Identifier.BlePIN, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadBleMode(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteBLE, Identifier.BleMode, callback, MsgFormat.INT, callbackError));
        }

        /// <summary>
        /// Reads the PltfTestServerIP identifier and converts it with the IP format.
        /// </summary>
        public void ReadPltfServerIP(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWritePltf, Identifier.PltfTestServerIP, callback, MsgFormat.IP, callbackError));
        }
        public void ReadPltfServerUrl(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWritePltf, Identifier.PltfServerUrl, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadPltfServerPort(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWritePltf, Identifier.PltfServerPort, callback, MsgFormat.INT, callbackError));
        }
        /// <summary>
        /// Reads the PltfEnableTestServer identifier, returned as the raw BOOL data characters.
        /// </summary>
        public void ReadPltfServerAddressType(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWritePltf, Identifier.PltfEnableTestServer, callback, MsgFormat.BOOL, callbackError));
        }
        public void ReadPltfServerIcmp(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWritePltf, Identifier.PltfServerIcmp, callback, MsgFormat.BOOL, callbackError));
        }

        /// <summary>
        /// The CmdNanoCpt and CmdNano01 to CmdNano30 reads differ only in identifier; each decodes
        /// its reply from hex to ASCII.
        /// </summary>
        public void ReadCmdNanoCpt(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNanoCpt, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano01(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano01, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano02(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano02, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano03(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano03, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano04(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano04, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano05(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano05, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano06(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano06, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano07(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano07, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano08(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano08, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano09(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano09, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano10(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano10, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano11(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano11, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano12(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano12, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano13(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano13, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano14(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano14, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano15(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano15, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano16(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano16, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano17(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano17, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano18(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano18, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano19(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano19, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano20(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano20, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano21(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano21, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano22(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano22, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano23(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano23, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano24(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano24, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano25(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano25, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano26(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano26, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano27(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano27, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano28(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano28, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano29(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano29, callback, MsgFormat.ASCII, callbackError));
        }
        public void ReadCmdNano30(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteCmdNano, Identifier.CmdNano30, callback, MsgFormat.ASCII, callbackError));
        }

        /// <summary>
        /// EEPROM zone reads return HEX, the raw data characters, while the matching writes declare
        /// their value as ASCII.
        /// </summary>
        public void ReadEepromZone1(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteEEPROM, Identifier.EepromZone1, callback, MsgFormat.HEX, callbackError));
        }
        public void ReadEepromZone2(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteEEPROM, Identifier.EepromZone2, callback, MsgFormat.HEX, callbackError));
        }
        public void ReadEepromZone3(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteEEPROM, Identifier.EepromZone3, callback, MsgFormat.HEX, callbackError));
        }
        public void ReadEepromZone4(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestRead(Structure.ReadWriteEEPROM, Identifier.EepromZone4, callback, MsgFormat.HEX, callbackError));
        }

        /// <summary>
        /// Each Write queues one write with the field's ParamLength and value format; the value
        /// string is not checked here, and if building the frame throws BadFormatException the
        /// error callback receives Wrong_Format without the request being sent.
        /// </summary>
        public void WriteProdVersionSoft(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteProd, Identifier.ProdVersionSoft, callback, value, ParamLength.ProdVersionSoft, callbackError, MsgFormat.ASCII));
        }
        public void WriteProdVersionHard(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteProd, Identifier.ProdVersionHard, callback, value, ParamLength.ProdVersionHard, callbackError, MsgFormat.ASCII));
        }
        public void WriteProdCodeOUI(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteProd, Identifier.ProdCodeOUI, callback, value, ParamLength.ProdCodeOUI, callbackError, MsgFormat.HEX));
        }
        public void WriteProdRTC(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteProd, Identifier.ProdRTC, callback, value, ParamLength.ProdRTC, callbackError, MsgFormat.ASCII));
        }
        public void WriteProdDeviceType(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteProd, Identifier.ProdProductType, callback, value, ParamLength.ProdProductType, callbackError, MsgFormat.INT));
        }
        public void WriteProdProductID(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteProd, Identifier.ProdProductID, callback, value, ParamLength.ProdProductID, callbackError, MsgFormat.HEX));
        }
        public void WriteProdProductStatus(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteProd, Identifier.ProdProductStatus, callback, value, ParamLength.ProdProductStatus, callbackError, MsgFormat.ASCII));
        }
        public void WriteProdModemRelayID(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteProd, Identifier.ProdModemRelayID, callback, value, ParamLength.ProdModemRelayID, callbackError, MsgFormat.HEX));
        }


        /// <summary>
        /// The MAC group writes only daughterboard type, IMEI and IMSI; the MAC address itself can
        /// be read but has no write method here.
        /// </summary>
        public void WriteMacDaughterboardType(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteMAC, Identifier.MacDaughterboardType, callback, value, ParamLength.MacDaughterboardType, callbackError, MsgFormat.INT));
        }
        public void WriteMacIMEI(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteMAC, Identifier.MacIMEI, callback, value, ParamLength.MacIMEI, callbackError, MsgFormat.HEX));
        }
        public void WriteMacIMSI(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteMAC, Identifier.MacIMSI, callback, value, ParamLength.MacIMSI, callbackError, MsgFormat.HEX));
        }

        /// <summary>
        /// ETH writes send DHCP as BOOL and addresses as IP; the success callback gets the ACK
        /// constant, not the stored address, so confirming the new value takes a separate read.
        /// </summary>
        public void WriteEthDHCP(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteETH, Identifier.EthDHCP, callback, value, ParamLength.EthDHCP, callbackError, MsgFormat.BOOL));
        }
        public void WriteEthIP(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteETH, Identifier.EthIP, callback, value, ParamLength.EthIP, callbackError, MsgFormat.IP));
        }
        public void WriteEthMASK(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteETH, Identifier.EthMASK, callback, value, ParamLength.EthMASK, callbackError, MsgFormat.IP));
        }
        public void WriteEthGateway(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteETH, Identifier.EthGateway, callback, value, ParamLength.EthGateway, callbackError, MsgFormat.IP));
        }
        public void WriteEthDns1(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteETH, Identifier.EthDns1, callback, value, ParamLength.EthDns1, callbackError, MsgFormat.IP));
        }
        public void WriteEthDns2(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteETH, Identifier.EthDns2, callback, value, ParamLength.EthDns2, callbackError, MsgFormat.IP));
        }

        /// <summary>
        /// Wifi writes encode SSID and WPA key as ASCII, the WEP key as HEX, and authentication,
        /// encryption and RSSI as INT, each with its own ParamLength.
        /// </summary>
        public void WriteWifiSSID(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteWifi, Identifier.WifiSSID, callback, value, ParamLength.WifiSSID, callbackError, MsgFormat.ASCII));
        }
        public void WriteWifiKeyWPA(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteWifi, Identifier.WifiKeyWPA, callback, value, ParamLength.WifiKeyWPA, callbackError, MsgFormat.ASCII));
        }
        public void WriteWifiKeyWEP(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteWifi, Identifier.WifiKeyWEP, callback, value, ParamLength.WifiKeyWEP, callbackError, MsgFormat.HEX));
        }
        public void WriteWifiAuthentication(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteWifi, Identifier.WifiAuthentication, callback, value, ParamLength.WifiAuthentication, callbackError, MsgFormat.INT));
        }
        public void WriteWifiEncryption(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteWifi, Identifier.WifiEncryption, callback, value, ParamLength.WifiEncryption, callbackError, MsgFormat.INT));
        }
        public void WriteWifiRSSI(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteWifi, Identifier.WifiRSSI, callback, value, ParamLength.WifiRSSI, callbackError, MsgFormat.INT));
        }

        public void WriteGprsAPN(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteGPRS, Identifier.GprsAPN, callback, value, ParamLength.GprsAPN, callbackError, MsgFormat.ASCII));
        }
        public void WriteGprsNumber(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteGPRS, Identifier.GprsNumber, callback, value, ParamLength.GprsNumber, callbackError, MsgFormat.ASCII));
        }
        public void WriteGprsPIN(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteGPRS, Identifier.GprsPIN, callback, value, ParamLength.GprsPIN, callbackError, MsgFormat.ASCII));
        }

        /// <summary>
        /// BLE enable is written as BOOL, while ReadBleEnable reads it as INT.
        /// </summary>
        public void WriteBleEnable(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteBLE, Identifier.BleEnable, callback, value, ParamLength.BleEnable, callbackError, MsgFormat.BOOL));
        }
        public void WriteBleName(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteBLE, Identifier.BleName, callback, value, ParamLength.BleName, callbackError, MsgFormat.ASCII));
        }
        public void WriteBlePIN(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteBLE, Identifier.BlePIN, callback, value, ParamLength.BlePIN, callbackError, MsgFormat.ASCII));
        }
        public void WriteBleMode(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteBLE, Identifier.BleMode, callback, value, ParamLength.BleMode, callbackError, MsgFormat.INT));
        }

        /// <summary>
        /// Targets the PltfTestServerIP identifier, the same one ReadPltfServerIP reads.
        /// </summary>
        public void WritePltfServerIP(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWritePltf, Identifier.PltfTestServerIP, callback, value, ParamLength.PltfTestServerIP, callbackError, MsgFormat.IP));
        }
        public void WritePltfServerUrl(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWritePltf, Identifier.PltfServerUrl, callback, value, ParamLength.PltfServerUrl, callbackError, MsgFormat.ASCII));
        }
        /// <summary>
        /// Port is written as INT, and ReadPltfServerPort reads it back as decimal text.
        /// </summary>
        public void WritePltfServerPort(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWritePltf, Identifier.PltfServerPort, callback, value, ParamLength.PltfServerPort, callbackError, MsgFormat.INT));
        }
        /// <summary>
        /// Targets the PltfEnableTestServer identifier, matching ReadPltfServerAddressType.
        /// </summary>
        public void WritePltfServerAddressType(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWritePltf, Identifier.PltfEnableTestServer, callback, value, ParamLength.PltfEnableTestServer, callbackError, MsgFormat.BOOL));
        }
        public void WritePltfServerIcmp(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWritePltf, Identifier.PltfServerIcmp, callback, value, ParamLength.ProdProductType, callbackError, MsgFormat.BOOL));
        }

        /// <summary>
        /// Each zone has its own ParamLength, which sets the value size for that zone.
        /// </summary>
        public void WriteEepromZone1(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteEEPROM, Identifier.EepromZone1, callback, value, ParamLength.EepromZone1, callbackError, MsgFormat.ASCII));
        }
        public void WriteEepromZone2(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteEEPROM, Identifier.EepromZone2, callback, value, ParamLength.EepromZone2, callbackError, MsgFormat.ASCII));
        }
        public void WriteEepromZone3(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteEEPROM, Identifier.EepromZone3, callback, value, ParamLength.EepromZone3, callbackError, MsgFormat.ASCII));
        }
        public void WriteEepromZone4(Action<string> callback, string value, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestWrite(Structure.ReadWriteEEPROM, Identifier.EepromZone4, callback, value, ParamLength.EepromZone4, callbackError, MsgFormat.ASCII));
        }


        /// <summary>
        /// Reset has its own Identifier.Reset; the on/off commands below map state true to CmdOn
        /// and false to CmdOff.
        /// </summary>
        public void SendCmdReset(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdReset, Identifier.Reset, callback, callbackError));
        }
        /// <summary>
        /// Queues Buzzer on when state is true and off otherwise; like all commands, the callback
        /// receives the ACK constant on success.
        /// </summary>
        public void SendCmdBuzzer(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdBuzzer, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        public void SendCmdRelay(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdRelay, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        public void SendCmdLedPwr(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdLedPwr, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        public void SendCmdLedRF(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdLedRF, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        public void SendCmdLedETH(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdLedETH, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        public void SendCmdLedSW2(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdLedSW2, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        public void SendCmdLedTriOff(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdLedTriOff, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        public void SendCmdLedTriGreen(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdLedTriGreen, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        public void SendCmdLedTriBlue(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdLedTriBlue, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        public void SendCmdLedTriRed(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdLedTriRed, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        public void SendCmdLedTriWhite(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdLedTriWhite, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        public void SendCmdModeManual(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdModeManual, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        /// <summary>
        /// Sends buffer as RawData through the buffered command factory, under the CmdTracking
        /// structure with Identifier.ProdVersionSoft as identifier.
        /// </summary>
        public void SendCmdTracking(byte[] buffer, Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdTracking, Identifier.ProdVersionSoft, callback, buffer, callbackError));
        }
        public void SendCmdModeTest(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdModeTest, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        public void SendCmdEchoTrameMsr(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdEchoTrameMsr, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        public void SendCmdModeTracking(Action<string> callback, bool state, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdModeTracking, state ? Identifier.CmdOn : Identifier.CmdOff, callback, callbackError));
        }
        /// <summary>
        /// Payload-free command under CmdRangeTest, sent with Identifier.ProdVersionSoft as
        /// identifier.
        /// </summary>
        public void SendCmdRangeTest(Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestCmd(Structure.CmdRangeTest, Identifier.ProdVersionSoft, callback, callbackError));
        }
        /// <summary>
        /// Maps the device to its update structure: Link to UpdateModem, Alarm to UpdateAlarm and
        /// NanoSPY to UpdateNano. Any other DeviceType throws a plain Exception before anything is
        /// queued. Start, Intermediate and End share this mapping and differ only in Identifier.
        /// </summary>
        public void SendFirmwareStart(byte[] buffer, DeviceType device, Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            Structure structure;
            switch (device)
            {
                case DeviceType.Link:
                    structure = Structure.UpdateModem;
                    break;
                case DeviceType.Alarm:
                    structure = Structure.UpdateAlarm;
                    break;
                case DeviceType.NanoSPY:
                    structure = Structure.UpdateNano;
                    break;
                default:
                    throw new Exception();
            }
            AddRequestInQueue(GetRequestUpdate(structure, Identifier.FlashStart, callback, buffer, callbackError));
        }
        /// <summary>
        /// Because the queue is FIFO and requests go out one at a time, chunks are sent in call
        /// order, but a failed or timed-out chunk does not stop later queued chunks from being
        /// sent.
        /// </summary>
        public void SendFirmwareIntermediate(byte[] buffer, DeviceType device, Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            Structure structure;
            switch (device)
            {
                case DeviceType.Link:
                    structure = Structure.UpdateModem;
                    break;
                case DeviceType.Alarm:
                    structure = Structure.UpdateAlarm;
                    break;
                case DeviceType.NanoSPY:
                    structure = Structure.UpdateNano;
                    break;
                default:
                    throw new Exception();
            }
            AddRequestInQueue(GetRequestUpdate(structure, Identifier.FlashIntermediate, callback, buffer, callbackError));
        }
        /// <summary>
        /// Marks the last chunk with Identifier.FlashEnd; it is queued and sent like any other
        /// request, with no check that a Start was sent first.
        /// </summary>
        public void SendFirmwareEnd(byte[] buffer, DeviceType device, Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            Structure structure;
            switch (device)
            {
                case DeviceType.Link:
                    structure = Structure.UpdateModem;
                    break;
                case DeviceType.Alarm:
                    structure = Structure.UpdateAlarm;
                    break;
                case DeviceType.NanoSPY:
                    structure = Structure.UpdateNano;
                    break;
                default:
                    throw new Exception();
            }
            AddRequestInQueue(GetRequestUpdate(structure, Identifier.FlashEnd, callback, buffer, callbackError));
        }
        /// <summary>
        /// Unlike the buffer-based firmware methods, sends only the nanoSpy string as the request
        /// Value, under Structure.UpdateFlash and Identifier.UpdateNanoSpy.
        /// </summary>
        public void SendFirmwareNanoSpy(string nanoSpy, Action<string> callback, Action<ErrorCodes, RequestData> callbackError)
        {
            AddRequestInQueue(GetRequestUpdateDevice(Identifier.UpdateNanoSpy, callback, nanoSpy, callbackError));
        }

        /// <summary>
        /// The only entry point into the queue; it neither waits nor checks IsRunning, so requests
        /// added while disconnected wait for Connect's loop or are discarded by Close.
        /// </summary>
        private void AddRequestInQueue(RequestData request)
        {
            _requestQueue.Enqueue(request);
        }

        #endregion

        #region IO

        /// <summary>
        /// True from dequeue until SendRequest's task finishes with a reply, error, format failure
        /// or timeout; the Connect loop does not dequeue while it is set. Close also clears it.
        /// </summary>
        protected bool _requestInProgress;
        /// <summary>
        /// This base only writes it in the constructor and reads it in the finalizer to decide
        /// whether to call StopListening.
        /// </summary>
        protected bool _isListening;
        /// <summary>
        /// Set true by ParseResponse when an ACK or NACK for the current request is handled, or by
        /// SendRequest on BadFormatException; the send loop polls it, and it is reset to false at
        /// the start and end of each request.
        /// </summary>
        private bool _endResponse;
        /// <summary>
        /// Stored by Connect and used to tag debug lines, the ReadProdCodeOUI trace and
        /// OnConnectionChanged events.
        /// </summary>
        protected string deviceId;

        /// <summary>
        /// Runs one request on its own task and returns immediately; the Connect loop learns it has
        /// finished only when the task clears _requestInProgress. Each attempt rebuilds and resends
        /// the full frame.
        /// </summary>
        private void SendRequest(RequestData request)
        {
            Debugger.Instance.Log(this.deviceId, "SendRequest");
            _currentRequest = request;
            // Must be false before the task starts, otherwise the while condition would skip
            // sending entirely.
            _endResponse = false;

            // Captured by the lambda; counts attempts made, including one that ended in
            // BadFormatException.
            int attempt = 0;

            Debugger.Instance.Log(this.deviceId, "Launching send task");
            Task.Factory.StartNew(
                () =>
                {
                    Debugger.Instance.Log(this.deviceId, "Send task launched");

                    // Stops on a handled reply or format error, after MAX_ATTEMPT (3) attempts, or
                    // when Close clears IsRunning.
                    while (!_endResponse && attempt < MAX_ATTEMPT && IsRunning)
                    {
                        Debugger.Instance.Log(this.deviceId, "While...");

                        // The deadline is taken before the frame is built and sent, so the three
                        // seconds include the send time.
                        DateTime endDateTime = DateTime.Now.AddSeconds(TIME_OUT_SECONDS);
                        // ParseResponse is attached only for the length of one attempt and
                        // detached in finally, so replies traced between attempts or after the
                        // request ends are not matched to it.
                        DispatchTrace += ParseResponse;
                        Debugger.Instance.Log(this.deviceId, "Send");

                        Debugger.Instance.Log(this.deviceId, "Before try");

                        try
                        {
                            Debugger.Instance.Log(this.deviceId, "InTry");

                            // The frame is rebuilt on every attempt; a BadFormatException here
                            // ends the request without retrying.
                            byte[] frame = request.ToBytes();
                            Debugger.Instance.Log(this.deviceId, "RequestData");

                            // attempt is zero-based, so the second send logs as Try #2.
                            if (attempt > 0)
                            {
                                this.Log("Try #{0}", attempt + 1);
                                Debugger.Instance.Log(this.deviceId, "Try #" + (attempt + 1));
                            }
                            else
                            {
                                this.Log("Send message");
                            }

                            // An exception other than BadFormatException escapes the task after
                            // finally runs, ending it in the Faulted state and triggering the
                            // Close path below.
                            SendMessage(frame);
              
                            Debugger.Instance.Log(this.deviceId, "Sent");


                            // Polls every 50 ms, so a reply is noticed up to about 50 ms after
                            // ParseResponse sets _endResponse; when the deadline passes, the outer
                            // loop tries again.
                            while (!_endResponse && DateTime.Now < endDateTime)
                            {
                                // On attend la reponse
                                System.Threading.Thread.Sleep(50);
                            }
                        }
                        catch (BadFormatException)
                        {
                            Debugger.Instance.Log(this.deviceId, "Catch");
                            // Wrong_Format is reported immediately, and _endResponse is set so the
                            // outer loop stops and the TimeOut callback below is not also called.
                            if (request.CallbackError != null)
                                request.CallbackError(ErrorCodes.Wrong_Format, request);
                            _endResponse = true;
                        }
                        finally
                        {
                            Debugger.Instance.Log(this.deviceId, "Finally");
                            // Always detached, even on exceptions, so handlers do not pile up on
                            // DispatchTrace across attempts.
                            DispatchTrace -= this.ParseResponse;
                            // Counts the attempt whether it timed out, was answered or failed
                            // formatting.
                            attempt++;
                        }
                        Debugger.Instance.Log(this.deviceId, "ReWhile");
                    }

                    Debugger.Instance.Log(this.deviceId, "End parse (" + _endResponse.ToString() + ")");
                    // TimeOut is reported only when no reply or format error ended the request; a
                    // loop that exits because Close cleared IsRunning also ends up here and
                    // reports TimeOut.
                    if (!_endResponse && _currentRequest.CallbackError != null)
                    {
                        _currentRequest.CallbackError(ErrorCodes.TimeOut, _currentRequest);
                    }
                    _endResponse = false;
                    // Clearing this flag is the signal the Connect loop waits for before dequeuing
                    // the next request.
                    _requestInProgress = false;
                }).ContinueWith(t =>
                {
                    // Runs only when the send task ended in the Faulted state, for example from
                    // SendMessage, a non-format exception in ToBytes, or an error callback that
                    // throws; it reports the loss only if the manager was still running, then
                    // closes it and discards pending requests.
                    Debugger.Instance.Log(this.deviceId, "ContinueWith");
                    if (IsRunning)
                    {
                        FireConnectionChanged(false, "Perte de la communication");
                    }
                    Close();
                }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Parse a message from the host device. If this message is a response message, processes it.
        /// </summary>
        /// <param name="message">String to parse</param>
        private void ParseResponse(string message)
        {
            // Ignores further traces once the current request has been answered, so a second
            // reply, such as one to an earlier retry, is not delivered again.
            if (_endResponse)
                return;

            try
            {
                #region GETCONF
                // The header may appear anywhere in the message; everything before it is discarded
                // along with the header itself.
                int headerIndex = message.IndexOf(MsgConstants.Response.HEADER);
                // Si les 2 premiers caractères ne correspondent pas au début d'une trame de réponse, on passe notre chemin
                if (headerIndex < 0)
                    return;

                // Example: with a 2-character header found at index 3, Remove(0, 5) drops the
                // first five characters, leaving the text that should begin with STX.
                string response = message.Remove(0, headerIndex + MsgConstants.Response.HEADER.Length);
                // A message that has the header but lacks the STX start or ETX end throws
                // WrongResponseFormatException, which the catch below only logs, so the request
                // keeps waiting and may be resent or time out.
                if (!response.StartsWith(MsgConstants.Response.STX) || !response.EndsWith(MsgConstants.Response.ETX))
                    throw new WrongResponseFormatException(_currentRequest, response);

                // The offsets treat the first two characters as the start marker and the last two
                // as the end marker: for a 12-character response, responseType is characters 2 and
                // 3 and data is the 6 characters at indexes 4 to 9. A response shorter than 6
                // characters makes Substring throw, which is logged and ignored.
                string responseType = response.Substring(2, 2);
                string data = response.Substring(4, response.Length - 6);

                #endregion

                // C'est donc une réponse…

                // Si malheureusement une erreur est en réponse
                if (responseType == MsgConstants.Response.NACK)
                {
                    // Defaults to ProcessError, so a NACK code not listed below still reaches the
                    // error callback; for example, data whose value is 0x33 maps to
                    // IdentifierIncorrect. If HexToInt throws, the catch only logs it and no
                    // callback runs.
                    ErrorCodes error = ErrorCodes.ProcessError;
                    if (MsgHelper.HexToInt(data) == 0x10)
                        error = ErrorCodes.Wrong_Format;
                    else if (MsgHelper.HexToInt(data) == 0x30)
                        error = ErrorCodes.TimeOut;
                    else if (MsgHelper.HexToInt(data) == 0x31)
                        error = ErrorCodes.TypeIncorrect;
                    else if (MsgHelper.HexToInt(data) == 0x32)
                        error = ErrorCodes.StructureIncorrect;
                    else if (MsgHelper.HexToInt(data) == 0x33)
                        error = ErrorCodes.IdentifierIncorrect;
                    else if (MsgHelper.HexToInt(data) == 0x34)
                        error = ErrorCodes.LengthIncorrect;
                    else if (MsgHelper.HexToInt(data) == 0x35)
                        error = ErrorCodes.EepromMemoryAccessError;
                    else if (MsgHelper.HexToInt(data) == 0x36)
                        error = ErrorCodes.CrcIncorrect;
                    else if (MsgHelper.HexToInt(data) == 0x37)
                        error = ErrorCodes.ProcessError;
                    else if (MsgHelper.HexToInt(data) == 0x38)
                        error = ErrorCodes.FlashMemoryAccessError;
                    else if (MsgHelper.HexToInt(data) == 0x39)
                        error = ErrorCodes.CrcDataFlashIncorrect;
                    else if (MsgHelper.HexToInt(data) == 0x3A)
                        error = ErrorCodes.UsbProcessingError;
                    else if (MsgHelper.HexToInt(data) == 0x3B)
                        error = ErrorCodes.NanoSpyTableFull;

                    // Set before the error callback, so the send loop stops waiting and does not
                    // also report TimeOut, even if the callback is slow or throws.
                    _endResponse = true;
                    if (_currentRequest.CallbackError != null)
                        _currentRequest.CallbackError(error, _currentRequest);

                    // _endResponse was set just above, so this logs unless the send task had
                    // already reset it to false while the callback ran.
                    if (_endResponse)
                        this.Log("Error received: {0}", error);
                }
                else if (responseType == MsgConstants.Response.ACK)
                {
                    // The conversion depends on the format the request was built with; a format
                    // not handled in this switch leaves value as an empty string.
                    string value = String.Empty;
                    switch (_currentRequest.Format)
                    {
                        case MsgFormat.ASCII:
                            value = MsgHelper.HexToASCII(data);
                            break;
                        case MsgFormat.IP:
                            value = MsgHelper.HexToIpAddress(data);
                            break;
                        case MsgFormat.INT:
                            value = MsgHelper.HexToInt(data).ToString();
                            break;
                        // Writes, commands and updates are built with ACK format, so their
                        // callback gets the ACK constant rather than reply data.
                        case MsgFormat.ACK:
                            value = MsgConstants.Response.ACK;
                            break;
                        // BOOL and HEX pass the data characters through unchanged, leaving parsing
                        // to the caller.
                        case MsgFormat.BOOL:
                            value = data;
                            break;
                        case MsgFormat.HEX:
                            value = data;
                            break;
                    }

                    this.Log("Reply processed : {0} = {1}", _currentRequest, value);

                    // The callback runs before _endResponse is set; if it throws, the catch below
                    // logs the exception and the request stays open, so it can be resent or end
                    // with TimeOut.
                    if (_currentRequest.Callback != null)
                        _currentRequest.Callback(value);

                    _endResponse = true;
                }
            }
            catch (Exception ex)
            {
                // Any parsing or callback exception is only logged, to DispatchLog, the debugger
                // and standard error; it never reaches the request's error callback and never ends
                // the send task in the Faulted state.
                this.Log("Problem occured during reply processing : {0}", ex.Message);
                Debugger.Instance.Log(this.deviceId, "Problem occured during reply processing : " + ex.Message);
                Console.Error.WriteLine(DateTime.Now.ToString() + "\t" + ex.Message);
                Console.Error.WriteLine(DateTime.Now.ToString() + "\t" + ex.StackTrace);
            }
        }

        #endregion

        #region Case Link Test

        /// <summary>
        /// Passes the format string and arguments to DispatchLog without formatting; it is public,
        /// so outside code can log through the same event.
        /// </summary>
        public void Log(string message, params object[] args)
        {
            if (DispatchLog != null)
                DispatchLog(message, args);
        }

        /// <summary>
        /// Raising DispatchTrace is the only way in this class that text reaches ParseResponse;
        /// with no subscribers attached, the message is dropped.
        /// </summary>
        protected void Trace(string message)
        {
            if (DispatchTrace != null)
                DispatchTrace(message);
        }

        #endregion

        #endregion

        /// <summary>
        /// Compared against SendRequest's attempt counter, so a request is sent at most three
        /// times: the first send plus two retries.
        /// </summary>
        private const int MAX_ATTEMPT = 3;
    }
}
