// Stand-in for the maker's CMN_Checker assembly: CRC-32 and the .crc files that
// guard the driver's configuration files. A .crc file holds the CRC-32 (IEEE,
// as in zip/PNG) of the whole .cfg file as 8 hexadecimal digits in ASCII.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace CMN_Checker
{
    /// <summary>CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320, as in zip/PNG).</summary>
    public class CRC32
    {
        public CRC32()
        {
        }

        /// <summary>Sets crc to the CRC-32 of data. Returns false (crc unchanged) if data is null.</summary>
        public bool GetCRC32(byte[] data, ref UInt32 crc)
        {
            if (data == null)
            {
                return false;
            }
            crc = System.IO.Hashing.Crc32.HashToUInt32(data);
            return true;
        }
    }

    public interface IFileChecker
    {
        /// <summary>True if both files exist and crcPath holds the CRC-32 of cfgPath's bytes.</summary>
        bool ConfigFileIsValid(string cfgPath, string crcPath);

        /// <summary>Writes the CRC-32 of cfgPath's bytes to crcPath. False on any failure.</summary>
        bool SaveCRCFile(string cfgPath, string crcPath);
    }

    public static class CheckerFactory
    {
        public static IFileChecker CreateFileChecker()
        {
            return new CrcFileChecker();
        }
    }

    internal sealed class CrcFileChecker : IFileChecker
    {
        private readonly CRC32 m_crc32 = new CRC32();

        public bool ConfigFileIsValid(string cfgPath, string crcPath)
        {
            try
            {
                if (string.IsNullOrEmpty(cfgPath) || string.IsNullOrEmpty(crcPath)
                    || !File.Exists(cfgPath) || !File.Exists(crcPath))
                {
                    return false;
                }
                UInt32 stored;
                string text = File.ReadAllText(crcPath, Encoding.ASCII).Trim();
                if (!UInt32.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out stored))
                {
                    return false;
                }
                UInt32 actual = 0;
                if (!m_crc32.GetCRC32(File.ReadAllBytes(cfgPath), ref actual))
                {
                    return false;
                }
                return stored == actual;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool SaveCRCFile(string cfgPath, string crcPath)
        {
            try
            {
                if (string.IsNullOrEmpty(cfgPath) || string.IsNullOrEmpty(crcPath) || !File.Exists(cfgPath))
                {
                    return false;
                }
                UInt32 crc = 0;
                if (!m_crc32.GetCRC32(File.ReadAllBytes(cfgPath), ref crc))
                {
                    return false;
                }
                string directory = Path.GetDirectoryName(Path.GetFullPath(crcPath));
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                File.WriteAllText(crcPath, crc.ToString("X8", CultureInfo.InvariantCulture), Encoding.ASCII);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
