/*
 * Process-wide singleton logger that keeps callers away from file I/O. Log queues timestamped
 * lines while started, and a background task launched by Start drains the queue into a text file,
 * sleeping half a second whenever the queue is empty. Stop only clears the flag, so the loop ends
 * on its next pass and lines still queued are not written.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace LinkCommunication.Core
{
    public class Debugger
    {
        public static Debugger Instance { get; } = new Debugger();

        private const string LOG_FILE = "debug.txt";

        private ConcurrentQueue<string> Messages = new ConcurrentQueue<string>();
        object Locker = new object();
        private bool started = false;

        private Debugger() { }

        public void Start()
        {
            started = true;
            Task.Factory.StartNew(() =>
            {
                while (started)
                {
                    string message;
                    if (Messages.TryDequeue(out message))
                    {
                        WriteMessage(message);
                    }
                    else
                    {
                        Thread.Sleep(500);
                    }
                }
            });
        }

        public void Stop()
        {
            started = false;
        }

        public void Log(string device, string message)
        {
            // Messages logged before Start or after Stop are dropped, not queued.
            if (started)
            {
                Messages.Enqueue(DateTime.Now.ToLongTimeString() + " [" + device + "] " + message);
            }
        }

        private void WriteMessage(string message)
        {
            lock (Locker)
            {
                // The path is relative, so the file lands in the process's current directory; each
                // line ends with a newline followed by a carriage return.
                File.AppendAllText(LOG_FILE, message + "\n\r");
            }
        }
    }
}
