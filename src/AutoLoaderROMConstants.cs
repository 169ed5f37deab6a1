/*
 * Fixes the autoloader EEPROM layout: an identifier at address 0, a 32-byte header, then the
 * content, all within 4 KB.
 */
using System;

namespace BelriZa
{
    public static class AutoLoaderROMConstants
    {
        public static readonly byte[] Identifier = System.Text.Encoding.UTF8.GetBytes("DC45F43D733F4CC09A8EE11C41E63973");
        public static readonly UInt16 ROMSize = 4 * 1024;

        public static readonly UInt16 IdentifierAddress = 0;
        public static readonly UInt16 IdentifierSize = (UInt16)Identifier.Length;
        /// <summary>
        /// Must equal IdentifierSize, because Save writes the header fields straight after the
        /// identifier.
        /// </summary>
        public static readonly UInt16 HeaderAddress = 32;
        public static readonly UInt16 HeaderSize = 32;
    }
}
