/*
 * Lengths of parameter values, one per parameter name, held as plain numbers rather than character
 * codes. Many names match members of Identifier, but the sets differ. Some names, such as
 * ProdUpdateNano, TrackingBuffer and UpdateBuffer, have no Identifier counterpart, and some
 * Identifier members, such as MacMac or Reset, have no length here. Many members share a value, so
 * converting a length back to a name is ambiguous.
 */
using System;

namespace LinkCommunication.Core.Request.Enum
{
    /// <summary>
    /// Enumération des longueurs de valeur de parametre
    /// </summary>

    public enum ParamLength : int
    {
        ProdVersionSoft = 4,
        ProdVersionHard = 4,
        ProdCodeOUI = 3,
        ProdRTC = 7,
        ProdProductType = 1,
        ProdProductID = 3,
        ProdProductStatus = 3,
        ProdModemRelayID = 3,
        ProdUpdateNano = 1,
        ProdUpdateModem = 1,
        ProdUpdateNanoSpy = 1,

        MacDaughterboardType = 1,
        /// <summary>
        /// IMEI and IMSI numbers have at most 15 digits, which matches these lengths.
        /// </summary>
        MacIMEI = 15,
        MacIMSI = 15,
        MacBlePresent = 1,

        EthDHCP = 1,
        EthIP = 4,
        EthMASK = 4,
        EthGateway = 4,
        EthDns1 = 4,
        EthDns2 = 4,

        WifiSSID = 32,
        WifiKeyWPA = 64,
        WifiKeyWEP = 32,
        WifiAuthentication = 1,
        WifiEncryption = 1,
        WifiRSSI = 1,

        GprsAPN = 15,
        GprsNumber = 13,
        GprsPIN = 4,

        BleEnable = 1,
        BleName = 12,
        BlePIN =4,
        BleMode = 1,


        PltfTestServerIP = 4,
        PltfServerUrl = 64,
        PltfServerPort = 2,
        PltfEnableTestServer = 1,


        CmdNanoCpt = 1,
        /// <summary>
        /// Each of the thirty numbered CmdNano slots has the same length of 100, while CmdNanoCpt
        /// before them has length 1.
        /// </summary>
        CmdNano01 = 100,
        CmdNano02 = 100,
        CmdNano03 = 100,
        CmdNano04 = 100,
        CmdNano05 = 100,
        CmdNano06 = 100,
        CmdNano07 = 100,
        CmdNano08 = 100,
        CmdNano09 = 100,
        CmdNano10 = 100,
        CmdNano11 = 100,
        CmdNano12 = 100,
        CmdNano13 = 100,
        CmdNano14 = 100,
        CmdNano15 = 100,
        CmdNano16 = 100,
        CmdNano17 = 100,
        CmdNano18 = 100,
        CmdNano19 = 100,
        CmdNano20 = 100,
        CmdNano21 = 100,
        CmdNano22 = 100,
        CmdNano23 = 100,
        CmdNano24 = 100,
        CmdNano25 = 100,
        CmdNano26 = 100,
        CmdNano27 = 100,
        CmdNano28 = 100,
        CmdNano29 = 100,
        CmdNano30 = 100,


        EepromZone1 = 250,
        EepromZone2 = 250,
        EepromZone3 = 250,
        EepromZone4 = 250,

        TrackingBuffer = 24,

        UpdateBuffer = 256,
        UpdateNano = 12

    };
}
