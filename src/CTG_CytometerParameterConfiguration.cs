/*
 * Keeps a cytometer's user configuration (the default WDM mapping name, the fluorescence list and
 * the filter list) plus every WDM channel relation mapping found in the mapping folder, and stores
 * them with a binary formatter. Each stored file has a CRC file and a backup copy. Loading checks
 * the main file against its CRC and falls back to the backup when the check or the read fails,
 * then restores the main file and its CRC from that backup. Saving writes the file, reads it back
 * and compares it, and only then writes the CRC and refreshes the backup. Load problems accumulate
 * in ListFileError.
 */
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using CMN_Checker;

namespace BelriZa
{
    /// <summary>
    /// Store the customer configuration information, and provide method of save and read the information. 
    /// </summary>
    public class CTG_CytometerParameterConfiguration
    {
        /// <summary>
        /// Get or set wether use factory config as default config.
        /// </summary>
        public static bool UseFactoryConfigAsDefault { get; set; }
        /// <summary>
        /// Store error message. 
        /// </summary>
        private string m_GetLastError = string.Empty;
        /// <summary>
        /// Get or store error message. 
        /// </summary>
        public string GetLastError
        {
            // Each failing save step overwrites this message, so it holds only the most recent
            // failure.
            get { return m_GetLastError; }
            set { m_GetLastError = value; }
        }
        /// <summary>
        /// Get or set log.
        /// </summary>
        private static ILog m_log;
        /// <summary>
        /// Store list of files load error.
        /// </summary>
        private List<FileErrorInfo> m_listFileError = new List<FileErrorInfo>();

        /// <summary>
        /// Get or set wether the configuration data was loaded successfully.
        /// </summary>
        public bool IsLoadSuccessed { get; set; }

        /// <summary>
        /// Get or set the Fluorescence manager controller.
        /// </summary>
        public CTG_FluorescenceManage FluorescenceManage { get; set; }

        /// <summary>
        /// Created empty by the constructor; its ListData is the third item written by Serialize
        /// and is also compared by IsEqual.
        /// </summary>
        public CTG_FilterManage FilterManage { get; set; }

        /// <summary>
        /// Get or set the CytometerInfo_Adaptor.
        /// </summary>
        public CTG_CytometerInfo_Adaptor CytometerInfo_Adaptor { get; set; }

        /// <summary>
        /// Get the list of files load error.
        /// </summary>
        public List<FileErrorInfo> ListFileError { get { return m_listFileError; } }

        /// <summary>
        /// Store the collection of CTG_WDMChannelRelationManage.
        /// </summary>
        private List<CTG_WDMChannelRelationManage> m_ListAllWDMChannelRelationManage = new List<CTG_WDMChannelRelationManage>();

        /// <summary>
        /// Get the default CTG_WDMChannelRelationManage.
        /// </summary>
        public CTG_WDMChannelRelationManage DefaultWDMChannelRelationManage
        {
            // The default mapping is loaded only on first access, but it is rebound to hardware
            // channels on every access, so a hardware setup assigned after the first load still
            // takes effect on the next read.
            get
            {
                if (m_DefaultWDMChannelRelationManage == null)
                {
                    m_DefaultWDMChannelRelationManage = LoadWDMChannelRelationManage();
                }
                ConstructHardWareRelationToWDM(m_DefaultWDMChannelRelationManage);
                return m_DefaultWDMChannelRelationManage;
            }
        }
        /// <summary>
        /// Search and retrun one CTG_WDMChannelRelationManage by name.
        /// </summary>
        /// <param name="name">The name of CTG_WDMChannelRelationManage.</param>
        /// <returns>Search and return the found CTG_WDMChannelRelationManage.</returns>
        public CTG_WDMChannelRelationManage FindWDMChannelRelationManage(string name)
        {
            // Reading the property triggers a folder scan when no mapping is loaded yet. Names
            // match ordinally and case-sensitively and the first match wins, so "Std" does not
            // find a mapping named "std"; null means no match.
            var listWDMChannelRelationManage = ListAllWDMChannelRelationManage;
            for (int i = 0; i < listWDMChannelRelationManage.Count; i++)
            {
                if (string.Equals(listWDMChannelRelationManage[i].WDMChannelRelationName, name, StringComparison.Ordinal))
                {
                    return listWDMChannelRelationManage[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Construct Hardware relation to WDM
        /// </summary>
        /// <param name="wdmChannelRelationManage"></param>
        private void ConstructHardWareRelationToWDM(CTG_WDMChannelRelationManage wdmChannelRelationManage)
        {
            // Binding needs both the adaptor and its hardware setup; without them the relations
            // keep whatever channel they had. A null mapping, such as the result of a failed
            // default load, is ignored.
            if (this.CytometerInfo_Adaptor != null && this.CytometerInfo_Adaptor.HardWareSetup != null)
            {
                if (wdmChannelRelationManage == null) return;

                var listWDMChannelReleation = wdmChannelRelationManage.ListData_Setted;
                foreach (var wdmChannelReleation in listWDMChannelReleation)
                {
                    // Each set relation's HID is looked up on the control board, and the channel
                    // found replaces any earlier binding on that relation.
                    var channel = this.CytometerInfo_Adaptor.HardWareSetup.ControlBoard.FindChannelByID(wdmChannelReleation.HID);
                    wdmChannelReleation.WDMChannel = channel;
                }
            }
        }
        /// <summary>
        /// Get all the CTG_WDMChannelRelationManage.
        /// </summary>
        public List<CTG_WDMChannelRelationManage> ListAllWDMChannelRelationManage
        {
            get
            {
                // An empty list is treated as not yet loaded, so while the mapping folder holds no
                // readable mapping, every access scans the folder again.
                if (m_ListAllWDMChannelRelationManage.Count == 0)
                {
                    LoadAllExistWDMMapping(null);
                }
                return m_ListAllWDMChannelRelationManage;
            }
        }

        /// <summary>
        /// Load all exist WDMConfig files.
        /// </summary>
        /// <param name="listDamagedFileName"></param>
        private void LoadAllExistWDMMapping(List<string> listDamagedFileName)
        {
            CTG_CytometerConfigDeployment.PrepareFolders();
            // Cleared first so that a rescan replaces the earlier set instead of appending
            // duplicates to it.
            m_ListAllWDMChannelRelationManage.Clear();
            string strConfigPath = CTG_CytometerConfigDeployment.WDMConfigFolderPath;
            // Each subfolder holds one named mapping; its folder name is what gets reported for
            // damaged mappings and what DeleteWDMConfigFile compares against mapping names.
            string[] directories = Directory.GetDirectories(strConfigPath);
            for (int i = 0; i < directories.GetLength(0); ++i)
            {
                string fileName = directories[i] + "\\" + CTG_CytometerConfigDeployment.WDMConfigFileName;
                string fileBackup = directories[i] + "\\" + CTG_CytometerConfigDeployment.WDMConfigFileNameBackup;

                // A folder is considered only when its main or backup file exists; folders with
                // neither are skipped without any error entry.
                if (File.Exists(fileName) || File.Exists(fileBackup))
                {
                    string fileCRC = directories[i] + "\\" + CTG_CytometerConfigDeployment.WDMConfigFileNamecrc;
                    var fileChecker = CheckerFactory.CreateFileChecker();
                    // When the main file fails its CRC check it is not read at all and the backup
                    // is read instead; a main file that passes the check but cannot be
                    // deserialized also falls back to the backup.
                    var checkResult = fileChecker.ConfigFileIsValid(fileName, fileCRC);
                    CTG_WDMChannelRelationManage wdmChannelRelationManage = null;
                    try
                    {
                        if (checkResult)
                        {
                            wdmChannelRelationManage = this.ReadWDMChannelRelationManage(fileName);
                            if (wdmChannelRelationManage == null)
                            {
                                wdmChannelRelationManage = this.ReadWDMChannelRelationManage(fileBackup);
                                if (wdmChannelRelationManage != null)
                                {
                                    // After a successful backup read, the main file is overwritten
                                    // with the backup and a new CRC is written so the next load
                                    // passes the check; a failed CRC write is only logged and the
                                    // mapping is still used.
                                    CopyFile(fileBackup, fileName);
                                    bool result = fileChecker.SaveCRCFile(fileName, fileCRC);
                                    if (!result)
                                    {
                                        WriteErrorLog("Save file " + fileCRC + " failed when loading configuration.");
                                    }
                                }
                            }
                        }
                        else
                        {
                            wdmChannelRelationManage = this.ReadWDMChannelRelationManage(fileBackup);
                            if (wdmChannelRelationManage != null)
                            {
                                CopyFile(fileBackup, fileName);
                                bool result = fileChecker.SaveCRCFile(fileName, fileCRC);
                                if (!result)
                                {
                                    WriteErrorLog("Save file " + fileCRC + " failed when loading configuration.");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions reaching here are mainly the version error that
                        // ReadWDMChannelRelationManage rethrows; the exact message decides between
                        // FileVersionError and FileDataError, and the folder is skipped rather
                        // than stopping the scan.
                        if (m_log.IsErrorEnabled)
                        {
                            m_log.Error(ex.Message, ex);
                        }
                        var seriExp = ex as SerializationException;
                        if (seriExp != null)
                        {
                            string strVersionError = "Unreadable data version.";
                            if (string.Equals(seriExp.Message, strVersionError, StringComparison.Ordinal))
                            {
                                m_listFileError.Add(new FileErrorInfo(fileName, FileError.FileVersionError));
                            }
                            else
                            {
                                m_listFileError.Add(new FileErrorInfo(fileName, FileError.FileDataError));
                            }
                        }
                        else
                        {
                            m_listFileError.Add(new FileErrorInfo(fileName, FileError.FileDataError));
                        }
                        if (listDamagedFileName != null)
                        {
                            // Damaged mappings are reported by folder name only, for example
                            // "Custom1", not by full path.
                            listDamagedFileName.Add(Path.GetFileName(directories[i]));
                        }
                        continue;
                    }
                    // Neither file could be read but no exception escaped: the folder counts as a
                    // data error and is left out of the list.
                    if(wdmChannelRelationManage == null)
                    {
                        m_listFileError.Add(new FileErrorInfo(fileName, FileError.FileDataError));
                        if (listDamagedFileName != null)
                        {
                            listDamagedFileName.Add(Path.GetFileName(directories[i]));
                        }
                        continue;
                    }
                    // Each mapping is bound to hardware before it is added, so list entries are
                    // ready for channel lookups.
                    ConstructHardWareRelationToWDM(wdmChannelRelationManage);
                    m_ListAllWDMChannelRelationManage.Add(wdmChannelRelationManage);
                }
            }
            // The default is chosen by case-insensitive name match against
            // DefaultWDMChannelRelationName. If several match, the last in folder order wins; if
            // none match, the previous default reference stays as it was.
            foreach (var item in m_ListAllWDMChannelRelationManage)
            {
                if (string.Equals(this.DefaultWDMChannelRelationName, item.WDMChannelRelationName, StringComparison.OrdinalIgnoreCase))
                {
                    m_DefaultWDMChannelRelationManage = item;
                }
            }
        }

        /// <summary>
        /// Load default WDMChannelRelationManage setting file.
        /// </summary>
        public void LoadDefaultWDMChannelRelationManage()
        {
            // An already loaded default is left untouched here and, unlike the
            // DefaultWDMChannelRelationManage getter, is not rebound to hardware.
            if (m_DefaultWDMChannelRelationManage == null)
            {
                m_DefaultWDMChannelRelationManage = LoadWDMChannelRelationManage();
            }
        }
        /// <summary>
        /// Load WDMChannelRelationManage setting file by name.
        /// </summary>
        /// <param name="WDMChannelRelationName"></param>
        /// <returns></returns>
        public CTG_WDMChannelRelationManage LoadWDMChannelRelationManage(string WDMChannelRelationName = "")
        {
            // A null or empty name selects the default name, which is the first factory name when
            // UseFactoryConfigAsDefault is set.
            if (string.IsNullOrEmpty(WDMChannelRelationName))
            {
                WDMChannelRelationName = this.DefaultWDMChannelRelationName;
            }
            string strConfigPath = CTG_CytometerConfigDeployment.WDMConfigFolderPath;
            // The name is appended directly to WDMConfigFolderPath, so that path is expected to
            // end with a separator; the three files then lie in the subfolder named after the
            // mapping.
            string strFileParentPath = strConfigPath + WDMChannelRelationName;
            string fileName = strFileParentPath + "\\" + CTG_CytometerConfigDeployment.WDMConfigFileName;
            string fileCRC = strFileParentPath + "\\" + CTG_CytometerConfigDeployment.WDMConfigFileNamecrc;
            string fileBackup = strFileParentPath + "\\" + CTG_CytometerConfigDeployment.WDMConfigFileNameBackup;

            var fileChecker = CheckerFactory.CreateFileChecker();
            var checkResult = fileChecker.ConfigFileIsValid(fileName, fileCRC);
            CTG_WDMChannelRelationManage wdmChannelRelationManage = null;
            try
            {
                if (checkResult)
                {
                    wdmChannelRelationManage = this.ReadWDMChannelRelationManage(fileName);
                    if (wdmChannelRelationManage == null)
                    {
                        // A main file that passes its CRC check but cannot be read falls back to
                        // the backup, which then restores the main file and rewrites its CRC.
                        wdmChannelRelationManage = this.ReadWDMChannelRelationManage(fileBackup);
                        if (wdmChannelRelationManage != null)
                        {
                            CopyFile(fileBackup, fileName);
                            bool result = fileChecker.SaveCRCFile(fileName, fileCRC);
                            if (!result)
                            {
                                WriteErrorLog("Save file " + fileCRC + " failed when loading configuration.");
                            }
                        }
                    }
                }
                else
                {
                    // With a failed CRC check and no readable backup, the result is null with no
                    // ListFileError entry; the hardware binding below ignores a null mapping.
                    wdmChannelRelationManage = this.ReadWDMChannelRelationManage(fileBackup);
                    if (wdmChannelRelationManage != null)
                    {
                        CopyFile(fileBackup, fileName);
                        bool result = fileChecker.SaveCRCFile(fileName, fileCRC);
                        if (!result)
                        {
                            WriteErrorLog("Save file " + fileCRC + " failed when loading configuration.");
                        }
                    }
                }
                //Construct hardware relation to wdm channel.
                ConstructHardWareRelationToWDM(wdmChannelRelationManage);
            }
            catch (Exception ex)
            {
                // The error is classified by its message, recorded against the main file path and
                // then rethrown, so the caller gets the exception while ListFileError keeps the
                // classification.
                if (m_log.IsErrorEnabled)
                {
                    m_log.Error(ex.Message, ex);
                }
                var seriExp = ex as SerializationException;
                if (seriExp != null)
                {
                    string strVersionError = "Unreadable data version.";
                    if (string.Equals(seriExp.Message, strVersionError, StringComparison.Ordinal))
                    {
                        m_listFileError.Add(new FileErrorInfo(fileName, FileError.FileVersionError));
                    }
                    else
                    {
                        m_listFileError.Add(new FileErrorInfo(fileName, FileError.FileDataError));
                    }
                }
                else
                {
                    m_listFileError.Add(new FileErrorInfo(fileName, FileError.FileDataError));
                }
                throw;
            }
            return wdmChannelRelationManage;
        }

        /// <summary>
        /// Same load-and-recover sequence as LoadWDMChannelRelationManage, but without hardware
        /// binding and without a catch, so a version error reaches the caller with nothing logged
        /// or added to ListFileError here.
        /// </summary>
        private CTG_WDMChannelRelationManage LoadWDMChannelRelationManageAllConfigs(string WDMChannelRelationName = "")
        {
            if (string.IsNullOrEmpty(WDMChannelRelationName))
            {
                WDMChannelRelationName = this.DefaultWDMChannelRelationName;
            }
            string strConfigPath = CTG_CytometerConfigDeployment.WDMConfigFolderPath;
            string strFileParentPath = strConfigPath + WDMChannelRelationName;
            string fileName = strFileParentPath + "\\" + CTG_CytometerConfigDeployment.WDMConfigFileName;
            string fileCRC = strFileParentPath + "\\" + CTG_CytometerConfigDeployment.WDMConfigFileNamecrc;
            string fileBackup = strFileParentPath + "\\" + CTG_CytometerConfigDeployment.WDMConfigFileNameBackup;

            var fileChecker = CheckerFactory.CreateFileChecker();
            var checkResult = fileChecker.ConfigFileIsValid(fileName, fileCRC);
            CTG_WDMChannelRelationManage wdmChannelRelationManage = null;
            if (checkResult)
            {
                wdmChannelRelationManage = this.ReadWDMChannelRelationManage(fileName);
                if (wdmChannelRelationManage == null)
                {
                    wdmChannelRelationManage = this.ReadWDMChannelRelationManage(fileBackup);
                    if (wdmChannelRelationManage != null)
                    {
                        CopyFile(fileBackup, fileName);
                        bool result = fileChecker.SaveCRCFile(fileName, fileCRC);
                        if (!result)
                        {
                            WriteErrorLog("Save file " + fileCRC + " failed when loading configuration.");
                        }
                    }
                }
            }
            else
            {
                wdmChannelRelationManage = this.ReadWDMChannelRelationManage(fileBackup);
                if (wdmChannelRelationManage != null)
                {
                    CopyFile(fileBackup, fileName);
                    bool result = fileChecker.SaveCRCFile(fileName, fileCRC);
                    if (!result)
                    {
                        WriteErrorLog("Save file " + fileCRC + " failed when loading configuration.");
                    }
                }
            }

            return wdmChannelRelationManage;
        }

        /// <summary>
        /// Store the name of default CTG_WDMChannelRelationManage.
        /// </summary>
        private string m_DefaultWDMChannelRelationName = string.Empty;
        /// <summary>
        /// Get or set the name of default CTG_WDMChannelRelationManage.
        /// </summary>
        public string DefaultWDMChannelRelationName
        {
            // With UseFactoryConfigAsDefault set, the stored name is ignored and the first factory
            // name is returned, or an empty string when there is none; the setter always writes
            // the stored field either way.
            get
            {
                if (UseFactoryConfigAsDefault)
                {
                    if (CTG_CytometerConfigDeployment.ListUltimateWDMConfigName.Count > 0)
                    {
                        return CTG_CytometerConfigDeployment.ListUltimateWDMConfigName[0];
                    }
                    return string.Empty;
                }
                else
                {
                    return m_DefaultWDMChannelRelationName;
                }
            }
            set
            {
                m_DefaultWDMChannelRelationName = value;
            }
        }

        /// <summary>
        /// Store the default CTG_WDMChannelRelationManage.
        /// </summary>
        private CTG_WDMChannelRelationManage m_DefaultWDMChannelRelationManage;

        public static int DefaultThresholdAutomaticValue { get; set; }

        public static IWDMConfigurationStatusAccessor WDMConfigurationStatusAccessor { get; set; }

        /// <summary>
        /// Initialize the static members of CTG_CytometerParameterConfiguration class.
        /// </summary>
        static CTG_CytometerParameterConfiguration()
        {
            // Runs once before the type is first used, so m_log exists for every instance and
            // static member; the logger is named after this class.
            m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            DefaultThresholdAutomaticValue = 64;
        }
        /// <summary>
        /// Initial a new instance of CTG_CytometerParameterConfiguration class.
        /// </summary>
        public CTG_CytometerParameterConfiguration()
        {
            // Both managers start empty; Deserialize, IsEqual and SaveConfigData's read-back rely
            // on them being non-null because they assign or compare their ListData.
            FluorescenceManage = new CTG_FluorescenceManage();
            FilterManage = new CTG_FilterManage();
            DefaultWDMChannelRelationName = "";
        }
        /// <summary>
        /// Load all configuration need to load.
        /// </summary>
        /// <param name="listDamageFileName"></param>
        public void LoadAllConfig(List<string> listDamageFileName = null)
        {
            // Mappings are loaded only when the main configuration was read; an exception from
            // LoadConfigData skips them too.
            LoadConfigData();
            if (IsLoadSuccessed)
            {
                LoadAllExistWDMMapping(listDamageFileName);
            }
        }

        public void ComplementAllWDMChannelReleations(HardWare.CTG_ControlBoard controlBoard)
        {
            // Iterates the field directly, so mappings that were never loaded are not loaded here,
            // and an empty list does nothing.
            foreach (var item in m_ListAllWDMChannelRelationManage)
            {
                item.ComplementWDMChannelReleations(controlBoard);
            }
        }

        /// <summary>
        /// Load default config.
        /// </summary>
        public void LoadDefaultConfig()
        {
            // Replaces the default mapping unconditionally, loading it with hardware binding; the
            // full mapping list is not scanned.
            LoadConfigData();
            if (IsLoadSuccessed)
            {
                m_DefaultWDMChannelRelationManage = LoadWDMChannelRelationManage();
            }
        }

        public void LoadDefaultAllConfigs()
        {
            LoadConfigData();
            if (IsLoadSuccessed)
            {
                // Uses the variant with no hardware binding and no error recording, so the default
                // is unbound and a version error goes straight to the caller.
                m_DefaultWDMChannelRelationManage = LoadWDMChannelRelationManageAllConfigs();
            }
        }


        /// <summary>
        /// save all configuration need to save.
        /// </summary>
        public bool SaveData()
        {
            bool saveConfigDataResult = false;
            bool saveAllMappingResult = false;
            //First save config file,then save wdm info.
            saveConfigDataResult =this.SaveConfigData();

            // The mapping save runs even when the configuration save failed, so both are always
            // attempted; the result is true only when both succeed, for example config false with
            // mappings true gives false.
            saveAllMappingResult = SaveAllWDMMappingData();

            if(saveConfigDataResult)
            {
              return saveAllMappingResult;
            }
            return false;
        }

        public bool SaveAllWDMMappingData()
        {
            // Starts at true so that an empty mapping list counts as success.
            var returnResult = true;
            string strConfigPath = CTG_CytometerConfigDeployment.WDMConfigFolderPath;
            string[] directories = Directory.GetDirectories(strConfigPath);
            // Folders of mappings no longer in the list are removed before the remaining mappings
            // are rewritten.
            DeleteWDMConfigFile();
            var result = true;
            // Every mapping is saved even after an earlier one fails; returnResult holds the AND
            // of all results, so true, false, true yields false.
            for (int i = 0; i < this.ListAllWDMChannelRelationManage.Count; i++)
            {
                var wdmChannelRelationManage = this.ListAllWDMChannelRelationManage[i];
                result = this.SaveWDMChannelRelationManage(wdmChannelRelationManage, CTG_CytometerConfigDeployment.WDMConfigFolderPath);
                returnResult = returnResult && result;
            }
            return returnResult;
        }

        public void SaveCurrentWDMMappingData()
        {
            // Only the in-memory default is written; nothing happens when it was never loaded, and
            // the save result is not reported.
            CTG_CytometerConfigDeployment.PrepareFolders();
            if (m_DefaultWDMChannelRelationManage != null)
            {
                this.SaveWDMChannelRelationManage(m_DefaultWDMChannelRelationManage, CTG_CytometerConfigDeployment.WDMConfigFolderPath);
            }
        }


        /// <summary>
        /// Deletes each mapping subfolder that holds a main file but whose folder name matches no
        /// loaded mapping, compared case-insensitively; folders "A" and "B" with a list holding
        /// only "a" remove "B" and everything in it.
        /// </summary>
        private void DeleteWDMConfigFile()
        {
            string strConfigPath = CTG_CytometerConfigDeployment.WDMConfigFolderPath;
            string[] directories = Directory.GetDirectories(strConfigPath);
            for (int i = 0; i < directories.GetLength(0); ++i)
            {
                string fileName = directories[i] + "\\" + CTG_CytometerConfigDeployment.WDMConfigFileName;
                if (File.Exists(fileName))
                {
                    bool existFlag = false;
                    // An empty list triggers a folder scan through the property, so the folders
                    // are then compared against whatever mappings could be read from disk.
                    for (int j = 0; j < this.ListAllWDMChannelRelationManage.Count; j++)
                    {
                        if (string.Equals(this.ListAllWDMChannelRelationManage[j].WDMChannelRelationName, Path.GetFileName(directories[i]), StringComparison.OrdinalIgnoreCase))
                        {
                            existFlag = true;
                            break;
                        }
                    }
                    if (!existFlag)
                    {
                        string[] files = Directory.GetFiles(directories[i]);
                        for (int index = 0; index < files.GetLength(0); index++)
                        {
                            // Top-level files are reset to Normal first because Directory.Delete
                            // fails on read-only files.
                            File.SetAttributes(files[index], FileAttributes.Normal);
                        }
                        Directory.Delete(directories[i], true);
                    }
                }
            }
        }

        /// <summary>
        /// Load config data to the configuration of system.
        /// </summary>
        public void LoadConfigData()
        {
            // Reset first so that a missing file or a failed read leaves the flag false; only a
            // successful read of the main or backup file sets it.
            IsLoadSuccessed = false;
            // A missing main file is reported as FileNotExist and the backup is not tried, even if
            // it exists.
            if (!File.Exists(CTG_CytometerConfigDeployment.CytExpertConfigFilePath))
            {
                m_listFileError.Add(new FileErrorInfo(CTG_CytometerConfigDeployment.CytExpertConfigFilePath, FileError.FileNotExist));
                return;
            }
            try
            {
                var fileChecker = CheckerFactory.CreateFileChecker();
                var checkResult = fileChecker.ConfigFileIsValid(CTG_CytometerConfigDeployment.CytExpertConfigFilePath, CTG_CytometerConfigDeployment.CytExpertConfigFilePathcrc);
                bool readResult = false;
                if (checkResult)
                {
                    // ReadCytometerConfigDeployment deserializes straight into this instance, so a
                    // successful read replaces the default name and both lists held here.
                    readResult = this.ReadCytometerConfigDeployment(CTG_CytometerConfigDeployment.CytExpertConfigFilePath);
                    if (!readResult)
                    {
                        readResult = this.ReadCytometerConfigDeployment(CTG_CytometerConfigDeployment.CytExpertConfigFilePathBackup);
                        if (readResult)
                        {
                            this.IsLoadSuccessed = true;
                            CopyFile(CTG_CytometerConfigDeployment.CytExpertConfigFilePathBackup, CTG_CytometerConfigDeployment.CytExpertConfigFilePath);
                            bool result = fileChecker.SaveCRCFile(CTG_CytometerConfigDeployment.CytExpertConfigFilePath, CTG_CytometerConfigDeployment.CytExpertConfigFilePathcrc);
                            if (!result)
                            {
                                WriteErrorLog("Save file " + CTG_CytometerConfigDeployment.CytExpertConfigFilePathcrc + " failed when loading configuration.");
                            }
                        }
                        // This data error is recorded even when the backup was read and restored,
                        // so ListFileError shows that the main file was bad while IsLoadSuccessed
                        // is true.
                        m_listFileError.Add(new FileErrorInfo(CTG_CytometerConfigDeployment.CytExpertConfigFilePath, FileError.FileDataError));
                    }
                    else
                    {
                        this.IsLoadSuccessed = true;
                    }
                }
                else
                {
                    // A failed CRC check skips the main file; a successful backup read rewrites
                    // the main file and its CRC, while a failed one leaves IsLoadSuccessed false.
                    readResult = this.ReadCytometerConfigDeployment(CTG_CytometerConfigDeployment.CytExpertConfigFilePathBackup);
                    if (readResult)
                    {
                        this.IsLoadSuccessed = true;
                        CopyFile(CTG_CytometerConfigDeployment.CytExpertConfigFilePathBackup, CTG_CytometerConfigDeployment.CytExpertConfigFilePath);
                        bool result = fileChecker.SaveCRCFile(CTG_CytometerConfigDeployment.CytExpertConfigFilePath, CTG_CytometerConfigDeployment.CytExpertConfigFilePathcrc);
                        if (!result)
                        {
                            WriteErrorLog("Save file " + CTG_CytometerConfigDeployment.CytExpertConfigFilePathcrc + " failed when loading configuration.");
                        }
                    }
                    else
                    {
                        m_listFileError.Add(new FileErrorInfo(CTG_CytometerConfigDeployment.CytExpertConfigFilePath, FileError.FileDataError));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the version error rethrown by the reader, is classified
                // by its message, recorded against the main file path and rethrown to the caller.
                if (m_log.IsErrorEnabled)
                {
                    m_log.Error(ex.Message, ex);
                }
                var seriExp = ex as SerializationException;
                if (seriExp != null)
                {
                    string strVersionError = "Unreadable data version.";
                    if (string.Equals(seriExp.Message, strVersionError, StringComparison.Ordinal))
                    {
                        m_listFileError.Add(new FileErrorInfo(CTG_CytometerConfigDeployment.CytExpertConfigFilePath, FileError.FileVersionError));
                    }
                    else
                    {
                        m_listFileError.Add(new FileErrorInfo(CTG_CytometerConfigDeployment.CytExpertConfigFilePath, FileError.FileDataError));
                    }
                }
                else
                {
                    m_listFileError.Add(new FileErrorInfo(CTG_CytometerConfigDeployment.CytExpertConfigFilePath, FileError.FileDataError));
                }
                throw;
            }
        }
        /// <summary>
        /// Save wdmChannelRelationManage object to binary disk file.
        /// </summary>
        /// <param name="strConfigPath">The config folder path.</param>
        /// <returns>Save binary file successful return true, otherwise return false.</returns>
        private bool SaveWDMChannelRelationManage(CTG_WDMChannelRelationManage wdmChannelRelationManage, string strConfigPath)
        {
            // The mapping's own folder is created when missing, and a read-only main file is made
            // writable so FileMode.Create can overwrite it.
            var returnResult = true;
            string strFileParentPath = strConfigPath + wdmChannelRelationManage.WDMChannelRelationName + "\\";
            string fileName = strFileParentPath + CTG_CytometerConfigDeployment.WDMConfigFileName;
            string fileBackup = strFileParentPath + CTG_CytometerConfigDeployment.WDMConfigFileNameBackup;
            string fileCRC = strFileParentPath + CTG_CytometerConfigDeployment.WDMConfigFileNamecrc;
            if (!Directory.Exists(strFileParentPath))
            {
                Directory.CreateDirectory(strFileParentPath);
            }
            if (File.Exists(fileName))
            {
                File.SetAttributes(fileName, FileAttributes.Normal);
            }
            try
            {
                // The CRC and backup are only updated after the written file verifies, so when
                // writing fails they stay at their previous state.
                using (FileStream st = File.Open(fileName, FileMode.Create))
                {
                    IFormatter ser = new BinaryFormatter();
                    returnResult = wdmChannelRelationManage.Serialize(ser, st);
                    st.Close();
                }

            }
            catch (Exception)
            {
                returnResult = false;
                GetLastError = string.Format("Cannot open file {0}.", fileName);
                WriteErrorLog(GetLastError);
            }
            if (returnResult)
            {
                // The written file is read back and compared with the source through IsEqual; only
                // a matching copy gets a new CRC and is copied to the backup.
                var wdmChannelRelationManageChecker = ReadWDMChannelRelationManage(fileName);
                if (wdmChannelRelationManageChecker != null)
                {
                    returnResult = wdmChannelRelationManage.IsEqual(wdmChannelRelationManageChecker);
                    if (returnResult)
                    {
                        var fileChecker = CheckerFactory.CreateFileChecker();
                        returnResult = fileChecker.SaveCRCFile(fileName, fileCRC);
                        if (!returnResult)
                        {
                            GetLastError = "Save file " + fileCRC + " failed.";
                            WriteErrorLog(GetLastError);
                        }
                        // The backup is refreshed even when the CRC write failed; the false result
                        // still reports that failure.
                        CopyFile(fileName, fileBackup);
                    }
                    else
                    {
                        GetLastError = "Check file " + fileName + " failed.";
                        WriteErrorLog(GetLastError);
                    }
                }
                else
                {
                    returnResult = false;
                    GetLastError = "Check file " + fileName + " failed.";
                    WriteErrorLog(GetLastError);
                }
            }
            else
            {
                returnResult = false;
                GetLastError = "Save file " + fileName + " failed.";
                WriteErrorLog(GetLastError);
            }
            return returnResult;
        }

        /// <summary>
        /// Read CTG_WDMChannelRelationManage from binary disk file.
        /// </summary>
        /// <param name="fileName">The binary disk file name.</param>
        /// <returns>Read successful return the CTG_WDMChannelRelationManage otherwise return null.</returns>
        private CTG_WDMChannelRelationManage ReadWDMChannelRelationManage(string fileName)
        {
            // Returns null for a missing file or for any read failure except a version error,
            // which is rethrown so callers can record FileVersionError; a partly filled object is
            // discarded rather than returned.
            if (File.Exists(fileName))
            {
                var wdmChannelRelationManage = new CTG_WDMChannelRelationManage();
                try
                {
                    using (FileStream st = File.Open(fileName, FileMode.Open, FileAccess.Read))
                    {
                        IFormatter ser = new BinaryFormatter();
                        wdmChannelRelationManage.Deserialize(ser, st);
                        st.Close();
                    }
                }
                catch (Exception ex)
                {
                    wdmChannelRelationManage = null;
                    if (m_log.IsFatalEnabled)
                    {
                        m_log.Fatal(ex);
                    }
                    var seriExp = ex as SerializationException;
                    if (seriExp != null)
                    {
                        string strVersionError = "Unreadable data version.";
                        if (string.Equals(seriExp.Message, strVersionError, StringComparison.Ordinal))
                        {
                            throw ex;
                        }
                    }
                }
                return wdmChannelRelationManage;
            }
            return null;
        }

        /// <summary>
        /// Deserializes into this instance's own members and returns true on success; returns false
        /// when the file is missing or the read fails, except that a version error is rethrown.
        /// </summary>
        private bool ReadCytometerConfigDeployment(string fileName)
        {
            var returnResult = false;
            if (File.Exists(fileName))
            {
                try
                {
                    using (FileStream st = File.Open(fileName, FileMode.Open, FileAccess.Read))
                    {
                        IFormatter ser = new BinaryFormatter();
                        returnResult = Deserialize(ser, st);
                        st.Close();
                    }
                }
                catch (Exception ex)
                {
                    if (m_log.IsFatalEnabled)
                    {
                        m_log.Fatal(ex);
                    }
                    var seriExp = ex as SerializationException;
                    if (seriExp != null)
                    {
                        string strVersionError = "Unreadable data version.";
                        if (string.Equals(seriExp.Message, strVersionError, StringComparison.Ordinal))
                        {
                            throw ex;
                        }
                    }
                }
            }
            return returnResult;
        }
        /// <summary>
        /// Save configuration to disk.
        /// </summary>
        /// <returns>Save successful return true, otherwise return false.</returns>
        public bool SaveConfigData()
        {
            CTG_CytometerConfigDeployment.PrepareFolders();
            var returnResult = true;
            var strConfigFilePath = CTG_CytometerConfigDeployment.CytExpertConfigFilePath;
            var strConfigFilePathBackUp = CTG_CytometerConfigDeployment.CytExpertConfigFilePathBackup;
            // A read-only attribute would block FileMode.Create, so the attributes are reset
            // before the file is recreated.
            if (File.Exists(strConfigFilePath))
            {
                File.SetAttributes(strConfigFilePath, FileAttributes.Normal);
            }
            try
            {
                using (FileStream st = File.Open(strConfigFilePath, FileMode.Create))
                {
                    IFormatter ser = new BinaryFormatter();
                    returnResult = Serialize(ser, st);
                    st.Close();
                }
            }
            catch (Exception)
            {
                returnResult = false;
                GetLastError = "Cannot open file " + strConfigFilePath;
                WriteErrorLog(GetLastError);
            }
            if (returnResult)
            {
                // Verification reads the file into a fresh instance rather than this one, so the
                // read-back cannot overwrite the data being saved; the two are then compared with
                // IsEqual.
                CTG_CytometerParameterConfiguration CTG_Config = new CTG_CytometerParameterConfiguration();
                returnResult = CTG_Config.ReadCytometerConfigDeployment(strConfigFilePath);
                if (returnResult)
                {
                    returnResult = IsEqual(CTG_Config);
                    if (returnResult)
                    {
                        var fileChecker = CheckerFactory.CreateFileChecker();
                        returnResult = fileChecker.SaveCRCFile(strConfigFilePath, CTG_CytometerConfigDeployment.CytExpertConfigFilePathcrc);
                        if (!returnResult)
                        {
                            GetLastError = "Save file " + CTG_CytometerConfigDeployment.CytExpertConfigFilePathcrc + " failed.";
                            WriteErrorLog(GetLastError);
                        }
                        // The backup is copied from the verified main file even when the CRC write
                        // failed; returnResult still reports that failure.
                        CopyFile(strConfigFilePath, strConfigFilePathBackUp);
                    }
                    else
                    {
                        GetLastError = "Check file " + strConfigFilePath + " failed.";
                        WriteErrorLog(GetLastError);
                    }
                }
                else
                {
                    GetLastError = "Check file " + strConfigFilePath + " failed.";
                    WriteErrorLog(GetLastError);
                }
            }
            else
            {
                GetLastError = "Save file " + strConfigFilePath + " failed.";
                WriteErrorLog(GetLastError);
            }
            return returnResult;
        }
        /// <summary>
        /// Serialize the object to file system.
        /// </summary>
        /// <param name="formatter">The IFormatter instance.</param>
        /// <param name="stream">the stream.</param>
        /// <returns>Serialize successful return true, otherwise return false.</returns>
        public bool Serialize(IFormatter formatter, Stream stream)
        {
            // The static flag is switched off while writing so DefaultWDMChannelRelationName
            // yields the stored user name instead of the first factory name; finally restores it
            // even when serialization throws.
            bool saveDefaultWDMConfigFactoryForSerialize = CTG_CytometerParameterConfiguration.UseFactoryConfigAsDefault;
            try
            {
                CTG_CytometerParameterConfiguration.UseFactoryConfigAsDefault = false;
                int objectVersion = 1;
                // The stream holds the version number 1, the default mapping name, the
                // fluorescence list and the filter list; Deserialize reads the same four items in
                // this order, so a layout change needs a matching Deserialize case.
                formatter.Serialize(stream, objectVersion);

                formatter.Serialize(stream, DefaultWDMChannelRelationName);
                formatter.Serialize(stream, FluorescenceManage.ListData);
                formatter.Serialize(stream, FilterManage.ListData);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                CTG_CytometerParameterConfiguration.UseFactoryConfigAsDefault = saveDefaultWDMConfigFactoryForSerialize;
            }
            return true;
        }
        /// <summary>
        /// Deserialize the object from file system.
        /// </summary>
        /// <param name="formatter">The IFormatter instance.</param>
        /// <param name="stream">the stream.</param>
        /// <returns>Deserialize successful return true, otherwise return false.</returns>
        public bool Deserialize(IFormatter formatter, Stream stream)
        {
            // Only version 1 is understood. Any other value throws SerializationException with the
            // exact message "Unreadable data version.", which the readers and loaders compare
            // ordinally to tell a version error from a data error.
            int objectVersion = 0;
            objectVersion = (int)formatter.Deserialize(stream);
            switch (objectVersion)
            {
                case 1:
                    {
                        // Goes through the property setter, so the name lands in the stored field
                        // whatever UseFactoryConfigAsDefault says.
                        DefaultWDMChannelRelationName = (String)formatter.Deserialize(stream);

                        FluorescenceManage.ListData = (List<CTG_Fluorescence>)formatter.Deserialize(stream);
                        FilterManage.ListData = (List<CTG_Filter>)formatter.Deserialize(stream);
                        break;
                    }
                default:
                    {
                        throw new SerializationException("Unreadable data version.");
                    }
            }
            return true;
        }
        /// <summary>
        /// Get the CTG_WDMChannelReleation corresponding to  channel name in current CTG_WDMChannelRelationManage.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public CTG_WDMChannelReleation FindWDMChannelReleationByChannelName(string name)
        {
            // Reading the property may load the default mapping and always rebinds it to hardware;
            // null means no default mapping could be loaded.
            var relationManage = this.DefaultWDMChannelRelationManage;
            if (relationManage != null)
            {
                return relationManage.FindWDMChannelReleationByChannelName(name);
            }
            return null;
        }
        /// <summary>
        /// Get the WDMID and filter corresponding to  channel name in current CTG_WDMChannelRelationManage.
        /// </summary>
        /// <param name="channelName"></param>
        /// <param name="wdmID"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public bool GetWDMIDAndFilterByChannelName(string channelName, ref EnumWDM_ID wdmID, ref string filter)
        {
            var result = false;
            // Outputs are reset before the lookup, so on false the caller gets NullWDM and an
            // empty filter instead of its old values.
            wdmID = EnumWDM_ID.NullWDM;
            filter = string.Empty;
            var wdmChannelReleation = this.FindWDMChannelReleationByChannelName(channelName);
            if (wdmChannelReleation != null)
            {
                wdmID = wdmChannelReleation.WDM_ID;
                filter = wdmChannelReleation.Filter;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns true whenever the channel has a relation, even when the dictionary has no entry
        /// for its WDM ID, in which case wdmName is empty. On false, filter has already been reset
        /// to empty but wdmName keeps the caller's value.
        /// </summary>
        public bool GetWDMNameAndFilterByChannelName(string channelName, Dictionary<EnumWDM_ID, CTG_WDM> dicWDMIDToWDMName, ref string wdmName, ref string filter)
        {
            EnumWDM_ID wdmID = EnumWDM_ID.NullWDM;
            if (this.GetWDMIDAndFilterByChannelName(channelName, ref wdmID, ref filter))
            {
                if (dicWDMIDToWDMName.ContainsKey(wdmID))
                {
                    wdmName = dicWDMIDToWDMName[wdmID].Name;
                }
                else
                {
                    wdmName = string.Empty;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Contruct default data for test.
        /// </summary>
        public void ContructDefaultDataForTest()
        {
            // Appends nine fluorescences and five filters to the current lists without clearing
            // them, so a second call duplicates every entry.
            var fluorescence1 = new CTG_Fluorescence();
            fluorescence1.Name = "FITC";
            fluorescence1.WaveLength = 525;
            this.FluorescenceManage.ListData.Add(fluorescence1);

            var fluorescence2 = new CTG_Fluorescence();
            fluorescence2.Name = "PerCP";
            fluorescence2.WaveLength = 680;
            this.FluorescenceManage.ListData.Add(fluorescence2);

            var fluorescence3 = new CTG_Fluorescence();
            fluorescence3.Name = "PE";
            fluorescence3.WaveLength = 585;
            this.FluorescenceManage.ListData.Add(fluorescence3);

            var fluorescence4 = new CTG_Fluorescence();
            fluorescence4.Name = "PE-Cy7";
            fluorescence4.WaveLength = 780;
            this.FluorescenceManage.ListData.Add(fluorescence4);

            var fluorescence5 = new CTG_Fluorescence();
            fluorescence5.Name = "APC-CY7";
            fluorescence5.WaveLength = 780;
            this.FluorescenceManage.ListData.Add(fluorescence5);

            var fluorescence6 = new CTG_Fluorescence();
            fluorescence6.Name = "APC";
            fluorescence6.WaveLength = 660;
            this.FluorescenceManage.ListData.Add(fluorescence6);

            var fluorescence7 = new CTG_Fluorescence();
            fluorescence7.Name = "V525";
            fluorescence7.WaveLength = 525;
            this.FluorescenceManage.ListData.Add(fluorescence7);

            var fluorescence8 = new CTG_Fluorescence();
            fluorescence8.Name = "V450";
            fluorescence8.WaveLength = 450;
            this.FluorescenceManage.ListData.Add(fluorescence8);

            var fluorescence9 = new CTG_Fluorescence();
            fluorescence9.Name = "SPARE";
            fluorescence9.WaveLength = 610;
            this.FluorescenceManage.ListData.Add(fluorescence9);


            var filter1 = new CTG_Filter();
            filter1.WaveLength = 480;
            filter1.PassValue = 20;
            this.FilterManage.ListData.Add(filter1);

            var filter2 = new CTG_Filter();
            filter2.WaveLength = 780;
            filter2.PassValue = 20;
            this.FilterManage.ListData.Add(filter2);

            var filter3 = new CTG_Filter();
            filter3.WaveLength = 580;
            filter3.PassValue = 20;
            this.FilterManage.ListData.Add(filter3);

            var filter4 = new CTG_Filter();
            filter4.WaveLength = 525;
            filter4.PassValue = 20;
            this.FilterManage.ListData.Add(filter4);

            var filter5 = new CTG_Filter();
            filter5.WaveLength = 660;
            filter5.PassValue = 20;
            this.FilterManage.ListData.Add(filter5);


        }

        /// <summary>
        /// Does nothing when the source is missing; a read-only target is made writable first
        /// because File.Copy with overwrite fails on a read-only destination.
        /// </summary>
        private void CopyFile(string srcFileName, string tarFileName)
        {
            if (File.Exists(srcFileName))
            {
                if (File.Exists(tarFileName))
                {
                    FileInfo fileInfo = new FileInfo(tarFileName);
                    if (fileInfo.IsReadOnly)
                    {
                        fileInfo.IsReadOnly = false;
                    }
                }
                File.Copy(srcFileName, tarFileName, true);
            }
        }

        /// <summary>
        /// Logs only when error logging is enabled; it records failures that are reported but do
        /// not stop loading or saving.
        /// </summary>
        private void WriteErrorLog(string strMessage)
        {
            if (m_log.IsErrorEnabled)
            {
                m_log.Error(strMessage);
            }
        }
        /// <summary>
        /// Check wether current object equals the given CTG_CytometerParameterConfiguration.
        /// </summary>
        /// <param name="cytParameterConfig">The CTG_CytometerParameterConfiguration.</param>
        /// <returns>If the same return true, otherwise return false.</returns>
        public bool IsEqual(CTG_CytometerParameterConfiguration cytParameterConfig)
        {
            // Both names are read through the getter, so both sides follow the current
            // UseFactoryConfigAsDefault setting; string inequality here is ordinal and
            // case-sensitive, and each manager then compares its own list.
            if (this.DefaultWDMChannelRelationName != cytParameterConfig.DefaultWDMChannelRelationName)
            {
                return false;
            }
            if (!this.FluorescenceManage.IsEqual(cytParameterConfig.FluorescenceManage))
            {
                return false;
            }
            if (!this.FilterManage.IsEqual(cytParameterConfig.FilterManage))
            {
                return false;
            }
            return true;
        }

        public void SaveRecommendedGainInfos(List<string> listChannelNames, List<int> listGains)
        {
            // The current default mapping is written to disk before the gains are applied to it in
            // memory. The next line expects CytometerInfo_Adaptor and its HardWareSetup to be set.
            this.SaveCurrentWDMMappingData();
            var dictWDMIDToWDM = this.CytometerInfo_Adaptor.HardWareSetup.GetWDMIDMapToWDM();
            this.DefaultWDMChannelRelationManage.SaveRecommendedGainInfos(listChannelNames, listGains, dictWDMIDToWDM);
        }

        public bool GetRecommendedGain(string channelName, ref int gain)
        {
            // The WDM map is fetched before the null check, so the adaptor and its hardware setup
            // must be set even when there is no default mapping. False means no default mapping;
            // otherwise the mapping's own result is returned.
            var dictWDMIDToWDM = this.CytometerInfo_Adaptor.HardWareSetup.GetWDMIDMapToWDM();
            var relationManage = this.DefaultWDMChannelRelationManage;
            if (relationManage == null)
            {
                return false;
            }
            return relationManage.GetRecommendedGain(channelName, ref gain, dictWDMIDToWDM);
        }
    }
}
