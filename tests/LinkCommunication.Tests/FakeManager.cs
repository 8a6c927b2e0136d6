/*
 * Test-only manager: it keeps each frame the manager sends and answers it at once, on the trace
 * path, with the reply line set in Reply.
 */
using LinkCommunication.Communication;
using LinkCommunication.Core;
using LinkCommunication.Core.Request;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace LinkCommunication.Tests
{
    public class FakeManager : AbstractManager
    {
        public string Reply = "USB: 020603";
        public List<byte[]> Frames = new List<byte[]>();

        public FakeManager()
        {
            this.Connect("fake");
        }

        public override void Init() { }
        public override List<string> ListDevices() { return new List<string>(); }
        public override void StartListening() { }
        public override void StopListening() { }
        protected override void ReadMessage() { }
        protected override void SendMessage(string message) { }
        protected override void SendMessage(char[] message) { }

        protected override void SendMessage(byte[] message)
        {
            this.Frames.Add(message);
            base.Trace(this.Reply);
        }

        // Queues one call and gives its value, or its error code and request to failed
        public static string Run(Action<Action<string>, Action<ErrorCodes, RequestData>> call, Action<RequestData> failed = null)
        {
            TaskCompletionSource<string> result = new TaskCompletionSource<string>();
            call(value => result.TrySetResult(value), (error, request) =>
            {
                failed?.Invoke(request);
                result.TrySetResult(error.ToString());
            });
            Assert.True(result.Task.Wait(15000), "no answer");
            return result.Task.Result;
        }

        public byte[] Frame(Action<Action<string>, Action<ErrorCodes, RequestData>> call)
        {
            Run(call);
            return this.Frames[this.Frames.Count - 1];
        }
    }
}
