// Stand-in for the maker's CTG_Cytometer_RDC assembly: instrument, sampling and sample-carrier enums.
// Enums need no [Serializable]; BinaryFormatter stores them by value.

namespace CTG_Cytometer_RDC
{
    /// <summary>
    /// Instrument type. Cytometer and FlowVision are also the codes the device reports in its
    /// connect and device-info replies and the codes of Cmd_Set_DeviceType (1 analyzer, 2 sorter).
    /// Cytometer is the analyzer type (Default/Configurable laser deployment); FlowVision is the
    /// sorter type (Dual deployment) that uses the _LX operates, 32 wave channels and the 6-laser
    /// switch map.
    /// </summary>
    public enum CytometerType
    {
        Unknown = 0,
        Cytometer = 1,
        FlowVision = 2,
    }

    /// <summary>How the control board's lasers are deployed; it decides the instrument type.</summary>
    public enum EnumLaser_DeploymentType
    {
        LDT_Default = 0,
        LDT_Configurable = 1,
        LDT_Dual = 2,
    }

    /// <summary>
    /// Sampling mode, both as used by the software and as the hardware sampler reports it.
    /// Manual = pickup, SemiAutomatic = pickup with pressure (SAS), SIPPER_CARRIER_TUBES = plate
    /// sampler (FAS); the three SipperTube modes are the universal loader's single-position (1),
    /// carousel (15) and plate (50) modes; Automatic is the universal-loader hardware.
    /// </summary>
    public enum EnumSamplingMode
    {
        Manual = 0,
        SemiAutomatic = 1,
        SIPPER_CARRIER_TUBES = 2,
        SipperTube_1 = 3,
        SipperTube_15 = 4,
        SipperTube_50 = 5,
        Automatic = 6,
        Unknown = 7,
    }

    /// <summary>
    /// Sample carrier type. The plate sampler's carriers run from ENUM_SampleCarrierType_1_5_ML_TUBE
    /// up to (not including) the universal-loader carousel; EnumPlateA lies in that range but is
    /// not supported. The code iterates with ++.
    /// </summary>
    public enum EnumSampleCarrierType
    {
        ENUM_SampleCarrierType_1_5_ML_TUBE = 0,
        ENUM_SampleCarrierType_2_ML_TUBE = 1,
        ENUM_SampleCarrierType_96_WELL_PLATE = 2,
        ENUM_SampleCarrierType_384_WELL_PLATE = 3,
        EnumPlateA = 4,
        ENUM_SampleCarrierType_UNIVERSALLOADERCAROUSEL = 5,
    }

    /// <summary>Operation a command list performs; carried by the list and reported back with its result.</summary>
    public enum EnumOperateType
    {
        Connect,
        PowerOff,
        PowerOn,
        Initialize,
        Exit,
        Run,
        Stop,
        Prime,
        FluidicModuleSelfChecking,
        Clean,
        StandBy,
        Load,
        WashIn,
        Reset_Sampler,
        Flow_Speed_Check,
        Flow_Speed_Check_Stop,
        Daily_Clean,
        Daily_Clean_Stop,
        SystemStartup,
        CancelSystemStartup,
        CleanSwab_Start,
        CleanSwab_Stop,
        Switch_Laser,
        Switch_Laser_Begin,
        Debug_Debug_SwitchLaser_Begin,
        Debug_Debug_SwitchLaser_Close_Begin,
        Station_Button_P2,
        Bubble_Clean_Check_CheckAgain,
    }

    /// <summary>Detector sensitivity mode, kept by CytometerInfo across reloads (no value is named by the driver).</summary>
    public enum EnumSensitivityMode
    {
    }

    /// <summary>Data layout versions, written as int in front of configuration data.</summary>
    public enum EnumVersionData
    {
        DataVerssion1 = 1,
        DataVerssion2 = 2,
    }

    /// <summary>Tag written before each object in UniversalLoader.cfg.</summary>
    public enum EUniversalLoaderSettingType
    {
        Carousel = 0,
        Plate = 1,
        Setting = 2,
    }

    /// <summary>Kind of threshold on a trigger channel: a fixed height threshold, or an automatic (relative) one.</summary>
    public enum EnumThresholdTypeDefine
    {
        Height = 0,
        RelativeThreshold = 1,
    }

    /// <summary>
    /// How the primary and second trigger channels combine; sent as an int. The default value
    /// (TriggerLogic_Single) means the second channel is not used.
    /// </summary>
    public enum EnumTriggerLogicDefine
    {
        TriggerLogic_Single = 0,
        TriggerLogic_AND = 1,
        OR = 2,
    }
}
