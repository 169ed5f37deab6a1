// Stand-in for the maker's CTG_Cytometer_RDC assembly (HardWare): constants and small static helpers.
using System;

namespace CTG_Cytometer_RDC.HardWare
{
    public static class CTG_LaserDefine
    {
        /// <summary>Number of laser slots a control board holds.</summary>
        public const int CONST_INT_6LaserNumber = 6;
    }

    public static class CTG_WDMDefine
    {
        /// <summary>Number of WDM slots a control board holds (also the size of the priority table).</summary>
        public const int CONST_INT_Max6WDMNumber = 6;
    }

    public static class CTG_SampleCarrierDefine
    {
        /// <summary>
        /// Carrier types from Min (inclusive) to Max (exclusive) each get one tube/plate sampler
        /// setting in the control board; the universal loader carousel (Max) has its own settings.
        /// </summary>
        public const EnumSampleCarrierType CONST_ENUM_HighUsedSampleCarrierIndexMinValue = EnumSampleCarrierType.ENUM_SampleCarrierType_1_5_ML_TUBE;
        public const EnumSampleCarrierType CONST_ENUM_HighUsedSampleCarrierIndexMaxValue = EnumSampleCarrierType.ENUM_SampleCarrierType_UNIVERSALLOADERCAROUSEL;
    }

    public static class CTG_LaserPD_Utility
    {
        /// <summary>
        /// True when the laser and the photodiode have the same sequence number (laser n is
        /// read by PD n). EnumPD_ID_NONE matches no laser.
        /// </summary>
        public static bool IsSameSequenceNo(EnumLaser_ID laserID, EnumPD_ID pdID)
        {
            if (pdID == EnumPD_ID.EnumPD_ID_NONE)
                return false;
            return (int)laserID == (int)pdID;
        }
    }

    public static class CTG_CytometerConstStringDefine
    {
        public const string FSC = "FSC";
        public const string SSC = "SSC";

        /// <summary>True only for the plain side-scatter name "SSC" (case-insensitive, surrounding blanks ignored).</summary>
        public static bool IsPureSSCChannelName(string name)
        {
            if (name == null)
                return false;
            return string.Equals(name.Trim(), SSC, StringComparison.OrdinalIgnoreCase);
        }
    }
}
