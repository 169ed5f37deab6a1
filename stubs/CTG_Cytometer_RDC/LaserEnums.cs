// Stand-in for the maker's CTG_Cytometer_RDC assembly: laser and WDM identifiers and laser-command enums.

namespace CTG_Cytometer_RDC
{
    /// <summary>Laser slot 0..5 (cast from int); NullLaser (-1) is "no laser" and is always available.</summary>
    public enum EnumLaser_ID
    {
        NullLaser = -1,
        EnumLaser_ID_1 = 0,
        EnumLaser_ID_2 = 1,
        EnumLaser_ID_3 = 2,
        EnumLaser_ID_4 = 3,
        EnumLaser_ID_5 = 4,
        EnumLaser_ID_6 = 5,
    }

    /// <summary>
    /// WDM slot 0..5 (cast from int; default WDM names are these names). NullWDM (-1) is "no WDM":
    /// the WDM_ID of the FSC channels and the not-found value.
    /// </summary>
    public enum EnumWDM_ID
    {
        NullWDM = -1,
        EnumWDM_ID_1 = 0,
        EnumWDM_ID_2 = 1,
        EnumWDM_ID_3 = 2,
        EnumWDM_ID_4 = 3,
        EnumWDM_ID_5 = 4,
        EnumWDM_ID_6 = 5,
    }

    /// <summary>
    /// Laser hardware type. LT_PD (0, the default) is read through its photodiode with the other
    /// lasers switched as needed; the others are switched on alone. GCOM answers a read as
    /// low, high, power; LT_Analog is flagged 1 in Cmd_Set_Laser_Type.
    /// </summary>
    public enum EnumLaserType
    {
        LT_PD = 0,
        GCOM = 1,
        LT_Analog = 2,
    }

    /// <summary>Parameter positions of Cmd_Laser_Input: board number, then serial number.</summary>
    public enum EnumLaser_Input
    {
        LASER_INPUT_TUBE_LOCATION = 0,
        LASER_INPUT_TUBE_TYPE = 1,
    }

    /// <summary>Reply positions of Cmd_Laser_Input (non-GCOM order: power, high, low).</summary>
    public enum EnumToLaser_Input
    {
        LASER_STATUS_POWER = 0,
    }

    /// <summary>Health of a laser's measured power.</summary>
    public enum EnumLaserPowerStatus
    {
        ON = 0,
        WARNING = 1,
        ERROR = 2,
    }
}
