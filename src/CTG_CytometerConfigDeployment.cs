/*
 * Holds the static file and folder paths for the instrument's configuration and builds them once,
 * when the class is first used. The static constructor takes the folder of the running executable
 * and puts ConfigFilesFolder under it in Config. It then fills the derived paths through
 * InitDeploymentPaths and sets the QC gain and LJ chart names. PrepareFolders creates the folders,
 * and the helper methods combine folder paths with configuration names. UseTempCytometerConfigFile
 * and DeleteTempCytometerConfigFile switch to and clean up a temporary set of cytometer config
 * files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace BelriZa
{

    public class CTG_CytometerConfigDeploymentSetting
    {
        public static bool NeedCreateDirectory { get; set; }
        
        static CTG_CytometerConfigDeploymentSetting()
        {
            // NeedCreateDirectory is true when the class is first accessed.
            NeedCreateDirectory = true;            
        }
    }

    public class CTG_CytometerConfigDeployment
    {
        /// <summary>
        /// Configuration names treated as ultimate WDM configurations. The static constructor adds
        /// only "Default-Configuration".
        /// </summary>
        private static List<string> m_ListUltimateWDMConfigName;
        
        public static Action<Exception> PrepareFolderFailed { get; set; }

        public static string ConfigFilesFolder { get; set; }


        public static string CytometerConfigFilePath { get; set; }

        public static string CytometerConfigFilePathBackup { get; set; }

        public static string CytometerConfigFilePathcrc { get; set; }


        public static string CytExpertConfigFilePath { get; set; }

        public static string CytExpertConfigFilePathBackup { get; set; }

        public static string CytExpertConfigFilePathcrc { get; set; }


        public static string WDMConfigFolderPath { get; set; }

        public static string WDMConfigFileName { get; set; }

        public static string WDMConfigFileNameBackup { get; set; }

        public static string WDMConfigFileNamecrc { get; set; }


        public static string LastParameterName { get; set; }

        public static string DefaultParameterName { get; set; }

        public static string RecommendedParameterName { get; set; }

        public static string LastParameterFileName { get; set; }

        public static string DefaultParameterFileName { get; set; }

        public static string RecommendedParameterFileName { get; set; }

        public static string CompensationConfigFileName { get; set; }
        public static string CompensationConfigFileNameBackup { get; set; }

        #region AcqSetting
        public static string AcqSettingConfigFolderName { get; set; }
        public static string AcqSettingConfigFolderPath { get; set; }
        public static string AcqSettingConfigFileExtension { get; set; }

        public static string AcqSettingCatalogIndexFileName { get; set; }
        public static string AcqSettingCatalogIndexFilePath { get; set; }

        public static string DefaultGainConfigFileName { get; set; }

        public static string DefaultGainConfigFilePath { get; set; }
        #endregion

        #region AreaHeightRatio for negative channels
        public static string AreaHeightRatioCfgFileName { get; set; }

        public static string AreaHeightRatioCfgFilePath { get; set; }

        #endregion


        #region QC Gains
        public static string QCGainCfgFileName { get; set; }
        #endregion

        #region CytExpert Configuration Set 
        public static List<string> ListUltimateWDMConfigName
        {
            get { return m_ListUltimateWDMConfigName; }
            // Assignments through this property are ignored; the list can change only through the
            // instance it returns.
            set { }
        }
        #endregion

        #region LJ Chart Settings
        public static string LJSettingFolderName { get; set; }

        public static string LJSettingFolderPath { get; set; }
        #endregion
        
        public static string GetQCGainCfgFilePath(string configName)
        {
            // Example: configName "A" gives ConfigFilesFolder + "WDM Mapping\A\RecommendGain.rg".
            // configName is used exactly as given, so a trailing backslash in it would appear
            // doubled.
            return WDMConfigFolderPath + configName + @"\" + QCGainCfgFileName;
        }

        public static string GetLJSettingFilePath(string configName)
        {
            // LJ settings sit beside the executable, not under Config: configName "A" gives the
            // executable's folder + "\LJChartsLayout\A.ST".
            return LJSettingFolderPath + configName + ".ST";
        }

        public static bool IsUltimateWDMConfigName(string name)
        {
            // Compared ordinally and ignoring case, so "default-configuration" matches.
            foreach (string item in ListUltimateWDMConfigName)
            {
                if (string.Equals(item, name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        static CTG_CytometerConfigDeployment()
        {
            m_ListUltimateWDMConfigName = new List<string>();
            // Example: a program in C:\App gives module_dir C:\App and ConfigFilesFolder
            // C:\App\Config\.
            string module_dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
            ConfigFilesFolder = module_dir + @"\" + "Config" + @"\";     

            // Must run after ConfigFilesFolder is set, because every path it builds starts with
            // that folder. If ConfigFilesFolder changes later, InitDeploymentPaths has to be
            // called again.
            InitDeploymentPaths();

            m_ListUltimateWDMConfigName = new List<string>();
            m_ListUltimateWDMConfigName.Clear();
            m_ListUltimateWDMConfigName.Add("Default-Configuration");

            QCGainCfgFileName = "RecommendGain.rg";
            LJSettingFolderName = "LJChartsLayout\\";
            LJSettingFolderPath = module_dir + @"\" + LJSettingFolderName;
        }

        public static void PrepareFolders()
        {
            try
            {
                // Creates the Config, WDM Mapping, Acq Setting and LJ chart folders and leaves
                // existing folders as they are. The first failure ends the sequence and is passed
                // to PrepareFolderFailed.
                if (!Directory.Exists(ConfigFilesFolder))
                {
                    Directory.CreateDirectory(ConfigFilesFolder);
                }
                if (!Directory.Exists(WDMConfigFolderPath))
                {
                    Directory.CreateDirectory(WDMConfigFolderPath);
                }
                if (!Directory.Exists(AcqSettingConfigFolderPath))
                {
                    Directory.CreateDirectory(AcqSettingConfigFolderPath);
                }

                if (!Directory.Exists(LJSettingFolderPath))
                {
                    Directory.CreateDirectory(LJSettingFolderPath);
                }
            }
            catch (Exception ex)
            {
                PrepareFolderFailed(ex);
            }
        }

        public static void InitDeploymentPaths()
        {
            // Calling this also restores the non-temporary cytometer config paths, because
            // UseTempCytometerConfigFile rewrites these three.
            CytometerConfigFilePath = ConfigFilesFolder + "CTG_CytometerConfig.cfg";
            CytometerConfigFilePathBackup = ConfigFilesFolder + "CTG_CytometerConfig.bak";
            CytometerConfigFilePathcrc = ConfigFilesFolder + "CTG_CytometerConfig.crc";
            CytExpertConfigFilePath = ConfigFilesFolder + @"CytExpert_CytometerConfig.cfg";
            CytExpertConfigFilePathBackup = ConfigFilesFolder + @"CytExpert_CytometerConfig.bak";
            CytExpertConfigFilePathcrc = ConfigFilesFolder + @"CytExpert_CytometerConfig.crc";


            WDMConfigFolderPath = ConfigFilesFolder + @"WDM Mapping\";
            // These WDM names carry no folder; callers combine them with WDMConfigFolderPath.
            WDMConfigFileName = "CytExpert_WDMMapping.cfg";
            WDMConfigFileNameBackup = "CytExpert_WDMMapping.bak";
            WDMConfigFileNamecrc = "CytExpert_WDMMapping.crc";

            CompensationConfigFileName = "CompensationData.cfg";
            CompensationConfigFileNameBackup = "CompensationData.bak";

            //AcqSettings
            AcqSettingConfigFolderName = @"Acq Setting";
            AcqSettingConfigFolderPath = ConfigFilesFolder + AcqSettingConfigFolderName + "\\";
            AcqSettingConfigFileExtension = ".acq";

            AcqSettingCatalogIndexFileName = "AcqSettingindex.idx";
            AcqSettingCatalogIndexFilePath = AcqSettingConfigFolderPath + AcqSettingCatalogIndexFileName;

            // Gives "Default Setting.acq" inside the Acq Setting folder.
            DefaultGainConfigFileName = @"Default Setting" + AcqSettingConfigFileExtension;
            DefaultGainConfigFilePath = AcqSettingConfigFolderPath + DefaultGainConfigFileName;

            //AreaHeightRatio
            AreaHeightRatioCfgFileName = @"AreaHeightRatio.cfg";
            AreaHeightRatioCfgFilePath = ConfigFilesFolder + AreaHeightRatioCfgFileName;
        }

        /// <summary>
        /// 在临时文件创建成功与否时皆必须呼叫DeleteTempCytometerConfigFile加以删除、清理该文件
        /// </summary>
        public static bool UseTempCytometerConfigFile { 
            set
            {
                // Only the three cytometer config paths switch; the CytExpert, WDM and all other
                // paths stay unchanged.
                if(value)
                {
                    CytometerConfigFilePath = ConfigFilesFolder + "CTG_CytometerConfig_tmp.cfg";
                    CytometerConfigFilePathBackup = ConfigFilesFolder + "CTG_CytometerConfig_tmp.bak";
                    CytometerConfigFilePathcrc = ConfigFilesFolder + "CTG_CytometerConfig_tmp.crc";
                    return;
                }
                CytometerConfigFilePath = ConfigFilesFolder + "CTG_CytometerConfig.cfg";
                CytometerConfigFilePathBackup = ConfigFilesFolder + "CTG_CytometerConfig.bak";
                CytometerConfigFilePathcrc = ConfigFilesFolder + "CTG_CytometerConfig.crc";
            }
        }

        public static bool DeleteTempCytometerConfigFile()
        {
            // Each file is deleted in its own try, so one failure does not stop the others. A
            // missing file alone does not count as a failure. The paths are not switched back
            // here; that needs UseTempCytometerConfigFile set to false.
            bool result = true;           
            try 
            {
                string fileName = ConfigFilesFolder + "CTG_CytometerConfig_tmp.cfg";
                File.Delete(fileName);
            }catch(Exception)
            { 
                result = false; 
            }

            try
            {
                string backupFileName = ConfigFilesFolder + "CTG_CytometerConfig_tmp.bak";
                File.Delete(backupFileName);
            }
            catch (Exception)
            {
                result = false; 
            }

            try
            {
                string crcFileName = ConfigFilesFolder + "CTG_CytometerConfig_tmp.crc";
                File.Delete(crcFileName);
            }
            catch (Exception)
            {
                result = false; 
            }
            return result;

        }
    }
}
