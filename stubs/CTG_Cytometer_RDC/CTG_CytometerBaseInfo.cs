// Stand-in for the maker's CTG_Cytometer_RDC assembly: what the instrument reported about itself
// (filled by the status parser) and the gain/detector ranges.

namespace CTG_Cytometer_RDC
{
    /// <summary>Shared instrument identity, versions and dongle state, as last read from the device.</summary>
    public static class CTG_CytometerBaseInfo
    {
        static CTG_CytometerBaseInfo()
        {
            CytometerType = CytometerType.Unknown;
            DongleKey = string.Empty;
            Model = string.Empty;
            SerialNo = string.Empty;
        }

        public static CytometerType CytometerType { get; set; }
        public static bool IsDongleExist { get; set; }
        public static string DongleKey { get; set; }
        public static string Model { get; set; }
        public static string SerialNo { get; set; }

        public static int DAQ_MajorVer { get; set; }
        public static int DAQ_MinorVer { get; set; }
        public static int DAQ_InnerVer { get; set; }
        public static int DAQ_CompileVer { get; set; }
        public static int DAQ_MinorBoardVer { get; set; }
        public static int DAQ_MinorBoardBVer { get; set; }

        public static int SPI_MajorVer { get; set; }
        public static int SPI_MinorVer { get; set; }
        public static int SPI_ThirdVer { get; set; }

        public static int AutoLoader_MajorVer { get; set; }
        public static int AutoLoader_MinorVer { get; set; }
        public static int AutoLoader_InnerVer { get; set; }
    }

    /// <summary>
    /// Range of the user gain and of the detector (DAC) value it is mapped to. Our choice: gain
    /// 0..1000, detector 0..4095 (12-bit DAC).
    /// </summary>
    public static class CTG_GainDefine
    {
        public const int GainMin = 0;
        public const int GainMax = 1000;
        public const int DetectorMin = 0;
        public const int DetectorMax = 4095;
    }
}
