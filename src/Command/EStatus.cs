/*
 * Lists every reportable state of the instrument's parts as one flat enum numbered implicitly from
 * Status_None = 0. Each part's states sit together, and a value depends only on its position, so
 * inserting a member shifts every later number. That matters wherever these values are stored or
 * compared as integers.
 */
namespace BelriZa.Command
{
    public enum EStatus
    {
        Status_None,
        Status_Connect,
        Status_Disconnect,
        Status_LiquidDischargePP_Stop,
        Status_LiquidDischargePP_Run,
        /// <summary>
        /// Each laser has four states in the order OFF, Closing, Opening, ON; the red laser takes 5
        /// to 8 and each following laser group starts 4 higher.
        /// </summary>
        Status_RedLaser_OFF,
        Status_RedLaser_Closing,
        Status_RedLaser_Opening,
        Status_RedLaser_ON,
        Status_BlueLaser_OFF,
        Status_BlueLaser_Closing,
        Status_BlueLaser_Opening,
        Status_BlueLaser_ON,
        Status_VioletLaser_OFF,
        Status_VioletLaser_Closing,
        Status_VioletLaser_Opening,
        Status_VioletLaser_ON,
        Status_UVLaser_OFF,
        Status_UVLaser_Closing,
        Status_UVLaser_Opening,
        Status_UVLaser_ON,
        Status_SamplePP_Stop,
        Status_SamplePP_Run,
        Status_SamplePP_Reserve,
        Status_SheathDP_Stop,
        Status_SheathDP_Run,
        Status_SheathPV_OFF,
        Status_SheathPV_ON,
        Status_ThrottlePV_OFF,
        Status_ThrottlePV_ON,
        Status_WastePV_OFF,
        Status_WastePV_ON,
        Status_WashPP_Stop,
        Status_WashPP_Run,
        Status_WashPP_Reserve,
        Status_BubblePV_OFF,
        Status_BubblePV_ON,
        Status_BypassPV_OFF,
        Status_BypassPV_ON,
        Status_Alarm_OFF,
        Status_Alarm_ON,
        Status_Indicator_OFF,
        Status_Indicator_ON,
        Status_LED_OFF,
        Status_LED_ON,
        Status_FacePlateSwitch_OFF,
        Status_FacePlateSwitch_ON,
        Status_Collect_Stop,
        Status_Collect_Run,
        Status_Waste_Normal,
        Status_Waste_Warning,
        Status_Waste_Error,
        Status_Sheath_Normal,
        Status_Sheath_Warning,
        Status_Sheath_Error,
        Status_Wash_Normal,
        Status_Wash_Warning,
        Status_Wash_Error,

        /// <summary>
        /// The eight position states run 58 to 65 in the same order as EnumSASPosition P0 to P7 (0
        /// to 7), so adding 58 to a position gives its state: P3 becomes 61, Status_SAS_Pos_P3.
        /// </summary>
        Status_SAS_Pos_P0,
        Status_SAS_Pos_P1,
        Status_SAS_Pos_P2,
        Status_SAS_Pos_P3,
        Status_SAS_Pos_P4,
        Status_SAS_Pos_P5,
        Status_SAS_Pos_P6,
        Status_SAS_Pos_P7,
        Status_Sampler_Normal,
        Status_Sampler_Warning,
        Status_Sampler_Error,
        Status_Sampler_Unknown,
        Status_Sampler_Manual,
        Status_Sampler_SemiAutomatic,
        Status_Sampler_WellPlate_96,
        Status_Sampler_TubePlate_36,
        Status_Sampler_UniversalLoader_Single,
        Status_Sampler_UniversalLoader_Carousel,
        Status_Sampler_UniversalLoader_Plate,
        Status_UltravioletLaser_OFF,
        Status_UltravioletLaser_Closing,
        Status_UltravioletLaser_Opening,
        Status_UltravioletLaser_ON,
        Status_InfraredLaser_OFF,
        Status_InfraredLaser_Closing,
        Status_InfraredLaser_Opening,
        Status_InfraredLaser_ON,
        /// <summary>
        /// Power lists Unknown (85) before On and Off; the automation link states close the enum at
        /// 92.
        /// </summary>
        Status_Power_Unknown,
        Status_Power_On,
        Status_Power_Off,
        Status_HatchCover_Open,
        Status_HatchCover_Close,

        Status_Automation_Unknown,
        Status_Automation_Connect,
        Status_Automation_Disconnect,

        Status_Primer_Flow,
        Status_Sheath_Flow,
        Status_Sample_Flow

    }
}
