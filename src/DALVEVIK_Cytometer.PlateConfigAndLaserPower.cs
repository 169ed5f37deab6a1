/*
 * Keeps the customer's sample-carrier calibration in step with the control board's settings, and
 * tunes each laser's low current toward a target output power. Loading checks the system Use flags
 * first, then reads a versioned binary file guarded by a CRC companion file. If that file is
 * missing or fails the CRC check, it is rebuilt from the system entries marked Use. Every
 * successful save writes the CRC, refreshes a backup copy and reapplies the list through
 * InitSamplerCarrier. InitCustomerPlateConfigFilePath sets the shared path fields and must run
 * before any file access; both load and save call it. AdaptLaserPower opens a read session,
 * chooses step-wise or bisecting adjustment, applies the final current and always closes the
 * session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelriZa.Command;
using BelriZa.HardWare;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using System.Threading;
using System.Text;
using System.Diagnostics;
using System.Linq;
using CTG_Signal_RDC;
using CMN_Patterns;
using CMN_Patterns.Observer;
using CMN_Command;
using CMN_Checker;

namespace BelriZa
{
    partial class CTG_Cytometer:Subject,ICytometer
    {
        public bool IsMatchLoader(EnumSampleCarrierType type)
        {

            // Any mode other than Automatic accepts every carrier type without asking the
            // hardware.
            if (HardwareSamplingMode != EnumSamplingMode.Automatic)
                return true;
            if (m_automationConnect != ECytometerConnect.Connect)
                return false;
            // Asks the automation unit which bay is present and waits for the reply; a failed
            // command falls through to false.
            var cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_Bay);
            cmd.CmdWait = true;
            this.SendCommand(cmd);
            if(cmd.IsSuccess())
            {
                // The first result parameter is read without a count check, so a successful reply
                // must carry at least one value.
                var bayType = cmd.Result.ListResultPara[0];
                // && binds tighter than ||, so this reads as: the universal loader carousel with
                // bay 1, or any of the four tube and plate types with bay 2. For example, a
                // 96-well plate with bay 1 returns false.
                if (type == EnumSampleCarrierType.ENUM_SampleCarrierType_UNIVERSALLOADERCAROUSEL && bayType == 1 ||
                    (type == EnumSampleCarrierType.ENUM_SampleCarrierType_1_5_ML_TUBE || type == EnumSampleCarrierType.ENUM_SampleCarrierType_2_ML_TUBE ||
                     type == EnumSampleCarrierType.ENUM_SampleCarrierType_96_WELL_PLATE || type == EnumSampleCarrierType.ENUM_SampleCarrierType_384_WELL_PLATE) &&
                    bayType == 2)
                    return true;
            }
            return false;

        }

        public List<CTG_SampleCarrierSetting> CustomerSampleCarrierSetting
        {
            // Returns the live list field rather than a copy. Deserialization and synchronization
            // assign a new list to the field, so a reference held from an earlier get goes stale
            // after either runs.
            get { return m_CustomerSampleCarrierSetting; }
        }



        /// <summary>
        /// Load sampler sampling position of customer's
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        public bool LoadCustomerPlateConfig(out string errorMsg)
        {
            errorMsg = string.Empty;
            // Runs before anything else so the system list has at least one entry marked Use; the
            // rebuild below copies only entries marked Use.
            if(!VersionCompatibility(out errorMsg))
                return false;

            if (!InitCustomerPlateConfigFilePath(out errorMsg))
                return false;

            //Load customer data
            bool bSuccess = false;
            bool bNeedCreate = false;
            
            // There are three outcomes. A valid file is deserialized and synchronized. A missing
            // file or a CRC mismatch sets bNeedCreate. An exception returns false with its message
            // and does not rebuild.
            if (File.Exists(m_SampleCarrierSettingFilePath))
            {
                try
                {
                    CMN_Checker.IFileChecker fileVerify = CMN_Checker.CheckerFactory.CreateFileChecker();
                    // The settings file is trusted only when it matches the CRC stored in its
                    // companion file; a mismatch leads to a rebuild from the system settings.
                    if (fileVerify.ConfigFileIsValid(m_SampleCarrierSettingFilePath, m_SampleCarrierSettingFilePathcrc))
                    {
                        // Clears attributes such as read-only before opening the file.
                        File.SetAttributes(m_SampleCarrierSettingFilePath, FileAttributes.Normal);
                        using (FileStream fileStream = File.Open(m_SampleCarrierSettingFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                            // On success this replaces m_CustomerSampleCarrierSetting; on failure
                            // the previous list stays and the method returns false without
                            // rebuilding.
                            bSuccess = Deserialize_CustomerPlateConfig(formatter, fileStream, out errorMsg);
                            fileStream.Close();
                        }
                        // Synchronization can itself save, and that save already calls
                        // InitSamplerCarrier; the call below applies the list once more whether or
                        // not a save happened.
                        if (bSuccess && SynchronizeCustomerAsSystem(out errorMsg))
                        {
                            InitSamplerCarrier(m_CustomerSampleCarrierSetting);
                            bSuccess = true;

                        }
                        else
                        {
                            bSuccess = false;
                        }
                    }
                    else
                    {
                        bNeedCreate = true;
                    }
                }
                catch (Exception e)
                {
                    // bSuccess is still false and bNeedCreate was not set, so a throwing load is
                    // reported without recreating the file.
                    errorMsg = e.Message;
                }
            }
            else
            {
                bNeedCreate = true;
            }

            if (bNeedCreate)
            {
                // Rebuilds the customer list as copies of the system entries marked Use, so later
                // edits do not touch the control board's objects through shared references.
                m_CustomerSampleCarrierSetting.Clear();
                List<CTG_SampleCarrierSetting> _lstSetting = this.CytometerDevice.ControlBoard.ListSampleCarrierSamplerSetting;
                foreach (CTG_SampleCarrierSetting setting in _lstSetting)
                {
                    if(setting.Use == false)
                    {
                        continue;
                    }
                    CTG_SampleCarrierSetting setting_tmp = new CTG_SampleCarrierSetting();
                    setting_tmp.Copy(setting);
                    m_CustomerSampleCarrierSetting.Add(setting_tmp);
                }
                // Saving writes the data file, its CRC and the backup, and applies the new list;
                // its result becomes the load result.
                bSuccess = this.SaveCustomerPlateConfig(out errorMsg);
            }
            return bSuccess;
        }

    


        /// <summary>
        /// 1.Before the program was not initialized the use of sampler field, set for customer.cfg this field false,
        ///   this failed to inspection the file date.
        /// 2.For be compatible this problem, set the sampler field is true.
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        public bool VersionCompatibility(out string errorMsg)
        {
            errorMsg = string.Empty;
            List<CTG_SampleCarrierSetting> _lstSetting = new List<CTG_SampleCarrierSetting>();
            List<CTG_SampleCarrierSetting> _lstSystem = this.CytometerDevice.ControlBoard.ListSampleCarrierSamplerSetting;

            // Only needs to know whether at least one entry is marked Use, so the loop stops at
            // the first one found.
            foreach (CTG_SampleCarrierSetting setting in _lstSystem)
            {
                if (setting.Use == true)
                {
                    _lstSetting.Add(setting);
                    break;
                }
            }
            // When no entry is in use, the 1.5 mL tube, 2 mL tube and 96-well plate entries are
            // marked Use and the device config is saved. A later call then finds them and skips
            // this branch.
            if (_lstSetting.Count == 0)
            {
                foreach (CTG_SampleCarrierSetting setting in _lstSystem)
                {
                    if ( setting.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_1_5_ML_TUBE ||
                         setting.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_2_ML_TUBE ||
                         setting.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_96_WELL_PLATE
                        )
                    {
                        setting.Use = true;
                    }

                }
                // SaveSystemPlateConfig also copies info from the current customer list into the
                // matching system entries before writing the device config.
                bool bSuccess = this.SaveSystemPlateConfig(out errorMsg);
                if (!bSuccess)
                    return false;
            }
            return true;
        }


#region //Save the plate configured by customer

        public bool SaveCustomerPlateConfig(out string errorMsg)
        {
            errorMsg = string.Empty;
            // Also creates the SampleCarrier folder if needed; the path fields below rely on this
            // call.
            if (!InitCustomerPlateConfigFilePath(out errorMsg))
                return false;

            bool bSuccess = true;

            // Clears read-only and other attributes so the FileMode.Create open can replace an
            // existing file.
            if (File.Exists(m_SampleCarrierSettingFilePath))
            {
                File.SetAttributes(m_SampleCarrierSettingFilePath, FileAttributes.Normal);
            }
            try
            {
                // FileMode.Create truncates an existing file. If serialization then fails, the
                // file is left partly written with no new CRC, and the next load's CRC check
                // rejects it.
                using (FileStream fileStream = File.Open(
                    m_SampleCarrierSettingFilePath, 
                    System.IO.FileMode.Create, 
                    System.IO.FileAccess.Write)
                    )
                {
                    System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    bSuccess = Serialize_CustomerPlateConfig(formatter, fileStream, out errorMsg);
                    fileStream.Close();
                }
            }
            catch (Exception e)
            {
                bSuccess = false;
                errorMsg = e.Message;
            }

            // The CRC, backup, reapplication and logging happen only after a complete write.
            if (bSuccess)
            {
                CMN_Checker.IFileChecker fileVerify = CMN_Checker.CheckerFactory.CreateFileChecker();
                // The return value now reflects only the CRC write.
                bSuccess = fileVerify.SaveCRCFile(m_SampleCarrierSettingFilePath, m_SampleCarrierSettingFilePathcrc);
                // The backup copy's result is not checked. Its out parameter overwrites errorMsg,
                // and it sets errorMsg empty when the copy works.
                this.CopyFile(m_SampleCarrierSettingFilePath, m_SampleCarrierSettingFilePathbak, out errorMsg);
                this.InitSamplerCarrier(m_CustomerSampleCarrierSetting);
                PrintPlateConfig(m_CustomerSampleCarrierSetting, true);
            }
            return bSuccess;
        }

        /// <summary>
        /// 1.Customer's file is compatibility, when in process found sampler infomation of system is change,
        ///   to save the new configuration file.
        /// </summary>
        /// <returns></returns>
        private bool SynchronizeCustomerAsSystem(out string errorMsg)
        {
            errorMsg = string.Empty;
            List<CTG_SampleCarrierSetting> _lstSetting = this.CytometerDevice.ControlBoard.ListSampleCarrierSamplerSetting;
            CTG_SampleCarrierSetting system = null;
            CTG_SampleCarrierSetting customer = null;

            List<CTG_SampleCarrierSetting> newCustomerConfig = new List<CTG_SampleCarrierSetting>();
            int count = 0;
            bool changed = false;
            // Builds the new list in system order with one entry per system setting marked Use. A
            // matching customer entry is copied with its offset and shift replaced by the system
            // values. A system type with no customer entry is copied from the system. Customer
            // entries whose type is not in use are dropped.
            for (int index = 0; index < _lstSetting.Count; index++)
            {
                system = _lstSetting[index];
                if (system.Use == false)
                {
                    continue;
                }
                bool foundedCustomer = false;
                // Only the first customer entry of a given type is used; any duplicates are not
                // carried over.
                for (int i = 0; i < m_CustomerSampleCarrierSetting.Count; i++)
                {
                    customer = m_CustomerSampleCarrierSetting[i];

                    if (system.SampleCarrierType == customer.SampleCarrierType)
                    {
                        CTG_SampleCarrierSetting setting = new CTG_SampleCarrierSetting();
                        setting.Copy(customer);
                        if (setting.MixingPosition_Offset != system.MixingPosition_Offset)
                        {
                            changed = true;
                            setting.MixingPosition_Offset = system.MixingPosition_Offset;
                        }
                        if (setting.SamplingPositionShift != system.SamplingPositionShift)
                        {
                            changed = true;
                            setting.SamplingPositionShift = system.SamplingPositionShift;
                        }
                        newCustomerConfig.Add(setting);
                        // Counts the system types that found a customer entry; the count is
                        // compared with the old list's size below.
                        count++;
                        foundedCustomer = true;
                        break;
                    }
                }
                if (foundedCustomer == false)
                {
                    CTG_SampleCarrierSetting setting = new CTG_SampleCarrierSetting();
                    setting.Copy(system);
                    newCustomerConfig.Add(setting);
                }
            }

            // The lists differ when their sizes differ, or when not every old entry was matched.
            // For example, customer [A,B] against used system [A,B,C] gives 3≠2. Customer [A,B,D]
            // against used system [A,B,C] gives equal sizes but a match count of 2≠3.
            if (newCustomerConfig.Count != m_CustomerSampleCarrierSetting.Count)
            {
                changed = true;    
            }
            else if (count != m_CustomerSampleCarrierSetting.Count)
            {
                changed = true;
            }
            
            bool bSuccess = true;
            if (changed)
            {
                // The field is replaced before saving because SaveCustomerPlateConfig serializes
                // m_CustomerSampleCarrierSetting.
                m_CustomerSampleCarrierSetting = newCustomerConfig;
                bSuccess = this.SaveCustomerPlateConfig(out errorMsg);
            }
            return bSuccess;
        }

        private bool CopyFile(string srcFileName, string tarFileName, out string errorMsg)
        {
            errorMsg = string.Empty;
            bool bSuccess = false;
            try
            {
                // A missing source returns false with an empty errorMsg rather than throwing.
                if (File.Exists(srcFileName))
                {
                    // File.Copy without overwrite throws when the target exists. The old backup is
                    // deleted first, after its read-only flag is cleared, because FileInfo.Delete
                    // fails on a read-only file.
                    if (File.Exists(tarFileName))
                    {
                        FileInfo tarFile = new FileInfo(tarFileName);
                        if (tarFile.IsReadOnly)
                        {
                            tarFile.IsReadOnly = false;
                        }
                        tarFile.Delete();
                    }
                    File.Copy(srcFileName, tarFileName);
                    bSuccess = true;
                }
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
            }
            return bSuccess;
        }   

        private bool InitCustomerPlateConfigFilePath(out string errorMsg)
        {
            errorMsg = string.Empty;
            
            // Trims trailing separators so joining with "\\SampleCarrier\\" gives exactly one
            // separator.
            string path = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
            m_ConfigFilesFolder = path + "\\SampleCarrier\\";

            bool bSuccess = false;

            try
            {
                // Both branches set success; only an exception from the directory check or
                // creation returns false.
                if (!Directory.Exists(m_ConfigFilesFolder))
                {
                    Directory.CreateDirectory(m_ConfigFilesFolder);
                    bSuccess = true;
                }
                else
                {
                    bSuccess = true;
                }
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
            }

            // The three paths are set even when the directory could not be created, so callers
            // must check the return value before using them.
            m_SampleCarrierSettingFilePath = m_ConfigFilesFolder + SampleCarrierSettingFileName;
            m_SampleCarrierSettingFilePathcrc = m_ConfigFilesFolder + SampleCarrierSettingFileNamecrc;
            m_SampleCarrierSettingFilePathbak = m_ConfigFilesFolder + SampleCarrierSettingFileNamebak;

            return bSuccess;
        }     
     
        public bool SaveSystemPlateConfig(out string errorMsg)
        {
            errorMsg = string.Empty;
            List<CTG_SampleCarrierSetting> _lstSetting = this.CytometerDevice.ControlBoard.ListSampleCarrierSamplerSetting;
            CTG_SampleCarrierSetting system = null;
            CTG_SampleCarrierSetting customer = null;

            // For each customer entry, Copy_Info is applied to the first system entry of the same
            // type; customer types with no system entry are skipped.
            for (int index = 0; index < m_CustomerSampleCarrierSetting.Count; index++)
            {
                customer = m_CustomerSampleCarrierSetting[index];

                for (int i = 0; i < _lstSetting.Count; i++)
                {
                    system = _lstSetting[i];

                    if (customer.SampleCarrierType == system.SampleCarrierType)
                    {
                        system.Copy_Info(customer);
                        break;
                    }
                }
            }

            // Persists the whole device configuration, including the updated carrier entries; on
            // failure the device's last error text is returned.
            bool bSuccess = CytometerDevice.SaveConfigFile();
            if (!bSuccess)
            {
                errorMsg = CytometerDevice.GetLastError;
            }
            else
            {
                // Logs the full system list, including entries not marked Use.
                this.PrintPlateConfig(_lstSetting,false);
            }
            return bSuccess;
        }

#endregion

        private bool Deserialize_CustomerPlateConfig(System.Runtime.Serialization.IFormatter formatter, Stream stream, out string errorMsg)
        {
            errorMsg = string.Empty;
            bool bSuccess = false;
            try
            {
                int version = 0;
                // Stream layout is an int version, an int count, then count serialized settings
                // objects. Only version 1 is understood.
                version = (int)formatter.Deserialize(stream);
                switch (version)
                {
                    case 1:
                        //Reading
                        List<CTG_SampleCarrierSetting> _lstSetting = new List<CTG_SampleCarrierSetting>();

                        int count = (int)formatter.Deserialize(stream);
                        for (int index = 0; index < count; index++)
                        {
                            _lstSetting.Add((CTG_SampleCarrierSetting)formatter.Deserialize(stream));
                        }
                        // The field is replaced only after every item has been read, so a failure
                        // partway keeps the previous list.
                        m_CustomerSampleCarrierSetting = _lstSetting;
                        bSuccess = true;
                        break;
                    default:
                        // Caught below, so an unknown version becomes a false result carrying this
                        // message.
                        throw new System.Runtime.Serialization.SerializationException("Unreadable data version.");
                }
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
            }
            return bSuccess;
        }

        private bool Serialize_CustomerPlateConfig(System.Runtime.Serialization.IFormatter formatter, Stream stream, out string errorMsg)
        {
            errorMsg = string.Empty;
            bool bSuccess = false;
            try
            {
                //Version number 1
                //Write the number of Sampler to set
                int version = 1;
                // Writes the same layout Deserialize_CustomerPlateConfig reads: version 1, the
                // count, then each setting in list order.
                formatter.Serialize(stream, version);

                int count = m_CustomerSampleCarrierSetting.Count;
                formatter.Serialize(stream, count);
                for (int index = 0; index < count; index++)
                {
                    formatter.Serialize(stream, m_CustomerSampleCarrierSetting[index]);
                }
                bSuccess = true;
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
            }
            return bSuccess;
        }

        private void PrintPlateConfig(List<CTG_SampleCarrierSetting> settingList, bool customerConfig)
        {
            // Returns before building the text so the string work costs nothing when debug logging
            // is off.
            if(m_log.IsDebugEnabled == false)
            {
                return;
            }
            StringBuilder logMessage= new StringBuilder();
            logMessage.AppendLine("");
            if (customerConfig)
            {
                logMessage.AppendLine("The plate calibration data of customer:");
            }
            else
            {
                logMessage.AppendLine("The plate calibration data of factory:");
            }
            logMessage.AppendLine("");

            CTG_SampleCarrierSetting cfg = null;

            for (int i = 0; i < settingList.Count; i++)
            {
                cfg = settingList[i];

                logMessage.AppendLine("Plate Type:"+ cfg.SampleCarrierType.ToString());
                logMessage.AppendLine("A1 X:" + cfg.TopLeft.X);
                logMessage.AppendLine("A1 Y:" + cfg.TopLeft.Y);
                logMessage.AppendLine("A1 Z:" + cfg.TopLeft.SamplingPosition_Z);
                // 384-well entries label their corners A24, P1 and P24. Every other type, tubes
                // included, uses the 96-well corner names A12, H1 and H12 for the same TopRight,
                // BottomLeft and BottomRight fields.
                if (cfg.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_384_WELL_PLATE)
                {
                    logMessage.AppendLine("A24 X:" + cfg.TopRight.X);
                    logMessage.AppendLine("A24 Y:" + cfg.TopRight.Y);
                    logMessage.AppendLine("A24 Z:" + cfg.TopRight.SamplingPosition_Z);

                    logMessage.AppendLine("P1 X:" + cfg.BottomLeft.X);
                    logMessage.AppendLine("P1 Y:" + cfg.BottomLeft.Y);
                    logMessage.AppendLine("P1 Z:" + cfg.BottomLeft.SamplingPosition_Z);

                    logMessage.AppendLine("P24 X:" + cfg.BottomRight.X);
                    logMessage.AppendLine("P24 Y:" + cfg.BottomRight.Y);
                    logMessage.AppendLine("P24 Z:" + cfg.BottomRight.SamplingPosition_Z);
       
                }
                else
                {
                    logMessage.AppendLine("A12 X:" + cfg.TopRight.X);
                    logMessage.AppendLine("A12 Y:" + cfg.TopRight.Y);
                    logMessage.AppendLine("A12 Z:" + cfg.TopRight.SamplingPosition_Z);

                    logMessage.AppendLine("H1 X:" + cfg.BottomLeft.X);
                    logMessage.AppendLine("H1 Y:" + cfg.BottomLeft.Y);
                    logMessage.AppendLine("H1 Z:" + cfg.BottomLeft.SamplingPosition_Z);

                    logMessage.AppendLine("H12 X:" + cfg.BottomRight.X);
                    logMessage.AppendLine("H12 Y:" + cfg.BottomRight.Y);
                    logMessage.AppendLine("H12 Z:" + cfg.BottomRight.SamplingPosition_Z);
                }
                // Puts a blank line between entries but not after the last one.
                if (i < settingList.Count - 1)
                {
                    logMessage.AppendLine("");
                }
            }
            m_log.Debug(logMessage.ToString());

        }
        private EnumSamplerMode GetSamplerType()
        {
            // Blocks until the device replies. A failed command or an empty result leaves the mode
            // as Unknown.
            CTG_Command commandGetSamplerType = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SamplerType_Get);
            commandGetSamplerType.CmdWait = true;
            m_CommandSend.SendCommand(commandGetSamplerType);
            var mode = EnumSamplerMode.Unknown;
            if (commandGetSamplerType.IsSuccess())
            {
                if (commandGetSamplerType.Result.ListResultPara.Count > 0)
                    mode = (EnumSamplerMode)commandGetSamplerType.Result.ListResultPara[0];
            }

            return mode;
        }

        private EnumSamplerMode GetSamplerTypeUsing()
        {

            // Same query pattern as GetSamplerType with a different command;
            // DetermineWhetherRestartRequired compares the two results.
            CTG_Command commandGetSamplerType = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SamplerTypeUsing_Get);
            commandGetSamplerType.CmdWait = true;
            m_CommandSend.SendCommand(commandGetSamplerType);
            var mode = EnumSamplerMode.Unknown;
            if (commandGetSamplerType.IsSuccess())
            {
                if (commandGetSamplerType.Result.ListResultPara.Count > 0)
                    mode = (EnumSamplerMode)commandGetSamplerType.Result.ListResultPara[0];
            }

            return mode;
        }

        private EnumSamplingMode Sampler2SamplingMode(EnumSamplerMode mode)
        {
            EnumSamplingMode result = EnumSamplingMode.Unknown;
            // The 96-well, 36-tube and single modes all map to SIPPER_CARRIER_TUBES, and
            // Semi_Automatic maps to SemiAutomatic. Every other value, Unknown included, gives
            // Unknown.
            switch (mode)
            {
                case EnumSamplerMode.WellPlate_96:
                case EnumSamplerMode.TubePlate_36:
                case EnumSamplerMode.Single:
                    result = EnumSamplingMode.SIPPER_CARRIER_TUBES;
                        break;
                case EnumSamplerMode.Semi_Automatic:
                    result = EnumSamplingMode.SemiAutomatic;
                    break;
                default:
                    result = EnumSamplingMode.Unknown;
                    break;
            }
            return result;
        }

        public EnumSamplingMode GetSamplingModeUsing()
        {
            // In Automatic mode the stored m_UsedSamplingMode is returned without asking the
            // device.
            if(HardwareSamplingMode == EnumSamplingMode.Automatic)
            {
                return m_UsedSamplingMode;
            }
            else
            {
                var modeShow = GetSamplerTypeUsing();
                var result = Sampler2SamplingMode(modeShow);
                return result;
            }
        }

        private bool DetermineWhetherRestartRequired()
        {
            if (HardwareSamplingMode == EnumSamplingMode.Automatic)
            {
                return false;
            }
            var mode = GetSamplerType();
            var modeShow = GetSamplerTypeUsing();
            // A restart is reported when either query fails, since that gives Unknown, or when the
            // two modes disagree; Automatic mode never reports one.
            if (mode == EnumSamplerMode.Unknown ||
                modeShow == EnumSamplerMode.Unknown ||
                mode != modeShow)
                return true;
            return false;
        }

        private void AddIndicatorControl(CTG_CommandList cmdList , bool light)
        {
            // Only adds the command to the list with a parameter of 1 for on and 0 for off;
            // sending the list is left to the caller.
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Indicator);
            if (light)
            {
                cmd.ListPara.Add(1);
            }
            else
            {
                cmd.ListPara.Add(0);
            }
            cmdList.Add(cmd);
        }

        public bool ReadLaserPDGain(CTG_Laser laser, out int gain)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Laser_PD_Gain_Get);
            cmd.CmdWait = true;
            // The laser is addressed by board number and then serial number; the reply's first
            // parameter is the gain.
            cmd.ListPara.Add(laser.BoardNo);
            cmd.ListPara.Add(laser.SerialNo);
            m_CommandSend.SendCommand(cmd);
            if (cmd.IsSuccess())
            {
                gain = cmd.Result.ListResultPara[0];
                return true;
            }
            // The out value is 0 on failure, so the bool result is the only way to tell failure
            // apart.
            gain = 0;
            return false;
        }
        public bool WriteLaserPDGain(CTG_Laser laser,int gain)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Laser_PD_Gain_Set);
            cmd.CmdWait = true;
            cmd.ListPara.Add(laser.BoardNo);
            cmd.ListPara.Add(laser.SerialNo);
            // Parameters go in the order board, serial, gain.
            cmd.ListPara.Add(gain);
            m_CommandSend.SendCommand(cmd);
            return cmd.IsSuccess();
        }

        public bool ReadLaserTemperature(CTG_Laser laser, out int temperature)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Laser_Temperature);
            cmd.CmdWait = true;
            cmd.ListPara.Add(laser.BoardNo);
            cmd.ListPara.Add(laser.SerialNo);
            m_CommandSend.SendCommand(cmd);
            if (cmd.IsSuccess())
            {
                // Reads the first reply parameter; on failure temperature is 0 and false is
                // returned.
                temperature = cmd.Result.ListResultPara[0];
                return true;
            }
            temperature = 0;
            return false;
        }

        public void CytometerConfigurationChanged()
        {
            m_CommandSend.CytometerConfigurationChanged();
        }

        public float AdaptLaserPower(CTG_Laser laser, float targetPower)
        {
            float resultPower = float.NaN;
            float laserPower = -1;
            bool disconnect = false;
            // The read session is opened here and closed in EndReadLaserPower below, which runs
            // even when opening failed.
            var result = BeginReadLaserPower(laser.ID, ref disconnect);
            if (result)
            {
                // Waits for the laser to settle before the first reading so it reflects the
                // current LowValue.
                Thread.Sleep(laser.StabilizationMilliseconds);
                int lowVal, highVal;
                int rawPower = 0;
                result = ReadLaserPowerDirect(laser.ID, out rawPower, out highVal,out lowVal, ref disconnect);
                if (result)
                {
                    laserPower = laser.GetRealPower(rawPower);
                    // Within 5 power units the search steps one current level at a time; farther
                    // off it bisects the current table. For example, target 20 with a reading of
                    // 17 steps, while a reading of 30 bisects.
                    if (Math.Abs(laserPower - targetPower) < 5)
                    {
                        resultPower = AdaptLaserPowerSequence(laser, targetPower);
                    }
                    else
                    {
                        resultPower = AdaptLaserPowerBinarySearch(laser, targetPower);      
                    }
                    // Sends the LowValue the search left behind. The step-wise search may have
                    // reverted LowValue without sending it, so this call is what applies the final
                    // choice.
                    SetLaserCurrent(laser, ref disconnect);
                }
            }
            EndReadLaserPower(laser.ID, ref disconnect, true);
            // NaN means the session or the first read failed; -1 means the chosen search failed
            // and LowValue was restored.
            return resultPower;
        }

        private float AdaptLaserPowerBinarySearch(CTG_Laser laser, float targetPower)
        {
            // Saved so a failed search can put LowValue back.
            var srcLowValue = laser.LowValue;
            var laserPower = targetPower;
            // The search range runs from table index 0 to the index whose value is nearest
            // MaxLowCurrent.
            var digitalIndex = FindCurrentIndex(laser, (int)laser.MaxLowCurrent);
            laserPower = AdaptPowerIterator(0, digitalIndex, laser, targetPower);  
            if (laserPower < 0)
            {
                laser.LowValue = srcLowValue;
            }
            return laserPower;
        }

        private float AdaptPowerIterator(int indexBegin, int indexEnd, CTG_Laser laser, float targetPower)
        {
            int dig = 0;
            int lowVal, highVal;
            float laserPower = targetPower;
            bool disconnect = false;
            // Each call re-reads power and the low current the device reports; the bracket is
            // narrowed around the device's value rather than the value last requested.
            var results = ReadLaserPowerDirect(laser.ID, out dig, out highVal, out lowVal, ref disconnect);
            if (!results)
            {
                return -1;
            }
            laserPower = laser.GetRealPower(dig);
            // Narrowing assumes power rises with table index. Power below target moves the lower
            // bound up to the current index, and power above target moves the upper bound down.
            // Power exactly equal to the target returns at once.
            if (laserPower < targetPower)
            {
                indexBegin = FindCurrentIndex(laser, lowVal); 
            }
            else if (laserPower > targetPower)
            {
                indexEnd = FindCurrentIndex(laser, lowVal); 
            }
            else
            {
                return laserPower;
            }

            // The bracket has closed on one index, so that level is set and measured.
            if (indexBegin == indexEnd)
            {
                if (false == GetLaserPowerByCurrentIndex(laser, indexBegin, out laserPower))
                {
                    return -1;
                }
                return laserPower;
            }
            else if (Math.Abs(indexBegin - indexEnd) == 1)
            {
                float powerUp;
                float powerDown;
                if (false == GetLaserPowerByCurrentIndex(laser, indexBegin, out powerUp))
                {
                    return -1;
                }
                if (false == GetLaserPowerByCurrentIndex(laser, indexEnd, out powerDown))
                {
                    return -1;
                }
                if (Math.Abs(powerUp - targetPower) > Math.Abs(powerDown - targetPower))
                {
                    return powerDown;
                }
                else
                {
                    laser.LowValue = laser.DigitalValues[indexBegin];
                    return powerUp;
                }
            }
            else
            {
                // Otherwise the midpoint is set and allowed to settle, then the method calls
                // itself. For example, with bounds 0 and 10 the midpoint 5 is set; if the next
                // reading is low at index 5, the bounds become 5 and 10.
                int indexMid = (indexBegin + indexEnd) / 2;
                lowVal = laser.DigitalValues[indexMid];
                laser.LowValue = lowVal;
                if (false == SetLaserCurrent(laser, ref disconnect))
                {
                    return -1;
                }
                Thread.Sleep(laser.StabilizationMilliseconds);
                return AdaptPowerIterator(indexBegin, indexEnd, laser, targetPower);
            }
          
        }

        private bool GetLaserPowerByCurrentIndex(CTG_Laser laser, int index, out float power)
        {
            int dig = 0;
            int lowVal, highVal;
            power = 0f;
            // LowValue stays at this index's value even when sending or reading fails.
            laser.LowValue = laser.DigitalValues[index];
            bool disconnect = false;
            if (false == SetLaserCurrent(laser, ref disconnect))
            {
                return false;
            }
            Thread.Sleep(laser.StabilizationMilliseconds);
            var result = ReadLaserPowerDirect(laser.ID, out dig, out highVal, out lowVal, ref disconnect);
            if (!result)
            {
                return false;
            }
            power = laser.GetRealPower(dig);
            return true;
        }

        private int FindCurrentIndex(CTG_Laser laser, int current)
        {
            int exact = 0;
            int sub = int.MaxValue;
            int subCur;
            for (int i = 0; i < laser.DigitalValues.Length; i++)
            {
                // An exact match returns the first index holding that value.
                if (current == laser.DigitalValues[i])
                {
                    return i;
                }
                subCur = Math.Abs(current - laser.DigitalValues[i]);
                // Otherwise the nearest value wins, and the strict < keeps the earliest index on
                // ties. For example, with table [10,20,30] and current 24 the distances are 14, 4
                // and 6, so index 1 is returned. An empty table returns 0.
                if (subCur < sub)
                {
                    exact = i;
                    sub = subCur;
                }
            }
            return exact;
        }

        private float AdaptLaserPowerSequence(CTG_Laser laser, float targetPower)
        {
            var initLowValue = laser.LowValue;
            bool matchRequest = false;
            bool disconnect = false;
            var laserPower = targetPower;
            int lowVal;
            int highVal;
            float digPower = -1f;
            int digCur = 0;
            // lowVal and highVal come from the device reading. lowValMid, highValMid and digPower
            // keep the state from one step back so the final choice can fall back to it.
            var resultReadPow = ReadLaserPowerDirect(laser.ID, out digCur, out highVal, out lowVal, ref disconnect);
            if (resultReadPow)
            {
                laserPower = laser.GetRealPower(digCur);
                var highValMid = highVal;
                var lowValMid = lowVal;
                digPower = laserPower;
                //The current output power is smaller than target power,begin to adapt power go to the target power
                if (laserPower < targetPower)
                {
                    // Steps up one current level at a time until the power reaches the target. It
                    // stops early when no higher level exists (-1) or when the next level equals
                    // the LowValue already set.
                    while (laserPower < targetPower)
                    {
                        lowValMid = lowVal;
                        lowVal = laser.GetHigherLowCurrent(lowVal);
                        if(lowVal == -1 || laser.LowValue == lowVal)
                        {
                            break;
                        }
                        laser.LowValue = lowVal;
                        if (SetLaserCurrent(laser, ref disconnect))
                        {
                            Thread.Sleep(laser.StabilizationMilliseconds);
                            highValMid = highVal;
                            digPower = laserPower;
                            var result = ReadLaserPowerDirect(laser.ID, out digCur, out highVal, out lowVal, ref disconnect);
                            if (result)
                            {
                                laserPower = laser.GetRealPower(digCur);
                                continue;
                            }
                            else
                            {
                                matchRequest = true;
                                break;
                            }
                        }
                        else
                        {
                            matchRequest = true;
                            break;
                        }
                    }
                    // Keeps whichever of the last two readings is closer to the target. For target
                    // 20, a step from 18 to 21 keeps 21 (2 is not less than 1), while a step from
                    // 18 to 23 reverts to 18 (2 < 3). The reverted LowValue is sent by
                    // AdaptLaserPower afterwards.
                    if (targetPower - digPower < laserPower - targetPower)
                    {
                        laserPower = digPower;
                        laser.LowValue = lowVal = lowValMid;
                        highVal = highValMid;
                    }
                }
                //The current output power is greater than target power,begin to adapt power go to the target power
                else if (laserPower > targetPower)
                {
                    // Mirror of the upward loop, stepping down one current level at a time while
                    // the power is above the target.
                    while (laserPower > targetPower)
                    {
                        lowValMid = lowVal;
                        lowVal = laser.GetLowerLowCurrent(lowVal);
                        if(lowVal == -1 || laser.LowValue == lowVal)
                        {
                            break;
                        }
                        laser.LowValue = lowVal;
                        if (SetLaserCurrent(laser, ref disconnect))
                        {
                            Thread.Sleep(laser.StabilizationMilliseconds);
                            highValMid = highVal;
                            digPower = laserPower;
                            var result = ReadLaserPowerDirect(laser.ID, out digCur, out highVal, out lowVal, ref disconnect);
                            if (result)
                            {
                                laserPower = laser.GetRealPower(digCur);
                                continue;
                            }
                            else
                            {
                                matchRequest = true;
                                break;
                            }
                        }
                        else
                        {
                            matchRequest = true;
                            break;
                        }
                    }
                    // Same closest-of-two choice as above, with the signs reversed for a downward
                    // approach.
                    if (digPower - targetPower < targetPower - laserPower)
                    {
                        laserPower = digPower;
                        laser.LowValue = lowVal = lowValMid;
                        highVal = highValMid;
                    }
                }
            }
            else
            {
                matchRequest = true;
            }
            //The adapt result is not matching the request.
            if (matchRequest)
            {
                laser.LowValue = initLowValue;
                laserPower = -1;
            }
            return laserPower;         
        }

        private bool SetLaserCurrent(CTG_Laser Laser, ref bool isDisconnect)
        {
            int retryTime = 0;
            // Makes up to 3 attempts and waits the stabilization time after each failure; false
            // means all three failed.
            while (retryTime < 3)
            {
                CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Laser_Output);
                cmd.ListPara.Add(Laser.BoardNo);
                cmd.ListPara.Add(Laser.SerialNo);
                // The laser's current HighValue and LowValue fields are sent, so callers set
                // LowValue before calling this.
                cmd.ListPara.Add(Laser.HighValue); 
                cmd.ListPara.Add(Laser.LowValue); 
                cmd.CmdWait = true;
                SendCommand(cmd);
                // Overwritten on each attempt, so it reflects the last reply only.
                isDisconnect = cmd.IsDisconnect;
                if (cmd.CmdResult != CommandResult.Cmd_Success)
                {
                    ++retryTime;
                    Thread.Sleep(Laser.StabilizationMilliseconds);
                }
                else
                {
                    return true;
                }           
            }
            return false;
        }

        public bool LaserWDMCompatible()
        {
            List<EnumWDM_ID> WDMIDs = CytometerParameter.DefaultWDMChannelRelationManage.GetRequiredWDMs();
            List<CTG_Laser> lstLaser = GetTurnOffLaser(false);
            // Only the WDMs whose IDs are in the required list are checked.
            List<CTG_WDM> lstWDMs = CytometerDevice.ControlBoard.GetListWDMs().FindAll(wdm => WDMIDs.Contains(wdm.ID));
            foreach (CTG_WDM wdm in lstWDMs)
            {
                foreach (CTG_Laser laser in lstLaser)
                {
                    // Any required WDM whose Laser matches a laser in the list
                    // GetTurnOffLaser(false) returns makes the result false. No WDMs or no lasers
                    // gives true.
                    if (laser.ID == wdm.Laser)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
