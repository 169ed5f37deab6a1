// Stand-in for the maker's CTG_Cytometer_RDC assembly: acquisition settings (gains, trigger,
// thresholds) and the catalog entries that name their files. All are stored with BinaryFormatter.
using System;
using System.Collections.Generic;

namespace CTG_Cytometer_RDC
{
    /// <summary>Gain of one channel, by name.</summary>
    [Serializable]
    public class CTG_ChannelNameGainInfo
    {
        public string ChannelName { get; set; }
        public int Gain { get; set; }
    }

    /// <summary>A saved acquisition setting: per-channel gains, trigger logic, thresholds and width channel.</summary>
    [Serializable]
    public class CTG_AcqSettingConfigurationInfo
    {
        public List<CTG_ChannelNameGainInfo> ListChannelNameGain { get; set; }
        public CytometerTriggerLogic TriggerLogic { get; set; }
        public int PrimaryAutoThreshold { get; set; }
        public int PrimaryManuThreshold { get; set; }
        public bool PrimaryManuThresholdUseHeight { get; set; }
        public int SecondaryAutoThreshold { get; set; }
        public int SecondaryManuThreshold { get; set; }
        public bool SecondaryManuThresholdUseHeight { get; set; }
        public string WidthChannelName { get; set; }

        public CTG_AcqSettingConfigurationInfo()
        {
            ListChannelNameGain = new List<CTG_ChannelNameGainInfo>();
        }

        /// <summary>The gain entry of this channel (name compared ignoring case), or null.</summary>
        public CTG_ChannelNameGainInfo FindChannelNameGainInfo(string channelName)
        {
            if (channelName == null || ListChannelNameGain == null)
                return null;
            return ListChannelNameGain.Find(item => item != null
                && string.Equals(item.ChannelName, channelName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Puts the channel's gain in gain and returns true; returns false (gain untouched) when the channel is not listed.</summary>
        public bool GetGainByChannelName(string channelName, ref int gain)
        {
            CTG_ChannelNameGainInfo item = FindChannelNameGainInfo(channelName);
            if (item == null)
                return false;
            gain = item.Gain;
            return true;
        }

        /// <summary>True when the setting holds a gain for this channel.</summary>
        public bool IsChannelExist(string channelName)
        {
            return FindChannelNameGainInfo(channelName) != null;
        }
    }

    /// <summary>Catalog entry of one saved acquisition setting.</summary>
    [Serializable]
    public class CTG_AcqSettingCatalogIndexor
    {
        public string AcqSettingID { get; set; }
        public string AcqSettingName { get; set; }
        public string AcqSettingFileName { get; set; }
        public DateTime AcqSettingCreateDate_DateTime { get; set; }
        public long AcqSettingTimeStamp { get; set; }
        /// <summary>Name of the detector (WDM mapping) configuration the setting was made for.</summary>
        public string DetectorConfiguration { get; set; }
        /// <summary>True for a setting the user stored explicitly.</summary>
        public bool CustomStore { get; set; }
    }
}
