/*
 * Defines the control surface of one flow cytometer. As an observer subject, it carries
 * configuration objects, acquisition counters and status enums. Most state changes, such as Prime,
 * StandBy, Load, Clean, collection and power, return int codes. Raw traffic goes through
 * SendCommand, SendCommandList and SendOperate. Loader work is delegated to CurrentSampleCarrier,
 * which SetSampleCarrier chooses, and completion or error comes back through the
 * SampleCarrierOperate handlers. Laser power can be read in one call or through a Begin,
 * ReadDirect, End sequence that shares an isDisconnect flag passed by reference.
 */
using CMN_Patterns.Observer;
using BelriZa.HardWare;
using CTG_Cytometer_RDC;
using System;
using System.Collections.Generic;
using BelriZa.Command;
using CTG_Signal_RDC;
using CTG_Cytometer_RDC.HardWare;

namespace BelriZa
{
    /// <summary>
    /// Extending ISubject lets implementations notify registered observers. Which changes trigger a
    /// notification is left to the implementation.
    /// </summary>
    public interface ICytometer : ISubject
    {

        /// <summary>
        /// Read-only to callers, and ResetIsRestartRequired is the interface's only other member
        /// tied to it.
        /// </summary>
        bool IsRestartRequired { get; }

        /// <summary>
        /// This is the same type as the argument to GetDifferenceCytometer, which takes a tube's
        /// CytometerInfo and returns the differences as a string.
        /// </summary>
        CytometerInfo CytometerInfo { get; set; }

        /// <summary>
        /// 指向实例的描述类
        /// </summary>
        CTG_CytometerInfo_Adaptor CytometerAdaptor { get; set; }

        /// <summary>
        /// The full qualification pins the type to the BelriZa.HardWare one, even if the
        /// also-imported CTG_Cytometer_RDC.HardWare namespace declares a type of the same
        /// name.
        /// </summary>
        BelriZa.HardWare.CTG_CytometerDeviceConfiguration CytometerDevice { get; set; }

        /// <summary>
        /// 指向实例的描述类
        /// </summary>
        CTG_CytometerParameterConfiguration CytometerParameter { get; set; }

        /// <summary>
        /// 总 Event 数
        /// </summary>
        long Total { get; set; }
        /// <summary>
        /// AQ 时丢失的Event 总数 
        /// </summary>
        long AbortTotal { get; set; }
        /// <summary>
        /// 主板丢失的Event 总数
        /// </summary>
        long LostTotal { get; set; }
        /// <summary>
        /// AQ 时丢失的Package 总数
        /// </summary>
        long AbortPackage { get; set; }
        /// <summary>
        /// 主板丢失的Package 总数
        /// </summary>
        long LostPackage { get; set; }

        /// <summary>
        /// 速度
        /// </summary>
        float Speed { get; set; }
        /// <summary>
        /// AQ 时丢失的 Event 比例
        /// </summary>
        float AbortScale { get; set; }

        /// <summary>
        /// Error is a raw int, as DeviceStatus below is. The connection, overall, collection and
        /// fluid states use enums instead.
        /// </summary>
        int Error { get; set; }

        /// <summary>
        /// 设备当前的状态
        /// </summary>
        int DeviceStatus { get; set; }

        /// <summary>
        /// 设备状态（运行、清洗和内部灌注）
        /// </summary>
        EDeviceLogic DeviceLogic { get; set; }

        /// <summary>
        /// 设备采集的状态
        /// </summary>
        ECollectStatus CollectStatus { get; set; }


        /// <summary>
        /// 设备连接状态
        /// </summary>
        ECytometerConnect CytometerConnect { get; set; }

        /// <summary>
        /// 流式仪连接自动化（USB/CAN）的连接状态
        /// </summary>
        ECytometerConnect AutomationConnect { get; set; }
        /// <summary>
        /// 总体状态
        /// </summary>
        ECytometerStatus CytometerStatus { get; set; }

        /// <summary>
        /// 液路状态
        /// </summary>
        EFluidStatus FluidStatus { get; set; }

        int DelayTime { get; set; }

        /// <summary>
        /// Read-only, so callers can poll it before calling SendCommand, SendCommandList or
        /// SendOperate.
        /// </summary>
        bool CommandSendIsIdle { get; }

        CytometerType CytometerType { get; }

        CytometerType CytometerConfigurationType { get; }

        /// <summary>
        /// Returns a bool, so callers can gate work on whether the configuration agrees with the
        /// instrument, alongside the two CytometerType properties above it.
        /// </summary>
        bool IsCytometerConfigurationMatchWithCytometer();

        /// <summary>
        /// 采样
        /// </summary>
        /// <returns>收集到的样本数</returns>
        long CollectEvent(ref int[] arrEventData);

        /// <summary>
        /// 连接方法检查是否连接，为了提高效率，干脆自己分配，连接返回TRUE ,失败则返回False
        /// </summary>
        /// <returns></returns>
        bool IsConnect();


        /// <summary>
        /// Connect returns a bool, as IsConnect does, while Initialize, Exit and the state
        /// operations return int codes.
        /// </summary>
        bool Connect();

        /// <summary>
        /// 流式仪与自动化（USB/CAN）是否已连接
        /// </summary>
        bool IsAutomationConnected();

        /// <summary>
        ///  流式仪连接自动化（USB/CAN）
        /// </summary>
        bool ConnectAutomation();


        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        int Initialize();

        /// <summary>
        /// The flag chooses whether the instrument is also powered off on exit.
        /// </summary>
        int Exit(bool poweroffWhenExit);

        /// <summary>
        /// 采样
        /// </summary>
        int CollectRun();

        /// <summary>
        /// 停止采样
        /// </summary>
        int CollectStop();

        /// <summary>
        /// 暂停采样
        /// </summary>
        /// <returns></returns>
        int CollectPause();

        /// <summary>
        /// 继续采集
        /// <remarks>用于从CollectPause中恢复</remarks>
        /// </summary>
        /// <returns></returns>
        int CollectContinue();

        /// <summary>
        /// 重新采集
        /// </summary>
        /// <returns></returns>
        int CollectRestart();

        /// <summary>
        /// 清除采集计数
        /// </summary>
        int CollectResetPara();

        /// <summary>
        /// 切换状态为 Prime
        /// </summary>
        int Prime();

        /// <summary>
        /// 流路模块自检
        /// </summary>
        /// <returns></returns>
        int DoFluidicModuleSelfChecking();

        /// <summary>
        /// 切换状态为 StandBy
        /// </summary>
        int StandBy();
        /// <summary>
        /// 切换状态为 StandBy
        /// </summary>
        int StandBy(EnumSamplingMode samplingMode);

        /// <summary>
        /// 虚拟Standby
        /// <remarks>停止样本加载器，连续上液</remarks>
        /// </summary>
        /// <returns></returns>
        int VirtualStandby();

        /// <summary>
        /// 切换状态为 Load
        /// </summary>
        int Load();

        /// <summary>
        /// 切换状态为 Clean
        /// </summary>
        int Clean();

        /// <summary>
        /// 开始WashIn
        /// </summary>
        /// <returns></returns>
        int WashIn();

        /// <summary>
        /// 流式仪控制命令：工厂操作1
        /// </summary>
        /// <returns></returns>
        int Operate1();

        /// <summary>
        /// 流式仪控制命令：工厂操作2
        /// </summary>
        /// <returns></returns>
        int Operate2();

        /// <summary>
        /// 流式仪控制命令：工厂操作3
        /// </summary>
        /// <returns></returns>
        int Operate3();

        /// <summary>
        /// 流式仪控制命令：工厂操作4
        /// </summary>
        /// <returns></returns>
        int Operate4();


        /// <summary>
        /// 发送指令
        /// </summary>
        /// <param name="cmd">指令</param>
        /// <returns></returns>
        int SendCommand(CTG_Command cmd);

        /// <summary>
        /// 初始化时，配置状态回馈
        /// </summary>
        /// <param name="cmdList">指令列表</param>
        /// <returns></returns>
        int SendCommandList(CTG_CommandList cmdList);

        /// <summary>
        /// 发送指令
        /// </summary>
        /// <param name="oper">高级指令集</param>
        /// <returns></returns>
        int SendOperate(CTG_Operate oper);

        #region 属性配置
        /// <summary>
        /// Settable, so the whole list can be replaced rather than only having its contents edited.
        /// </summary>
        List<ErrorCode> ListErrCode { get; set; }

        #endregion

        /// <summary>
        /// ListStatus can be replaced as a whole, while ListStatusChange below is get-only. Callers
        /// may edit that list's entries but cannot swap the list itself.
        /// </summary>
        List<EStatus> ListStatus { get; set; }

        /// <summary>
        /// 设备状态：状态改变时设置为True
        /// </summary>
        List<EStatus> ListStatusChange { get; }

        /// <summary>
        /// 获取命令反馈字符串以及错误反馈字符串
        /// </summary>
        /// <returns></returns>
        string GetCommandFeedback();


        /// <summary>
        /// Returns void, so this call tells the caller nothing about whether the thresholds were
        /// applied.
        /// </summary>
        void AutoSetThreshold(List<int> listThresholdPara);


        /// <summary>
        /// FindADID and FindDAID each map a SignalInfo to an int ID. FindChannel maps either a
        /// SignalInfo or a channel name to a CytometerChannel.
        /// </summary>
        int FindADID(SignalInfo signal);
        int FindDAID(SignalInfo signal);

        FeedbackRestart RestartFeedback { get; set; }

        CytometerChannel FindChannel(SignalInfo signal);
        CytometerChannel FindChannel(string strChannelName);

        /// <summary>
        /// Takes both a channel name and an EnumChannelSignalType, so the index is looked up per
        /// signal type rather than per channel alone.
        /// </summary>
        int FindSignalIndex(string strChannelName, EnumChannelSignalType signalType);

        #region 样本采集模式

        /// <summary>
        /// UsedSamplingMode is settable, while HardwareSamplingMode is read-only.
        /// GetSamplingModeUsing returns the mode in use as a separate call.
        /// </summary>
        EnumSamplingMode UsedSamplingMode { get; set; }

        bool IsAutoSampleMode { get; }

        #endregion

        int CheckStatusFrequency { get; set; }

        bool OutputDelayToFile { get; set; }

        bool QuickRunFlag { get; set; }

        bool QuickStopFlag { get; set; }

        #region 混匀操作时的采血开关
        /// <summary>
        /// There is one bool per loader action, and the three switches line up with the Mix, Boost
        /// and Backflush values of EnumSampleCarrierOperate.
        /// </summary>
        bool SAS_Switch_Mix { get; set; }

        #endregion

        #region 助推操作时的采血开关
        bool SAS_Switch_Boost { get; set; }
        #endregion

        #region 反冲操作时的采血开关
        bool SAS_Switch_Backflush { get; set; }
        #endregion

        #region 深度清洗

        bool DeepCleanFlag { get; set; }

        /// <summary>
        /// Being a DateTime, it lets elapsed deep-clean time be computed by subtracting it from the
        /// current time.
        /// </summary>
        DateTime DeepCleanStartTime { get; set; }

        EnumSensitivityMode SensitivityMode { get; set; }

        #endregion

        float DelayMultiplier { get; set; }

        int ResetSampler();

        bool CheckLaserPowerFlag { get; set; }

        EnumOperateType LastOperateType { get; }
        bool LastOperateResult { get; }

        EnumSamplingMode HardwareSamplingMode { get; }

        /// <summary>
        /// These handlers are plain settable properties rather than events. Assigning one replaces
        /// any earlier handler instead of adding to it, and the same applies to OnAutoStandBy and
        /// DeviceSamplerModeChangedHandle.
        /// </summary>
        SampleCarrierOperateFinished_Handler SampleCarrierOperateFinished { get; set; }

        SampleCarrierOperateError_Handler SampleCarrierOperateError { get; set; }

        /// <summary>
        /// The buffer is passed by ref, as CollectEvent's int array is, so the implementation may
        /// hand back a different array instance.
        /// </summary>
        bool ReceiveWaveData(ref short[] arrData);

        /// <summary>
        /// Run and stop form a pair that parallels CollectRun and CollectStop; ECytometerStatus has
        /// a matching FlowSpeedCheck state.
        /// </summary>
        int FlowSpeedCheck_CollectRun();
        int FlowSpeedCheck_CollectStop();

        /// <summary>
        /// Ready状态后实际所在的模式
        /// </summary>
        ECytometerStatus PrepareOperate { get; set; }

        /// <summary>
        /// OnAutoStandByHandle takes no arguments, so the handler learns nothing from the call
        /// about why standby happened.
        /// </summary>
        OnAutoStandByHandle OnAutoStandBy { get; set; }

        int IdleTimeOut { get; set; }

        int SheathWarningTimeOut { get; set; }

        int WasteWarningTimeOut { get; set; }

        int StartDailyClean();

        int StopDailyClean();

        int WaitMilliSecond_AfterGainChanged { get; set; }

        ECommand GetLaserSwitchCmd(EnumLaser_ID laserID);

        /// <summary>
        /// C# requires all three out values to be assigned before return, even on failure, so check
        /// the bool first. readDelayTime is -1 when omitted.
        /// </summary>
        bool ReadLaserPower(EnumLaser_ID laserID, out int power, out int highValue, out int lowValue,
            int readDelayTime = -1);

        /// <summary>
        /// Begin, ReadDirect and End share an isDisconnect flag passed by ref, so a disconnect
        /// noted at one step reaches the next. closeLaser on End defaults to false.
        /// </summary>
        bool BeginReadLaserPower(EnumLaser_ID laserID, ref bool isDisconnect);

        bool ReadLaserPowerDirect(EnumLaser_ID laserID, out int power, out int highValue, out int lowValue, ref bool isDisconnect);

        bool EndReadLaserPower(EnumLaser_ID laserID, ref bool isDisconnect, bool closeLaser = false);

        string GetDifferenceCytometer(CytometerInfo tubeCytometerInfo);

        /// <summary>
        /// CurrentSampleCarrier is get-only, so SetSampleCarrier is the interface's only way to
        /// change the active loader. IsSupportByCytometer and IsMatchLoader take the same carrier
        /// type.
        /// </summary>
        bool SetSampleCarrier(EnumSampleCarrierType type);

        ISampleCarrierOperate CurrentSampleCarrier { get; }

        int StartSystemStartupProgram();
        int StopSystemStartupProgram();
        int StopSystemStartupInitialize();

        int StartWarmUp();
        int StopWarmUp();

        bool SetDongleInfo(string dongleInfo);

        /// <summary>
        /// Uses the same by-ref isDisconnect flag as the laser power read sequence.
        /// </summary>
        bool PowerOffLaser(CTG_Laser laser, ref bool isDisconnect);

        bool CheckDeviceDongle(ref ResultMessage message);

        /// <summary>
        /// The delegate passes Command.EnumSamplerMode, which is a different type from the
        /// EnumSamplingMode used by the sampling-mode members.
        /// </summary>
        DeviceSamplerModeChangedDelegate DeviceSamplerModeChangedHandle { get; set; }

        #region 报警器

        /// <summary>
        /// Get-only. The alerter's own handlers and delay are write-only, so they can be assigned
        /// but never read back.
        /// </summary>
        ICytometerAlerter CytometerAlerter { get; }

        #endregion

        /// <summary>
        /// Each of these returns false on failure. Because errorMsg is an out parameter, C# forces
        /// it to be assigned on every return path.
        /// </summary>
        bool SaveCustomerPlateConfig(out string errorMsg);

        bool SaveSystemPlateConfig(out string errorMsg);

        bool LoadCustomerPlateConfig(out string errorMsg);

        bool LoadUniLoaderCustomerConfig(out string errorMsg);

        bool SaveUniLoaderCustomerConfig(out string errorMsg);

        /// <summary>
        /// Takes a hub-centre flag and the list of carrier types to write into the system
        /// configuration.
        /// </summary>
        bool SaveUniLoaderCustomerConfigToSystem(bool hubCenter, List<EnumSampleCarrierType> carriers, out string errorMsg);

        /// <summary>
        /// The list can be read and its contents edited, but the list itself cannot be replaced.
        /// </summary>
        List<CTG_SampleCarrierSetting> CustomerSampleCarrierSetting { get; }

        List<CTG_UniversalLoaderSetting> UniLoaderCustomerSettingList { get; }

        /// <summary>
        /// 用于接收轮询指令被下位机处理的消息（取卡/放卡）
        /// </summary>
        FeedbackOperate OperateFinished { get; set; }

        void ResetIsRestartRequired();

        /// <summary>
        /// 获取当前使用的激励模式
        /// </summary>
        /// <returns></returns>
        EnumSamplingMode GetSamplingModeUsing();

        bool IsSupportByCytometer(EnumSampleCarrierType type);

        #region 版本兼容
        /// <summary>
        /// 检查软件与设备配置的兼容性
        /// </summary>
        bool VersionCompatibility(out string errorMsg);

        /// <summary>
        /// 修正Universal Loader的载卡台配置
        /// </summary>
        /// <returns></returns>
        bool RepairUniLoaderSystemConfig(out string errorMsg);

        /// 是否是工作台模式
        bool IsDoingSystemStartup { get; set; }

        bool IsFAPDTestMode { get; set; }
        #endregion

        int CleanSwab_Start();
        int CleanSwab_Stop();

        /// <summary>
        /// 读取激光器PD采集到的增益值
        /// <remarks>在维护-&gt;工厂-&gt;设定激光器功率中，当改变某通道的激光器后，会根据PD重新采集增益值，使设置的激光功率尽量达到系统定义的默认值，该值是PD采集的原始值</remarks>
        /// </summary>
        /// <param name="laser"></param>
        /// <param name="gain"></param>
        /// <returns></returns>
        bool ReadLaserPDGain(CTG_Laser laser, out int gain);

        /// <summary>
        /// 写入激光器PD采集到的增益值
        /// <remarks>在维护-&gt;工厂-&gt;设定激光器功率中，当改变某通道的激光器后，会根据PD重新采集增益值，使设置的激光功率尽量达到系统定义的默认值，该值是PD采集的原始值</remarks>
        /// </summary>
        /// <param name="laser"></param>
        /// <param name="gain"></param>
        /// <returns></returns>
        bool WriteLaserPDGain(CTG_Laser laser, int gain);

        /// <summary>
        /// 读取激光器的实际温度值
        /// </summary>
        /// <param name="laser"></param>
        /// <param name="temperature"></param>
        /// <returns></returns>
        bool ReadLaserTemperature(CTG_Laser laser, out int temperature);

        /// <summary>
        /// 流式仪配置信息改变
        /// </summary>
        void CytometerConfigurationChanged();

        #region 20181119 激光器闭环

        /// <summary>
        /// 适应激光功率
        /// <remarks>适应激光功率是当更改了激光PD增益值以后，为了达到原来设置的激光功率，需要对激光器进行功率适应性修正的过程</remarks>
        /// </summary>
        /// <param name="laser"></param>
        /// <param name="targetPower"></param>
        /// <returns></returns>
        float AdaptLaserPower(CTG_Laser laser, float targetPower);

        #endregion

        int PowerOn();
        int PowerOff();

        bool LaserWDMCompatible();

        /// <summary>
        /// checkRestriction defaults to true, so callers must pass false explicitly to skip the
        /// restriction check.
        /// </summary>
        List<CTG_Laser> GetTurnOffLaser(bool checkRestriction = true);
        List<CTG_Laser> GetDongleLimtedLaser();

        List<CTG_Laser> GetListLasers(bool checkRestriction = true);

        List<CTG_Laser> GetLaserRequiredByWDM();
        List<CTG_Laser> GetOffedLaserRequiredByWDM();

        /// <summary>
        /// 校验流式仪是否与sysConfig中配置的采样板卡一致
        /// </summary>
        /// <returns></returns>
        bool IsMatchLoader(EnumSampleCarrierType type);
    }
}
