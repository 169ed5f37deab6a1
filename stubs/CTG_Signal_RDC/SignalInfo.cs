// Stand-in for the maker's CTG_Signal_RDC assembly: the signal and channel identities that a
// CytometerInfo lists (one height and one area signal per channel, plus width and time).
using System;

namespace CTG_Signal_RDC
{
    /// <summary>Kind of value a signal carries.</summary>
    public enum EnumChannelSignalType
    {
        Channel_Type_H = 0,
        Channel_Type_A = 1,
        Channel_Type_Extern = 2,
        Channel_Type_Time = 3,
    }

    /// <summary>
    /// Channel identity. The adaptor gives FSC and SSC their own IDs, numbers further SSC channels
    /// Channel_SSC1 + n and fluorescence channels 3, 4, 5 ... (cast from int), and builds the
    /// width signal's ID as Channel_SSC | Channel_Time, so the ranges below must not overlap.
    /// </summary>
    public enum EnumChannelDefine
    {
        Channel_FSC = 1,
        Channel_SSC = 2,
        // 3 .. 99: fluorescence channels, numbered in order of generation.
        Channel_SSC1 = 100,          // 100 .. 199: SSC1, SSC2, ...
        TimeClans = 1000,            // inverted-detector channel: sent as DetectorMax - voltage
        Channel_Time = 0x10000,
    }

    /// <summary>A channel's identity: its ID and its name.</summary>
    [Serializable]
    public class Channel
    {
        public EnumChannelDefine ChannelID { get; set; }
        public string ChannelName { get; set; }

        public Channel()
        {
            ChannelName = string.Empty;
        }
    }

    /// <summary>One displayable signal of a channel (height, area) or of the instrument (width, time).</summary>
    [Serializable]
    public class SignalInfo
    {
        public EnumChannelDefine ChannelID { get; set; }
        public string ChannelName { get; set; }
        public string Label { get; set; }
        /// <summary>Name of a signal that belongs to no single channel, e.g. "FSC-Width" or "Time".</summary>
        public string SignalName { get; set; }
        public EnumChannelSignalType ChannelSignalType { get; set; }
        public int RangeDeviceMin { get; set; }
        public int RangeDeviceMax { get; set; }

        public SignalInfo()
        {
            ChannelName = string.Empty;
            Label = string.Empty;
            SignalName = string.Empty;
        }
    }

    /// <summary>
    /// Device and display ranges of the height and area signals. The device minimums are scaled by
    /// each channel's HScaling (multiplied) and AScaling (divided); the values are our choice.
    /// </summary>
    public static class CytometerRangeDevice
    {
        public const float RangeDeviceMin_H = 1f;
        public const float RangeDeviceMin_A = 1f;
        public const int RangeSoftWareMax_H = 1000000;
        public const int RangeSoftWareMax_A = 10000000;
    }
}
