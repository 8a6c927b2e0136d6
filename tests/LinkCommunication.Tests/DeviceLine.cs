/*
 * A socat pseudo-terminal pair under the temp folder; with a device, the stand-in
 * (stubs/LinkDevice) runs on its device end. Port is the end the library opens.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace LinkCommunication.Tests
{
    /// <summary>
    /// xUnit class fixture: one pair, with its LinkDevice process, serves every test of a class,
    /// and Dispose tears both down.
    /// </summary>
    public class DeviceLine : IDisposable
    {
        public string Port { get; private set; }
        /// <summary>
        /// A folder per instance lets a silent line exist beside the fixture's own.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "link-" + Guid.NewGuid().ToString("N"));
        private readonly Process socat;
        private readonly Process device;

        public DeviceLine() : this(true) { }

        /// <summary>
        /// Without the device nothing answers on the line, which the time-out test relies on.
        /// </summary>
        internal DeviceLine(bool withDevice)
        {
            Directory.CreateDirectory(this.folder);
            this.Port = Path.Combine(this.folder, "link");
            string devicePort = Path.Combine(this.folder, "device");
            // socat links two raw pseudo-terminals with echo off and puts symlinks at Port and
            // devicePort; both symlinks existing means socat is up.
            this.socat = Process.Start("socat", "pty,raw,echo=0,link=" + this.Port + " pty,raw,echo=0,link=" + devicePort);
            Until(() => File.Exists(this.Port) && File.Exists(devicePort));

            if (withDevice)
            {
                ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
                start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "LinkDevice.dll"));
                start.ArgumentList.Add(devicePort);
                this.device = Process.Start(start);
                // Output is read and dropped so a full pipe cannot block LinkDevice's console
                // writes.
                this.device.BeginOutputReadLine();
                // Ready once the stand-in holds its end of the pair open
                string pts = new FileInfo(devicePort).LinkTarget;
                // Scans /proc, so this readiness check works only on Linux.
                Until(() => Directory.GetFiles("/proc/" + this.device.Id + "/fd").Any(fd => new FileInfo(fd).LinkTarget == pts));
            }
        }

        private static void Until(Func<bool> ready)
        {
            // Up to 400 × 50 ms, about 20 seconds, then one last check that fails the test with
            // "line not ready".
            for (int i = 0; i < 400 && !ready(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(ready(), "line not ready");
        }

        public void Dispose()
        {
            this.device?.Kill();
            this.socat.Kill();
            Directory.Delete(this.folder, true);
        }
    }
}
