/*
 * Maps the structure and identifier of a response to the ParamKey naming the setting it carries.
 * The same identifier stands for a different setting under each structure: 'A' is the software
 * version under ReadWriteProd, DHCP under ReadWriteETH and the SSID under ReadWriteWifi.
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
                        case Identifier.MacDaughterboardType: return ParamKey.DAUGHTERBOARD_TYPE;
                        case Identifier.MacBlePresent: return ParamKey.BLE_PRESENT;
                    }
                    break;
                case Structure.ReadWriteETH:
                    switch (identifier)
                    {
                        case Identifier.EthDHCP: return ParamKey.DHCP;
                        case Identifier.EthIP: return ParamKey.IP;
                        case Identifier.EthMASK: return ParamKey.MASK;
                        case Identifier.EthGateway: return ParamKey.GATEWAY;
                        case Identifier.EthDns1: return ParamKey.DNS1;
                        case Identifier.EthDns2: return ParamKey.DNS2;
                    }
                    break;
                // Wi-Fi maps only three identifiers, so WifiAuthentication or WifiEncryption under
                // this structure also come back as UNKNOWN.
                case Structure.ReadWriteWifi:
                    switch (identifier)
                    {
                        case Identifier.WifiSSID: return ParamKey.SSID;
                        case Identifier.WifiKeyWEP: return ParamKey.WEP_KEY;
                        case Identifier.WifiKeyWPA: return ParamKey.WPA_KEY;
                    }
                    break;
                case Structure.ReadWritePltf:
                    switch (identifier)
                    {
                        case Identifier.PltfServerUrl: return ParamKey.SERVER_URL;
                        case Identifier.PltfServerPort: return ParamKey.SERVER_PORT;
                        case Identifier.PltfEnableTestServer: return ParamKey.SERVER_ADDRESS_TYPE;
                        case Identifier.PltfTestServerIP: return ParamKey.SERVER_IP;
                        case Identifier.PltfServerIcmp: return ParamKey.SERVER_ICMP;
                    }
                    break;
            }
            return ParamKey.UNKNOWN;
        }
    }
}
