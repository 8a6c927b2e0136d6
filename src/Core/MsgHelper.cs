/*
 * Static conversions between the text form of a setting and the hex strings or raw bytes used in
 * device frames. The ToBytes-style methods build request payloads and are chosen per value format
 * in RequestData.ToBytes, while the Hex methods decode hex text back into ASCII, integers or
 * dotted IP addresses.
 */
using LinkCommunication.Core.Request.Enum;
using System;
using System.Linq;
using System.Text;

namespace LinkCommunication.Core
{
    public class MsgHelper
    {
        public static string HexToASCII(string hexString)
        {
            var byteArray = new byte[hexString.Length / 2];
            for (int i = 0; i < hexString.Length; i += 2)
            {
                var extract = hexString.Substring(i, 2);
                // Pairs 00 and FF stay zero, so the padding that StrToBytes adds decodes to
                // trailing NULs that the loop below strips; e.g. "414200FF" gives "AB".
                if (extract != "00" && extract != "FF")
                    byteArray[i / 2] = Convert.ToByte(extract, 16);
            }
            string result = Encoding.ASCII.GetString(byteArray);
            while (result.EndsWith("\0", StringComparison.Ordinal))
                result = result.Substring(0, result.Length - 1);

            return result;
        }

        public static int HexToInt(string strHex)
        {
            // Takes plain hex digits with no prefix; e.g. "1F" gives 31.
            return Int32.Parse(strHex, System.Globalization.NumberStyles.HexNumber);
        }

        public static string HexToIpAddress(string hexIpAddress)
        {
            string result = string.Empty;
            for (int i = 0; i < hexIpAddress.Length; i += 2)
            {
                if (i > 0)
                    result += ".";

                result += MsgHelper.HexToInt(hexIpAddress.Substring(i, 2)).ToString();
            }
            return result;
        }

        public static byte[] StrToBytes(string value, int length)
        {
            byte[] result;

            if (length > 0)
            {
                result = new byte[length];

                // Trims one character at a time until the UTF-8 encoding fits, so a multibyte
                // character is never cut in half.
                while (Encoding.UTF8.GetByteCount(value) > length && value.Length > 0)
                {
                    value = value.Substring(0, value.Length - 1);
                }
            }
            else
            {
                // With length zero or less the array is exactly the encoded size and no padding is
                // added.
                result = new byte[Encoding.UTF8.GetByteCount(value)];
            }

            int count = Encoding.UTF8.GetBytes(value, 0, value.Length, result, 0);
            // The first unused byte becomes a 0 terminator and every later one 0xFF; e.g. "AB"
            // with length 5 gives 41 42 00 FF FF.
            if (count < length)
            {
                for (int i = count; i < length; i++)
                {
                    if (i == count)
                    {
                        result[i] = 0;
                    }
                    else
                    {
                        result[i] = 0xFF;
                    }
                }
            }

            return result;
        }

        public static byte[] StringToByteArray(string hex)
        {
            // Parses the two characters at every even offset; an odd-length string makes the last
            // Substring throw.
            return Enumerable.Range(0, hex.Length)
                 .Where(x => x % 2 == 0)
                 .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                 .ToArray();
        }

        public static byte[] IpStrToBytes(string value)
        {
            byte[] ip = new byte[4];
            string[] ips = value.Split('.');
            if (ips.Length != 4)
            {
                throw new Exception("BAD FORMAT");
            }
            for (int i = 0; i < ips.Length; i++)
            {
                ip[i] = Byte.Parse(ips[i]);
            }
            return ip;
        }

        public static byte[] BoolStrToBytes(string value)
        {
            byte[] result = new byte[1];
            // Only an exact match with the TRUE constant yields 1; any other text, including null,
            // yields 0.
            if (value == MsgConstants.Response.TRUE)
            {
                result[0] = 1;
            }
            else
            {
                result[0] = 0;
            }
            return result;
        }

        public static byte[] IntStrToBytes(string value, int length = 2)
        {
            byte[] tmp = BitConverter.GetBytes(Int32.Parse(value));
            // Keeps the length low bytes in big-endian order on a little-endian machine: "258"
            // gives 01 02, "3" with length 1 gives 03, and higher bits are lost.
            byte[] result = new byte[length];
            for (int i = 0; i < length; i++)
                result[i] = tmp[length - 1 - i];
            return result;
        }

        /// <summary>
        /// Convert a hexadecimal string (two characters per octet) into its bytes.
        /// </summary>
        /// <param name="value">String</param>
        /// <returns></returns>
        public static byte[] HexToBytes(string value)
        {
            var bytes = new byte[value.Length / 2];

            // Same result as StringToByteArray with an index loop; e.g. "0AFF" gives 0A FF.
            for (int i = 0; i < value.Length; i += 2)
                bytes[i / 2] = Convert.ToByte(value.Substring(i, 2), 16);

            return bytes;
        }
    }
}
