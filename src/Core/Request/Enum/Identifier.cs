/*
 * Character codes that identify parameter values, each stored as the int value of an ASCII
 * character. Members are grouped by name prefix, and each group restarts at 'A', so the same
 * number appears under many names. A value alone cannot tell which group it belongs to, and
 * converting it back with the enum's ToString gives only one of those names.
 */
namespace LinkCommunication.Core.Request.Enum
{
    /// <summary>
    /// Enumeration des Code Ascii servant d'Identifiant
    /// pour les valeurs des parametres
    /// </summary>
    public enum Identifier : int
    {
        /// <summary>
        /// 'A' is stored as 65, 'B' as 66 and so on, because the char literal converts implicitly
        /// to the int underlying type.
        /// </summary>
        ProdVersionSoft = 'A',
        ProdVersionHard = 'B',
        ProdCodeOUI = 'C',
        ProdRTC = 'D',
        ProdProductType = 'E',
        ProdProductID = 'F',
        ProdProductStatus = 'G',
        ProdModemRelayID = 'H',

        MacDaughterboardType = 'A',
        MacIMEI = 'B',
        MacIMSI = 'C',
        MacBlePresent = 'D',
        MacMac = 'E',

        EthDHCP = 'A',
        EthIP = 'B',
        EthMASK = 'C',
        EthGateway = 'D',
        EthDns1 = 'E',
        EthDns2 = 'F',

        WifiSSID = 'A',
        WifiKeyWPA = 'B',
        WifiKeyWEP = 'C',
        WifiAuthentication = 'D',
        WifiEncryption = 'E',
        WifiRSSI = 'F',

        GprsAPN = 'A',
        GprsNumber = 'B',
        GprsPIN = 'C',

        BleEnable = 'A',
        BleName = 'B',
        BlePIN = 'C',
        BleMode = 'D',

        PltfTestServerIP = 'A',
        PltfServerUrl = 'B',
        PltfServerPort = 'C',
        PltfEnableTestServer = 'D',
        PltfServerIcmp = 'E',

        CmdNanoCpt = 'A',
        CmdNano01 = 'B',
        CmdNano02 = 'C',
        CmdNano03 = 'D',
        CmdNano04 = 'E',
        CmdNano05 = 'F',
        CmdNano06 = 'G',
        CmdNano07 = 'H',
        CmdNano08 = 'I',
        CmdNano09 = 'J',
        CmdNano10 = 'K',
        CmdNano11 = 'L',
        CmdNano12 = 'M',
        CmdNano13 = 'N',
        CmdNano14 = 'O',
        CmdNano15 = 'P',
        CmdNano16 = 'Q',
        CmdNano17 = 'R',
        CmdNano18 = 'S',
        CmdNano19 = 'T',
        CmdNano20 = 'U',
        CmdNano21 = 'V',
        CmdNano22 = 'W',
        CmdNano23 = 'X',
        CmdNano24 = 'Y',
        CmdNano25 = 'Z',
        /// <summary>
        /// After 'Z' (90), the numbering carries on through the next ASCII codes rather than
        /// wrapping: CmdNano26 is 91, and CmdNano30, written '_', is 95. The escaped '\\' is a
        /// single backslash, 92.
        /// </summary>
        CmdNano26 = '[',
        CmdNano27 = '\\',
        CmdNano28 = ']',
        CmdNano29 = '^',
        CmdNano30 = '_',

        EepromZone1 = 'A',
        EepromZone2 = 'B',
        EepromZone3 = 'C',
        EepromZone4 = 'D',

        Reset = 'A',

        CmdOn = 'A',
        CmdOff = 'B',

        FlashStart = 'S',
        FlashIntermediate = 'I',
        FlashEnd = 'E',

        UpdateNanoSpy = 'N',
        UpdateAlarm = 'R',
    }
}
