/*
 * Loads and saves the cytometer's device configuration as one binary-serialized file, kept
 * alongside a checksum file and a backup copy. LoadConfigFile checks the main file's checksum and
 * reads it. If the check or the read fails, it falls back to the backup and restores the main file
 * from it. If that also fails, it can build and save a default configuration. SaveConfigFile
 * writes the file, reads it back into a fresh instance and compares the two. Only then does it
 * refresh the checksum and the backup. The same file also carries the small helper types defined
 * here: a version triple, the laser, sampler, WDM and WDM-channel lists, and the universal loader
 * settings. Each of these helpers supplies its own equality check or serialization.
 */
using CMN_Checker;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BelriZa.HardWare
{
    /// <summary>
    /// CTG细胞分析仪设备配置信息。
    /// </summary>
    public class CTG_CytometerDeviceConfiguration
    {
        /// <summary>
        /// One logger for the class, named after the declaring type; ReadConfigFile and
        /// WriteErrorLog write to it.
        /// </summary>
        private static ILog m_log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private CTG_CollectBoardManage m_CollectBoardManage = new CTG_CollectBoardManage();
        /// <summary>
        /// Static, so it affects every instance. When both the main and backup files fail to load,
        /// this decides whether defaults are built and written to disk.
        /// </summary>
        public static bool NeedCreateDefaultConfiguration { get; set; } = true;
        private CTG_CytometerDeviceConfigurationVersion m_version;
        private CTG_ControlBoard m_ControlBoard = new CTG_ControlBoard();
        /// <summary>
        /// Set only by SaveConfigFile; LoadConfigFile reports its problems through the log and
        /// IsLoadSuccessed instead.
        /// </summary>
        private string m_GetLastError = string.Empty;
        private CTG_UniversalLoader m_universalLoader = new CTG_UniversalLoader();
        public CTG_CytometerDeviceConfigurationVersion Version
        {
            get
            {
                return m_version;
            }
        }

        public CTG_UniversalLoader UniversalLoader
        {
            get { return m_universalLoader; }
            set { m_universalLoader = value; }
        }

        public string GetLastError
        {
            get { return m_GetLastError; }
            set { m_GetLastError = value; }
        }

        /// <summary>
        /// 加载数据配置文件是否成功，需要通过此标志判断，调用GetLastError获得错误原因，成功时为true，默认为false。
        /// </summary>
        public bool IsLoadSuccessed { get; set; }

        /// <summary>
        /// 获取采集板配置信息
        /// </summary>
        public CTG_CollectBoardManage CollectBoardManage
        {
            get
            {
                return m_CollectBoardManage;
            }
        }

        public CTG_ControlBoard ControlBoard
        {
            get
            {
                return m_ControlBoard;
            }
        }

        /// <summary>
        /// Starts with a default version object and IsLoadSuccessed false, so a configuration that
        /// was never loaded reads as not loaded.
        /// </summary>
        public CTG_CytometerDeviceConfiguration()
        {
            IsLoadSuccessed = false;
            m_version = new CTG_CytometerDeviceConfigurationVersion();
        }

        /// <summary>
        /// 获取对应WDM的激光ID。
        /// </summary>
        /// <param name="id">WDM的ID</param>
        /// <returns>当没有对应WDM时，或设置为不使用WDM，返回-1；正常则返回激光ID</returns>
        public EnumLaser_ID WDMIDToLaserID(EnumWDM_ID id)
        {
            // The list is scanned in order, and the first matching WDM decides the result.
            List<CTG_WDM> listWDM = m_ControlBoard.GetListWDMs();
            foreach (CTG_WDM singleWDM in listWDM)
            {
                // A WDM that has Use off is skipped, even when its ID matches.
                if (singleWDM.Use && singleWDM.ID == id)//适配通道监测类型及未知类型的显示
                {
                    return singleWDM.Laser;
                }
                else if (singleWDM.Use && id == EnumWDM_ID.NullWDM && singleWDM.ReferenceFSC == true) //专门为获取参考FSC的LaserID做的适配
                {
                    return singleWDM.Laser;
                }
            }

            return EnumLaser_ID.NullLaser;
        }

        /// <summary>
        /// 获取0101型仪器激光WDM ID。
        /// </summary>
        /// <param name="id">激光ID</param>
        /// <returns>当没有对应WDM时，或设置为不使用WDM，返回-1；正常则返回WDM ID</returns>
        public EnumWDM_ID LaserIDToWDMID(EnumLaser_ID id)
        {
            // This is the reverse of WDMIDToLaserID. The first used WDM on the given laser wins,
            // and it has no ReferenceFSC special case.
            List<CTG_WDM> listWDM = m_ControlBoard.GetListWDMs();
            foreach (CTG_WDM singleWDM in listWDM)
            {
                if (singleWDM.Use && singleWDM.Laser == id)
                {
                    return singleWDM.ID;
                }
            }

            return EnumWDM_ID.NullWDM;
        }

        /// <summary>
        /// 获取所有WDM的ID映射的字典表。
        /// </summary>
        /// <returns></returns>
        public Dictionary<EnumWDM_ID, CTG_WDM> GetWDMIDMapToWDM()
        {
            // Unused WDMs are included too. If two WDMs share an ID, the later one in the list
            // overwrites the earlier entry.
            Dictionary<EnumWDM_ID, CTG_WDM> returedItem = new Dictionary<EnumWDM_ID, CTG_WDM>();
            List<CTG_WDM> listWDM = m_ControlBoard.GetListWDMs();
            foreach (CTG_WDM singleWDM in listWDM)
            {
                returedItem[singleWDM.ID] = singleWDM;
            }

            return returedItem;
        }

        /// <summary>
        /// 加载配置文件
        /// </summary>
        public void LoadConfigFile()
        {
            /***************************************************************
             *  采用主备配置文件：原文件和副本文件备份格式： 原文件名.backup
             * 
             * 校验主配置文件，校验码错误，采用备份配置文件：
             *     备份有效，使用备份配置文件，
             *     备份配置文件错误或不存在，则使用默认配置
             *     
             * *************************************************************/

            IFileChecker fileChecker = CheckerFactory.CreateFileChecker();
            // Set to true up front and cleared only when both the main and backup files are
            // unusable. A restore whose checksum save fails still counts as loaded.
            IsLoadSuccessed = true;

            // A failed checksum check sends control straight to the backup, without trying to read
            // the main file.
            bool LoadSuccess = fileChecker.ConfigFileIsValid(CTG_CytometerConfigDeployment.CytometerConfigFilePath, CTG_CytometerConfigDeployment.CytometerConfigFilePathcrc);
            if (LoadSuccess)
            {
                // The read can still fail after the checksum passes, for example on an unknown
                // data version, so the backup path is repeated here.
                LoadSuccess = ReadConfigFile(CTG_CytometerConfigDeployment.CytometerConfigFilePath);
                if (!LoadSuccess)
                {
                    //加载失败，文件无效，从备份恢复文件
                    LoadSuccess = ReadConfigFile(CTG_CytometerConfigDeployment.CytometerConfigFilePathBackup);
                    if (LoadSuccess)
                    {
                        //文件有效，
                        //拷贝文件到主文件
                        CopyFile(CTG_CytometerConfigDeployment.CytometerConfigFilePathBackup, CTG_CytometerConfigDeployment.CytometerConfigFilePath);
                        //并更新校验码文件
                        LoadSuccess = fileChecker.SaveCRCFile(CTG_CytometerConfigDeployment.CytometerConfigFilePath, CTG_CytometerConfigDeployment.CytometerConfigFilePathcrc);
                        if (!LoadSuccess)
                        {
                            WriteErrorLog("Save file " + CTG_CytometerConfigDeployment.CytometerConfigFilePathcrc + " failed when loading configuration.");
                        }
                    }
                    else
                    {
                        IsLoadSuccessed = false;
                        if (NeedCreateDefaultConfiguration)
                        {
                            // The control board defaults and the collect board defaults are both
                            // built before SaveConfigFile, so the saved file, its checksum and the
                            // backup all describe the defaults.
                            ControlBoard.CunstructDefaultDataInfos();
                            CollectBoardManage.ConstructDefaultDatas();
                            SaveConfigFile();
                        }
                        //加载失败，文件无效，从默认配置生成新文件
                        WriteErrorLog("Load file " + CTG_CytometerConfigDeployment.CytometerConfigFilePathBackup + " failed.");
                    }
                }
            }
            else
            {
                //校验失败，文件无效，从备份恢复文件
                LoadSuccess = ReadConfigFile(CTG_CytometerConfigDeployment.CytometerConfigFilePathBackup);
                // The same restore sequence as above: read the backup, copy it over the main file,
                // then rebuild the checksum from the restored main file.
                if (LoadSuccess)
                {
                    //文件有效，
                    //拷贝文件到主文件
                    CopyFile(CTG_CytometerConfigDeployment.CytometerConfigFilePathBackup, CTG_CytometerConfigDeployment.CytometerConfigFilePath);
                    //并更新校验码文件
                    LoadSuccess = fileChecker.SaveCRCFile(CTG_CytometerConfigDeployment.CytometerConfigFilePath, CTG_CytometerConfigDeployment.CytometerConfigFilePathcrc);
                    if (!LoadSuccess)
                    {
                        WriteErrorLog("Save file " + CTG_CytometerConfigDeployment.CytometerConfigFilePathcrc + " failed when loading configuration.");
                    }
                }
                else
                {
                    // The error is logged even when defaults were written, because it records that
                    // the backup could not be read.
                    IsLoadSuccessed = false;
                    if (NeedCreateDefaultConfiguration)
                    {
                        ControlBoard.CunstructDefaultDataInfos();
                        CollectBoardManage.ConstructDefaultDatas();
                        SaveConfigFile();
                    }
                    //加载失败，文件无效，从默认配置生成新文件
                    WriteErrorLog("Load file " + CTG_CytometerConfigDeployment.CytometerConfigFilePathBackup + " failed.");
                }                
            }  
        }

        /// <summary>
        /// Returns false when the file does not exist or any exception occurs, including an unknown
        /// version thrown by Deserialize. Exceptions are logged as fatal rather than rethrown.
        /// </summary>
        private bool ReadConfigFile(string fileName)
        {
            bool re = false;

            if (File.Exists(fileName))
            {
                // Clears attributes such as read-only before the file is opened.
                File.SetAttributes(fileName, System.IO.FileAttributes.Normal);
                //创作读取对象  
                try
                {
                    using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read))
                    {
                        //创建格式序列化对象
                        IFormatter formatter = new BinaryFormatter();
                        //读取信道配置信息
                        re = Deserialize(formatter, stream);
                        //关闭流
                        stream.Close();
                    }                    
                } catch(Exception e)
                {
                    if (m_log.IsFatalEnabled) m_log.Fatal(e);
                }
                
            }

            return re;
        }

        public bool SaveConfigFile()
        {
            // Makes sure the target folders exist before the file is created.
            CTG_CytometerConfigDeployment.PrepareFolders();

            bool re = true;
            if (File.Exists(CTG_CytometerConfigDeployment.CytometerConfigFilePath))
            {
                File.SetAttributes(CTG_CytometerConfigDeployment.CytometerConfigFilePath, System.IO.FileAttributes.Normal);
            }
            try
            {
                // FileMode.Create truncates any existing file, so a failed write leaves the main
                // file damaged. The backup is only refreshed after a successful check further
                // down, so it stays usable.
                using (FileStream stream = File.Open(CTG_CytometerConfigDeployment.CytometerConfigFilePath, FileMode.Create, FileAccess.Write))
                {
                    //创建格式序列化对象
                    IFormatter formatter = new BinaryFormatter();
                    //写配置信息
                    re = Serialize(formatter, stream);
                    //关闭流
                    stream.Close();
                }
            }
            catch (Exception)
            {
                re = false;
                GetLastError = "Cannot open file " + CTG_CytometerConfigDeployment.CytometerConfigFilePath + ".";
                WriteErrorLog(GetLastError);
            }
            if (re)
            {
                //读取刚才存储的配置，检查是否存储正确
                // 读不然已存储正确的信息，很可能是保存到错误路径或文件名
                CTG_CytometerDeviceConfiguration ConfigCheck = new CTG_CytometerDeviceConfiguration();
                re = ConfigCheck.ReadConfigFile(CTG_CytometerConfigDeployment.CytometerConfigFilePath);
                if (re)
                {
                    //比较内存中配置和文件存储的信息，检查比较
                    //由于二进制序列化和反序列化，再多次序列化时，所混合的类型序列化不是100%序列化和反反序列化
                    //的一致性，即有少量字节可能不一致
                    re = IsEqual(ConfigCheck);
                    if(re)
                    {
                        //比较内存中配置和文件存储的信息一致，则保存校验码和备份文件
                        // 保存校验码
                        IFileChecker fileChecker = CheckerFactory.CreateFileChecker();
                        // The checksum is computed from the file just written, so a later
                        // LoadConfigFile will accept it.
                        re = fileChecker.SaveCRCFile(CTG_CytometerConfigDeployment.CytometerConfigFilePath, CTG_CytometerConfigDeployment.CytometerConfigFilePathcrc);
                        if (!re)
                        {
                            GetLastError = "Save file " + CTG_CytometerConfigDeployment.CytometerConfigFilePathcrc + " failed.";
                            WriteErrorLog(GetLastError);
                        }
                        //保存备份文件
                        CopyFile(CTG_CytometerConfigDeployment.CytometerConfigFilePath, CTG_CytometerConfigDeployment.CytometerConfigFilePathBackup);
                    }
                    else
                    {
                        GetLastError = "Check file " + CTG_CytometerConfigDeployment.CytometerConfigFilePath + " failed.";
                        WriteErrorLog(GetLastError);

                    }                        
                }
                else
                {
                    GetLastError = "Check file " + CTG_CytometerConfigDeployment.CytometerConfigFilePath + " failed.";
                    WriteErrorLog(GetLastError);
                }
            }
            else
            {
                GetLastError = "Save file " + CTG_CytometerConfigDeployment.CytometerConfigFilePath + " failed.";
                WriteErrorLog(GetLastError);
            }
           
            return re;
        }

        /// <summary>
        /// The write order is fixed: the format number 3, the version object, then the collect
        /// board, control board and universal loader sections. Deserialize must read them back in
        /// exactly this order.
        /// </summary>
        public bool Serialize(IFormatter formatter, Stream stream)
        {
            try
            {
                int version = 3;
                formatter.Serialize(stream, version);
                formatter.Serialize(stream, m_version);
                
                m_CollectBoardManage.Serialize(formatter, stream);
                m_ControlBoard.Serialize(formatter, stream);
                m_universalLoader.Serialize(formatter, stream);

            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every readable format starts with an int. Any exception from the formatter or from the
        /// sections propagates to the caller.
        /// </summary>
        public bool Deserialize(IFormatter formatter, Stream stream)
        {
#pragma warning disable 168,219
            long start = stream.Position;
#pragma warning restore
            int version = 0;
            version = (int)formatter.Deserialize(stream);
            switch(version)
            {
                case 1:
                    {
                        // Format 1 has no stored version object, so a default one is created. The
                        // universal loader keeps whatever state it already had.
                        m_version = new CTG_CytometerDeviceConfigurationVersion();
                        m_CollectBoardManage.Deserialize(formatter, stream);
                        m_ControlBoard.Deserialize(formatter, stream);
                        break;
                    }
                case 2:
                    {
                        // Format 2 adds the version object but still has no universal loader
                        // section.
                        m_version = (CTG_CytometerDeviceConfigurationVersion)formatter.Deserialize(stream);
                        m_CollectBoardManage.Deserialize(formatter, stream);
                        m_ControlBoard.Deserialize(formatter, stream);
                        break;
                    }
                case 3:
                    {
                        m_version = (CTG_CytometerDeviceConfigurationVersion)formatter.Deserialize(stream);
                        m_CollectBoardManage.Deserialize(formatter, stream);
                        m_ControlBoard.Deserialize(formatter, stream);
                        m_universalLoader.Deserialize(formatter, stream);
                        break;
                    }
                default:
                    // ReadConfigFile catches this and reports a failed load, which makes
                    // LoadConfigFile fall back to the backup.
                    throw new SerializationException("Unreadable data version.");
            }

            return true;
        }

        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <param name="srcFileName"></param>
        /// <param name="tarFileName"></param>
        private void CopyFile(string srcFileName, string tarFileName)
        {
            // Nothing happens if the source file is missing, and the caller is not told.
            if (File.Exists(srcFileName))
            {
                if (File.Exists(tarFileName))
                {
                    FileInfo fileInfo = new FileInfo(tarFileName);
                    // A read-only target would make File.Copy fail when overwriting, so the flag
                    // is cleared first.
                    if (fileInfo.IsReadOnly)
                    {
                        fileInfo.IsReadOnly = false;
                    }
                }
                File.Copy(srcFileName, tarFileName, true);
            }
        }

        private void WriteErrorLog(string strMessage)
        {
            if (m_log.IsErrorEnabled) m_log.Error(strMessage);
        }

        /// <summary>
        /// 与另外一个CTG_CytometerDeviceConfiguration比较，相等返回true；否则，返回false.
        /// </summary>
        /// <param name="cytDeviceConfig"></param>
        /// <returns></returns>
        public bool IsEqual(CTG_CytometerDeviceConfiguration cytDeviceConfig)
        {
            // Returns false if either board section differs.
            if (!m_CollectBoardManage.IsEqual(cytDeviceConfig.m_CollectBoardManage) ||
                !m_ControlBoard.IsEqual(cytDeviceConfig.m_ControlBoard)
                )
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// CTG细胞分析仪设备配置版本信息
    /// </summary>
    [Serializable]
    public class CTG_CytometerDeviceConfigurationVersion
    {
        /// <summary>
        /// 软件配置数据A域，最大只支持值3codeUnit
        /// </summary>
        public uint VersionFieldA { get; set; }

        /// <summary>
        /// 软件配置数据B域，最大只支持值3codeUnit
        /// </summary>
        public uint VersionFieldB { get; set; }

        /// <summary>
        /// 软件配置数据，最大只支持值3codeUnit
        /// </summary>
        public uint VersionData { get; set; }

        public override string ToString()
        {
            // Each field is padded to at least three digits: A=1, B=2, Data=15 gives
            // "001.002.015". A value above 999 prints in full, with more digits.
            return string.Format("{0:000}.{1:000}.{2:000}", VersionFieldA, VersionFieldB, VersionData);
        }

        /// <summary>
        /// Two versions are equal when all three fields match. A null or an object of another type
        /// returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            CTG_CytometerDeviceConfigurationVersion item = obj as CTG_CytometerDeviceConfigurationVersion;
            if (item == null)
            {
                return false;
            }
            return VersionFieldA == item.VersionFieldA &&
                VersionFieldB == item.VersionFieldB &&
                VersionData == item.VersionData;
        }
    }

    /// <summary>
    /// 激光器管理
    /// </summary>
    public class CTG_LaserManage
    {
        /// <summary>
        /// 激光器配置类型
        /// </summary>
        public EnumLaser_DeploymentType DeploymentType { get; set; }

        /// <summary>
        /// 激光器数据列表
        /// </summary>
        public List<CTG_Cytometer_RDC.HardWare.CTG_Laser> ListData { get; set; }

        public CTG_LaserManage()
        {
            // A new manager starts with an empty laser list and the default deployment type.
            ListData = new List<CTG_Laser>();
            DeploymentType = EnumLaser_DeploymentType.LDT_Default;
        }

        /// <summary>
        /// 与另外一个CTG_LaserManage比较，相等返回true；否则，返回false.
        /// </summary>
        /// <param name="laserManage"></param>
        /// <returns></returns>
        public bool IsEqual(CTG_LaserManage laserManage)
        {
            // The lists are compared by position, so the same lasers in a different order count as
            // unequal.
            if (this.ListData.Count != laserManage.ListData.Count)
                return false;

            for (int i = 0; i < this.ListData.Count; i++)
            {
                if (!this.ListData[i].IsEqual(laserManage.ListData[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// 采样器
    /// </summary>
    public class CTG_Sampler
    {
        /// <summary>
        /// 采样模式
        /// </summary>
        public EnumSamplingMode SamplingMode { get; set; }

        public CTG_Sampler()
        {
            // A new sampler defaults to manual sampling.
            SamplingMode = EnumSamplingMode.Manual;
        }

        /// <summary>
        /// 与另外一个CTG_Sampler比较，相等返回true；否则，返回false.
        /// </summary>
        /// <param name="sampler"></param>
        /// <returns></returns>
        public bool IsEqual(CTG_Sampler sampler)
        {
            if (this.SamplingMode != sampler.SamplingMode)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// 样品上下料器
    /// </summary>
    public class CTG_UniversalLoader
    {
        /// <summary>
        /// Replaced as a whole object by Deserialize. Callers that kept the old object will not see
        /// the loaded values.
        /// </summary>
        private CTG_UniversalLoaderCarouselSetting m_carouselSetting;
        /// <summary>
        /// Readonly, and Deserialize only updates its entries in place, so a list obtained through
        /// PlateSettingList stays current after a load.
        /// </summary>
        private readonly List<CTG_UniversalLoaderPlateSetting> m_plateSettingList = new List<CTG_UniversalLoaderPlateSetting>();

        public List<CTG_UniversalLoaderSetting> SettingList
        {
            get
            {
                // A new list is built on each access, with the carousel first and then the plates
                // in constructor order. Adding to or removing from it has no effect on the loader.
                return new List<CTG_UniversalLoaderSetting>()
                {
                    m_carouselSetting
                }.Concat(this.PlateSettingList).ToList();
            }
        }

        public CTG_UniversalLoaderCarouselSetting CarouselSetting
        {
            get
            {
                return m_carouselSetting;
            }
        }

        public List<CTG_UniversalLoaderPlateSetting> PlateSettingList
        {
            get
            {
                return m_plateSettingList;
            }
        }

        public bool IsBlank
        {
            get
            {
                // Any non-zero value in these five carousel fields marks the loader as configured.
                if (m_carouselSetting.BarCodePosition_Carousel != 0 ||
                    m_carouselSetting.BarCodePosition_Tube != 0 ||
                    m_carouselSetting.OriginalPosition_X != 0 ||
                    m_carouselSetting.ReadBarcode_TubeLiftingStep != 0 ||
                    m_carouselSetting.Sampling_TubeLiftingStep != 0
                   )
                {
                    return false;
                }
                foreach (CTG_UniversalLoaderPlateSetting setting in m_plateSettingList)
                {
                    // A plate counts as blank only if all four corner wells are null or at X=0,
                    // Y=0. One set corner on any plate makes the whole loader non-blank.
                    if (!IsBlankWellSetting(setting.BottomLeft) ||
                        !IsBlankWellSetting(setting.BottomRight) ||
                        !IsBlankWellSetting(setting.TopLeft) ||
                        !IsBlankWellSetting(setting.TopRight)
                       )
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public CTG_UniversalLoader()
        {
            // The constructor sets the fixed set of carriers: the carousel plus four plate types.
            // The 384-well plate starts with Use off. Deserialize updates only these entries.
            m_carouselSetting = new CTG_UniversalLoaderCarouselSetting();
            m_carouselSetting.SampleCarrierType = EnumSampleCarrierType.ENUM_SampleCarrierType_UNIVERSALLOADERCAROUSEL;
            m_carouselSetting.Use = true;

            CTG_UniversalLoaderPlateSetting setting = new CTG_UniversalLoaderPlateSetting();
            setting.SampleCarrierType = EnumSampleCarrierType.ENUM_SampleCarrierType_1_5_ML_TUBE;
            setting.Use = true;
            m_plateSettingList.Add(setting);

            setting = new CTG_UniversalLoaderPlateSetting();
            setting.SampleCarrierType = EnumSampleCarrierType.ENUM_SampleCarrierType_2_ML_TUBE;
            setting.Use = true;
            m_plateSettingList.Add(setting);

            setting = new CTG_UniversalLoaderPlateSetting();
            setting.SampleCarrierType = EnumSampleCarrierType.ENUM_SampleCarrierType_96_WELL_PLATE;
            setting.Use = true;
            m_plateSettingList.Add(setting);

            setting = new CTG_UniversalLoaderPlateSetting();
            setting.SampleCarrierType = EnumSampleCarrierType.ENUM_SampleCarrierType_384_WELL_PLATE;
            setting.Use = false;
            m_plateSettingList.Add(setting);
        }

        public CTG_UniversalLoaderSetting FindSetting(EnumSampleCarrierType type)
        {
            // Returns the first setting with the given carrier type, or null if none matches.
            return this.SettingList.Find(item =>item.SampleCarrierType == type);
        }

        public void Serialize(IFormatter formatter, Stream stream)
        {
            // The section format number is written first so Deserialize can choose how to read the
            // rest.
            int version = 1;
            formatter.Serialize(stream, version);
            formatter.Serialize(stream, m_carouselSetting);
            // The plates are copied into a new list before serializing, so the stored object is a
            // plain list of plate settings.
            List<CTG_UniversalLoaderPlateSetting> tempList = new List<CTG_UniversalLoaderPlateSetting>(m_plateSettingList.Count);
            tempList.AddRange(m_plateSettingList);
            formatter.Serialize(stream, tempList);
        }

        public void Deserialize(IFormatter formatter, Stream stream)
        {
            int version = (int)formatter.Deserialize(stream);
            switch (version)
            {
                case 1:
                    {
                        m_carouselSetting = (CTG_UniversalLoaderCarouselSetting)formatter.Deserialize(stream);
                        // The stored plates are matched to the existing ones by carrier type. A
                        // type missing from the file keeps its constructor defaults, and a type in
                        // the file but not in the list is ignored.
                        List<CTG_UniversalLoaderPlateSetting> tempList = (List<CTG_UniversalLoaderPlateSetting>)formatter.Deserialize(stream);
                        foreach(CTG_UniversalLoaderPlateSetting setting in m_plateSettingList)
                        {
                            CTG_UniversalLoaderPlateSetting temp = tempList.Find(item => item.SampleCarrierType == setting.SampleCarrierType);
                            if (temp != null)
                            {
                                // Updates the existing object through Copy instead of replacing
                                // it, so references held elsewhere keep working.
                                setting.Copy(temp);
                            }
                        }
                        break;
                    }
                default:
                    throw new SerializationException("Unreadable data version.");
            }
        }

        private bool IsBlankWellSetting(CTG_WellSetting setting)
        {
            if (setting == null)
            {
                return true;
            }
            // A well counts as unset only when both coordinates are zero. X=0 with Y=5 counts as
            // set.
            if (setting.X == 0 && setting.Y == 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// WDMChannel管理
    /// </summary>
    public class CTG_WDMChannelManage
    {
        /// <summary>
        /// WDM通道数据列表
        /// </summary>
        public List<CTG_WDMChannel> ListData { get; set; }
        

        public CTG_WDMChannelManage()
        {
            ListData = new List<CTG_WDMChannel>();
            
        }

        /// <summary>
        /// 与另外一个CTG_WDMChannelManage比较，相等返回true；否则，返回false.
        /// </summary>
        /// <param name="wdmChannelManage"></param>
        /// <returns></returns>
        public bool IsEqual(CTG_WDMChannelManage wdmChannelManage)
        {
            // Channels are compared by position, so the same channels in another order count as
            // unequal.
            if (this.ListData.Count != wdmChannelManage.ListData.Count)
                return false;

            for (int i = 0; i < this.ListData.Count; i++)
            {
                if (!this.ListData[i].IsEqual(wdmChannelManage.ListData[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// WDM管理
    /// </summary>
    class CTG_WDMManage
    {
        public CTG_WDMManage()
        {
            ListData = new List<CTG_WDM>();
        }

        /// <summary>
		/// WDM  数据列表
		/// </summary>
		public List<CTG_WDM> ListData { get; set; }


        /// <summary>
		/// 与另外一个CTG_WDMManage比较，相等返回true；否则，返回false.
		/// </summary>
		/// <param name="wdmManage"></param>
		/// <returns></returns>
		public bool IsEqual(CTG_WDMManage wdmManage)
        {
            // The same comparison by position as the other managers: the counts must match and
            // then each pair is compared with CTG_WDM.IsEqual.
            if (this.ListData.Count != wdmManage.ListData.Count)
                return false;

            for (int i = 0; i < this.ListData.Count; i++)
            {
                if (!this.ListData[i].IsEqual(wdmManage.ListData[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
