/*
 * Character codes for request structures, stored as ASCII ints like Identifier. Its three groups
 * each choose their letters on their own, so values collide across groups: 'M' is ReadWriteFlash,
 * CmdModeManual and UpdateModem at once.
 */
namespace LinkCommunication.Core.Request.Enum
{
    /// <summary>
    /// Enumeration des structures de requete envoyer au Nano
    /// </summary>
    public enum Structure : int
    {
        ReadWriteProd = 'A',
        ReadWriteMAC = 'B',
        ReadWriteETH = 'C',
        ReadWriteWifi = 'D',
        ReadWriteGPRS = 'E',
        ReadWriteBLE = 'F',
        ReadWritePltf = 'G',
        ReadWriteStatus = 'H',
        ReadWriteDebug = 'I',
        ReadWritePtr = 'J',
        ReadWriteCmdNano = 'K',
        ReadWriteEEPROM = 'L',
        ReadWriteFlash = 'M',

        CmdReset = 'A',
        CmdBuzzer = 'B',
        CmdRelay = 'C',
        CmdLedPwr =  'D',
        CmdLedRF = 'E',
        CmdLedETH = 'F',
        CmdLedSW2 = 'G',
        CmdLedTriOff = 'H',
        CmdLedTriGreen = 'I',
        CmdLedTriBlue = 'J',
        CmdLedTriRed = 'K',
        CmdLedTriWhite = 'L',
        CmdModeManual = 'M',
        CmdTracking = 'N',
        CmdModeTest = 'O',
        CmdEchoTrameMsr = 'P',
        CmdModeTracking = 'Q',
        CmdRangeTest = 'R',

        /// <summary>
        /// The Update group skips letters rather than starting at 'A'. Its 'N' and 'R' match the
        /// codes of Identifier.UpdateNanoSpy and Identifier.UpdateAlarm.
        /// </summary>
        UpdateModem = 'M',
        UpdateNano = 'N',
        UpdateAlarm = 'R',
        UpdateFlash = 'U'
    };
}
