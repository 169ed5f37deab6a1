/*
 * Carries the EEPROM header fields and accepts them only when the content starts after the header
 * and ends inside the ROM.
 */
using System;

namespace BelriZa
{
    internal class AutoLoaderROMContentHeader
    {
        public UInt16 ContentAddress { set; get; }
        public UInt16 ContentLength { set; get; }
        public UInt16 Version { set; get; }
        public UInt32 CRC { set; get; }

        public bool IsValid()
        {
            // UInt16 operands widen to int, so a length over 4096 makes the upper limit negative
            // and the check fails instead of wrapping.
            if (ContentAddress < (AutoLoaderROMConstants.HeaderAddress + AutoLoaderROMConstants.HeaderSize) ||
                ContentAddress > (AutoLoaderROMConstants.ROMSize - ContentLength))
            {
                return false;
            }
            return true;
        }
    }
}
