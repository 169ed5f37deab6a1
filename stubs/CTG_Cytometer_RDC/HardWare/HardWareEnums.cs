// Stand-in for the maker's CTG_Cytometer_RDC assembly (HardWare): small enums of the hardware model.
// Enums need no [Serializable]; BinaryFormatter stores them as their underlying value.

namespace CTG_Cytometer_RDC.HardWare
{
    /// <summary>Photodiode that reads a laser's power. Default lasers use the PD with the same index (PD n = laser n).</summary>
    public enum EnumPD_ID
    {
        EnumPD_ID_NONE = -1,
        EnumPD_ID_1 = 0,
        EnumPD_ID_2 = 1,
        EnumPD_ID_3 = 2,
        EnumPD_ID_4 = 3,
        EnumPD_ID_5 = 4,
        EnumPD_ID_6 = 5,
    }

    /// <summary>Port type of a WDM; single-port WDMs offer 6 usable channels, dual-port ones 3.</summary>
    public enum EnumWDM_Type
    {
        EnumSinglePort = 0,
        EnumDualPort = 1,
    }

    /// <summary>Carrier type of the old (version 4) tube plate sampler setting.</summary>
    public enum TubePlateType
    {
        TubePlateNone = 0,
    }
}
