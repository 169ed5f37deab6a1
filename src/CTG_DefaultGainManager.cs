/*
 * Keeps the per-channel default gains and acquisition trigger settings in one static configuration
 * object, stored as a binary file at the path given by CTG_CytometerConfigDeployment. The static
 * constructor loads that object before any member runs. Lookups check the stored channel list
 * first and fall back to an assignable recommendation delegate. Merges write the whole object back
 * to disk. One lock guards every access to the shared object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using CTG_Cytometer_RDC;

namespace BelriZa
{
    /// <summary>
    /// 설정 사항을 DefaultGainConfigFilePath 파일로 저장.
    /// </summary>
    public class CTG_DefaultGainManager
    {
        /// <summary>
        /// Serializes Clear, lookups and merge-then-save against each other on the single shared
        /// configuration object.
        /// </summary>
        static private object m_LockObj = new object();
        const string CONST_FSC = "FSC";

        /// <summary>
        /// Set by Load and never null afterwards, because each load path assigns either a
        /// deserialized or a new instance.
        /// </summary>
        static private CTG_AcqSettingConfigurationInfo m_AcqSettingConfigurationInfo = null;
        public delegate int GetRecommendationGainByChannelNameDelegate(string channelName);
        /// <summary>
        /// Must be assigned before a lookup for a channel name that is not in the stored list,
        /// because it is then called without a null check.
        /// </summary>
        public static GetRecommendationGainByChannelNameDelegate GetRecommendationGainByChannelName { get; set; }

        /// <summary>
        /// Runs once, on first use of the type, so every public method can rely on
        /// m_AcqSettingConfigurationInfo being loaded.
        /// </summary>
        static CTG_DefaultGainManager()
        {
            lock (m_LockObj)
            {
                if (m_AcqSettingConfigurationInfo == null)
                    Load();
            }
        }

        /// <summary>
        /// Empties only the in-memory list; the file keeps its old contents until the next
        /// SaveDefaultGains.
        /// </summary>
        public static void Clear()
        {
            lock (m_LockObj)
            {
                m_AcqSettingConfigurationInfo.ListChannelNameGain.Clear();
            }
        }

        /// <summary>
        /// channelName를 지정하여, Default Gain값을 찾는다.
        /// </summary>
        /// <param name="channelName"></param>
        /// <returns></returns>
        public static int FindGainByChannelName(string channelName)
        {
            int gain = 0;

            lock (m_LockObj)
            {
                List<CTG_ChannelNameGainInfo> listCfgGains = m_AcqSettingConfigurationInfo.ListChannelNameGain;

                // Matching ignores case, so "fsc" finds an entry stored as "FSC"; the first match
                // wins.
                foreach (CTG_ChannelNameGainInfo gainItem in listCfgGains)
                {
                    if (string.Equals(gainItem.ChannelName, channelName, StringComparison.OrdinalIgnoreCase))
                    {
                        gain = gainItem.Gain;
                        return gain;
                    }
                }

                // Recommended gains are only returned, not added to the list, so a later lookup
                // asks the delegate again.
                gain = GetRecommendationGainByChannelName(channelName);
            }

            return gain;
        }

        /// <summary>
        /// 해당 Gain을 DefaultGain list에 추가하여 Save한다.
        /// </summary>
        /// <param name="listGains"></param>
        public static void SaveDefaultGains(List<CTG_ChannelNameGainInfo> listGains)
        {
            lock (m_LockObj)
            {
                List<CTG_ChannelNameGainInfo> listCfgGains = m_AcqSettingConfigurationInfo.ListChannelNameGain;

                // Merges by name: with stored [FSC=300] and input [fsc=350, SSC=200], FSC becomes
                // 350 and SSC is appended, and both are then saved.
                foreach (CTG_ChannelNameGainInfo gainItem in listGains)
                {
                    bool bFound = false;
                    foreach (CTG_ChannelNameGainInfo item in listCfgGains)
                    {
                        if (string.Equals(gainItem.ChannelName, item.ChannelName, StringComparison.OrdinalIgnoreCase))
                        {
                            item.Gain = gainItem.Gain;
                            bFound = true;
                            break;
                        }
                    }

                    if (bFound == false)
                    {
                        // The caller's object itself is appended, so a later duplicate name in the
                        // same input updates that object.
                        listCfgGains.Add(gainItem);
                    }
                }

                // Persists the whole configuration, including the trigger settings reset by Load,
                // not only the gain list.
                Save();
            }
        }

        static private void Save()
        {
            try
            {
                // Resets attributes such as read-only so that FileMode.Create can truncate and
                // overwrite the existing file.
                if (File.Exists(CTG_CytometerConfigDeployment.DefaultGainConfigFilePath))
                {
                    File.SetAttributes(CTG_CytometerConfigDeployment.DefaultGainConfigFilePath, FileAttributes.Normal);
                }

                using (FileStream fs = File.Open(CTG_CytometerConfigDeployment.DefaultGainConfigFilePath, FileMode.Create))
                {
                    //Serialize          
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(fs, m_AcqSettingConfigurationInfo);
                    fs.Close();
                }
            }
            catch (Exception)
            {
                // Save failures reach the caller, unlike Load, which swallows them.
                throw;
            }
        }

        static private void Load()
        {
            try
            {
                if (File.Exists(CTG_CytometerConfigDeployment.DefaultGainConfigFilePath))
                {
                    using (FileStream fs = File.Open(CTG_CytometerConfigDeployment.DefaultGainConfigFilePath, FileMode.Open))
                    {
                        //Deserialize          
                        var formatter = new BinaryFormatter();
                        m_AcqSettingConfigurationInfo = (CTG_AcqSettingConfigurationInfo)formatter.Deserialize(fs);
                        fs.Close();
                    }
                }
                else
                {
                    m_AcqSettingConfigurationInfo = new CTG_AcqSettingConfigurationInfo();
                }
            }
            catch (Exception)
            {
                // A missing, unreadable or incompatible file silently yields an empty
                // configuration instead of failing the type's initialization.
                m_AcqSettingConfigurationInfo = new CTG_AcqSettingConfigurationInfo();
            }

            // Runs after every load, so stored trigger settings are always replaced by the fixed
            // values below.
            InitTriggerLogicAndWidth();
        }

        static void InitTriggerLogicAndWidth()
        {
            // Files deserialized without a gain list would otherwise make lookups and merges fail
            // on a null list.
            if (m_AcqSettingConfigurationInfo.ListChannelNameGain == null)
            {
                m_AcqSettingConfigurationInfo.ListChannelNameGain = new List<CTG_ChannelNameGainInfo>();
            }

            //TriggerLogic_Single, FSC, Height, 10000
            CytometerTriggerLogic logic = m_AcqSettingConfigurationInfo.TriggerLogic;

            logic.PrimaryChannelName = CONST_FSC;
            logic.PrimaryChannelType = EnumThresholdTypeDefine.Height;
            logic.SecondChannelName = string.Empty;
            logic.SecondChannelTpye = EnumThresholdTypeDefine.Height;
            logic.TriggerLogic = EnumTriggerLogicDefine.TriggerLogic_Single;
            // Writing the modified copy back stores the change whether CytometerTriggerLogic is a
            // value or a reference type.
            m_AcqSettingConfigurationInfo.TriggerLogic = logic;
            m_AcqSettingConfigurationInfo.PrimaryManuThreshold = 10000;
            m_AcqSettingConfigurationInfo.PrimaryManuThresholdUseHeight = true;
            m_AcqSettingConfigurationInfo.PrimaryAutoThreshold = 128;
            m_AcqSettingConfigurationInfo.WidthChannelName = CONST_FSC;
        }
    }
}
