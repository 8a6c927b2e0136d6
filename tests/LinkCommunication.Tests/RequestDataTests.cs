/*
 * Checks the exact frames FakeManager receives, and that values failing to encode are never sent.
 * A frame is 02, a two-byte big-endian count, the counted bytes, then 03; those start with a type
 * byte and two key bytes, and any payload follows a 20 byte.
 */
using LinkCommunication.Core;
using LinkCommunication.Core.Enum;
using LinkCommunication.Core.Request;
using LinkCommunication.Exceptions;
using System;
using System.Linq;
using Xunit;

namespace LinkCommunication.Tests
{
    // The frames that RequestData.ToBytes builds for the manager's own requests
    public class RequestDataTests : IDisposable
    {
        private readonly FakeManager manager = new FakeManager();

        public void Dispose()
        {
            this.manager.Close();
        }

        private static string Hex(string spaced)
        {
            return spaced.Replace(" ", "");
        }

        private static string Pad(string first, int length)
        {
            return first + string.Concat(Enumerable.Repeat("FF", length));
        }

        [Fact]
        public void ReadFrame()
        {
            byte[] frame = this.manager.Frame((cb, err) => this.manager.ReadWifiSSID(cb, err));
            // A read has no 20 and no payload: count 00 03 covers only 52 44 41.
            Assert.Equal(Hex("02 00 03 52 44 41 03"), Convert.ToHexString(frame));
        }

        [Fact]
        public void WriteFrameInEachFormat()
        {
            // Count 0x24 = 36: four header bytes plus a 32-byte SSID field made of 5 text bytes,
            // 00 and 26 FF.
            Assert.Equal(Hex("02 00 24 57 44 41 20 4D 79 4E 65 74 " + Pad("00", 26) + " 03"),
                Convert.ToHexString(this.manager.Frame((cb, err) => this.manager.WriteWifiSSID(cb, "MyNet", err))));
            Assert.Equal(Hex("02 00 08 57 43 42 20 0A 00 00 07 03"),
                Convert.ToHexString(this.manager.Frame((cb, err) => this.manager.WriteEthIP(cb, "10.0.0.7", err))));
            Assert.Equal(Hex("02 00 05 57 43 41 20 01 03"),
                Convert.ToHexString(this.manager.Frame((cb, err) => this.manager.WriteEthDHCP(cb, "01", err))));
            Assert.Equal(Hex("02 00 05 57 44 44 20 03 03"),
                Convert.ToHexString(this.manager.Frame((cb, err) => this.manager.WriteWifiAuthentication(cb, "3", err))));
            // 8080 goes as two bytes, 1F 90, so the count is 4 + 2 = 6.
            Assert.Equal(Hex("02 00 06 57 47 43 20 1F 90 03"),
                Convert.ToHexString(this.manager.Frame((cb, err) => this.manager.WritePltfServerPort(cb, "8080", err))));
            // ABCDEF is taken as hex, three bytes, so the count is 7.
            Assert.Equal(Hex("02 00 07 57 41 46 20 AB CD EF 03"),
                Convert.ToHexString(this.manager.Frame((cb, err) => this.manager.WriteProdProductID(cb, "ABCDEF", err))));
        }

        [Fact]
        public void CommandFrames()
        {
            Assert.Equal(Hex("02 00 03 43 42 41 03"),
                Convert.ToHexString(this.manager.Frame((cb, err) => this.manager.SendCmdBuzzer(cb, true, err))));

            byte[] buffer = Enumerable.Range(1, 20).Select(i => (byte)i).ToArray();
            // Count 0x1C = 28: four header bytes, the four bytes 00 16 00 00, then the 20-byte
            // buffer.
            Assert.Equal(Hex("02 00 1C 43 4E 41 20 00 16 00 00 ") + Convert.ToHexString(buffer) + "03",
                Convert.ToHexString(this.manager.Frame((cb, err) => this.manager.SendCmdTracking(buffer, cb, true, err))));
        }

        [Fact]
        public void FirmwareFrames()
        {
            // XOR of 0F 33 01 is 3D, then the block padded with FF to 256 bytes
            byte[] frame = this.manager.Frame((cb, err) => this.manager.SendFirmwareStart(new byte[] { 0x0F, 0x33, 0x01 }, DeviceType.Link, cb, err));
            // Count 0x0106 = 262: four header bytes, checksum 3D, a 20, and the 256-byte block.
            Assert.Equal(Hex("02 01 06 55 4D 53 20 3D 20 0F 33 01 " + Pad("", 253) + " 03"), Convert.ToHexString(frame));

            frame = this.manager.Frame((cb, err) => this.manager.SendFirmwareNanoSpy("NANO1", cb, err));
            // Count 0x10 = 16: four header bytes and a 12-byte name field of NANO1, 00 and six FF.
            Assert.Equal(Hex("02 00 10 55 55 4E 20 4E 41 4E 4F 31 " + Pad("00", 6) + " 03"), Convert.ToHexString(frame));
        }

        [Fact]
        public void ValueThatCannotBeEncodedIsNotSent()
        {
            RequestData failed = null;
            // A bad value still reaches the error callback as Wrong_Format, and its request shows
            // why: ToBytes throws BadFormatException wrapping the address parse failure.
            Assert.Equal("Wrong_Format", FakeManager.Run((cb, err) => this.manager.WriteEthIP(cb, "1.2.3", err), r => failed = r));
            Assert.NotNull(Assert.Throws<BadFormatException>(() => failed.ToBytes()).InnerException);

            // A 30-byte tracking buffer is refused the same way, while 20 bytes encode in
            // CommandFrames.
            Assert.Equal("Wrong_Format", FakeManager.Run((cb, err) => this.manager.SendCmdTracking(new byte[30], cb, true, err), r => failed = r));
            Assert.Throws<BadFormatException>(() => failed.ToBytes());

            // Neither refused request produced a frame, so nothing was sent.
            Assert.Empty(this.manager.Frames);
        }
    }
}
