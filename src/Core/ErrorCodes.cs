/*
 * Error codes with fixed byte values: Wrong_Format is 0x10 and the rest run without gaps from 0x30
 * to 0x3C, so each fits in one byte.
 */
namespace LinkCommunication.Core
{
    public enum ErrorCodes
    {
        // Code Erreur
        Wrong_Format = 0x10,
        TimeOut = 0x30,
        // Emission
        TypeIncorrect = 0x31,
        StructureIncorrect = 0x32,
        IdentifierIncorrect = 0x33,
        LengthIncorrect = 0x34,
        EepromMemoryAccessError = 0x35,
        CrcIncorrect = 0x36,
        ProcessError = 0x37,
        FlashMemoryAccessError = 0x38,
        CrcDataFlashIncorrect = 0x39,
        UsbProcessingError = 0x3A,
        NanoSpyTableFull = 0x3B,
        LinkBusy = 0x3C,
    }
}
