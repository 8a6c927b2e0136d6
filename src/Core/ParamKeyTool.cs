/*
 * Maps the structure and identifier of a response to the ParamKey naming the setting it carries.
 * The same identifier stands for a different setting under each structure: ProdVersionSoft is the
 * software version under ReadWriteProd, DHCP under ReadWriteETH and the SSID under ReadWriteWifi.
 * Any pair not listed, including structures with no case, returns ParamKey.UNKNOWN.
 */
using LinkCommunication.Core.Request.Enum;

namespace LinkCommunication.Core
{
    public static class ParamKeyTool
    {
        /// <summary>
        /// Get the key of a parameter; based of the structure and indentifier of the request/response.
        /// </summary>
        /// <param name="structure">Structure of the request.</param>
        /// <param name="identifier">Identifier of the request.</param>
        /// <returns></returns>
        public static ParamKey GetKey(Structure structure, Identifier identifier)
        {
            switch (structure)
            {
                case Structure.ReadWriteProd:
                    switch (identifier)
                    {
                        case Identifier.ProdVersionSoft: return ParamKey.VERSION_SOFT;
                        case Identifier.ProdVersionHard: return ParamKey.VERSION_HARD;
                        case Identifier.ProdProductID: return ParamKey.SERIAL_NUMBER;
                        case Identifier.ProdProductType: return ParamKey.DEVICE_TYPE;
                    }
                    // An identifier not mapped for this structure leaves the inner switch and
                    // reaches the shared UNKNOWN return below.
                    break;
                case Structure.ReadWriteMAC:
                    switch (identifier)
                    {
                        case Identifier.ProdVersionSoft: return ParamKey.DAUGHTERBOARD_TYPE;
                        case Identifier.ProdRTC: return ParamKey.BLE_PRESENT;
                    }
                    break;
                case Structure.ReadWriteETH:
                    switch (identifier)
                    {
                        case Identifier.ProdVersionSoft: return ParamKey.DHCP;
                        case Identifier.ProdVersionHard: return ParamKey.IP;
                        case Identifier.ProdCodeOUI: return ParamKey.MASK;
                        case Identifier.ProdRTC: return ParamKey.GATEWAY;
                        case Identifier.ProdProductType: return ParamKey.DNS1;
                        case Identifier.ProdProductID: return ParamKey.DNS2;
                    }
                    break;
                // Wi-Fi maps only three identifiers, so ProdRTC or ProdProductType under this
                // structure also come back as UNKNOWN.
                case Structure.ReadWriteWifi:
                    switch (identifier)
                    {
                        case Identifier.ProdVersionSoft: return ParamKey.SSID;
                        case Identifier.ProdCodeOUI: return ParamKey.WEP_KEY;
                        case Identifier.ProdVersionHard: return ParamKey.WPA_KEY;
                    }
                    break;
                case Structure.ReadWritePltf:
                    switch (identifier)
                    {
                        case Identifier.ProdVersionHard: return ParamKey.SERVER_URL;
                        case Identifier.ProdCodeOUI: return ParamKey.SERVER_PORT;
                        case Identifier.ProdRTC: return ParamKey.SERVER_ADDRESS_TYPE;
                        case Identifier.ProdVersionSoft: return ParamKey.SERVER_IP;
                        case Identifier.ProdProductType: return ParamKey.SERVER_ICMP;
                    }
                    break;
            }
            return ParamKey.UNKNOWN;
        }
    }
}
