/*
 * Describes one device request and serializes it into a frame: start byte 0x02, a two-byte
 * big-endian length, then type, structure and identifier bytes, an optional payload and end byte
 * 0x03. Write payloads are encoded by the MsgHelper converter matching ValueFormat. Updates carry
 * either a padded string or raw data with an XOR check byte, and tracking commands carry fixed
 * bytes plus RawData. Callback, CallbackError and Format are only held here for the code that
 * sends the request and handles its reply.
 */
using LinkCommunication.Core.Request.Enum;
using LinkCommunication.Exceptions;
using System;

namespace LinkCommunication.Core.Request
{
    public class RequestData
    {
        public RequestType Type { get; set; }
        public Structure Structure { get; set; }
        public Identifier Identifier { get; set; }
        public string Value { get; set; }
        public byte[] RawData { get; set; }
        public ParamLength ValueLength { get; set; }
        public MsgFormat ValueFormat { get; set; }
        public Action<string> Callback { get; set; }
        public Action<ErrorCodes, RequestData> CallbackError { get; set; }
        public MsgFormat Format { get; set; } // Response Format
        
        /// <summary>
        /// Generate the bytearray of the command; could be use to send the informations to the serial.
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytes()
        {
            bool new_format = true; // use the correct format
            
            // Length trace: a Read is 5 base plus 2 length bytes, giving 7; a Write with
            // ValueLength 4 adds 5 more, giving 12.
            int length = 5; // BASE 

            if (this.Type == RequestType.Write || this.Type == RequestType.Update)
                length += (int)this.ValueLength + 1;       // + 1 pour un octet checksum.

            // A non-flash update needs two extra bytes for the XOR check byte and the second 0x20,
            // and since the padding loop fills 256 data bytes, ValueLength must be at least 256.
            if (this.Type == RequestType.Update && this.Structure != Structure.UpdateFlash)
                length += 2;

            // The 25 bytes are one 0x20, four fixed bytes and room for 20 bytes of RawData.
            if (this.Type == RequestType.Cmd && this.Structure == Structure.CmdTracking)
                length += 25;

            if (new_format)
                length += 2;

            byte[] data = new byte[length];
            int total = 0;

            data[total++] = 0x02; // HEADER
            if (new_format)
            {
                // The stored count excludes the start byte, these two length bytes and the end
                // byte, so a Read frame stores 3.
                data[total++] = (byte)(length - 4 >> 8);
                data[total++] = (byte)(length - 4 & 0xff);
            }
            data[total++] = (byte)this.Type;
            data[total++] = (byte)this.Structure;
            data[total++] = (byte)this.Identifier;

            try
            {
                if (this.Type == RequestType.Write)
                {
                    data[total++] = 0x20;
                    byte[] value = new byte[0];
                    switch (this.ValueFormat)
                    {
                        case MsgFormat.ASCII:
                            value = MsgHelper.StrToBytes(this.Value, (int)this.ValueLength);
                            break;
                        case MsgFormat.IP:
                            value = MsgHelper.IpStrToBytes(this.Value);
                            break;
                        case MsgFormat.BOOL:
                            value = MsgHelper.BoolStrToBytes(this.Value);
                            break;
                        case MsgFormat.INT:
                            value = MsgHelper.IntStrToBytes(this.Value, (int)this.ValueLength);
                            break;
                        case MsgFormat.HEX:
                            value = MsgHelper.HexToBytes(this.Value);
                            break;
                    }
                    // A value two or more bytes longer than its field makes CopyTo throw, which
                    // surfaces as BadFormatException (one byte over is lost under the end byte); a
                    // shorter one leaves zero bytes before the end byte.
                    value.CopyTo(data, total++);
                }
                else if (this.Type == RequestType.Update)
                {
                    data[total++] = 0x20;
                    if (this.Structure == Structure.UpdateFlash)
                    {
                        // The flash-update payload is the string padded or trimmed by StrToBytes
                        // to exactly ValueLength bytes.
                        MsgHelper.StrToBytes(this.Value, (int)this.ValueLength).CopyTo(data, total++);
                    }
                    else
                    {
                        // The check byte is the XOR of every RawData byte, so 01 02 03 gives 00; a
                        // null or empty RawData throws here and is wrapped below.
                        var check = this.RawData[0];
                        for (int i = 1; i < this.RawData.Length; i++)
                        {
                            check ^= this.RawData[i];
                        }
                        data[total++] = check;
                        data[total++] = 0x20;
                        this.RawData.CopyTo(data, total++);

                        if (this.RawData.Length < 256)
                        {
                            // Fills 0xFF from the end of RawData up to 256 bytes after the data
                            // start, so the data block is always 256 bytes long.
                            for (int i = this.RawData.Length + total - 1; i < 256 + total - 1; i++)
                            {
                                data[i] = 0xFF;
                            }
                        }
                    }
                }
                else if (this.Type == RequestType.Cmd && this.Structure == Structure.CmdTracking)
                {
                    data[total++] = 0x20;
                    data[total++] = 0x00;
                    data[total++] = 0x16;
                    data[total++] = 0x00;
                    data[total++] = 0x00;
                    // A RawData longer than the 20 reserved bytes throws, while a shorter one
                    // leaves zero bytes before the end byte.
                    this.RawData.CopyTo(data, total++);
                }
            }
            catch(Exception e)
            {
                // Any encoding or copy failure, such as a bad IP string or a payload overrun, is
                // rethrown with this request attached.
                throw new BadFormatException(this, e);
            }

            if (new_format)
            {
                // Writes the same count again through BitConverter; on a little-endian machine
                // lg[1] is the high byte, matching the big-endian order set in the header.
                byte[] lg = BitConverter.GetBytes(length - 4);
                data[1] = lg[1];
                data[2] = lg[0];
            }

            // The end byte always takes the last slot; a payload that fits its computed size never
            // reaches it.
            data[length - 1] = 0x03;
            return data;
        }

        public override string ToString()
        {
            // Gives a hex dump of the whole frame, e.g. "02-00-03-…" for a Read; it re-runs
            // ToBytes, so it can itself throw BadFormatException.
            return BitConverter.ToString(this.ToBytes());
        }
    }
}
