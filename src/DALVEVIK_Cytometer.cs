/*
 * Drives a flow cytometer by wiring the command sender, data receiver, status and error objects
 * from CTG_Command_Factory together in the constructor, then turning their callbacks into
 * observer notifications. The command and status feedback handlers, and the laser power checks,
 * write a message into m_strCommandFeedback and then call Notify with a numeric code, so observers
 * read the text through GetCommandFeedback while handling that code. Status feedback also updates
 * laser power and, when any derived status changes, publishes the change list once. Sample
 * carriers are built from setting lists, and CollectEvent polls the data receiver, copying rate
 * statistics into properties and returning event counts only for packages it has not seen. The
 * configuration setters forward each value to the command sender so both work on the same objects.
 */
using BelriZa.Command;
using BelriZa.HardWare;
using CMN_Command;
using CMN_Patterns.Observer;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading;

namespace BelriZa
{
    internal partial class CTG_Cytometer : Subject, ICytometer
    {
        #region status info
        private bool m_SAS_Switch_Mix = true;
        private bool m_SAS_Switch_Boost = true;
        private bool m_SAS_Switch_Backflush = true;

        /// <summary>
        /// Read-only view of m_LastOperateType.
        /// </summary>
        public EnumOperateType LastOperateType => m_LastOperateType;



        public bool LastOperateResult => m_LastOperateResult;

        public ECytometerStatus PrepareOperate
        {
            get { return m_PrepareOperate; }
            set { m_PrepareOperate = value; }
        }
        /// <summary>
        /// Passes straight through to the auto-standby manager created in the constructor, so the
        /// handler is stored there rather than in this class.
        /// </summary>
        public OnAutoStandByHandle OnAutoStandBy
        {
            get 
            {
                return m_CytometerAutoStandbyManage.OnAutoStandBy;
            }
            set 
            {
                m_CytometerAutoStandbyManage.OnAutoStandBy = value;
            }
        }

        public ICytometerAlerter CytometerAlerter => m_CytometerAlerterManager;

        /// <summary>
        /// Like the two timeouts below, this only forwards to the auto-standby manager; this class
        /// adds no range check or conversion.
        /// </summary>
        public int IdleTimeOut 
        { 
            get
            {
                return m_CytometerAutoStandbyManage.IdleTimeOut;
            }
            set
            {
                m_CytometerAutoStandbyManage.IdleTimeOut = value;
            }
        }

        public int SheathWarningTimeOut
        {
            get
            {
                return m_CytometerAutoStandbyManage.SheathWarningTimeOut;
            }
            set
            {
                m_CytometerAutoStandbyManage.SheathWarningTimeOut = value;
            }
        }

        public int WasteWarningTimeOut
        {
            get
            {
                return m_CytometerAutoStandbyManage.WasteWarningTimeOut;
            }
            set
            {
                m_CytometerAutoStandbyManage.WasteWarningTimeOut = value;
            }
        }

        /// <summary>
        /// Holds the message from the most recent feedback handler or laser power check. Each one
        /// overwrites it just before calling Notify, so an observer must read it while handling
        /// that notification; the next feedback replaces it.
        /// </summary>
        private string m_strCommandFeedback = string.Empty;

        /// <summary>
        /// The connection states start as None and the status starts as Disconnect until the first
        /// status feedback is processed.
        /// </summary>
        private ECytometerConnect m_CytometerConnect = ECytometerConnect.None;
        private ECytometerConnect m_automationConnect = ECytometerConnect.None;
        private ECytometerStatus m_CytometerStatus = ECytometerStatus.Disconnect;
        /// <summary>
        /// Default of 300; exposed through WaitMilliSecond_AfterGainChanged so callers can change
        /// it.
        /// </summary>
        private int m_WaitMilliSecond_AfterGainChanged = 300;
        /// <summary>
        /// Carriers built from the sample carrier settings; the first InitSamplerCarrier overload
        /// clears and refills it.
        /// </summary>
        private List<CTG_SampleCarrier> m_ListSampleCarrier = new List<CTG_SampleCarrier>();

        public int WaitMilliSecond_AfterGainChanged
        {
            get { return m_WaitMilliSecond_AfterGainChanged; }
            set { m_WaitMilliSecond_AfterGainChanged = value; }
        }

        /// <summary>
        /// Set to the first carrier that either InitSamplerCarrier overload creates, so whichever
        /// overload runs last decides the current carrier.
        /// </summary>
        public ISampleCarrierOperate CurrentSampleCarrier { get; set; }
        #endregion

        private ResourceManager m_ResManager = Properties.Resources.ResourceManager;
        /// <summary>
        /// Cached result for IsRestartRequired. The dirty flag starts true, so the first read
        /// always computes the value.
        /// </summary>
        private bool m_isRestartRequired;
        private bool m_isRestartRequiredDirty = true;

        /// <summary>
        /// Cytometer status seen at the previous laser input feedback, one per laser. They start as
        /// PowerOff, so the first laser feedback received while Ready finds a different value and
        /// reads the old power status with false.
        /// </summary>
        private ECytometerStatus m_CytometerRedStatusOld = ECytometerStatus.PowerOff;
        private ECytometerStatus m_CytometerBlueStatusOld = ECytometerStatus.PowerOff;
        private ECytometerStatus m_CytometerVioletStatusOld = ECytometerStatus.PowerOff;

        private bool m_bFirstCalc = true;
        public bool CommandSendIsIdle
        {
            get { return m_CommandSend.IsIdle; }
        }

        public DeviceSamplerModeChangedDelegate DeviceSamplerModeChangedHandle
        {
            get { return m_DeviceSamplerModeChangedHandle; }
            set { m_DeviceSamplerModeChangedHandle = value; }
        }

        public bool IsDoingSystemStartup
        {
            get { return m_IsDoingSystemStartup; }
            set { m_IsDoingSystemStartup = value; }
        }

        public bool IsFAPDTestMode { get; set; }

        public CytometerType CytometerType
        {
            get
            {
                return CTG_CytometerBaseInfo.CytometerType;
            }
        }

        /// <summary>
        /// Derives the type from how the control board deploys its lasers: LDT_Default and LDT_Configurable
        /// both give Cytometer, and LDT_Dual gives FlowVision. It throws when CytometerDevice is null or
        /// the deployment value is not one of these.
        /// </summary>
        public CytometerType CytometerConfigurationType
        {
            get
            {
                CytometerType type = CytometerType.Cytometer;
                if (CytometerDevice == null)
                {
                    throw new Exception("CytometerDevice is null!");
                }

                switch (CytometerDevice.ControlBoard.LaserDeploymentType)
                {
                    case EnumLaser_DeploymentType.LDT_Default:
                    case EnumLaser_DeploymentType.LDT_Configurable:
                        type = CytometerType.Cytometer;
                        break;
                    case EnumLaser_DeploymentType.LDT_Dual:
                        type = CytometerType.FlowVision;
                        break;
                    default:
                        throw new Exception("EnumLaser_DeploymentType is null!");
                }

                return type;
            }
        }

        /// <summary>
        /// A disconnected instrument always counts as a match, so a mismatch can only be reported
        /// once connected. When connected it compares the base info type with the type derived from
        /// the laser deployment, which throws if CytometerDevice is null.
        /// </summary>
        public bool IsCytometerConfigurationMatchWithCytometer()
        {
            if (m_CytometerConnect != ECytometerConnect.Connect)
            {
                return true;
            }

            return CytometerType == CytometerConfigurationType;
        }
        #region
        private const int CONST_ReadPowerDelayTime = 2000;
        /// <summary>
        /// Each settings file name has a .crc and a .bak companion name; the matching path fields
        /// further down start empty.
        /// </summary>
        private const string SampleCarrierSettingFileName = "SampleCarrier.cfg";
        private const string SampleCarrierSettingFileNamecrc = "SampleCarrier.crc";
        private const string SampleCarrierSettingFileNamebak = "SampleCarrier.bak";

        private const string UniLoaderCustomerCfgFileName = "UniversalLoader.cfg";
        private const string UniLoaderCustomerCfgFileNameCRC = "UniversalLoader.crc";
        private const string UniLoaderCustomerCfgFileNameBak = "UniversalLoader.bak";
        #endregion
        #region info
        private CytometerInfo m_CytometerInfo;
        /// <summary>
        /// When replacing an existing info object, the new one takes over the old SensitivityMode
        /// and DelayMultiplier, so these settings survive a reload. For example, if the old mode
        /// was set by the user and the new info carries its default, the user's mode is kept. Note
        /// that the incoming object itself is modified. The result is then pushed to the command
        /// sender.
        /// </summary>
        public CytometerInfo CytometerInfo
        {
            get { return m_CytometerInfo; }
            set
            {
                if (m_CytometerInfo != null && value != null)
                {
                    value.SensitivityMode = m_CytometerInfo.SensitivityMode;
                    value.DelayMultiplier = m_CytometerInfo.DelayMultiplier;
                }
                m_CytometerInfo = value;
                if (m_CommandSend != null)
                {
                    m_CommandSend.CytometerInfo = m_CytometerInfo;
                }

            }
        }
        private CTG_CytometerInfo_Adaptor m_CytometerAdaptor;
        /// <summary>
        /// Forwarded to the command sender when one exists, so both refer to the same adaptor.
        /// </summary>
        public CTG_CytometerInfo_Adaptor CytometerAdaptor
        {
            get { return m_CytometerAdaptor; }
            set
            {
                m_CytometerAdaptor = value;
                if (m_CommandSend != null)
                {
                    m_CommandSend.CytometerAdaptor = m_CytometerAdaptor;
                }

            }
        }
        /// <summary>
        /// Carriers built from the universal loader settings; kept apart from m_ListSampleCarrier
        /// and refilled by the second InitSamplerCarrier overload.
        /// </summary>
        private List<CTG_SampleCarrier> m_UniLoaderSampleCarrierList = new List<CTG_SampleCarrier>();
        
        private CTG_CytometerDeviceConfiguration m_CytometerDevice;


        private string m_SampleCarrierSettingFilePath = string.Empty;
        private string m_SampleCarrierSettingFilePathcrc = string.Empty;
        private string m_SampleCarrierSettingFilePathbak = string.Empty;
        private string m_ConfigFilesFolder = string.Empty;

        private List<CTG_SampleCarrierSetting> m_CustomerSampleCarrierSetting = new List<CTG_SampleCarrierSetting>();

        private string m_UniLoaderCustomerCfgFilePath = string.Empty;
        private string m_UniLoaderCustomerCfgFilePathCRC = string.Empty;
        private string m_UniLoaderCustomerCfgFilePathBak = string.Empty;

        private List<CTG_UniversalLoaderSetting> m_UniLoaderCustomerSettingList = new List<CTG_UniversalLoaderSetting>();
        /// <summary>
        /// Besides forwarding to the command sender, this object supplies the control board used by
        /// CytometerConfigurationType and by the laser power methods, which dereference it without
        /// a null check.
        /// </summary>
        public CTG_CytometerDeviceConfiguration CytometerDevice
        {
            get { return m_CytometerDevice; }
            set
            {
                m_CytometerDevice = value;
                if (m_CommandSend != null)
                {
                    m_CommandSend.CytometerDevice = value;
                }
                
            }
        }

        private CTG_CytometerParameterConfiguration m_CytometerParameter;
        /// <summary>
        /// Forwarded to the command sender when one exists.
        /// </summary>
        public CTG_CytometerParameterConfiguration CytometerParameter
        {
            get { return m_CytometerParameter; }
            set 
            { 
                m_CytometerParameter = value;
                if (m_CommandSend != null)
                {
                    m_CommandSend.CytometerParameter = m_CytometerParameter;
                }
                
            }
        }






        #endregion
        #region status

        /// <summary>
        /// Statistics overwritten as a whole from each rate info packet in CollectEvent; nothing
        /// here adds values up across packets.
        /// </summary>
        private long m_nTotal;
        private long m_nAbortTotal;
        private long m_nLostTotal;
        private long m_nAbortPackage;
        private long m_nLostPackage;

        /// <summary>
        /// Speed and AbortScale come from rate info packets and are set to zero when a status
        /// packet arrives.
        /// </summary>
        private float m_fSpeed;
        private float m_fAbortScale;
        private int m_nError;
        private int m_nDeviceStatus;

        private EDeviceLogic m_nDeviceLogic;
        public EDeviceLogic DeviceLogic
        {
            get { return m_nDeviceLogic; }
            set { m_nDeviceLogic = value; }
        }

        private ECollectStatus m_nCollectStatus;

        /// <summary>
        /// The public setters let callers overwrite any statistic; CollectEvent replaces them again
        /// on the next rate info packet.
        /// </summary>
        public long Total
        {
            get { return m_nTotal; }
            set { m_nTotal = value; }
        }
        public long AbortTotal
        {
            get { return m_nAbortTotal; }
            set { m_nAbortTotal = value; }
        }
        public long LostTotal
        {
            get { return m_nLostTotal; }
            set { m_nLostTotal = value; }
        }

        public long AbortPackage
        {
            get { return m_nAbortPackage; }
            set { m_nAbortPackage = value; }
        }
        public long LostPackage
        {
            get { return m_nLostPackage; }
            set { m_nLostPackage = value; }
        }

        public float Speed
        {
            get { return m_fSpeed; }
            set { m_fSpeed = value; }
        }
        public float AbortScale
        {
            get { return m_fAbortScale; }
            set { m_fAbortScale = value; }
        }
        public int Error
        {
            get { return m_nError; }
            set { m_nError = value; }
        }

        public int DeviceStatus
        {
            get { return m_nDeviceStatus; }
            set { m_nDeviceStatus = value; }
        }
        public ECollectStatus CollectStatus
        {
            get { return m_nCollectStatus; }
            set { m_nCollectStatus = value; }
        }

        /// <summary>
        /// Only the Connect value makes StatusFeedback call Connected() on power on and check the
        /// automation connection status.
        /// </summary>
        public ECytometerConnect CytometerConnect
        {
            get { return m_CytometerConnect; }
            set { m_CytometerConnect = value; }
        }

        public ECytometerConnect AutomationConnect
        {
            get { return m_automationConnect; }
            set { m_automationConnect = value; }
        }
        public ECytometerStatus CytometerStatus
        {
            get { return m_CytometerStatus; }
            set { m_CytometerStatus = value; }
        }
        private EFluidStatus m_FluidStatus;

        public EFluidStatus FluidStatus
        {
            get { return m_FluidStatus; }
            set { m_FluidStatus = value; }
        }

        private int m_nDelayTime;
        public int DelayTime
        {
            get { return m_nDelayTime; }
            set { m_nDelayTime = value; }
        }
        /// <summary>
        /// Highest package ID seen so far. CollectEvent only raises it, and it returns an event
        /// count only for a strictly newer ID.
        /// </summary>
        private int m_nPackageID;
        public int PackageID
        {
            get { return m_nPackageID; }
            set { m_nPackageID = value; }
        }
        #endregion
        
        #region global variables

        /// <summary>
        /// All taken from CTG_Command_Factory in the constructor. m_CommandSend is the sender
        /// that the configuration setters above forward to.
        /// </summary>
        private IOperateManage m_OperateManage;
        private IDataReceive m_DataReceive;
        private ICommandSend m_CommandSend;
        private IWaveDataRecevice m_WaveDataRecevice;

        private IStatus m_Status;
        private IErrorCode m_ErrorCode;
        
        /// <summary>
        /// Computed lazily through DetermineWhetherRestartRequired. It is recomputed on every read
        /// while the dirty flag is true, and ResetIsRestartRequired sets that flag again.
        /// </summary>
        public bool IsRestartRequired
        {
            get
            {
                if (m_isRestartRequiredDirty)
                {
                    m_isRestartRequired = DetermineWhetherRestartRequired();
                }
                return m_isRestartRequired;
            }
        }
        #endregion

        /// <summary>
        /// Events on the receiver and the sender are reset before the feedback callbacks are
        /// attached. Culture and the command info dictionary are set up next. The auto-standby and
        /// alerter managers are created last and are given this instance, once the sender and the
        /// status objects are in place.
        /// </summary>
        public CTG_Cytometer()
        {
            IsFAPDTestMode = false;
            m_CytometerInfo = new CytometerInfo();
            m_OperateManage = CTG_Command_Factory.OperateManage;
            m_DataReceive = CTG_Command_Factory.DataReceive;
            m_CommandSend = CTG_Command_Factory.NewCommandSend;
            m_WaveDataRecevice = CTG_Command_Factory.WaveDataRecevice;
            m_DataReceive.ResetEvent();
            m_CommandSend.ResetEvent();
            m_CommandSend.CommandFeedback = new FeedbackCommand(CommandFeedback);
            m_CommandSend.StatusFeedback = new FeedbackStatus(StatusFeedback);
            m_Status = CTG_Command_Factory.Status;
            
            m_CommandSend.OperateFeedback = new FeedbackOperate(OperateFeedback);

            m_ErrorCode = CTG_Command_Factory.ErrorCode;

            // The UI culture of the thread that creates the instance is captured once and used for
            // every resource lookup, so later culture changes on other threads do not affect
            // feedback messages.
            m_Culture = Thread.CurrentThread.CurrentUICulture;
            CTG_CommandInfoDictionary.Load();

            m_CytometerAutoStandbyManage = new CTG_CytometerAutoStandbyManage(this);

            m_CytometerAlerterManager = new CTG_CytometerAlerterManager(this);

        }

        private CultureInfo m_Culture;

        private CTG_CytometerAutoStandbyManage m_CytometerAutoStandbyManage;
        /// <summary>
        /// An idle start time of DateTime.Now starts the idle period; StopAutoStandByTimer uses
        /// DateTime.MinValue as the stopped marker.
        /// </summary>
        private void StartAutoStandByTimer()
        {
            m_CytometerAutoStandbyManage.IdleStartTime = DateTime.Now;
        }
        private void StopAutoStandByTimer()
        {
            m_CytometerAutoStandbyManage.IdleStartTime = DateTime.MinValue;
        }

        /// <summary>
        /// Backing value for UsedSamplingMode, which StatusFeedback checks to decide whether the
        /// universal loader carousel status is reported as Single.
        /// </summary>
        private EnumSamplingMode m_UsedSamplingMode;

        private bool m_bQuickRunFlag;
        private bool m_bQuickStopFlag;

        private bool m_bDeepCleanFlag;
        public bool DeepCleanFlag
        {
            get { return m_bDeepCleanFlag; }
            set { m_bDeepCleanFlag = value; }
        }
        private DateTime m_DeepCleanStartTime;
        public DateTime DeepCleanStartTime
        {
            get { return m_DeepCleanStartTime; }
            set { m_DeepCleanStartTime = value; }
        }

        /// <summary>
        /// Reads and writes go through m_CytometerInfo, so they need a non-null info object. The
        /// CytometerInfo setter keeps this value when the info is replaced.
        /// </summary>
        public EnumSensitivityMode SensitivityMode
        {
            get { return m_CytometerInfo.SensitivityMode; }
            set { m_CytometerInfo.SensitivityMode = value; }
        }

        public float DelayMultiplier
        {
            get { return m_CytometerInfo.DelayMultiplier; }
            set { m_CytometerInfo.DelayMultiplier = value; }
        }

        private EnumOperateType m_LastOperateType;

        private bool m_LastOperateResult;

        private ECytometerStatus m_PrepareOperate;

        private CTG_CytometerAlerterManager m_CytometerAlerterManager;

        /// <summary>
        /// Only marks the cached value as stale; the next IsRestartRequired read recomputes it.
        /// </summary>
        public void ResetIsRestartRequired()
        {
            m_isRestartRequiredDirty = true;
        }

        #region STATUS & OPERATE & COMMAND FEEDBACK
        /// <summary>
        /// The command feedback.
        /// </summary>
        /// <param name="strCmdDetail">The command detail.</param>
        /// <param name="cmdFlag">The command flag.</param>
        /// <param name="nErrCode">The Error code.</param>
        /// <param name="command">The command send.</param>
        private void CommandFeedback(string strCmdDetail, CommandFlag cmdFlag, int nErrCode, CTG_Command command)
        {
            
            // Start and operate end messages are stored only when the detail is non-empty. An
            // empty detail leaves the previous message in place and sends no notification.
            if (cmdFlag == CommandFlag.Operate_Begin)
            {
                if (!string.IsNullOrEmpty(strCmdDetail))
                {
                    m_strCommandFeedback = strCmdDetail;
                    Notify(2406); 
                }
            }
            else if (cmdFlag == CommandFlag.Operate_End)
            {
                if (!string.IsNullOrEmpty(strCmdDetail))
                {
                    m_strCommandFeedback = strCmdDetail;
                    Notify(2410);
                }
            }
            else if (cmdFlag == CommandFlag.Command_NoPreStatus)
            {
                // The localized template receives the detail as the first argument and the error
                // code as text as the second; for example, detail "X" with code 12 passes "X" and
                // "12". This branch always notifies, even when the detail is empty.
                m_strCommandFeedback = string.Format(m_ResManager.GetString("STRING_NoPreStatus", m_Culture), strCmdDetail, nErrCode.ToString());
                Notify(2405);
            }
            else if (cmdFlag == CommandFlag.Command_Error)
            {
                // Errors from routine status polling, from the sampler all-status request and from
                // automation cap status results equal to 5 are dropped without changing the
                // message or notifying. A sampler status command must carry at least one
                // parameter, because ListPara[0] is read here.
                if (command.CmdType.CmdID == ECommand.Cmd_Status)
                {
                    return;
                }
                if (command.CmdType.CmdID == ECommand.Cmd_Sampler_Status
                    && command.ListPara[0] == (int)EnumSamplerCmd.SAMPLER_ALL_STATUS_SEND)
                {
                    return;
                }
                //Automation Cmd Status Error, to not display Alert.
                if (command.CmdType.CmdID == ECommand.Cmd_Automation_CapStatus)
                {
                    if (command.Result.Result == (int)ResultStatus.ERR_AUTOMATION_DISCONNECT)
                    {
                        return;
                    }
                }


                // All other command errors are turned into text by CTG_CommandFeedback.Error
                // and share notification code 2405 with the no-prestatus and timeout cases.
                m_strCommandFeedback = CTG_CommandFeedback.Error(command, nErrCode);
                Notify(2405);
            }
            else if (cmdFlag == CommandFlag.Command_TimeOut)
            {
                // Timeouts are not filtered the way errors are, so a timed-out status poll still
                // notifies. Any other flag value is ignored.
                m_strCommandFeedback = CTG_CommandFeedback.Timeout(command);
                Notify(2405);
            }
        }
        /// <summary>
        /// this method will calc to get the changed status list
        /// then display everwhere.
        /// </summary>
        private List<EStatus> m_listStatusChange;
        /// <summary>
        /// Called by the command sender after each command's status result. Laser power is updated
        /// from the command first, then every status category is recalculated, and observers get a
        /// single 2402 notification carrying the change list if any category changed.
        /// </summary>
        private void StatusFeedback(CTG_Command cmd, List<EStatus> listStatusChange)
        {
            SetLaserPowerByCommand(cmd);

            // Connected() is called only when the instrument is already marked connected and this
            // feedback reports a power-on change.
            if (m_CytometerConnect == ECytometerConnect.Connect && 
                listStatusChange.Contains(EStatus.Status_Power_On)) 
            {
                Connected();
            }
            // Each Calc method runs and stores its result before the results are combined, so none
            // is skipped by short-circuiting and each updates its own state even when an earlier
            // one already found a change.
            bool isCalcCytometerStatus = CalcCytometerStatus();
            bool isCalcFluidStatus = CalcFluidStatus(listStatusChange);
            bool isCalcButtonStatus = this.CalcButtonStatus(cmd, listStatusChange);
            bool isCalcSamplerChange = CalcSamplerChange(cmd, listStatusChange);
            bool isCalcSamplerModeStatus = CalcSamplerModeStatus(listStatusChange);
            // After a sampler mode recalculation, a carousel status is rewritten to Single when
            // the sampling mode in use is SipperTube_1. ListStatus is
            // indexed by the enum value of each status.
            if (isCalcSamplerModeStatus)
            {
                if (ListStatus[(int)EStatus.Status_Sampler_UniversalLoader_Carousel]
                    == EStatus.Status_Sampler_UniversalLoader_Carousel)
                {
                    if (this.UsedSamplingMode
                        == EnumSamplingMode.SipperTube_1)
                    {
                        ListStatus[(int)EStatus.Status_Sampler_UniversalLoader_Carousel]
                            = EStatus.Status_Sampler_UniversalLoader_Single;
                    }
                }
            }
            bool isCalcAutomationConnectionStatusChange = false;
            // The automation connection status is recalculated only for automation connect or cap
            // status commands while connected; otherwise it counts as unchanged.
            if (m_CytometerConnect == ECytometerConnect.Connect)
            {
                if (cmd.CmdType.CmdID == ECommand.Cmd_Automation_Connect
                    || cmd.CmdType.CmdID == ECommand.Cmd_Automation_CapStatus)
                {
                    isCalcAutomationConnectionStatusChange = CalcAutomationConnectionStatusChange();
                }
            }

            bool isCalcAutomationCapStatusChange = CalcAutomationCapStatusChange(listStatusChange);
            if (isCalcCytometerStatus
                || isCalcFluidStatus
                || isCalcButtonStatus
                || isCalcSamplerChange
                || isCalcSamplerModeStatus
                || isCalcAutomationConnectionStatusChange
                || isCalcAutomationCapStatusChange)
            {
                // The change list is stored before Notify, so observers handling 2402 can read the
                // list that caused it.
                m_listStatusChange = listStatusChange;
                Notify(2402);

                // A 2407 notification follows the 2402 only when the cytometer status was
                // recalculated and ended up Disconnect.
                if (isCalcCytometerStatus)
                {
                    if (m_CytometerStatus == ECytometerStatus.Disconnect)
                    {
                        Notify(2407);
                    }
                }


            }
        }
        /// <summary>
        /// Handles only laser input commands. The laser is found from the tube location and type
        /// parameters of the command. Its power status before the update is read with false if the
        /// cytometer status changed since this laser's last feedback, and otherwise with whether
        /// the status is Ready. The status is then stored for next time. After writing the new
        /// power, a Ready instrument compares the new status, read with true, against the old one
        /// and notifies on a change. For example, going from another status to Ready reads the old
        /// status with false and the new one with true.
        /// </summary>
        private void SetLaserPowerByCommand(CTG_Command cmd)
        {
            if (cmd.CmdType.CmdID != ECommand.Cmd_Laser_Input)
            {
                return;
            }
            List<CTG_Laser> lasers = m_CytometerDevice.ControlBoard.GetListLasers(true);
            int laserGroup = cmd.ListPara[(int)EnumLaser_Input.LASER_INPUT_TUBE_LOCATION];
            int laserIndex = cmd.ListPara[(int)EnumLaser_Input.LASER_INPUT_TUBE_TYPE];
            CTG_Laser laser = m_CytometerDevice.ControlBoard.FindLaser(laserGroup, laserIndex);
            if (laser != null)
            {
                // A laser that is not among the first three list entries keeps ON as its old
                // status.
                EnumLaserPowerStatus oldstatus = EnumLaserPowerStatus.ON;
                if (laser == lasers[0])
                {
                    if (m_CytometerRedStatusOld != m_CytometerStatus)
                    {
                        oldstatus = laser.GetLaserPowerStatus(false);
                    }
                    else
                    {
                        oldstatus = laser.GetLaserPowerStatus(m_CytometerStatus == ECytometerStatus.Ready);
                    }
                    m_CytometerRedStatusOld = m_CytometerStatus;
                }
                else if (laser == lasers[1])
                {
                    if (m_CytometerBlueStatusOld != m_CytometerStatus)
                    {
                        oldstatus = laser.GetLaserPowerStatus(false);
                    }
                    else
                    {
                        oldstatus = laser.GetLaserPowerStatus(m_CytometerStatus == ECytometerStatus.Ready);
                    }
                    m_CytometerBlueStatusOld = m_CytometerStatus;
                }
                else if (laser == lasers[2])
                {
                    if (m_CytometerVioletStatusOld != m_CytometerStatus)
                    {
                        oldstatus = laser.GetLaserPowerStatus(false);
                    }
                    else
                    {
                        oldstatus = laser.GetLaserPowerStatus(m_CytometerStatus == ECytometerStatus.Ready);
                    }
                    m_CytometerVioletStatusOld = m_CytometerStatus;
                }

                // The reported power is stored on the laser object even when the instrument is not
                // Ready; only the notification depends on Ready.
                int power = cmd.Result.ListResultPara[(int)EnumToLaser_Input.LASER_STATUS_POWER];
                laser.Power = power;
                if (m_CytometerStatus == ECytometerStatus.Ready)
                {
                    EnumLaserPowerStatus status = laser.GetLaserPowerStatus(true);
                    if (oldstatus != status)
                    {
                        NotifyLaserPower(status, laser);
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing unless CheckLaserPowerFlag is set. Warnings notify with 2408 and errors
        /// with 2405. The message is a fixed prefix for each laser and severity followed by
        /// localized text, where the first three list entries are the red, blue and violet lasers.
        /// Any other laser leaves the message empty and sends no notification, and other statuses
        /// are ignored.
        /// </summary>
        private void NotifyLaserPower(EnumLaserPowerStatus status, CTG_Laser laser)
        {
            if (!CheckLaserPowerFlag)
            {
                return;
            }
            List<CTG_Laser> lasers = m_CytometerDevice.ControlBoard.GetListLasers(true);
            if (status == EnumLaserPowerStatus.WARNING)
            {
                m_strCommandFeedback = "";
                if (laser == lasers[0])
                {
                    m_strCommandFeedback = "00002 " + m_ResManager.GetString("STRING_RedLaserPower_Warning", m_Culture);
                }
                else if (laser == lasers[1])
                {
                    m_strCommandFeedback = "00004 " + m_ResManager.GetString("STRING_BlueLaserPower_Warning", m_Culture);
                }
                else if (laser == lasers[2])
                {
                    m_strCommandFeedback = "00006 " + m_ResManager.GetString("STRING_VioletLaserPower_Warning", m_Culture);
                }
                if (!string.IsNullOrEmpty(m_strCommandFeedback))
                {
                    Notify(2408);
                }
            }
            else if (status == EnumLaserPowerStatus.ERROR)
            {
                m_strCommandFeedback = "";
                if (laser == lasers[0])
                {
                    m_strCommandFeedback = "00003 " + m_ResManager.GetString("STRING_RedLaserPower_Error", m_Culture);
                }
                else if (laser == lasers[1])
                {
                    m_strCommandFeedback = "00005 " + m_ResManager.GetString("STRING_BlueLaserPower_Error", m_Culture);
                }
                else if (laser == lasers[2])
                {
                    m_strCommandFeedback = "00007 " + m_ResManager.GetString("STRING_VioletLaserPower_Error", m_Culture);
                }
                if (!string.IsNullOrEmpty(m_strCommandFeedback))
                {
                    Notify(2405);
                }
            }
        }
        /// <summary>
        /// Sets the restart feedback.
        /// </summary>
        public FeedbackRestart RestartFeedback
        {
            set
            {
                m_CommandSend.RestartFeedback = value;
            }
            get
            {
                return m_CommandSend.RestartFeedback;
            }
        }

        /// <summary>
        /// Gets the last command feedback
        /// </summary>
        public string GetCommandFeedback()
        {
            // Returns whatever the most recent handler stored, including messages from feedback
            // that did not trigger a notification to this caller.
            return m_strCommandFeedback;
        }
        #endregion

        #region SampleCarrier method and variables
        /// <summary>
        /// Rebuilds the carrier list in the order of the settings. Each carrier is created by the
        /// factory, given this cytometer and the shared command sender, and unsupported types are
        /// logged at warning level and skipped. If no carrier is created, CurrentSampleCarrier
        /// keeps its previous value.
        /// </summary>
        private void InitSamplerCarrier(List<CTG_SampleCarrierSetting> sampleCarrierSettingList)
        {
            m_ListSampleCarrier.Clear();

            CTG_SampleCarrier sampleCarrier = null;
            for (int i = 0; i < sampleCarrierSettingList.Count; i++)
            {
                sampleCarrier =
                    CTG_SamplerCarrier_Factory
                    .CreateSamplerCarrier(sampleCarrierSettingList[i]);
                if (sampleCarrier != null)
                {
                    sampleCarrier.Cytometer = this;
                    sampleCarrier.CommandSend = m_CommandSend;
                    m_ListSampleCarrier.Add(sampleCarrier);
                }
                else
                {
                    if (m_log.IsWarnEnabled)
                    {
                        m_log.WarnFormat("Sample carrier type \"{0}\" is not supported.",
                            sampleCarrierSettingList[i].SampleCarrierType.ToString());
                    }
                }
            }

            if (m_ListSampleCarrier.Count > 0)
            {
                CurrentSampleCarrier = m_ListSampleCarrier[0];
            }
        }

        /// <summary>
        /// Bay positions are written into the settings before any carrier is created, so the
        /// carriers are built from the updated settings. If there is no carousel, the exception is
        /// thrown before the list is cleared, which leaves the previous universal loader carriers
        /// in place.
        /// </summary>
        private void InitSamplerCarrier(List<CTG_UniversalLoaderSetting> 
            universalLoaderSettingList)
        {
            CalculateBayStatusPosition(universalLoaderSettingList);
            m_UniLoaderSampleCarrierList.Clear();

            CTG_SampleCarrier sampleCarrier = null;
            for (int i = 0; i < universalLoaderSettingList.Count; i++)
            {
                sampleCarrier =
                    CTG_SamplerCarrier_Factory
                    .CreateSamplerCarrier(universalLoaderSettingList[i]);
                if (sampleCarrier != null)
                {
                    sampleCarrier.Cytometer = this;
                    sampleCarrier.CommandSend = m_CommandSend;
                    m_UniLoaderSampleCarrierList.Add(sampleCarrier);
                }
                else
                {
                    if (m_log.IsWarnEnabled)
                    {
                        m_log.WarnFormat("Sample carrier type \"{0}\" is not supported.",
                            universalLoaderSettingList[i].SampleCarrierType.ToString());
                    }
                }
            }

            if (m_UniLoaderSampleCarrierList.Count > 0)
            {
                CurrentSampleCarrier = m_UniLoaderSampleCarrierList[0];
            }
        }

        /// <summary>
        /// Uses the first carousel setting as the reference. Every setting, the carousel included,
        /// gets the carousel's original X and a bay position of its barcode position plus a quarter
        /// of CircleStep; for example, barcode position 1000 with CircleStep 4000 gives 2000. Plate
        /// settings also receive the carousel X and barcode positions.
        /// </summary>
        private void CalculateBayStatusPosition(List<CTG_UniversalLoaderSetting> 
            universalLoaderSettingList)
        {
            CTG_UniversalLoaderSetting carousel = universalLoaderSettingList
                .FirstOrDefault(item => item.SampleCarrierType ==
                EnumSampleCarrierType.ENUM_SampleCarrierType_UNIVERSALLOADERCAROUSEL);
            if (carousel == null)
            {
                throw new ArgumentException("Carousel is needed when using AutoLoader.");
            }
            else
            {
                CTG_UniversalLoaderCarouselSetting carouselSetting 
                    = carousel as CTG_UniversalLoaderCarouselSetting;

                int xPos = carouselSetting.OriginalPosition_X;
                int barcodePos = carouselSetting.BarCodePosition_Carousel;
                foreach (CTG_UniversalLoaderSetting sampleCarrierSetting
                    in universalLoaderSettingList)
                {
                    sampleCarrierSetting.MoveToBayStatus_X = carouselSetting.OriginalPosition_X;
                    sampleCarrierSetting.MoveToBayStatus_Position =
                        carouselSetting.BarCodePosition_Carousel
                        + carouselSetting.CircleStep / 4;

                    CTG_UniversalLoaderPlateSetting universalLoaderPlateCarrier =
                        sampleCarrierSetting as CTG_UniversalLoaderPlateSetting;
                    if (universalLoaderPlateCarrier != null)
                    {
                        universalLoaderPlateCarrier.CarouselXPos = xPos;
                        universalLoaderPlateCarrier.CarouselBarcodePos = 
                            barcodePos;
                    }
                }
            }
        }
        #endregion

        #region

        private DeviceSamplerModeChangedDelegate m_DeviceSamplerModeChangedHandle;

        private bool m_IsDoingSystemStartup;

        #endregion

        #region
        /// <summary>
        /// Polls the data receiver once; the receiver may fill or replace the array passed by
        /// reference. Rate info packets copy every statistic and return the packet size only when
        /// the package ID is strictly greater than the last one seen. For example, with PackageID
        /// 10 a packet with ID 10 returns 0, while ID 11 returns its size and stores 11. Status and
        /// error packets, other types and a null result all return 0.
        /// </summary>
        public long CollectEvent(ref int[] arrEventData)
        {
            CTG_DataType temp = m_DataReceive.ReceiveData(ref arrEventData);
            if (temp != null)
            {
                if (temp.Type == EDataType.Type_Rateinfo)
                {
                    Total = temp.Total;
                    AbortTotal = temp.AbortTotal;
                    LostTotal = temp.LostTotal;
                    AbortPackage = temp.AbortPackage;
                    LostPackage = temp.LostPackage;
                    Speed = temp.Speed;
                    AbortScale = temp.AbortScale;
                    DeviceStatus = temp.DeviceStatus;
                    DeviceLogic = temp.DeviceLogic;
                    CollectStatus = temp.CollectStatus;
                    DelayTime = temp.DelayTime;
                    // The flow statuses are written to the status object fetched from the factory
                    // at call time. They are copied only when the packet carries more than three
                    // entries, with entry 0 used for primer, 1 for sheath and 2 for sample.
                    IStatus status = CTG_Command_Factory.Status;
                    if (temp.ListStatusPara.Count > 3)
                    {
                        status.ListStatus[(int)EStatus.Status_Primer_Flow] = (EStatus)temp.ListStatusPara[0];
                        status.ListStatus[(int)EStatus.Status_Sample_Flow] = (EStatus)temp.ListStatusPara[2];
                        status.ListStatus[(int)EStatus.Status_Sheath_Flow] = (EStatus)temp.ListStatusPara[1];
                    }
                    
                    // Statistics are updated before this check, so a repeated or older package
                    // still refreshes the rate values without counting its events again.
                    if (PackageID < temp.PackageID)
                    {
                        PackageID = temp.PackageID;
                        return temp.Size;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else if (temp.Type == EDataType.Type_Status)
                {
                    // A status packet zeroes Speed and AbortScale but leaves the totals and
                    // PackageID unchanged.
                    CollectStatus = temp.CollectStatus;
                    Speed = 0;
                    AbortScale = 0;
                    return 0;
                }
                else if (temp.Type == EDataType.Type_Error)
                {
                    Error = temp.Error;
                    return 0;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }
        #endregion
    }
}
