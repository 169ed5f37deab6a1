namespace BelriZa.Properties {
    /// <summary>
    ///   Резервный класс ресурсов со строгой типизацией для поиска локализованных строк и т. д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX, а затем перезапустите ResGen
    // с параметром /str или перестройте свой VS-проект.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BelriZa.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурсов со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string FaiedToApplyUSBConfiguration {
            get {
                return ResourceManager.GetString("FaiedToApplyUSBConfiguration", resourceCulture);
            }
        }
        
        internal static string FASSamplerError {
            get {
                return ResourceManager.GetString("FASSamplerError", resourceCulture);
            }
        }
        
        internal static string PunctuationColon {
            get {
                return ResourceManager.GetString("PunctuationColon", resourceCulture);
            }
        }
        
        internal static string SASSamplerError {
            get {
                return ResourceManager.GetString("SASSamplerError", resourceCulture);
            }
        }
        
        internal static string STRING_Autoloader_Disconnected {
            get {
                return ResourceManager.GetString("STRING_Autoloader_Disconnected", resourceCulture);
            }
        }
        
        internal static string STRING_AutomationError {
            get {
                return ResourceManager.GetString("STRING_AutomationError", resourceCulture);
            }
        }
        
        internal static string STRING_Backflushing {
            get {
                return ResourceManager.GetString("STRING_Backflushing", resourceCulture);
            }
        }
        
        internal static string STRING_Backfluskcompleted {
            get {
                return ResourceManager.GetString("STRING_Backfluskcompleted", resourceCulture);
            }
        }
        
        internal static string STRING_BlueLaserPower_Error {
            get {
                return ResourceManager.GetString("STRING_BlueLaserPower_Error", resourceCulture);
            }
        }
        
        internal static string STRING_BlueLaserPower_Warning {
            get {
                return ResourceManager.GetString("STRING_BlueLaserPower_Warning", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Alarm_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Alarm_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_AlarmEnable_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_AlarmEnable_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_BlueLaser_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_BlueLaser_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Bubble_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Bubble_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_BubblePV_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_BubblePV_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Bypass_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Bypass_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_BypassPV_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_BypassPV_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Clean_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Clean_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_DCMotor_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_DCMotor_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_DCMotorPower_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_DCMotorPower_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_DebugAD_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_DebugAD_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Error_Failed {
            get {
                return ResourceManager.GetString("STRING_Cmd_Error_Failed", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Error_Timeout {
            get {
                return ResourceManager.GetString("STRING_Cmd_Error_Timeout", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_FullAuto_HorizontalMove_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_FullAuto_HorizontalMove_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_FullAuto_InAndOut_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_FullAuto_InAndOut_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_FullAuto_LongitudinalMove_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_FullAuto_LongitudinalMove_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_FullAuto_Mode_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_FullAuto_Mode_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_FullAuto_ResetAll_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_FullAuto_ResetAll_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_FullAuto_ResetHorizontal_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_FullAuto_ResetHorizontal_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_FullAuto_ResetLongitudinal_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_FullAuto_ResetLongitudinal_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_FullAuto_ResetVertical_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_FullAuto_ResetVertical_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_FullAuto_Sampling_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_FullAuto_Sampling_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_FullAuto_Status_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_FullAuto_Status_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_FullAuto_VerticalMove_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_FullAuto_VerticalMove_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_GetMonitor2Data_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_GetMonitor2Data_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_GetMonitorData_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_GetMonitorData_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_GetMonitorDataFilter_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_GetMonitorDataFilter_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_I2C_Input_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_I2C_Input_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_I2C_Output_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_I2C_Output_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Indicator_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Indicator_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_IO_Input_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_IO_Input_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_IO_Output_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_IO_Output_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Laser_Input_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Laser_Input_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Laser_Output_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Laser_Output_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_LED_Output_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_LED_Output_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_LiquidDischargePP_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_LiquidDischargePP_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_OpenLaser_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_OpenLaser_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_RedLaser_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_RedLaser_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_RS485_Input_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_RS485_Input_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_RS485_Output_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_RS485_Output_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Run_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Run_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_RunHigh_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_RunHigh_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_RunLow_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_RunLow_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_RunMiddle_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_RunMiddle_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SamplePP_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SamplePP_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Sampler_Control_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Sampler_Control_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Sampler_Reset_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Sampler_Reset_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Sampler_Shake_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Sampler_Shake_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Sampler_Status_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Sampler_Status_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Sampler_StepMotor_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Sampler_StepMotor_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Sampler_StepMotorLock_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Sampler_StepMotorLock_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetChannel_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetChannel_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetDelay_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetDelay_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetDelta_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetDelta_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetGPIO4_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetGPIO4_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetHV_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetHV_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetHVMode_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetHVMode_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetMonChannel_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetMonChannel_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetMonScale_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetMonScale_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetMonTriggerVal_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetMonTriggerVal_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetSimCell_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetSimCell_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetSimDelay_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetSimDelay_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetThreshold_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetThreshold_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetTIA_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetTIA_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetTriggerLogic_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetTriggerLogic_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetTTVal_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetTTVal_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SetTVal_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SetTVal_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SheathDP_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SheathDP_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SheathPV_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SheathPV_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_SPISend_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_SPISend_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Status_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Status_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_StepMotor_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_StepMotor_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_Stop_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_Stop_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_StopClean_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_StopClean_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_ThrottlePV_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_ThrottlePV_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_UnKnown_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_UnKnown_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_UVLaser_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_UVLaser_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_VioletLaser_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_VioletLaser_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_WashIn_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_WashIn_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_WashOut_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_WashOut_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_WashPP_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_WashPP_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Cmd_WastePV_Name {
            get {
                return ResourceManager.GetString("STRING_Cmd_WastePV_Name", resourceCulture);
            }
        }
        
        internal static string STRING_Command_CommunicationError {
            get {
                return ResourceManager.GetString("STRING_Command_CommunicationError", resourceCulture);
            }
        }
        
        internal static string STRING_CompletedDeepCleaning {
            get {
                return ResourceManager.GetString("STRING_CompletedDeepCleaning", resourceCulture);
            }
        }
        
        internal static string STRING_CompletedFluidicModuleSelfChecking {
            get {
                return ResourceManager.GetString("STRING_CompletedFluidicModuleSelfChecking", resourceCulture);
            }
        }
        
        internal static string STRING_CompletedInitializing {
            get {
                return ResourceManager.GetString("STRING_CompletedInitializing", resourceCulture);
            }
        }
        
        internal static string STRING_CompletedPowerOffing {
            get {
                return ResourceManager.GetString("STRING_CompletedPowerOffing", resourceCulture);
            }
        }
        
        internal static string STRING_CompletedPowerOning {
            get {
                return ResourceManager.GetString("STRING_CompletedPowerOning", resourceCulture);
            }
        }
        
        internal static string STRING_CompletedPriming {
            get {
                return ResourceManager.GetString("STRING_CompletedPriming", resourceCulture);
            }
        }
        
        internal static string STRING_Cytometer_AddChannel {
            get {
                return ResourceManager.GetString("STRING_Cytometer_AddChannel", resourceCulture);
            }
        }
        
        internal static string STRING_Cytometer_DeleteChannel {
            get {
                return ResourceManager.GetString("STRING_Cytometer_DeleteChannel", resourceCulture);
            }
        }
        
        internal static string STRING_Cytometer_ModifyChannel {
            get {
                return ResourceManager.GetString("STRING_Cytometer_ModifyChannel", resourceCulture);
            }
        }
        
        internal static string STRING_DeepCleaning {
            get {
                return ResourceManager.GetString("STRING_DeepCleaning", resourceCulture);
            }
        }
        
        internal static string STRING_Disconnect {
            get {
                return ResourceManager.GetString("STRING_Disconnect", resourceCulture);
            }
        }
        
        internal static string STRING_DongleNoMatch {
            get {
                return ResourceManager.GetString("STRING_DongleNoMatch", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_0 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_0", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_0X20 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_0X20", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_0X21 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_0X21", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_0X22 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_0X22", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_0X23 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_0X23", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_0X24 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_0X24", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_1 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_1", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_10 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_10", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_10000 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_10000", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_10001 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_10001", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_1024 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_1024", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_1025 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_1025", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_1026 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_1026", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_1031 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_1031", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_1032 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_1032", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_1033 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_1033", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_11 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_11", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_12 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_12", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_13 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_13", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_2 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_2", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3072 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3072", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3075 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3075", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3076 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3076", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3077 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3077", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3078 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3078", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3079 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3079", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3080 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3080", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3081 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3081", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3082 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3082", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3083 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3083", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3084 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3084", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3085 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3085", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3086 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3086", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_3087 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_3087", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_4 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_4", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_5 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_5", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_6 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_6", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_7 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_7", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_8 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_8", resourceCulture);
            }
        }
        
        internal static string STRING_ERRORLIST_9 {
            get {
                return ResourceManager.GetString("STRING_ERRORLIST_9", resourceCulture);
            }
        }
        
        internal static string STRING_Executing_Command_Error {
            get {
                return ResourceManager.GetString("STRING_Executing_Command_Error", resourceCulture);
            }
        }
        
        internal static string STRING_Executing_Command_Timeout {
            get {
                return ResourceManager.GetString("STRING_Executing_Command_Timeout", resourceCulture);
            }
        }
        
        internal static string STRING_FluidicModuleSelfChecking {
            get {
                return ResourceManager.GetString("STRING_FluidicModuleSelfChecking", resourceCulture);
            }
        }
        
        internal static string STRING_InstrumentInitializing {
            get {
                return ResourceManager.GetString("STRING_InstrumentInitializing", resourceCulture);
            }
        }
        
        internal static string STRING_Instrumentreadystandby {
            get {
                return ResourceManager.GetString("STRING_Instrumentreadystandby", resourceCulture);
            }
        }
        
        internal static string STRING_Instrumentstandby {
            get {
                return ResourceManager.GetString("STRING_Instrumentstandby", resourceCulture);
            }
        }
        
        internal static string STRING_Invalid_Data {
            get {
                return ResourceManager.GetString("STRING_Invalid_Data", resourceCulture);
            }
        }
        
        internal static string STRING_Invalid_Data_Format {
            get {
                return ResourceManager.GetString("STRING_Invalid_Data_Format", resourceCulture);
            }
        }
        
        internal static string STRING_Invalid_Data_Identifier {
            get {
                return ResourceManager.GetString("STRING_Invalid_Data_Identifier", resourceCulture);
            }
        }
        
        internal static string STRING_Invalid_Data_Version {
            get {
                return ResourceManager.GetString("STRING_Invalid_Data_Version", resourceCulture);
            }
        }
        
        internal static string STRING_Invalid_Verification_Code {
            get {
                return ResourceManager.GetString("STRING_Invalid_Verification_Code", resourceCulture);
            }
        }
        
        internal static string STRING_InvalidDongle {
            get {
                return ResourceManager.GetString("STRING_InvalidDongle", resourceCulture);
            }
        }
        
        internal static string STRING_MIXINTENSITY_2 {
            get {
                return ResourceManager.GetString("STRING_MIXINTENSITY_2", resourceCulture);
            }
        }
        
        internal static string STRING_MIXINTENSITY_3 {
            get {
                return ResourceManager.GetString("STRING_MIXINTENSITY_3", resourceCulture);
            }
        }
        
        internal static string STRING_MIXINTENSITY_4 {
            get {
                return ResourceManager.GetString("STRING_MIXINTENSITY_4", resourceCulture);
            }
        }
        
        internal static string STRING_MIXINTENSITY_5 {
            get {
                return ResourceManager.GetString("STRING_MIXINTENSITY_5", resourceCulture);
            }
        }
        
        internal static string STRING_NoDongle {
            get {
                return ResourceManager.GetString("STRING_NoDongle", resourceCulture);
            }
        }
        
        internal static string STRING_NoPreStatus {
            get {
                return ResourceManager.GetString("STRING_NoPreStatus", resourceCulture);
            }
        }
        
        internal static string STRING_OperateManageLoadException {
            get {
                return ResourceManager.GetString("STRING_OperateManageLoadException", resourceCulture);
            }
        }
        
        internal static string STRING_PowerOffing {
            get {
                return ResourceManager.GetString("STRING_PowerOffing", resourceCulture);
            }
        }
        
        internal static string STRING_PowerOning {
            get {
                return ResourceManager.GetString("STRING_PowerOning", resourceCulture);
            }
        }
        
        internal static string STRING_Priming {
            get {
                return ResourceManager.GetString("STRING_Priming", resourceCulture);
            }
        }
        
        internal static string STRING_RedLaserPower_Error {
            get {
                return ResourceManager.GetString("STRING_RedLaserPower_Error", resourceCulture);
            }
        }
        
        internal static string STRING_RedLaserPower_Warning {
            get {
                return ResourceManager.GetString("STRING_RedLaserPower_Warning", resourceCulture);
            }
        }
        
        internal static string STRING_ResetSamplerCompleted {
            get {
                return ResourceManager.GetString("STRING_ResetSamplerCompleted", resourceCulture);
            }
        }
        
        internal static string STRING_ResettingSampler {
            get {
                return ResourceManager.GetString("STRING_ResettingSampler", resourceCulture);
            }
        }
        
        internal static string STRING_SampleBoostCompleted {
            get {
                return ResourceManager.GetString("STRING_SampleBoostCompleted", resourceCulture);
            }
        }
        
        internal static string STRING_SampleBoosting {
            get {
                return ResourceManager.GetString("STRING_SampleBoosting", resourceCulture);
            }
        }
        
        internal static string STRING_SubCode_Disconnect {
            get {
                return ResourceManager.GetString("STRING_SubCode_Disconnect", resourceCulture);
            }
        }
        
        internal static string STRING_SubCode_Failed {
            get {
                return ResourceManager.GetString("STRING_SubCode_Failed", resourceCulture);
            }
        }
        
        internal static string STRING_SubCode_TimeOut {
            get {
                return ResourceManager.GetString("STRING_SubCode_TimeOut", resourceCulture);
            }
        }
        
        internal static string STRING_UNKNOWN_ERROR {
            get {
                return ResourceManager.GetString("STRING_UNKNOWN_ERROR", resourceCulture);
            }
        }
        
        internal static string STRING_USB_CommunicationError {
            get {
                return ResourceManager.GetString("STRING_USB_CommunicationError", resourceCulture);
            }
        }
        
        internal static string STRING_VioletLaserPower_Error {
            get {
                return ResourceManager.GetString("STRING_VioletLaserPower_Error", resourceCulture);
            }
        }
        
        internal static string STRING_VioletLaserPower_Warning {
            get {
                return ResourceManager.GetString("STRING_VioletLaserPower_Warning", resourceCulture);
            }
        }
    }
}
