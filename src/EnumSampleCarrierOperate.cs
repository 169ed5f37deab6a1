/*
 * Names every sample-loader action as a number. The list covers axis moves and resets, gate, mix,
 * boost and clean steps, lifter and carousel moves, barcode and bay reads, and device-wide
 * actions. Values run consecutively between the Begin and End markers.
 */
namespace BelriZa
{
    public enum EnumSampleCarrierOperate
    {
        /// <summary>
        /// ResetAll is 1, and each following name adds 1. ReadTubeBarcode is therefore 57, and End
        /// is 58.
        /// </summary>
        Begin = 0,
        SampleCarrierOperate_ResetAll,
        SampleCarrierOperate_ResetZ,
        SampleCarrierOperate_ResetY,
        SampleCarrierOperate_ResetX,
        SampleCarrierOperate_MoveToPosition,
        SampleCarrierOperate_MoveX,
        SampleCarrierOperate_MoveY,
        SampleCarrierOperate_MoveZ,
        SampleCarrierOperate_Eject,
        SampleCarrierOperate_Load,
        SampleCarrierOperate_Mix,
        SampleCarrierOperate_Status,
        SampleCarrierOperate_Clean,
        SampleCarrierOperate_Boost,
        SampleCarrierOperate_MoveZToSamplePosition,
        SampleCarrierOperate_MoveZToMixPosition,
        /// <summary>
        /// Standby, Initialize, Prime, DeepClean, PowerOn and PowerOff have no
        /// ISampleCarrierOperate method; they match ICytometer operations instead.
        /// </summary>
        SampleCarrierOperate_Standby,
        SampleCarrierOperate_Initialize,
        SampleCarrierOperate_Prime,
        SampleCarrierOperate_DeepClean,
        /// <summary>
        /// Backflush lines up with the SAS_Switch_Backflush flag on ICytometer, just as Mix and
        /// Boost line up with SAS_Switch_Mix and SAS_Switch_Boost.
        /// </summary>
        SampleCarrierOperate_Backflush,
        SampleCarrierOperate_MoveXTo,
        SampleCarrierOperate_MoveYTo,
        SampleCarrierOperate_MoveZTo,
        SampleCarrierOperate_MoveTo,
        SampleCarrierOperate_PowerOn,
        SampleCarrierOperate_PowerOff,
        /// <summary>
        /// The lifter codes correspond to ISampleCarrierOperate.ResetLifter, MoveLifter and
        /// MoveLifterTo.
        /// </summary>
        SampleCarrierOperate_ResetLifter,
        SampleCarrierOperate_MoveLifter,
        SampleCarrierOperate_MoveLifterTo,
        SampleCarrierOperate_MoveToTubeBarocde,
        SampleCarrierOperate_MoveToHole,
        SampleCarrierOperate_MoveToCarousel,
        SampleCarrierOperate_MoveTubeToSamplePosition,
        SampleCarrierOperate_MoveToTubeExist,
        SampleCarrierOperate_ReadBarcode,
        SampleCarrierOperate_IsTubeExist,
        SampleCarrierOperate_SelfInspection,
        SampleCarrierOperate_ResetPlateMix,
        SampleCarrierOperate_ReadBayStatus,
        SampleCarrierOperate_MoveToReadBayStatusPosition,
        SampleCarrierOperate_SetUserMode,
        SampleCarrierOperate_MoveCarouselToCalibratingPosition,
        SampleCarrierOperate_ReadUniversalLoaderBayStatus,
        SampleCarrierOperate_DetectTubeExisting,
        SampleCarrierOperate_OperateWastePump,
        /// <summary>
        /// This is the code counterpart of calling ResetLifter with ignoreSeizedStatus set to true.
        /// </summary>
        SampleCarrierOperate_ResetLifterIgnoreSeizedStatus,
        SampleCarrierOperate_RestoreSwabForCarousel,
        SampleCarrierOperate_ReadSwabPhotoStatus,
        SampleCarrierOperate_Clean_BeforeResetLifter,
        SampleCarrierOperate_Clean_AfterResetLifter,
        SampleCarrierOperate_GetAutoLoaderAxisStatus,
        SampleCarrierOperate_CheckAutoLoaderHubPlate,
        SampleCarrierOperate_CheckAutoLoaderHubCarousel,
        SampleCarrierOperate_RelaxMotor,
        SampleCarrierOperate_ReadCarouselBarcode,
        SampleCarrierOperate_ReadTubeBarcode,
        /// <summary>
        /// Inserting a name before End renumbers every later value, End included. Any value stored
        /// or compared as a number would then change meaning.
        /// </summary>
        End
    }
}
