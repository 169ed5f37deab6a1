/*
 * Numbers the instrument's parts from Part_Connect = 0 upward, bracketed by the sentinels
 * Part_Begin and Part_End. Numbering is implicit, so inserting a part renumbers every part after
 * it.
 */
namespace BelriZa.Command
{
    public enum EPartment
    {
        /// <summary>
        /// Starting at -1 makes Part_End equal the number of real parts, 30, which stays true when
        /// a part is inserted before Part_End.
        /// </summary>
        Part_Begin = -1,
        Part_Connect,
        Part_LiquidDischargePP,
        Part_RedLaser,
        Part_BlueLaser,
        Part_SamplePP,
        Part_SheathDP,
        Part_SheathPV,
        Part_ThrottlePV,
        Part_WastePV,
        Part_WashPP,
        Part_BubblePV,
        Part_BypassPV,
        Part_Alarm,
        Part_Indicator,
        Part_FacePlateSwitch,
        Part_LED,
        Part_VioletLaser,
        Part_UVLaser,
        Part_Collect,
        Part_Waste,
        Part_Sheath,
        Part_Wash,
        Part_SAS_Position,
        Part_SamplerStatus,
        Part_SamplerMode,
        Part_UltravioletLaser,
        Part_InfraredLaser,
        Part_Power,
        Part_HatchCover,
        Part_AutomationConnect,
        Part_End,
    }
}
