// Stand-in for the maker's CTG_Cytometer_RDC assembly (HardWare): a channel's gain-to-detector-voltage curve.
using System;
using System.Collections.Generic;

namespace CTG_Cytometer_RDC.HardWare
{
    /// <summary>Detector settings for one gain: the voltage to set, and the hop voltage below which the device must first go to 0.</summary>
    [Serializable]
    public class APDGainInfo
    {
        public int Voltage { get; set; }
        public int HopVoltage { get; set; }
    }

    /// <summary>
    /// Calibration curve of one detector channel (ID = channel ID): ListGain[i] gives
    /// ListDetect[i] volts; ListGain is ascending.
    /// </summary>
    [Serializable]
    public class CTG_APDGain
    {
        public int ID { get; set; }
        public string Name { get; set; } = string.Empty;
        public List<int> ListDetect { get; set; } = new List<int>();
        public List<int> ListGain { get; set; } = new List<int>();
        public int RecommendationGain { get; set; } = 1;

        /// <summary>
        /// Voltage for a gain: the gain is clamped to [GainMin, GainMax]; without calibration points
        /// the voltage is (DetectorMax - DetectorMin) scaled by the gain's position in the gain
        /// range (as CTG_ControlBoard.GetVoltage does), otherwise it is interpolated linearly
        /// between the points and clamped to the first and last point. Fluorescence (APD)
        /// channels get a HopVoltage equal to the voltage at digitalGain, the lowest gain the APD
        /// is set to directly; other channels get HopVoltage 0 (no hop).
        /// </summary>
        public APDGainInfo GetDetectorByGain(int gain, int digitalGain, bool isFluorescence)
        {
            APDGainInfo info = new APDGainInfo();
            info.Voltage = GainToVoltage(gain);
            info.HopVoltage = isFluorescence ? GainToVoltage(digitalGain) : 0;
            return info;
        }

        public bool IsEqual(CTG_APDGain other)
        {
            if (other == null)
                return false;
            return ID == other.ID && Name == other.Name && RecommendationGain == other.RecommendationGain
                && SameList(ListDetect, other.ListDetect) && SameList(ListGain, other.ListGain);
        }

        private int GainToVoltage(int gain)
        {
            if (gain < CTG_GainDefine.GainMin)
                gain = CTG_GainDefine.GainMin;
            if (gain > CTG_GainDefine.GainMax)
                gain = CTG_GainDefine.GainMax;

            int n = (ListGain == null || ListDetect == null) ? 0 : Math.Min(ListGain.Count, ListDetect.Count);
            if (n == 0)
            {
                double deltaDetector = CTG_GainDefine.DetectorMax - CTG_GainDefine.DetectorMin;
                double gainRange = CTG_GainDefine.GainMax - CTG_GainDefine.GainMin;
                if (gainRange <= 0)
                    return 0;
                return (int)(deltaDetector * (gain - CTG_GainDefine.GainMin) / gainRange);
            }

            if (gain <= ListGain[0])
                return ListDetect[0];
            for (int i = 1; i < n; i++)
            {
                if (gain <= ListGain[i])
                {
                    float gainDifference = ListGain[i] - ListGain[i - 1];
                    if (gainDifference == 0)
                        return ListDetect[i];
                    float detectDifference = ListDetect[i] - ListDetect[i - 1];
                    return (int)(ListDetect[i - 1] + (gain - ListGain[i - 1]) / gainDifference * detectDifference);
                }
            }
            return ListDetect[n - 1];
        }

        private static bool SameList(List<int> a, List<int> b)
        {
            if (a == null || b == null)
                return a == b;
            if (a.Count != b.Count)
                return false;
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }
    }
}
