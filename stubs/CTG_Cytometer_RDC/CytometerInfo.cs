// Stand-in for the maker's CTG_Cytometer_RDC assembly: the instrument description handed to the
// driver (channels, signals, trigger logic) and its lookups.
using System;
using System.Collections.Generic;
using CTG_Cytometer_RDC.HardWare;
using CTG_Signal_RDC;

namespace CTG_Cytometer_RDC
{
    /// <summary>Trigger configuration. A struct: callers copy it, change the copy and assign it back.</summary>
    [Serializable]
    public struct CytometerTriggerLogic
    {
        public string PrimaryChannelName { get; set; }
        public string SecondChannelName { get; set; }
        public EnumThresholdTypeDefine PrimaryChannelType { get; set; }
        public EnumThresholdTypeDefine SecondChannelTpye { get; set; }
        /// <summary>Sent to the device as an int (third parameter of Cmd_SetTriggerLogic).</summary>
        public EnumTriggerLogicDefine TriggerLogic { get; set; }
    }

    /// <summary>One acquisition channel of the instrument.</summary>
    [Serializable]
    public class CytometerChannel
    {
        public Channel Channel { get; set; }
        public int AD_ID { get; set; }
        public int DA_ID { get; set; }
        /// <summary>Whether a fluorescence channel is in use; see IsFluorescence.</summary>
        public bool UseFluorescence { get; set; }
        public int Gain { get; set; }
        public string Label { get; set; }
        /// <summary>Delay in the same unit as TimeScale; the driver sends Delay / TimeScale.</summary>
        public float Delay { get; set; }
        public int Delta { get; set; }
        public float HeightScaling { get; set; }
        public float AreaScaling { get; set; }
        public int RisingTriggerThreshold { get; set; }
        public int RingsongThresHold_User { get; set; }
        /// <summary>The rising threshold actually applied: the user's value.</summary>
        public int RingsongThresHold_Real { get { return RingsongThresHold_User; } }
        public bool UseHeightThreshold { get; set; }
        public int DownTriggerThreshold { get; set; }
        public int DownThresHold { get; set; }
        public bool DTHUse { get; set; }
        public bool RTHUse { get; set; }
        public List<string> FluorescenceNames { get; set; }
        public float HAutoFluo { get; set; }
        public float AAutoFluo { get; set; }
        public float HAvalanche { get; set; }
        /// <summary>APD gain table, looked up by the driver on first use and cached here.</summary>
        public CTG_APDGain APDGain { get; set; }

        public CytometerChannel()
        {
            Channel = new Channel();
            Label = string.Empty;
            FluorescenceNames = new List<string>();
            HeightScaling = 1f;
            AreaScaling = 1f;
        }

        /// <summary>
        /// True for a fluorescence channel, i.e. one that is neither FSC, SSC (SSC1, SSC2 ...) nor
        /// time: the adaptor numbers fluorescence channels from 3 upwards, below Channel_SSC1.
        /// </summary>
        public bool IsFluorescence()
        {
            if (Channel == null)
                return false;
            int id = (int)Channel.ChannelID;
            return id > (int)EnumChannelDefine.Channel_SSC && id < (int)EnumChannelDefine.Channel_SSC1;
        }
    }

    /// <summary>Description of the instrument as the acquisition software sees it.</summary>
    [Serializable]
    public class CytometerInfo
    {
        public CytometerType CytometerType { get; set; }
        public string CytometerTypeName { get; set; }
        public string SerialNO { get; set; }
        public CytometerTriggerLogic CytometerTriggerLogic { get; set; }
        public string WidthChannelName { get; set; }
        public List<CytometerChannel> ListChannels { get; set; }
        public List<SignalInfo> ListSignal { get; set; }
        public int DigitalGain { get; set; }
        /// <summary>Requested sample speed, converted by the control board's SampleSpeed table.</summary>
        public int FluidicsSample { get; set; }
        /// <summary>Time per device tick; delays are divided by it before sending.</summary>
        public float TimeScale { get; set; }
        public EnumSensitivityMode SensitivityMode { get; set; }
        public float DelayMultiplier { get; set; }
        public EnumSamplingMode UsedSamplingMode { get; set; }

        public CytometerInfo()
        {
            CytometerTypeName = string.Empty;
            SerialNO = string.Empty;
            WidthChannelName = string.Empty;
            ListChannels = new List<CytometerChannel>();
            ListSignal = new List<SignalInfo>();
            TimeScale = 1f;
            DelayMultiplier = 1f;
        }

        /// <summary>
        /// The channel with this name: an exact (ordinal) match first, otherwise a match that
        /// ignores case. Null for a null or empty name or when none matches.
        /// </summary>
        public CytometerChannel FindChannel(string channelName)
        {
            if (string.IsNullOrEmpty(channelName) || ListChannels == null)
                return null;
            CytometerChannel ignoreCaseMatch = null;
            foreach (CytometerChannel channel in ListChannels)
            {
                if (channel == null || channel.Channel == null)
                    continue;
                if (string.Equals(channel.Channel.ChannelName, channelName, StringComparison.Ordinal))
                    return channel;
                if (ignoreCaseMatch == null && string.Equals(channel.Channel.ChannelName, channelName, StringComparison.OrdinalIgnoreCase))
                    ignoreCaseMatch = channel;
            }
            return ignoreCaseMatch;
        }

        /// <summary>The channel a signal belongs to, found by the signal's channel name; null for width and time signals.</summary>
        public CytometerChannel FindChannel(SignalInfo signal)
        {
            if (signal == null)
                return null;
            return FindChannel(signal.ChannelName);
        }

        /// <summary>The first channel with this AD number, or null.</summary>
        public CytometerChannel FindChannelByADID(int adID)
        {
            if (ListChannels == null)
                return null;
            return ListChannels.Find(channel => channel != null && channel.AD_ID == adID);
        }

        /// <summary>AD number of the signal's channel, or -1 when the signal has no channel.</summary>
        public int FindADID(SignalInfo signal)
        {
            CytometerChannel channel = FindChannel(signal);
            return channel == null ? -1 : channel.AD_ID;
        }

        /// <summary>DA number of the signal's channel, or -1 when the signal has no channel.</summary>
        public int FindDAID(SignalInfo signal)
        {
            CytometerChannel channel = FindChannel(signal);
            return channel == null ? -1 : channel.DA_ID;
        }

        /// <summary>
        /// Index in ListSignal of the signal of the given type whose channel name (or, for width
        /// and time signals, signal name) matches, ignoring case; -1 when there is none.
        /// </summary>
        public int FindSignalIndex(string channelName, EnumChannelSignalType signalType)
        {
            if (channelName == null || ListSignal == null)
                return -1;
            for (int i = 0; i < ListSignal.Count; i++)
            {
                SignalInfo signal = ListSignal[i];
                if (signal == null || signal.ChannelSignalType != signalType)
                    continue;
                string name = string.IsNullOrEmpty(signal.ChannelName) ? signal.SignalName : signal.ChannelName;
                if (string.Equals(name, channelName, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
