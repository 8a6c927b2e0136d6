/*
 * Unit tests for helpers that need no serial line: MsgHelper's hex decoding and value encoding,
 * PortsComparer's order, ParamKeyTool's mapping of a structure and identifier to a ParamKey, and
 * whether the Debugger singleton writes to debug.txt.
 */
using LinkCommunication.Core;
using LinkCommunication.Core.Request.Enum;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace LinkCommunication.Tests
{
    public class CoreTests
    {
        [Fact]
        public void MsgHelperDecodesHex()
        {
            // Decoding to text stops at the first 00 byte, so FF filler after it is dropped, and
            // input with no 00 decodes whole.
            Assert.Equal("AB", MsgHelper.HexToASCII("414200FF"));
            Assert.Equal("MyNet", MsgHelper.HexToASCII("4D794E657400FFFFFF"));
            Assert.Equal("MyNet", MsgHelper.HexToASCII("4D794E6574"));
            // 1F90 is read big-endian, 31 × 256 + 144 = 8080, and the four hex pairs of an address
            // become its dotted octets.
            Assert.Equal(8080, MsgHelper.HexToInt("1F90"));
            Assert.Equal("10.0.0.255", MsgHelper.HexToIpAddress("0A0000FF"));
            Assert.Equal(new byte[] { 0x0A, 0xFF }, MsgHelper.HexToBytes("0AFF"));
            Assert.Equal(new byte[] { 0x0A, 0xFF }, MsgHelper.StringToByteArray("0AFF"));
        }

        [Fact]
        public void MsgHelperEncodesValues()
        {
            // Strings become their bytes, then one 00 terminator, then FF up to the length; a
            // string that fills the length is cut with no terminator, and é gives its UTF-8 bytes
            // C3 A9.
            Assert.Equal(new byte[] { 0x41, 0x42, 0x00, 0xFF, 0xFF }, MsgHelper.StrToBytes("AB", 5));
            Assert.Equal(new byte[] { 0x41, 0x42 }, MsgHelper.StrToBytes("ABCD", 2));
            Assert.Equal(new byte[] { 0xC3, 0xA9, 0x00, 0xFF }, MsgHelper.StrToBytes("\u00E9", 4));
            Assert.Equal(new byte[] { 10, 0, 0, 7 }, MsgHelper.IpStrToBytes("10.0.0.7"));
            Assert.ThrowsAny<Exception>(() => MsgHelper.IpStrToBytes("1.2.3"));
            Assert.Equal(new byte[] { 1 }, MsgHelper.BoolStrToBytes("01"));
            Assert.Equal(new byte[] { 0 }, MsgHelper.BoolStrToBytes("00"));
            // Numbers default to two big-endian bytes, since 258 = 0x0102; the second argument
            // sets the byte count.
            Assert.Equal(new byte[] { 0x01, 0x02 }, MsgHelper.IntStrToBytes("258"));
            Assert.Equal(new byte[] { 0x03 }, MsgHelper.IntStrToBytes("3", 1));
        }

        [Fact]
        public void PortsComparerSortsInNaturalOrder()
        {
            List<string> ports = new List<string> { "COM10", "COM2", "COM1", "/dev/ttyS10", "/dev/ttyS9" };
            ports.Sort(new PortsComparer());
            // Digits compare as numbers, so ttyS9 precedes ttyS10 and COM2 precedes COM10, and the
            // /dev names come before the COM names.
            Assert.Equal(new[] { "/dev/ttyS9", "/dev/ttyS10", "COM1", "COM2", "COM10" }, ports);
        }

        [Fact]
        public void ParamKeyToolNamesEachStructuresSettings()
        {
            Assert.Equal(ParamKey.SERIAL_NUMBER, ParamKeyTool.GetKey(Structure.ReadWriteProd, Identifier.ProdProductID));
            Assert.Equal(ParamKey.BLE_PRESENT, ParamKeyTool.GetKey(Structure.ReadWriteMAC, Identifier.MacBlePresent));
            Assert.Equal(ParamKey.DNS2, ParamKeyTool.GetKey(Structure.ReadWriteETH, Identifier.EthDns2));
            Assert.Equal(ParamKey.WPA_KEY, ParamKeyTool.GetKey(Structure.ReadWriteWifi, Identifier.WifiKeyWPA));
            Assert.Equal(ParamKey.SERVER_PORT, ParamKeyTool.GetKey(Structure.ReadWritePltf, Identifier.PltfServerPort));
            // Pairs with no ParamKey of their own, including a Wifi identifier, map to UNKNOWN.
            Assert.Equal(ParamKey.UNKNOWN, ParamKeyTool.GetKey(Structure.ReadWriteWifi, Identifier.WifiAuthentication));
            Assert.Equal(ParamKey.UNKNOWN, ParamKeyTool.GetKey(Structure.ReadWriteGPRS, Identifier.GprsAPN));
        }

        [Fact]
        public void DebuggerWritesOnlyWhileStarted()
        {
            // Fresh GUIDs keep both messages from matching text left in debug.txt by earlier runs.
            string stopped = "stopped " + Guid.NewGuid();
            string started = "started " + Guid.NewGuid();

            Debugger.Instance.Log("test", stopped);
            Debugger.Instance.Start();
            Debugger.Instance.Log("test", started);
            // Polls up to 50 × 100 ms, about five seconds, because the started message may not be
            // in the file yet when Log returns.
            for (int i = 0; i < 50 && !(File.Exists("debug.txt") && File.ReadAllText("debug.txt").Contains(started)); i++)
            {
                Thread.Sleep(100);
            }
            Debugger.Instance.Stop();

            string text = File.ReadAllText("debug.txt");
            Assert.Matches(@"\d+:\d\d:\d\d \[test\] " + started, text);
            Assert.DoesNotContain(stopped, text);
        }
    }
}
