/*
 * Stores the autoloader calibration record in its EEPROM and reads it back, reaching the device
 * only through cytometer read and write commands. Save turns the record into JSON and builds a
 * header with content address, length, version and CRC. It then lays identifier, header and
 * content into one buffer and writes it from address 0 in a single command. Restore undoes this in
 * three reads (identifier, header, then content) and checks the identifier, header range, version
 * and CRC before deserializing. Both need the Cytometer property set first; every failure returns
 * false with a message, and exceptions become that message.
 */
using System;
using CMN_Checker;
using Command = BelriZa.Command;

namespace BelriZa
{
    public class AutoLoaderROMAccessor
    {
        /// <summary>
        /// One instance serves both directions: Save puts its result in the header, and Restore
        /// recomputes it over the bytes it reads back.
        /// </summary>
        private CRC32 _crc32 = new CRC32();
        private ICytometer m_Cytometer;
        /// <summary>
        /// Write-only; until it is set, every device read or write fails with the disconnected
        /// message.
        /// </summary>
        public ICytometer Cytometer { set { m_Cytometer = value; } }

        public AutoLoaderROMAccessor()
        {
        }

        public bool Save(AutoLoaderROMContentV1 content, out string msg)
        {
            msg = String.Empty;
            try
            {
                byte[] byJsonContent = JsonSerializer<AutoLoaderROMContentV1>.Serialize(content);

                AutoLoaderROMContentHeader autoLoader_Content_Header = null;
                // Fails for empty JSON, or for JSON longer than the space left after identifier
                // and header: 4096 - 32 - 32 = 4032 bytes.
                if (!BuildContentHeader(byJsonContent, out autoLoader_Content_Header))
                {
                    msg = Properties.Resources.STRING_Invalid_Data;
                    return false;
                }
                // The buffer ends exactly at the content's end only because ContentAddress is
                // HeaderAddress + HeaderSize and HeaderAddress equals IdentifierSize; with both at
                // 32, a 200-byte payload gives a 264-byte image.
                byte[] byteBuffer = new byte[byJsonContent.Length + AutoLoaderROMConstants.IdentifierSize + AutoLoaderROMConstants.HeaderSize];
                UInt16 index = AutoLoaderROMConstants.IdentifierAddress;
                AutoLoaderROMConstants.Identifier.CopyTo(byteBuffer, index);
                index += AutoLoaderROMConstants.IdentifierSize;

                // BitConverter uses the machine byte order, and Restore decodes with it too; the
                // fields fill 2 + 2 + 2 + 4 = 10 header bytes and the rest stay zero.
                byte[] byArrayEncoding = BitConverter.GetBytes(autoLoader_Content_Header.ContentAddress);
                byArrayEncoding.CopyTo(byteBuffer, index);
                index += (UInt16)byArrayEncoding.Length;

                byArrayEncoding = BitConverter.GetBytes(autoLoader_Content_Header.ContentLength);
                byArrayEncoding.CopyTo(byteBuffer, index);
                index += (UInt16)byArrayEncoding.Length;

                byArrayEncoding = BitConverter.GetBytes(autoLoader_Content_Header.Version);
                byArrayEncoding.CopyTo(byteBuffer, index);
                index += (UInt16)byArrayEncoding.Length;

                byArrayEncoding = BitConverter.GetBytes(autoLoader_Content_Header.CRC);
                byArrayEncoding.CopyTo(byteBuffer, index);
                index += (UInt16)byArrayEncoding.Length;

                // The content goes at the header's address, 64, right after the 32 header bytes.
                byJsonContent.CopyTo(byteBuffer, autoLoader_Content_Header.ContentAddress);

                return WriteROM(AutoLoaderROMConstants.IdentifierAddress, byteBuffer, out msg);
            }
            catch(System.Exception exp)
            {
                // Serialization or device exceptions end up here as the message, and Save returns
                // false.
                msg = exp.Message;
            }
            return false;
        }

        public bool Restore(out AutoLoaderROMContentV1 content, out string msg)
        {
            msg = String.Empty;
            content = null;
            try
            {
                byte[] byReadBuffer = null;
                // Checking the identifier first rejects a blank or foreign EEPROM before any
                // header bytes are used.
                if (!ReadROM(AutoLoaderROMConstants.IdentifierAddress, AutoLoaderROMConstants.IdentifierSize, out byReadBuffer, out msg))
                {
                    return false;
                }
                // A short read also fails here, because the lengths must match as well.
                if (!CompareByteArray(byReadBuffer, AutoLoaderROMConstants.Identifier))
                {
                    msg = Properties.Resources.STRING_Invalid_Data_Identifier;
                    return false;
                }
                
                byReadBuffer = null;
                if (!ReadROM(AutoLoaderROMConstants.HeaderAddress, AutoLoaderROMConstants.HeaderSize, out byReadBuffer, out msg))
                {
                    return false;
                }
                
                // Offsets mirror Save: address at 0, length at 2, version at 4, CRC at 6. A reply
                // under 10 bytes makes BitConverter throw, and the catch reports it.
                int index = 0;
                AutoLoaderROMContentHeader autoLoader_Content_Header = new AutoLoaderROMContentHeader();

                autoLoader_Content_Header.ContentAddress = BitConverter.ToUInt16(byReadBuffer, index);
                index += 2;
                autoLoader_Content_Header.ContentLength = BitConverter.ToUInt16(byReadBuffer, index);
                index += 2;
                autoLoader_Content_Header.Version = BitConverter.ToUInt16(byReadBuffer, index);
                index += 2;
                autoLoader_Content_Header.CRC = BitConverter.ToUInt32(byReadBuffer, index);

                // The range check runs before the content read, so the next read never asks for
                // bytes outside the ROM.
                if (!autoLoader_Content_Header.IsValid())
                {
                    msg = Properties.Resources.STRING_Invalid_Data_Format;
                    return false;
                }
                if (autoLoader_Content_Header.Version != AutoLoaderROMContentV1.Version)
                {
                    msg = Properties.Resources.STRING_Invalid_Data_Version;
                    return false;
                }

                byReadBuffer = null;
                if (!ReadROM(autoLoader_Content_Header.ContentAddress, autoLoader_Content_Header.ContentLength, out byReadBuffer, out msg))
                {
                    return false;
                }
                
                // The CRC is taken over exactly the bytes read back, so a change to the stored
                // JSON normally shows up as a mismatch.
                UInt32 calcCheckCode = 0;
                if (!GetCRC32(byReadBuffer, ref calcCheckCode))
                {
                    msg = Properties.Resources.STRING_Invalid_Verification_Code;
                    return false;
                }
                if (calcCheckCode != autoLoader_Content_Header.CRC)
                {
                    msg = Properties.Resources.STRING_Invalid_Verification_Code;
                    return false;
                }

                content = JsonSerializer<AutoLoaderROMContentV1>.Deserialize(byReadBuffer);

                // If deserialization yields null, false is returned with msg still empty.
                if (content == null)
                {
                    return false;
                }
                return true;
            }
            catch(System.Exception exp)
            {
                msg = exp.Message;
            }
            return false;
        }

        #region private method
        /// <summary>
        /// Always places the content right after the header, and the length cap keeps its end
        /// inside the ROM, so IsValid passes for any payload that clears the checks: e.g. 4032
        /// bytes gives 64 ≤ 4096 - 4032.
        /// </summary>
        private bool BuildContentHeader(byte[] content, out AutoLoaderROMContentHeader header)
        {
            header = null;
            if (content == null)
            {
                return false;
            }
            int contentLength = content.Length;
            // Example: a 4032-byte payload is accepted and a 4033-byte one is rejected.
            if (contentLength <= 0 || contentLength > (AutoLoaderROMConstants.ROMSize - AutoLoaderROMConstants.IdentifierSize - AutoLoaderROMConstants.HeaderSize))
            {
                return false;
            }
            UInt32 crcValue = 0;
            if (!GetCRC32(content, ref crcValue))
            {
                return false;
            }

            header = new AutoLoaderROMContentHeader();
            header.ContentAddress = (UInt16)(AutoLoaderROMConstants.HeaderAddress + AutoLoaderROMConstants.HeaderSize);
            // The cast cannot lose bits, because the check above caps the length at 4032.
            header.ContentLength = (UInt16)content.Length;
            header.Version = AutoLoaderROMContentV1.Version;
            header.CRC = crcValue;
            return header.IsValid();
        }

        private bool GetCRC32(byte[] content, ref UInt32 crcValue)
        {
            return _crc32.GetCRC32(content, ref crcValue);
        }

        /// <summary>
        /// Compares byte by byte; null on either side, or a difference in length, counts as
        /// unequal.
        /// </summary>
        private bool CompareByteArray(byte[] leftArray, byte[] rightArray)
        {
            if (leftArray == null || rightArray == null)
            {
                return false;
            }
            int leftLength = leftArray.Length;
            int rightLength = rightArray.Length;
            if (leftLength != rightLength)
            {
                return false;
            }
            for (int i = 0; i < leftLength; i++)
            {
                if (leftArray[i] != rightArray[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sends one read command with address and length, then turns each result value into a
        /// byte; the buffer's length is the number of values returned, which Restore's later length
        /// checks rely on.
        /// </summary>
        private bool ReadROM(UInt16 addr, UInt16 length, out byte[] buffer, out string msg)
        {
            buffer = null;
            msg = String.Empty;
            if (!IsAutoLoaderConnected())
            {
                msg = Properties.Resources.STRING_Autoloader_Disconnected;
                return false;
            }
            Command.CTG_Command cmd = Command.CTG_Command_Factory.CreateCommand(Command.ECommand.Cmd_Automation_Read_EEPROM);
            cmd.CmdWait = true;
            cmd.ListPara.Add(addr);
            cmd.ListPara.Add(length);

            m_Cytometer.SendCommand(cmd);
            if (cmd.CmdResult != Command.CommandResult.Cmd_Success)
            {
                msg = GetCommandErrMsg(cmd.IsDisconnect, cmd.CmdResult);
                return false;
            }
            int valueCount = cmd.Result.ListResultPara.Count;
            buffer = new byte[valueCount];
            for (int i = 0; i < valueCount; i++)
            {
                buffer[i] = (byte)cmd.Result.ListResultPara[i];
            }
            return true;
        }

        /// <summary>
        /// Parameters are the address, the byte count, then every byte as its own entry, all in one
        /// command.
        /// </summary>
        private bool WriteROM(UInt16 addr, byte[] buffer, out string msg)
        {
            msg = String.Empty;
            if (!IsAutoLoaderConnected())
            {
                msg = Properties.Resources.STRING_Autoloader_Disconnected;
                return false;
            }
            int length = buffer.Length;
            Command.CTG_Command cmd = Command.CTG_Command_Factory.CreateCommand(Command.ECommand.Cmd_Automation_Write_EEPROM);
            cmd.CmdWait = true;
            cmd.ListPara.Add(addr);
            cmd.ListPara.Add(length);
            for (int i = 0; i < length; i++)
            {
                cmd.ListPara.Add(buffer[i]);
            }
            m_Cytometer.SendCommand(cmd);
            
            if (cmd.CmdResult != Command.CommandResult.Cmd_Success)
            {
                msg = GetCommandErrMsg(cmd.IsDisconnect, cmd.CmdResult);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A disconnect outranks the result code; a timeout gets its own message and any other
        /// failure gets the generic one.
        /// </summary>
        private string GetCommandErrMsg(bool disconnected, Command.CommandResult ret)
        {
            if (disconnected)
            {
                return Properties.Resources.STRING_Autoloader_Disconnected;
            }
            else if (ret == Command.CommandResult.Cmd_Timeout)
            {
                return Properties.Resources.STRING_Executing_Command_Timeout;
            }
            return Properties.Resources.STRING_Executing_Command_Error;
        }

        /// <summary>
        /// Only checks that a cytometer was assigned; the device itself is not queried.
        /// </summary>
        private bool IsAutoLoaderConnected()
        {
            if (m_Cytometer == null)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
