/*
 * Two enums whose members take implicit values from 0 in order: MsgFormat lists value formats and
 * ParamKey lists parameter keys, ending with UNKNOWN at 20. Inserting a member shifts every later
 * value.
 */
namespace LinkCommunication.Core
{
    public enum MsgFormat
    {
        HEX,
        ASCII,
        IP,
        BOOL,
        INT,
        ACK,
    }

    public enum ParamKey
    { 
        // Configuration Reseau
        // ETH - WIFI - GPRS
        DHCP,
        IP,
        MASK,
        GATEWAY,
        DNS1,
        DNS2,        
        // Configuration Wifi
        SSID,
        WEP_KEY,
        WPA_KEY,
        // Configuration Serveur
        SERVER_URL,
        SERVER_IP,
        SERVER_PORT,
        SERVER_ADDRESS_TYPE,
        SERVER_ICMP,
        // Information
        VERSION_SOFT,
        VERSION_HARD,
        SERIAL_NUMBER,
        DEVICE_TYPE,
        DAUGHTERBOARD_TYPE,
        BLE_PRESENT,
        // For UnKnown Key
        UNKNOWN
    }
}
