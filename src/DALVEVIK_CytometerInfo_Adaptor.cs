/*
 * Builds the acquisition software's view of the cytometer by joining two configurations: the
 * hardware setup (control board, WDM channels, APD gains) and the software setup (filter channel
 * relations, recommended gains). Both constructors load the hardware configuration file first and
 * then the software defaults; a failed load blocks voltage lookups, hardware refresh and info
 * generation for this instance. GenerateCytometerInfo walks the chosen relation list, resolves
 * each relation to a hardware channel by HID, and emits one channel plus height and area signals,
 * then Width and Time signals. It then repoints trigger and width channels that ended up unusable.
 * Recommended gains come back to this instance through static delegates, which each constructor or
 * generation call rebinds.
 */
#region 引用命名空间

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using log4net;

using BelriZa.HardWare;

using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using CTG_Signal_RDC;

#endregion


namespace BelriZa
{
    #region 类CTG_CytometerInfo_Adaptor定义

    public class CTG_CytometerInfo_Adaptor
    {
        /// <summary>
        /// Manual threshold given to every generated channel's user rising and falling thresholds.
        /// </summary>
        public const int CONST_Default_ManuThreshold = 10000;
        /// <summary>
        /// Automatic threshold given to every generated channel's rising and falling trigger
        /// thresholds.
        /// </summary>
        public const int CONST_Default_AutoThreshold = 64;

        #region 属性

        /// <summary>
        /// Process-wide instance slot; nothing in this class sets it.
        /// </summary>
        public static CTG_CytometerInfo_Adaptor Current_CytometerInfo_Adaptor { get; set; }
        public CTG_CytometerParameterConfiguration SoftWareSetup { get; set; }

        public CTG_CytometerDeviceConfiguration HardWareSetup { get; set; }

        #endregion

        public CTG_CytometerInfo_Adaptor()
        {
            // The software setup gets a back-reference before any load, so its loading code can
            // reach this adaptor.
            SoftWareSetup = new CTG_CytometerParameterConfiguration();
            SoftWareSetup.CytometerInfo_Adaptor = this;
            HardWareSetup = new CTG_CytometerDeviceConfiguration();
            // Static hook: the relation manager asks this instance for gains by HID. Constructing
            // another adaptor rebinds it to that newer instance.
            CTG_WDMChannelRelationManage.GetRecommendationGain = GetRecommendationGainByHID;
            // Runs only after both setups exist, because LoadDefaultConfig reads the hardware file
            // before the software defaults.
            LoadDefaultConfig();
        }

        public CTG_CytometerInfo_Adaptor(bool bLoadDefaultAll)
        {
            SoftWareSetup = new CTG_CytometerParameterConfiguration();
            SoftWareSetup.CytometerInfo_Adaptor = this;
            HardWareSetup = new CTG_CytometerDeviceConfiguration();
            CTG_WDMChannelRelationManage.GetRecommendationGain = GetRecommendationGainByHID;
            // True loads every software configuration; false loads only the default one.
            if (bLoadDefaultAll)
                LoadDefaultAllConfigs();
            else
                LoadDefaultConfig();
        }

        /// <summary>
        /// Tries the software setup's recommended gain first; if it has none, uses the APD gain of
        /// the hardware channel matched by name. Returns 1 only if the software setup has no value
        /// and the APD gain lookup gives null.
        /// </summary>
        public int GetRecommendationGainByName(string channelName)
        {
            int gain = 1;
            if (SoftWareSetup.GetRecommendedGain(channelName, ref gain))
            {
                return gain;
            }
            CTG_APDGain apdGain = FindAPDGain(channelName);
            if (apdGain != null)
            {
                gain = apdGain.RecommendationGain;
            }
            return gain;
        }

        /// <summary>
        /// An unknown name matches no relation, so FindAPDGain returns a fresh object and the
        /// assignment changes nothing that is stored.
        /// </summary>
        public void SetRecommendationGain(string channelName, int gain)
        {
            CTG_APDGain apdGain = FindAPDGain(channelName);
            if (apdGain != null)
            {
                apdGain.RecommendationGain = gain;
            }
        }

        /// <summary>
        /// Bound as the relation manager's gain hook in both constructors. It always consults the
        /// control board and never the software setup's recommended gains.
        /// </summary>
        public int GetRecommendationGainByHID(int nHID)
        {
            int gain = 1;
            CTG_APDGain apdGain = FindAPDGain(nHID);
            if (apdGain != null)
            {
                gain = apdGain.RecommendationGain;
            }
            return gain;
        }

        /// <summary>
        /// Holds whatever text a caller assigns; this class never writes it.
        /// </summary>
        private string m_GetLastError = String.Empty;
        public string GetLastError
        {
            get { return m_GetLastError; }
            set { m_GetLastError = value; }
        }

        public static string CurWDMSettingName { get; set;}

        /// <summary>
        /// Scans the default relation's set channels in order. The first one whose channel name or
        /// fluorescence name matches, case-insensitively, supplies the HID for the control board
        /// lookup. With no default relation or no match, it returns a new, unattached gain object
        /// instead of null.
        /// </summary>
        public CTG_APDGain FindAPDGain(string name)
        {
            CTG_WDMChannelRelationManage relationManage = SoftWareSetup.DefaultWDMChannelRelationManage;
            if (relationManage != null)
            {
                List<CTG_WDMChannelReleation> channels = relationManage.ListData_Setted;
                for (int i = 0; i < channels.Count; i++)
                {
                    if (IsSameChannelName(name, channels[i]))
                    {
                        return HardWareSetup.ControlBoard.GetAPDGainByHID(channels[i].HID);
                    }
                }
            }
            return new CTG_APDGain();
        }

        public CTG_APDGain FindAPDGain(int nHID)
        {
            // Exceptions from the control board lookup are logged at fatal level and swallowed,
            // and the caller gets a new gain object.
            try
            {
                return HardWareSetup.ControlBoard.GetAPDGainByHID(nHID);
            }
            catch (Exception ex)
            {
                if (m_log.IsFatalEnabled)
                    m_log.Fatal(ex);
            }
            return new CTG_APDGain();
        }

        public int FindDefaultGainByChannelName(string channelName)
        {
            // Rebinds the static fallback on each call, so the default gain manager consults this
            // instance for names without a saved default.
            CTG_DefaultGainManager.GetRecommendationGainByChannelName = GetRecommendationGainByName;
            return CTG_DefaultGainManager.FindGainByChannelName(channelName);
        }

        /// <summary>
        /// Pairs names and gains by index; listGain needs at least as many entries as
        /// listChannelNames, and any extra gains are ignored.
        /// </summary>
        public void SaveDefaultGain(List<string> listChannelNames, List<int> listGain)
        {
            List<CTG_ChannelNameGainInfo> listInfo = new List<CTG_ChannelNameGainInfo>();

            for (int i = 0; i < listChannelNames.Count; i++)
            {
                CTG_ChannelNameGainInfo info = new CTG_ChannelNameGainInfo();
                info.ChannelName = listChannelNames[i];
                info.Gain = listGain[i];
                listInfo.Add(info);
            }
            CTG_DefaultGainManager.SaveDefaultGains(listInfo);
        }

        /// <summary>
        /// Starts true and is only ever set to false, so after one failed load this instance stays
        /// marked as failed even if a later load succeeds.
        /// </summary>
        private bool m_bLoadSuccess = true;
        /// <summary>
        /// 装载默认配置
        /// </summary>
        /// <returns></returns>
        public bool LoadDefaultAllConfigs()
        {
            // Hardware is loaded before software in every load method; any exception from either
            // turns into a false return.
            try
            {
                HardWareSetup.LoadConfigFile();
                SoftWareSetup.LoadDefaultAllConfigs();
                return true;
            }
            catch (Exception)
            {
                m_bLoadSuccess = false;
                return false;
            }
        }

        /// <summary>
        /// 装载默认配置
        /// </summary>
        /// <returns></returns>
        public bool LoadDefaultConfig()
        {
            try
            {
                HardWareSetup.LoadConfigFile();
                SoftWareSetup.LoadDefaultConfig();
                return true;
            }
            catch (Exception)
            {
                m_bLoadSuccess = false;
                return false;
            }
        }

        /// <summary>
        /// Like LoadDefaultConfig, but passes null to the software setup's LoadAllConfig.
        /// </summary>
        public bool LoadAllConfig()
        {
            try
            {
                HardWareSetup.LoadConfigFile();
                SoftWareSetup.LoadAllConfig(null);
                return true;
            }
            catch (Exception)
            {
                m_bLoadSuccess = false;
                return false;
            }
        }

        public int GetVoltage(int hID, int gain)
        {
            // -1 signals that a configuration load failed; otherwise the control board converts
            // the gain for channel hID into a voltage.
            if (!m_bLoadSuccess)
                return -1;
            return HardWareSetup.ControlBoard.GetVoltage(hID, gain);
        }

        /// <summary>
        /// 当通道的AD或DA编号与硬件配置不一致时，将返回真
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool IsNeedUpdateCytometerInfoHardwareConfig(CytometerInfo info, string WDMName = "")
        {
            // A failed load reports no update needed, so UpdateCytometerInfoHardwareConfig also
            // does nothing.
            if (!m_bLoadSuccess)
                return false;

            CTG_WDMChannelRelationManage relationManage = null;
            // An empty name selects the default relation; otherwise the first relation whose name
            // matches exactly (ordinal, case-sensitive) is used, and no match returns false.
            if (string.IsNullOrEmpty(WDMName))
            {
                relationManage = SoftWareSetup.DefaultWDMChannelRelationManage;
            }
            else
            {
                List<CTG_WDMChannelRelationManage> tmpWDMChannelRelationManages =
                    SoftWareSetup.ListAllWDMChannelRelationManage;
                for (int i=0;i< tmpWDMChannelRelationManages.Count; i++)
                {
                    if (string.Equals(WDMName, tmpWDMChannelRelationManages[i].WDMChannelRelationName, StringComparison.Ordinal))
                    {
                        relationManage = tmpWDMChannelRelationManages[i];
                        break;
                    }
                }
            }
            if (relationManage == null)
                return false;

            List<CTG_WDMChannelReleation> channels = relationManage.ListData_Setted;
            // Every info channel is compared with every relation it matches by name. Example: info
            // channel with AD_ID 2 whose matching relation points to hardware ADID 5 returns true
            // at once.
            for (int i = 0; i < (info.ListChannels.Count); i++)
            {
                for (int j = 0; j < channels.Count; j++)
                {
                    if (!IsSameChannelName(info.ListChannels[i], channels[j])) continue;

                    CTG_WDMChannel hardwareChannel = HardWareSetup.ControlBoard.FindChannelByID(channels[j].HID);
                    if (info.ListChannels[i].AD_ID != hardwareChannel.ADID
                        || info.ListChannels[i].DA_ID != hardwareChannel.DAID)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 将流式仪器的配置信息更新至流式仪器的信息中
        /// </summary>
        /// <param name="info"></param>
        public void UpdateCytometerInfoHardwareConfig(CytometerInfo info, string WDMName = "")
        {
            // Returns early unless some matched channel's AD or DA number differs from the
            // hardware. When that happens, all matched channels are refreshed, not only the
            // differing ones.
            if (!IsNeedUpdateCytometerInfoHardwareConfig(info, WDMName))
                return;
            if (!m_bLoadSuccess)
                return;
            CTG_WDMChannelRelationManage relationManage = null;
            // Selects the relation the same way IsNeedUpdateCytometerInfoHardwareConfig does, so
            // both methods judge the same channel set.
            if (string.IsNullOrEmpty(WDMName))
            {
                relationManage = SoftWareSetup.DefaultWDMChannelRelationManage;
            }
            else
            {
                List<CTG_WDMChannelRelationManage> tmpWDMChannelRelationManages =
                    SoftWareSetup.ListAllWDMChannelRelationManage;
                for (int i = 0; i < tmpWDMChannelRelationManages.Count; i++)
                {
                    if (string.Equals(WDMName, tmpWDMChannelRelationManages[i].WDMChannelRelationName, StringComparison.Ordinal))
                    {
                        relationManage = tmpWDMChannelRelationManages[i];
                        break;
                    }
                }
            }
            if (relationManage == null)
                return;
            List<CTG_WDMChannelReleation> channels = relationManage.ListData_Setted;
            for (int i = 0; i < (info.ListChannels.Count); i++)
            {
                for (int j = 0; j < channels.Count; j++)
                {
                    // Only the first relation matching each info channel is applied, because every
                    // path below ends in break.
                    if (!IsSameChannelName(info.ListChannels[i], channels[j])) continue;

                    CTG_WDMChannel hardwareChannel = HardWareSetup.ControlBoard.FindChannelByID(channels[j].HID);
                    info.ListChannels[i].AAutoFluo = hardwareChannel.AAutoFluo;
                    info.ListChannels[i].AD_ID = hardwareChannel.ADID;
                    info.ListChannels[i].AreaScaling = hardwareChannel.AScaling;
                    info.ListChannels[i].DA_ID = hardwareChannel.DAID;
                    info.ListChannels[i].Delay = hardwareChannel.Delay;
                    info.ListChannels[i].Delta = hardwareChannel.Delta;
                    info.ListChannels[i].HAutoFluo = hardwareChannel.HAutoFluo;
                    // Height autofluorescence is stored divided by height scaling when scaling is
                    // nonzero. Example: HAutoFluo 200 with HScaling 4 gives 50; with HScaling 0
                    // the raw 200 is kept.
                    if (hardwareChannel.HScaling != 0)
                    {
                        info.ListChannels[i].HAutoFluo = hardwareChannel.HAutoFluo / hardwareChannel.HScaling;
                    }
                    info.ListChannels[i].AAutoFluo = hardwareChannel.AAutoFluo;
                    if (hardwareChannel.AScaling != 0)
                    {
                        info.ListChannels[i].AAutoFluo = hardwareChannel.AAutoFluo / hardwareChannel.AScaling;
                    }
                    // Avalanche follows the same rule: divided by HScaling when nonzero, raw when
                    // zero.
                    info.ListChannels[i].HAvalanche = hardwareChannel.HAvalanche;
                    if (hardwareChannel.HScaling == 0)
                    {
                        break;
                    }
                    info.ListChannels[i].HAvalanche = hardwareChannel.HAvalanche / hardwareChannel.HScaling;
                    break;
                }
            }
            // Digital gain is copied only when some channel needed the update.
            info.DigitalGain = HardWareSetup.ControlBoard.APDGainManage.DigitalGain;
        }

        /// <summary>
        /// 生成"流式仪器配置信息"接口提供的类型
        /// </summary>
        public CytometerInfo GenerateCytometerInfo(string WDMSettingName = "")
        {
            // Returns null when a load failed, when there is no default relation (even if a name
            // is given), or when the named setting cannot be loaded.
            if (!m_bLoadSuccess)
                return null;
            // Bound before the loop, so the default gain lookups below fall back to this
            // instance's recommended gains.
            CTG_DefaultGainManager.GetRecommendationGainByChannelName = GetRecommendationGainByName;
            if (SoftWareSetup.DefaultWDMChannelRelationManage != null)
            {
                CTG_WDMChannelRelationManage relationManage = null;
                if (string.IsNullOrEmpty(WDMSettingName))
                {
                    relationManage = SoftWareSetup.DefaultWDMChannelRelationManage;
                }
                else
                {
                    relationManage = SoftWareSetup.LoadWDMChannelRelationManage(WDMSettingName);
                }
                if (relationManage == null)
                    return null;
                // The trigger starts as FSC height alone with OR logic, and width comes from FSC.
                // CorrectThreshHoldAndWidthChannel later repoints any of these that the generated
                // channels cannot serve.
                CytometerInfo info = new CytometerInfo
                {
                    CytometerType = CytometerType.Unknown,
                    CytometerTypeName = CTG_CytometerBaseInfo.Model,
                    SerialNO = CTG_CytometerBaseInfo.SerialNo,
                    CytometerTriggerLogic = new CytometerTriggerLogic
                    {
                        PrimaryChannelName = "FSC",
                        SecondChannelName = "",
                        PrimaryChannelType = EnumThresholdTypeDefine.Height,
                        SecondChannelTpye = EnumThresholdTypeDefine.Height,
                        TriggerLogic = EnumTriggerLogicDefine.OR,
                    },
                    WidthChannelName = "FSC",
                };
                List<CTG_WDMChannelReleation> wdmChannelReleations = relationManage.ListData_Setted;

                //荧光通道编号从3开始依次递增
                int APDFluoChannelSeqID = 3;
                //多个SSC通道从Channel_SSC1开始依次递增
                int SSCChannelSeqID = 0;
                // NullWDM is always allowed; real WDMs are allowed only when marked Use. A
                // relation whose hardware channel is unused or sits on a disallowed WDM is
                // skipped.
                List<CTG_WDM> wdms = HardWareSetup.ControlBoard.GetListWDMs();
                List<EnumWDM_ID> ids = new List<EnumWDM_ID>();
                ids.Add(EnumWDM_ID.NullWDM);
                foreach (CTG_WDM wdm in wdms)
                {
                    if (wdm.Use)
                        ids.Add(wdm.ID);
                }
                foreach (CTG_WDMChannelReleation channelItem in wdmChannelReleations)
                {
                    CTG_WDMChannel channel = HardWareSetup.ControlBoard.FindChannelByID(channelItem.HID);
                    if (channel.Use == false || ids.Contains(channel.WDM_ID) == false)
                        continue;
                    CytometerChannel cytometerChannel = new CytometerChannel { UseFluorescence = false };
                    var signal1 = new SignalInfo();
                    var signal2 = new SignalInfo();
                    Channel tmp = new Channel();
                    string tmpchannelName = channelItem.ChannelName;
                    // Relations without a channel name are named after their fluorescence name.
                    if (string.IsNullOrEmpty(tmpchannelName))
                        tmpchannelName = channelItem.FluorescenceName;
                    if (string.Equals(tmpchannelName, "FSC", StringComparison.Ordinal))
                        tmp.ChannelID = EnumChannelDefine.Channel_FSC;
                    else if (string.Equals(tmpchannelName,"SSC",StringComparison.Ordinal))
                        tmp.ChannelID = EnumChannelDefine.Channel_SSC;
                    else if(CTG_WDMChannel.IsSSCChannelName(tmpchannelName))
                    {
                        tmp.ChannelID = (EnumChannelDefine)(EnumChannelDefine.Channel_SSC1 + SSCChannelSeqID);
                        SSCChannelSeqID++;
                    }
                    else
                    {
                        tmp.ChannelID = (EnumChannelDefine)APDFluoChannelSeqID;
                        APDFluoChannelSeqID++;
                        cytometerChannel.UseFluorescence = true;
                    }
                    tmp.ChannelName = tmpchannelName;
                    cytometerChannel.Channel = tmp;
                    cytometerChannel.AD_ID = channel.ADID;
                    cytometerChannel.DA_ID = channel.DAID;
                    cytometerChannel.Delay = channel.Delay;
                    cytometerChannel.Delta = channel.Delta;
                    // Uses the saved default gain for the name, falling back through the delegate
                    // bound above.
                    cytometerChannel.Gain = CTG_DefaultGainManager.FindGainByChannelName(tmpchannelName);
                    cytometerChannel.Label = string.Empty;
                    cytometerChannel.HeightScaling = channel.HScaling;
                    cytometerChannel.AreaScaling = channel.AScaling;
                    cytometerChannel.RisingTriggerThreshold = CONST_Default_AutoThreshold;
                    cytometerChannel.RingsongThresHold_User = CONST_Default_ManuThreshold;
                    
                    cytometerChannel.UseHeightThreshold = true;
                    cytometerChannel.DownTriggerThreshold = CONST_Default_AutoThreshold;
                    cytometerChannel.DownThresHold = CONST_Default_ManuThreshold;
                    cytometerChannel.FluorescenceNames = new List<string>();
                    cytometerChannel.FluorescenceNames.AddRange(channelItem.ListFluorescenceName);
                    //ALPS1 Scaling 处理 
                    cytometerChannel.HAutoFluo = channel.HAutoFluo;
                    if (channel.HScaling != 0)
                    {
                        cytometerChannel.HAutoFluo = channel.HAutoFluo / channel.HScaling;
                    }
                    cytometerChannel.AAutoFluo = channel.AAutoFluo;
                    if (channel.AScaling != 0)
                    {
                        cytometerChannel.AAutoFluo = channel.AAutoFluo / channel.AScaling;
                    }

                    cytometerChannel.HAvalanche = channel.HAvalanche;
                    if (channel.HScaling != 0)
                    {
                        cytometerChannel.HAvalanche = channel.HAvalanche / channel.HScaling;
                    }
  
                    signal1.ChannelID = cytometerChannel.Channel.ChannelID;
                    if (!(string.IsNullOrEmpty(cytometerChannel.Label)))
                    {
                        signal1.ChannelName = cytometerChannel.Channel.ChannelName;
                        signal1.Label = cytometerChannel.Label;
                    }
                    else
                    {
                        signal1.ChannelName = cytometerChannel.Channel.ChannelName;
                        signal1.Label = string.Empty;
                    }
                    signal1.ChannelSignalType = EnumChannelSignalType.Channel_Type_H;
                    // The height minimum is the device minimum times HScaling, truncated to int.
                    // The maximum is the software height maximum.
                    signal1.RangeDeviceMin = (int)(CytometerRangeDevice.RangeDeviceMin_H * channel.HScaling);
                    signal1.RangeDeviceMax = CytometerRangeDevice.RangeSoftWareMax_H;

                    signal2.ChannelID = cytometerChannel.Channel.ChannelID;
                    if (!(string.IsNullOrEmpty(cytometerChannel.Label)))
                    {
                        signal2.ChannelName = cytometerChannel.Channel.ChannelName;
                        signal2.Label = cytometerChannel.Label;
                    }
                    else
                    {
                        signal2.ChannelName = cytometerChannel.Channel.ChannelName;
                        signal2.Label = string.Empty;
                    }
                    signal2.ChannelSignalType = EnumChannelSignalType.Channel_Type_A;
                    // The area minimum is the device minimum divided by AScaling when nonzero,
                    // truncated to int; with AScaling 0 the raw device minimum is kept.
                    signal2.RangeDeviceMin = (int)CytometerRangeDevice.RangeDeviceMin_A;
                    if (channel.AScaling != 0)
                    {
                        signal2.RangeDeviceMin = (int)(CytometerRangeDevice.RangeDeviceMin_A / channel.AScaling);
                    }
                    signal2.RangeDeviceMax = CytometerRangeDevice.RangeSoftWareMax_A;

                    // Every accepted channel is listed, but its H and A signals are added only
                    // when it is not a fluorescence channel or has fluorescence in use.
                    info.ListChannels.Add(cytometerChannel);
                    if(cytometerChannel.IsFluorescence()==false || cytometerChannel.UseFluorescence == true)
                    {
                        info.ListSignal.Add(signal1);
                        info.ListSignal.Add(signal2);
                    }
                }

                {
                    SignalInfo signal3 = new SignalInfo();
                    signal3.ChannelSignalType = EnumChannelSignalType.Channel_Type_Extern;
                    signal3.ChannelName = string.Empty;
                    // The name is taken from WidthChannelName before any correction, so it stays
                    // "FSC-Width" even if the width channel is repointed afterwards.
                    signal3.SignalName = info.WidthChannelName + "-Width";
                    // Its ID combines the SSC and Time flags with bitwise OR.
                    signal3.ChannelID = (EnumChannelDefine.Channel_SSC | EnumChannelDefine.Channel_Time);
                    signal3.RangeDeviceMin = 0;
                    signal3.RangeDeviceMax = 10000;
                    info.ListSignal.Add(signal3);
                }
                {
                    SignalInfo signal4 = new SignalInfo();
                    signal4.ChannelID = EnumChannelDefine.Channel_Time;
                    signal4.ChannelName = string.Empty;
                    signal4.SignalName = "Time";
                    signal4.ChannelSignalType = EnumChannelSignalType.Channel_Type_Time;
                    signal4.RangeDeviceMin = 0;
                    // The Time signal always spans 0 to 900000000.
                    signal4.RangeDeviceMax = 900000000;
                    info.ListSignal.Add(signal4);
                }
                // Needs at least one generated channel: the correction reads ListChannels[0], and
                // an empty list throws ArgumentOutOfRangeException.
                CorrectThreshHoldAndWidthChannel(info);

                info.DigitalGain = HardWareSetup.ControlBoard.APDGainManage.DigitalGain;

                return info;
            }
            return null;
        }

        private bool IsSameChannelName(CytometerChannel channel, CTG_WDMChannelReleation relation)
        {
            // Null relation, channel or name counts as no match before the static overload is
            // reached.
            if (relation == null || channel == null ||
                relation.ChannelName == null || channel.Channel.ChannelName == null)
                return false;
            return IsSameChannelName(channel.Channel.ChannelName, relation);
        }

        /// <summary>
        /// 判断该名称能否对于该WDM的通道关系。
        /// </summary>
        /// <param name="channelNameParam">通道名称</param>
        /// <param name="relation">WDM直角荧光</param>
        /// <returns></returns>
        public static bool IsSameChannelName(string channelNameParam, CTG_WDMChannelReleation relation)
        {
            // Only a null name is checked; a null relation is dereferenced. Lowercasing does not
            // change the result, because both comparisons ignore case ordinally.
            if (channelNameParam == null)
                return false;

            string channelName = channelNameParam.ToLower();
            if (String.Equals(relation.ChannelName, channelName,StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Besides the relation's own name, any of its fluorescence names counts. For example,
            // "fitc" matches a relation whose list holds "FITC".
            if (relation.ListFluorescenceName != null)
            {
                foreach (string tmpName in relation.ListFluorescenceName)
                {
                    if (String.Equals(tmpName, channelName,StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// A channel is usable when it exists and is either not a fluorescence channel or a
        /// fluorescence channel with fluorescence in use.
        /// </summary>
        private bool IsChannelUsed(CytometerInfo info, string channelName)
        {
            CytometerChannel channel = info.FindChannel(channelName);
            if (channel == null)
                return false;
            return (!channel.IsFluorescence()) || (channel.IsFluorescence() && (channel.UseFluorescence));
        }
        //确保 primaryChannel 和 secondChannel 不可用时终止．
        //需要将不可用的通道归位，适应当前的配置,若没有配置，则使用 channels[0] 替代
        private void CorrectThreshHoldAndWidthChannel(CytometerInfo info)
        {
            // Every unusable trigger or width name is replaced by the first generated channel's
            // name; empty names are left as they are.
            string channel0Name = info.ListChannels[0].Channel.ChannelName;
            if (!string.IsNullOrEmpty(info.CytometerTriggerLogic.PrimaryChannelName) &&
                !IsChannelUsed(info, info.CytometerTriggerLogic.PrimaryChannelName))
            {
                // The trigger logic is changed on a copy that is then assigned back, so the
                // property setter always receives the new value.
                var tmpTriggerLogic = info.CytometerTriggerLogic;
                tmpTriggerLogic.PrimaryChannelName = channel0Name;
                info.CytometerTriggerLogic = tmpTriggerLogic;
            }
            if (!string.IsNullOrEmpty(info.CytometerTriggerLogic.SecondChannelName) &&
                !IsChannelUsed(info, info.CytometerTriggerLogic.SecondChannelName))
            {
                var tmpTriggerLogic = info.CytometerTriggerLogic;
                tmpTriggerLogic.SecondChannelName = channel0Name;
                info.CytometerTriggerLogic = tmpTriggerLogic;
            }
            if (!string.IsNullOrEmpty(info.WidthChannelName) &&
                !IsChannelUsed(info, info.WidthChannelName))
                info.WidthChannelName = channel0Name;
            // Example: FSC missing and second channel "SSC-H" unusable gives both names equal to
            // channel 0. Then the second name is cleared and the logic is set to OR, leaving a
            // single-channel trigger.
            if (String.Equals(info.CytometerTriggerLogic.PrimaryChannelName, info.CytometerTriggerLogic.SecondChannelName,StringComparison.Ordinal))
            {
                var tmpTriggerLogic = info.CytometerTriggerLogic;
                tmpTriggerLogic.SecondChannelName = "";
                tmpTriggerLogic.TriggerLogic = EnumTriggerLogicDefine.OR;
                info.CytometerTriggerLogic = tmpTriggerLogic;
            }
        }

        /// <summary>
        /// 检查硬件配置文件能否成功装载
        /// </summary>
        /// <returns></returns>
        public static bool CheckHardwareConfiguration()
        {
            // The static flag is cleared before loading and stays false for configurations created
            // later. The result only reports whether the file loaded.
            CTG_CytometerDeviceConfiguration.NeedCreateDefaultConfiguration = false;
            CTG_CytometerDeviceConfiguration deviceConfiguration = new CTG_CytometerDeviceConfiguration();
            deviceConfiguration.LoadConfigFile();
            return deviceConfiguration.IsLoadSuccessed;
        }
        
        /// <summary>
        /// Logger named after the declaring type; used only by FindAPDGain(int).
        /// </summary>
        private static ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
    #endregion
}
