/*
 * Moves commands between callers and a separate control process through a named memory-mapped
 * file, guarded by named mutexes, events and a semaphore. SendCommand queues a command or command
 * list, with AddCommand merging or dropping duplicates, and then sets the add event; callers that
 * ask to wait block on the return semaphore until the worker releases it. One background worker,
 * WorkSendCommand, takes one list at a time and expands configuration commands into device
 * commands through PrepareCommand and the Prepare methods. It writes each command into shared
 * memory, signals the send event and waits for the receive event, sending up to three more times
 * on timeout. Replies drive status, error and operation callbacks, polling loops for sampler and
 * loader status, connection probes during long waits, and optional delay logging to a CSV file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using BelriZa.HardWare;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using CTG_Signal_RDC;
using log4net;

namespace BelriZa.Command
{
    internal class CTG_CommandSend : ICommandSend
    {
        private static ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private object m_SyncObj = new object();
        /// <summary>
        /// Cleared by the worker while it drains the queue and set again after each list, so IsIdle
        /// can report busy even when the queue is already empty.
        /// </summary>
        private bool m_isIdle = true;
        private CTG_CommandListQueue m_CmdListQueue = new CTG_CommandListQueue();
        /// <summary>
        /// Size of the shared buffer in bytes, used for both the write view and the read view. Each
        /// message is a 16-byte header of four ints followed by 4-byte parameters, so at most
        /// (16384 - 16) / 4 = 4092 parameters fit.
        /// </summary>
        private int m_nCmdFileSize = 1024 * 16;
        /// <summary>
        /// Kernel object names. Because they are named, every process that opens the same names
        /// gets the same mapping, mutexes, events and semaphore, so the strings have to match on
        /// both sides of the exchange.
        /// </summary>
        private string m_strCmdFileName = "DALVEVIK_CytometerCommand";
        private string m_strMutexCommandFile = "MutexCommandFile";
        private string m_strMutexCommandAdd = "MutexCommandAdd";
        private string m_strEventCommandSend = "EventCommandSend";
        private string m_strEventCommandRecv = "EventCommandRecv";
        private string m_strEventCommandAdd = "EventCommandAdd";
        private string m_strSemaphoreCommandReturn = "SemaphoreCommandReturn";

        /// <summary>
        /// MutexCommandFile serializes reads and writes of the shared buffer. MutexCommandAdd lets
        /// only one waiting caller at a time block on the return semaphore. The send event wakes
        /// the control process, the receive event carries its reply, and the add event wakes the
        /// worker.
        /// </summary>
        private Mutex m_MutexCommandFile                        = null;
        private Mutex m_MutexCommandAdd                         = null;
        private EventWaitHandle m_EventCommandSend              = null;
        private EventWaitHandle m_EventCommandRecv              = null;
        private EventWaitHandle m_EventCommandAdd               = null;
        private Semaphore m_SemaphoreReturn                     = null;
        private MemoryMappedFile m_CmdMemoryMapperFile          = null;

        /// <summary>
        /// Cleared only when a Cmd_SoftExit command is processed. The outer worker loop checks it
        /// only after the add event fires and the queue has been drained.
        /// </summary>
        private bool m_bRun                                     = true;
        private Thread m_CommandSendThread                      = null;

        /// <summary>
        /// These delegates are invoked on the worker thread, never on the caller's thread.
        /// </summary>
        private FeedbackCommand m_CommandFeedback               = null;
        private FeedbackStatus m_StatusFeedback                 = null;
        private FeedbackRestart m_RestartFeedback               = null;
        private FeedbackOperate m_FeedbackOperate               = null;

        /// <summary>
        /// Polling interval in milliseconds for status commands. Each unfinished poll subtracts it
        /// from the command's CmdDelay budget, so a CmdDelay of 1000 gives ten sends with nine 100
        /// ms sleeps before the error path is taken.
        /// </summary>
        private int m_CheckStatusFrequency                      = 100;
        private const string strDelayStatisticFile              = "DelayStatistics.txt";
        /// <summary>
        /// When set, the worker sends the device-type and laser-type setup list before the next
        /// queued list. It is raised when the control process is attached or started and when the
        /// configuration changes, and it is read and cleared only under its own sync object.
        /// </summary>
        private bool m_cytCtrlNewProcessStartFlag               = false;
        private object m_cytCtrlNewProcessStartFlagSyncObj      = new object();
        /// <summary>
        /// Enables CSV recording of successful Cmd_GetActualDelay replies in PostCommand.
        /// </summary>
        private bool m_OutputDelayToFile                        = false;
        /// <summary>
        /// While set, AddCommand refuses every single command and CheckOpenReceiveCommand does not
        /// launch a new control process.
        /// </summary>
        private bool m_bSoftClose                               = false;
        private CytometerInfo m_CytometerInfo                   = null;
        private CTG_CytometerDeviceConfiguration m_CytometerDevice = null;
        private CTG_CytometerParameterConfiguration m_CytometerParameter
                                                                = null;
        /// <summary>
        /// In debug mode, status polls (Cmd_Status, Cmd_Automation_CapStatus, Cmd_Sampler_Status)
        /// are queued only when a caller waits for them.
        /// </summary>
        private bool m_bDebugMode                               = false;
        /// <summary>
        /// Cached handle of the control process. It is reset to null whenever it has exited or can
        /// no longer be queried, which forces a new lookup by name.
        /// </summary>
        private System.Diagnostics.Process m_ProcessCytCtrl     = null;
        private CTG_CytometerInfo_Adaptor m_CytometerInfo_Adaptor = null;
        /// <summary>
        /// Starts at 0. It is refreshed from the adaptor the first time any channel's APD gain is
        /// loaded, and it is also used for lookups without a channel.
        /// </summary>
        private int m_DigitalGain                               = 0;

        /// <summary>
        /// Snapshot derived from the device configuration: whether the instrument is an analyzer or
        /// a sorter, and one SetLaserType parameter list per used laser. It locks on itself so the
        /// worker can copy both values consistently.
        /// </summary>
        private class DeviceTypeInfo
        {
            public CytometerType CytometerType { get; set; }
            public List<List<int>> ListParaOfSetLaserType { get; set; }

            public void UpdateInfos(CTG_CytometerDeviceConfiguration cytometerDevice)
            {
                lock (this)
                {
                    // Default and Configurable deployments map to analyzer and Dual maps to
                    // sorter. Any other value throws, and the exception propagates out of the
                    // CytometerDevice setter.
                    EnumLaser_DeploymentType type = cytometerDevice.ControlBoard.LaserDeploymentType;
                    switch (type)
                    {
                        case EnumLaser_DeploymentType.LDT_Default:
                        case EnumLaser_DeploymentType.LDT_Configurable:
                            this.CytometerType = CytometerType.Cytometer;
                            break;
                        case EnumLaser_DeploymentType.LDT_Dual:
                            this.CytometerType = CytometerType.FlowVision;
                            break;
                        default:
                            throw new Exception("LaserDeploymentType error");
                    }

                    // Each used laser contributes [BoardNo, SerialNo, flag], where the flag is 1
                    // for LT_Analog and 0 otherwise; for example, an analog laser on board 1,
                    // serial 2 gives [1, 2, 1]. Unused lasers are skipped.
                    List<CTG_Laser> listLasers = cytometerDevice.ControlBoard.GetListLasers(false);
                    // A fresh list replaces the old one on every update, so lasers removed from
                    // the configuration do not linger.
                    this.ListParaOfSetLaserType = new List<List<int>>();
                    foreach (CTG_Laser item in listLasers)
                    {
                        if(item.Use == false)
                        {
                            continue;
                        }
                        List<int> listPara = new List<int>();
                        listPara.Add(item.BoardNo);
                        listPara.Add(item.SerialNo);
                        if (item.LaserType == EnumLaserType.LT_Analog)
                        {
                            listPara.Add(1);
                        }
                        else
                        {
                            listPara.Add(0);
                        }
                        this.ListParaOfSetLaserType.Add(listPara);
                    }
                }
            }
        }
        private DeviceTypeInfo m_deviceTypeInfo = new DeviceTypeInfo();

        public int CheckStatusFrequency
        {
            get { return m_CheckStatusFrequency; }
            set { m_CheckStatusFrequency = value; }
        }

        public bool OutputDelayToFile
        {
            get { return m_OutputDelayToFile; }
            set { m_OutputDelayToFile = value; }
        }

        public bool SoftClose
        {
            get { return m_bSoftClose; }
            set { m_bSoftClose = value; }
        }
        public bool DebugMode
        {
            get { return m_bDebugMode; }
            set { m_bDebugMode = value; }
        }

        public FeedbackCommand CommandFeedback
        {
            get { return m_CommandFeedback; }
            set { m_CommandFeedback = value; }
        }

        public FeedbackStatus StatusFeedback
        {
            get { return m_StatusFeedback; }
            set { m_StatusFeedback = value; }
        }

        public FeedbackRestart RestartFeedback
        {
            get { return m_RestartFeedback; }
            set { m_RestartFeedback = value; }
        }

        public FeedbackOperate OperateFeedback
        {
            get { return m_FeedbackOperate; }
            set { m_FeedbackOperate = value; }
        }
        public SampleCarrierOperateFinished_Handler SampleCarrierOperateFinished { get; set; }
        public SampleCarrierOperateError_Handler SampleCarrierOperateError { get; set; }

        /// <summary>
        /// Invokes the command callback only when one is registered; all calls come from the worker
        /// thread.
        /// </summary>
        private void FuncCommandFeedback(string strCmd, CommandFlag cmdFlag, int nErrCode, CTG_Command command)
        {
            if (m_CommandFeedback != null)
            {
                m_CommandFeedback(strCmd, cmdFlag, nErrCode, command);
            }

        }
        private void FuncStatusFeedback(CTG_Command cmd, List<EStatus> listStatusChange)
        {
            if (m_StatusFeedback != null)
            {
                m_StatusFeedback(cmd, listStatusChange);
            }
        }

        public EventWaitHandle EventCommandSend
        {
            get { return m_EventCommandSend; }
            set { m_EventCommandSend = value; }
        }

        public EventWaitHandle EventCommandRecv
        {
            get { return m_EventCommandRecv; }
            set { m_EventCommandRecv = value; }
        }

        /// <summary>
        /// Reports idle only when the worker is not inside a list and nothing is queued. m_isIdle
        /// is read without a lock.
        /// </summary>
        public bool IsIdle
        {
            get { return m_isIdle && m_CmdListQueue.IsEmpty(); }
        }

        /// <summary>
        /// Clears all three events. An add signal cleared here leaves already queued commands
        /// waiting until the next SendCommand sets the event again.
        /// </summary>
        public void ResetEvent()
        {
            if (m_EventCommandSend != null)
            {
                m_EventCommandSend.Reset();
            }
            if (m_EventCommandRecv != null)
            {
                m_EventCommandRecv.Reset();
            }
            if (m_EventCommandAdd != null)
            {
                m_EventCommandAdd.Reset();
            }
        }


        /// <summary>
        /// Creates or opens the shared objects. The mutexes start unowned, and the events are
        /// auto-reset, so each Set releases one waiter. The semaphore starts at 0 with a maximum of
        /// 10, so a waiting caller blocks until the worker releases it. The mapping is created or
        /// opened at the 16 KiB size.
        /// </summary>
        public CTG_CommandSend()
        {
            m_MutexCommandFile = new Mutex(false, m_strMutexCommandFile);
            m_MutexCommandAdd = new Mutex(false, m_strMutexCommandAdd);
            m_EventCommandSend = new EventWaitHandle(false, EventResetMode.AutoReset, m_strEventCommandSend);
            m_EventCommandRecv = new EventWaitHandle(false, EventResetMode.AutoReset, m_strEventCommandRecv);
            m_EventCommandAdd = new EventWaitHandle(false, EventResetMode.AutoReset, m_strEventCommandAdd);
            m_SemaphoreReturn = new Semaphore(0, 10, m_strSemaphoreCommandReturn);
            m_CmdMemoryMapperFile = MemoryMappedFile.CreateOrOpen(m_strCmdFileName, m_nCmdFileSize, MemoryMappedFileAccess.ReadWrite);
        }

        public CTG_CommandListQueue CommandQueue
        {
            get { return m_CmdListQueue; }
            set { m_CmdListQueue = value; }
        }

        public CytometerInfo CytometerInfo
        {
            get { return m_CytometerInfo; }
            set { m_CytometerInfo = value; }
        }

        public CTG_CytometerInfo_Adaptor CytometerAdaptor
        {
            get { return m_CytometerInfo_Adaptor; }
            set { m_CytometerInfo_Adaptor = value; }
        }

        /// <summary>
        /// A non-null value rebuilds the device-type snapshot, so a configuration error surfaces
        /// here as the exception from UpdateInfos. Assigning null keeps the previous snapshot.
        /// </summary>
        public CTG_CytometerDeviceConfiguration CytometerDevice
        {
            get { return m_CytometerDevice; }
            set
            {
                m_CytometerDevice = value; 
                if(value != null)
                {
                    m_deviceTypeInfo.UpdateInfos(value);
                }
            }
        }

        public CTG_CytometerParameterConfiguration CytometerParameter
        {
            get { return m_CytometerParameter; }
            set { m_CytometerParameter = value; }
        }

        /// <summary>
        /// Starts the worker only once. It attaches to or launches the control process first, so
        /// the setup flag is already raised when the first list is taken. The thread is background,
        /// so it never keeps the application alive, and it copies the caller's UI culture.
        /// </summary>
        public void StartCommandSendThread()
        {
            if (m_CommandSendThread == null)
            {
                CheckOpenReceiveCommand();
                ThreadStart starter = WorkSendCommand;
                m_CommandSendThread = new Thread(starter);
                m_CommandSendThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                m_CommandSendThread.IsBackground = true;
                m_CommandSendThread.Start();
            }
        }

        /// <summary>
        /// Always returns 0. A waiting caller holds the add mutex for the whole call and blocks on
        /// the semaphore only if AddCommand actually queued the command. A merged or dropped
        /// command returns at once, without waiting for any reply.
        /// </summary>
        public int SendCommand(CTG_Command cmd)
        {

            StartCommandSendThread();

            bool cmdWait = cmd.CmdWait;
            if (cmdWait == true)
            {
                // A Mutex is owned by the thread that acquired it, so the matching release below
                // runs on this same thread.
                m_MutexCommandAdd.WaitOne();
            }

            bool bNeedSignal = AddCommand(cmd);
            if (bNeedSignal)
            {
                m_EventCommandAdd.Set();
                if (cmd.CmdWait == true)
                {
                    m_SemaphoreReturn.WaitOne();
                }
            }

            if (cmdWait == true)
            {
                m_MutexCommandAdd.ReleaseMutex();
            }

            return 0;
        }

        /// <summary>
        /// Returns true when the command was queued and the worker needs a signal. It returns false
        /// when SoftClose is set or the command was merged into, or dropped in favour of, one
        /// already waiting.
        /// </summary>
        private bool AddCommand(CTG_Command cmd)
        {
            if(m_bSoftClose)
            {
                return false;
            }
            bool bNeedSignal = false;

            switch (cmd.CmdType.CmdID)
            {
                // Only one Cmd_Status can be queued at a time; a duplicate is dropped because the
                // queued one will report the same current state.
                case ECommand.Cmd_Status:
                    if (!m_CmdListQueue.IsExistCommand(cmd))
                    {
                        if (!m_bDebugMode || cmd.CmdWait)
                        {
                            m_CmdListQueue.AddCommand(cmd);
                            bNeedSignal = true;
                        }
                    }
                    break;
                case ECommand.Cmd_Automation_CapStatus:
                    if (!m_CmdListQueue.IsExistCommand(cmd))
                    {
                        if (!m_bDebugMode || cmd.CmdWait)
                        {
                            m_CmdListQueue.AddCommand(cmd);
                            bNeedSignal = true;
                        }
                    }
                    break;
                // A sampler status poll is dropped only when the queued one of the same type
                // targets the same first parameter, for example the same target state; otherwise
                // it is queued.
                case ECommand.Cmd_Sampler_Status:
                    CTG_Command statusCmd = m_CmdListQueue.FindCommandType(cmd);
                    if (null == statusCmd || statusCmd.ListPara[0] != cmd.ListPara[0])
                    {
                        if (!m_bDebugMode || cmd.CmdWait)
                        {
                            m_CmdListQueue.AddCommand(cmd);
                            bNeedSignal = true;
                        }
                    }
                    break;
                // Gains for the same channel collapse into the queued command, so only the latest
                // value reaches the device. For example, queued [3, 500] followed by [3, 620]
                // leaves [3, 620] queued and sends no new signal.
                case ECommand.Cmd_SetHV:
                    CTG_Command setHvCmd = m_CmdListQueue.FindCommandType(cmd);
                    if (setHvCmd != null && setHvCmd.ListPara[0] == cmd.ListPara[0])
                    {
                        setHvCmd.ListPara[1] = cmd.ListPara[1];
                    }
                    else
                    {
                        m_CmdListQueue.AddCommand(cmd);
                        bNeedSignal = true;
                    }
                    break;
                // ListPara[0] is the count of values that follow, laid out as id, gain pairs. When
                // the queued command has the same count and the same ids, its gains are
                // overwritten in place. For example, [4, 1, 100, 2, 200] followed by [4, 1, 150,
                // 2, 250] leaves one command holding 150 and 250.
                case ECommand.Cmd_SetHVs:
                    CTG_Command setHvsCmd = m_CmdListQueue.FindCommandType(cmd);
                    if (setHvsCmd != null && setHvsCmd.ListPara[0] == cmd.ListPara[0])
                    {
                        bool bOtherTypePara = false;
                        // Checks only the id slots 1, 3, 5 and so on, up to the count in
                        // ListPara[0]. With a count of 4, indices 1 and 3 are compared.
                        for (int i = 1; i < setHvsCmd.ListPara[0] + 1; i += 2)
                        {
                            if (setHvsCmd.ListPara[i] != cmd.ListPara[i])
                            {
                                bOtherTypePara = true;
                                break;
                            }
                        }
                        if (bOtherTypePara)
                        {
                            m_CmdListQueue.AddCommand(cmd);
                            bNeedSignal = true;
                        }
                        else
                        {
                            for (int i = 1; i < setHvsCmd.ListPara[0] + 1; i += 2)
                            {
                                setHvsCmd.ListPara[i + 1] = cmd.ListPara[i + 1];
                            }
                        }
                    }
                    else
                    {
                        m_CmdListQueue.AddCommand(cmd);
                        bNeedSignal = true;
                    }
                    break;
                // A queued HV-config command is enough, because PrepareHVConfig reads every
                // channel's current gain from CytometerInfo at send time; later requests are
                // dropped.
                case ECommand.Cmd_SetHVConfig:
                    {
                        CTG_Command setHvConfigCmd = m_CmdListQueue.FindCommandType(cmd);
                        if (setHvConfigCmd == null)
                        {
                            m_CmdListQueue.AddCommand(cmd);
                            bNeedSignal = true;
                        }
                    }
                    break;
                // A second delay request for the same channel (ListPara[0]) is dropped while one
                // is still queued.
                case ECommand.Cmd_SetDelay:
                    {
                        CTG_Command setDelayCmd = m_CmdListQueue.FindCommandType(cmd);
                        if (setDelayCmd == null || setDelayCmd.ListPara[0] != cmd.ListPara[0])
                        {
                            m_CmdListQueue.AddCommand(cmd);
                            bNeedSignal = true;
                        }
                    }
                    break;
                // As with HV config, PrepareSetTriggerLogicConfig builds its parameters from
                // CytometerInfo at send time, so a single queued instance covers later requests.
                case ECommand.Cmd_SetTriggerLogicConfig:
                    {
                        CTG_Command setTriggerLogicConfigCmd = m_CmdListQueue.FindCommandType(cmd);
                        if (setTriggerLogicConfigCmd == null)
                        {
                            m_CmdListQueue.AddCommand(cmd);
                            bNeedSignal = true;
                        }
                    }
                    break;
                // Only one soft restart can be queued at a time.
                case ECommand.Cmd_SoftRestart:
                    {
                        CTG_Command queuedRestartCmd = m_CmdListQueue.FindCommandType(cmd);
                        if (queuedRestartCmd == null)
                        {
                            m_CmdListQueue.AddCommand(cmd);
                            bNeedSignal = true;
                        }
                    }
                    break;
                // Every queued laser-input command is checked, and a new one is dropped when any
                // of them has the same first two parameters.
                case ECommand.Cmd_Laser_Input:
                    {
                        List<CTG_Command> listInput = m_CmdListQueue.FindCommandListType(cmd);
                        bool bAdd=true;
                        for(int i = 0; i < listInput.Count;++i)
                        {
                            if( cmd.ListPara[0] == listInput[i].ListPara[0] &&
                                cmd.ListPara[1] == listInput[i].ListPara[1])
                            {
                                bAdd = false;
                                break;
                            }
                        }
                        if(bAdd)
                        {
                            m_CmdListQueue.AddCommand(cmd);
                            bNeedSignal = true;
                        }
                    }
                    break;
                // All other commands are always queued, with no merging.
                default:
                    m_CmdListQueue.AddCommand(cmd);
                    bNeedSignal = true;
                    break;
            }
            return bNeedSignal;
        }

        /// <summary>
        /// Command lists are never merged and always signal the worker. A waiting caller keeps the
        /// add mutex until the worker releases the semaphore at the end of the list, so it receives
        /// list-level completion rather than per-command completion. Always returns 0.
        /// </summary>
        public int SendCommand(CTG_CommandList cmdList)
        {
            StartCommandSendThread();

            bool cmdListWait = cmdList.CmdListWait;
            if (cmdListWait)
            {
                m_MutexCommandAdd.WaitOne();
            }

            m_CmdListQueue.AddCommandList(cmdList);

            m_EventCommandAdd.Set();

            if (cmdListWait)
            {
                m_SemaphoreReturn.WaitOne();
                m_MutexCommandAdd.ReleaseMutex();
            }

            return 0;
        }

        /// <summary>
        /// Drops the cached handle when the process has exited or cannot be queried. It then
        /// attaches to the first running process named CytCtrl, or starts one when none runs and
        /// SoftClose is off. Whenever the cached handle was empty, the setup flag is raised, so the
        /// next list sent is the device-type and laser-type setup.
        /// </summary>
        private void CheckOpenReceiveCommand()
        {
            if (m_ProcessCytCtrl != null)
            {
                try
                {
                    // HasExited throws for handles that cannot be inspected. Each caught exception
                    // is treated like an exit, so the lookup below runs again.
                    if (m_ProcessCytCtrl.HasExited)
                    {
                        m_ProcessCytCtrl.Dispose();
                        m_ProcessCytCtrl = null;
                    }
                }
                catch (InvalidOperationException)
                {
                    m_ProcessCytCtrl.Dispose();
                    m_ProcessCytCtrl = null;
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    m_ProcessCytCtrl.Dispose();
                    m_ProcessCytCtrl = null;
                }
                catch (NotSupportedException)
                {
                    m_ProcessCytCtrl.Dispose();
                    m_ProcessCytCtrl = null;
                }
            }

            if (m_ProcessCytCtrl == null)
            {
                try
                {
                    String procName = "CytCtrl";
                    System.Diagnostics.Process[] processes
                        = System.Diagnostics.Process.GetProcessesByName(procName);
                    if (processes == null || processes.GetLength(0) == 0)
                    {
                        if (m_bSoftClose == false)
                        {
                            m_ProcessCytCtrl = new System.Diagnostics.Process();
                            m_ProcessCytCtrl.StartInfo.FileName = "CytCtrl";
                            m_ProcessCytCtrl.StartInfo.WindowStyle = CTG_CommandDebugInfo.WindowStyle;
                            m_ProcessCytCtrl.StartInfo.CreateNoWindow = true;
                            m_ProcessCytCtrl.Start();
                            // A short pause after launch before the priority class is changed. Any
                            // exception from starting or re-prioritising is logged as fatal and
                            // leaves the handle as it was assigned.
                            Thread.Sleep(100);

                            m_ProcessCytCtrl.PriorityClass = System.Diagnostics.ProcessPriorityClass.RealTime;
                        }
                    }
                    else
                    {
                        m_ProcessCytCtrl = processes[0];
                        for (int i = 1; i < processes.Length; i++)
                            processes[i].Dispose();
                    }

                    lock (m_cytCtrlNewProcessStartFlagSyncObj)
                    {
                        m_cytCtrlNewProcessStartFlag = true;
                    }
                }
				catch (Exception e)
				{
					if(m_log.IsFatalEnabled)
					{
						m_log.Fatal(e);
					}
				}
            }
        }

        /// <summary>
        /// Makes the worker resend device type and laser types before its next list, so the control
        /// process picks up the new configuration.
        /// </summary>
        public void CytometerConfigurationChanged()
        {
            lock (m_cytCtrlNewProcessStartFlagSyncObj)
            {
                m_cytCtrlNewProcessStartFlag = true;
            }
        }

        /// <summary>
        /// Worker loop. It waits for the add event and then drains the queue one list at a time.
        /// Each command is prepared, sent and either retried or polled, and every exit path
        /// releases a waiting caller once.
        /// </summary>
        public void WorkSendCommand()
        {
            int nRetryCount = 0;
            while (m_bRun)
            {
                // The event is auto-reset and the inner loop drains everything, so several
                // SendCommand calls made between two wakes are all handled after a single wake.
                m_EventCommandAdd.WaitOne();
                while (m_CmdListQueue.IsEmpty() == false)
                {
                    m_isIdle = false;

                    CheckOpenReceiveCommand();

                    CTG_CommandList cmdList = null;
                    bool bSendSetupList = false;
                    // When the flag is set, this pass sends the generated setup list and leaves
                    // the queue untouched. The queued list is still there, so the inner loop takes
                    // it on the next pass.
                    lock (m_cytCtrlNewProcessStartFlagSyncObj)
                    {
                        if (m_cytCtrlNewProcessStartFlag == true)
                        {
                            m_cytCtrlNewProcessStartFlag = false;
                            bSendSetupList = true;
                        }
                    }
                    if (bSendSetupList)
                    {
                        cmdList = GenerateSetDeviceTypeAndSetLaserTypeCmdList();
                    }
                    else
                    {
                        cmdList = m_CmdListQueue.GetCommandList();
                    }

                    // Kept outside the try block so the catch can tell whether the current command
                    // or the list had a caller waiting.
                    CTG_Command cmdOriginal = null;
                    bool bFinishCmdWait = false;
                    try
                    {
                        // Lists whose CytometerStatus is None produce no begin, end, operate or
                        // sample-carrier feedback.
                        if (cmdList.CytometerStatus != ECytometerStatus.None)
                        {
                            FuncCommandFeedback(cmdList.BeginInfo, CommandFlag.Operate_Begin, 0, null);
                        }
                        // bCmdListSuccess holds the last reply's success and bWaitRecvCommand
                        // turns false on a final timeout. bRunCommandSuccess is also cleared by
                        // polling, loader and connection failures; any one of the three being
                        // false stops the list.
                        bool bCmdListSuccess = true;
                        bool bRunCommandSuccess = true;
                        bool bWaitRecvCommand = true;
                        // The loop reads Count on every pass, so commands that the Prepare methods
                        // insert or append into this list are executed later in the same run.
                        for (int nIndex = 0; nIndex < cmdList.ListCommand.Count; ++nIndex)
                        {
                            cmdOriginal = cmdList.ListCommand[nIndex];
                            // A failed precondition is only reported; the command is still
                            // prepared and sent.
                            if (!CheckCommandPreStatus(cmdOriginal))
                            {
                                FuncCommandFeedback(cmdOriginal.GetCmdDetail(), CommandFlag.Command_NoPreStatus, 0, cmdOriginal);
                            }

                            // The prepared command may be a different command built from current
                            // settings. A null result skips the slot without sending anything.
                            CTG_Command cmd = PrepareCommand(cmdOriginal, cmdList);
                            if (cmd == null)
                            {
                                continue;
                            }

                            nRetryCount = 0;
                            // Each pass sends the command once. A continue resends it, either as a
                            // timeout retry or as the next status poll, and a break ends the
                            // command.
                            while (true)
                            {
                                // The order matters: data is written first, the receive event is
                                // reset so a stale signal cannot be taken for this reply, and only
                                // then is the control process woken.
                                SendCommandData(cmd);

                                m_EventCommandRecv.Reset();
                                m_EventCommandSend.Set();
                                bWaitRecvCommand = m_EventCommandRecv.WaitOne(CTG_CommandTime.WaitTimeCommand);
                                //检查返回结果
                                if (bWaitRecvCommand)
                                {
                                    // The reply is stored on the original command from the list,
                                    // not on the prepared one, so CmdResult, Result and the checks
                                    // below refer to cmdOriginal.
                                    CTG_Result result = ReceiveCommandResult(cmdOriginal);
                                    bCmdListSuccess = result.IsSuccess();
                                    bRunCommandSuccess = bCmdListSuccess;
                                    if (bCmdListSuccess)
                                    {
                                        CommandLogInfo(cmdOriginal, cmd, result);
                                    }
                                    else
                                    {
                                        // Failures of the connect commands are neither reported
                                        // nor logged as errors, but they still update status and
                                        // stop the list.
                                        if (cmdOriginal.CmdType.CmdID != ECommand.Cmd_SoftConnect && cmdOriginal.CmdType.CmdID != ECommand.Cmd_Automation_Connect)
                                        {
                                            // Result code 5 flags a disconnect on the command. It
                                            // also sets the list's loader-disconnect flag for
                                            // Automation-type commands, and the general disconnect
                                            // flag otherwise.
                                            if (result.Result == 5)
                                            {
                                                cmdOriginal.IsDisconnect = true;
                                                if (cmdOriginal.CmdType.CommandType == EnumCommandType.Automation)
                                                {
                                                    cmdList.IsLoaderDisconnect = true;
                                                }
                                                else
                                                {
                                                    cmdList.IsDisconnect = true;
                                                }
                                            }
                                            FuncCommandFeedback(cmdOriginal.GetCmdDetail(), CommandFlag.Command_Error, result.Result, cmdOriginal);
                                            CommandLogError(cmdOriginal, cmd, result);
                                        }
                                    }
                                    UpdateCommandStatus(cmdOriginal, result);
                                }
                                else
                                {
                                    // After the first send and three retries, four sends in all,
                                    // the command is marked Cmd_Timeout and reported, and the list
                                    // then stops because bWaitRecvCommand is false.
                                    if (nRetryCount >= 3)
                                    {
                                        cmdOriginal.CmdResult = CommandResult.Cmd_Timeout;
                                        FuncCommandFeedback(cmdOriginal.GetCmdDetail(), CommandFlag.Command_TimeOut, 0, cmdOriginal);
                                        CommandLogTimeOut(cmdOriginal, cmd);
                                    }
                                    else
                                    {
                                        ++nRetryCount;
                                        continue;
                                    }
                                }
                                // Releases a caller blocked in the single-command SendCommand once
                                // this command has a reply or has finally timed out.
                                if (cmdOriginal.CmdWait && !bFinishCmdWait)
                                {
                                    m_SemaphoreReturn.Release();
                                    bFinishCmdWait = true;
                                }

                                //执行失败就退出指令
                                if (cmdOriginal.CmdResult != CommandResult.Cmd_Success)
                                {
                                    break;
                                }

                                #region 特殊处理
                                /////////////////////////////
                                //检查状态或等待的特殊处理
                                ////////////////////////////
                                if (cmdOriginal.CmdType.CmdID == ECommand.Cmd_Sampler_Status)
                                {
                                    //-1时只读取当前状态就返回
                                    if (cmdOriginal.ListPara[0] == (int)EnumSamplerCmd.SAMPLER_ALL_STATUS_SEND)
                                    {
                                        break;
                                    }

                                    // After a Cmd_Sampler_MoveZ, the state counts as reached when
                                    // result parameter 1 is 0. Otherwise it counts as reached when
                                    // result parameter 0 equals the requested state in
                                    // ListPara[0].
                                    bool isStatus = false;
                                    CTG_Command previousCommand = CTG_CommandFeedback.PreviousCommand;
                                    if (previousCommand != null && previousCommand.CmdType.CmdID == ECommand.Cmd_Sampler_MoveZ)
                                    {
                                        isStatus = (0 == cmdOriginal.Result.ListResultPara[1]);
                                    }
                                    else if (cmdOriginal.ListPara[0] != cmdOriginal.Result.ListResultPara[0])
                                    {
                                        isStatus = false;
                                    }
                                    else
                                    {
                                        isStatus = true;
                                    }

                                    // An unreached state spends one polling interval from CmdDelay
                                    // and resends after sleeping. When the budget reaches zero,
                                    // the command is reported as an error and the sampler is
                                    // marked as faulted.
                                    if (!isStatus)
                                    {
                                        cmdOriginal.CmdDelay -= m_CheckStatusFrequency;
                                        if (cmdOriginal.CmdDelay > 0)
                                        {
                                            Thread.Sleep(m_CheckStatusFrequency);
                                            continue;
                                        }
                                        else
                                        {
                                            FuncCommandFeedback(cmdOriginal.GetCmdDetail(), CommandFlag.Command_Error, 0, cmdOriginal);
                                            UpdateSamplerStatus(cmdOriginal, EStatus.Status_Sampler_Error);
                                            cmdList.IsSamplerError = true;
                                            bRunCommandSuccess = false;
                                            break;
                                        }
                                    }
                                    // Once the state is reached, the sampler is marked normal and
                                    // ListPara[0] becomes -1, the read-only form handled above.
                                    // CmdDelay is zeroed so the post-command wait below is
                                    // skipped.
                                    UpdateSamplerStatus(cmdOriginal, EStatus.Status_Sampler_Normal);
                                    cmdOriginal.ListPara[0] = (int)EnumSamplerCmd.SAMPLER_ALL_STATUS_SEND;
                                    UpdateCommandStatus(cmdOriginal, cmdOriginal.Result);
                                    cmdOriginal.CmdDelay = 0;
                                    break;
                                }
                                else if (cmdOriginal.CmdType.CmdID == ECommand.Cmd_FullAuto_Status_Exec)
                                {
                                    if (cmdOriginal.Result.ListResultPara[0] == 1)
                                    {
                                        cmdOriginal.CmdDelay -= m_CheckStatusFrequency;
                                        if (cmdOriginal.CmdDelay > 0)
                                        {
                                            Thread.Sleep(m_CheckStatusFrequency);
                                            continue;
                                        }
                                        else
                                        {
                                            FuncCommandFeedback(cmdOriginal.GetCmdDetail(), CommandFlag.Command_Error, 0, cmdOriginal);
                                            cmdList.IsSamplerError = true;
                                            bRunCommandSuccess = false;
                                            if (SampleCarrierOperateError != null)
                                            {
                                                SampleCarrierOperateError(cmdList, ErrorType.Timeout);
                                            }
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        cmdOriginal.CmdDelay = 0;
                                        if (cmdOriginal.Result.ListResultPara[1] == 0)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            FuncCommandFeedback(cmdOriginal.GetCmdDetail(), CommandFlag.Command_Error, 1, cmdOriginal);
                                            cmdList.IsSamplerError = true;
                                            bRunCommandSuccess = false;
                                            if (SampleCarrierOperateError != null)
                                            {
                                                SampleCarrierOperateError(cmdList, ErrorType.Fault);
                                            }
                                            break;
                                        }
                                    }
                                }
                                else if (cmdOriginal.CmdType.CmdID == ECommand.Cmd_TubePlate_Status_Exec)
                                {
                                    if (cmdOriginal.Result.ListResultPara[0] == 1)
                                    {
                                        cmdOriginal.CmdDelay -= m_CheckStatusFrequency;
                                        if (cmdOriginal.CmdDelay > 0)
                                        {
                                            Thread.Sleep(m_CheckStatusFrequency);
                                            continue;
                                        }
                                        else
                                        {
                                            cmdList.IsSamplerError = true;
                                            bRunCommandSuccess = false;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        cmdOriginal.CmdDelay = 0;
                                        if (cmdOriginal.Result.ListResultPara[1] == 0)
                                        {
                                            break;
                                        }   
                                        else
                                        {
                                            cmdList.IsSamplerError = true;
                                            bRunCommandSuccess = false;
                                            break;
                                        }
                                    }
                                }
                                else if (   cmdOriginal.CmdType.CmdID == ECommand.Cmd_Automation_MoveStatusX ||
                                            cmdOriginal.CmdType.CmdID == ECommand.Cmd_Automation_MoveStatusY ||
                                            cmdOriginal.CmdType.CmdID == ECommand.Cmd_Automation_MoveStatusZ ||
                                            cmdOriginal.CmdType.CmdID == ECommand.Cmd_Automation_MoveStatusE)
                                {
                                    if (cmdOriginal.Result.ListResultPara[0] == 1)
                                    {
                                        cmdOriginal.CmdDelay -= m_CheckStatusFrequency;
                                        if (cmdOriginal.CmdDelay > 0)
                                        {
                                            Thread.Sleep(m_CheckStatusFrequency);
                                            continue;
                                        }
                                        else
                                        {
                                            FuncCommandFeedback(cmdOriginal.GetCmdDetail(), CommandFlag.Command_Error, 0, cmdOriginal);
                                            cmdList.IsSamplerError = true;
                                            bRunCommandSuccess = false;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        cmdOriginal.CmdDelay = 0;
                                        if (cmdOriginal.Result.ListResultPara[0] == 0)
                                        {
                                            break;
                                        }   
                                        else if(cmdOriginal.Result.ListResultPara[0] == 3)
                                        {
                                            cmdList.IsCapOpen = true;
                                            bRunCommandSuccess = false;
                                            break;
                                        }
                                        else if (cmdOriginal.Result.ListResultPara[0] == 5)
                                        {
                                            // For the two named recovery operations, code 5 counts
                                            // as a completed move, so the list continues.
                                            if (cmdList.CmdListName != EnumSampleCarrierOperate.SampleCarrierOperate_RestoreSwabForCarousel.ToString() && cmdList.CmdListName != EnumSampleCarrierOperate.SampleCarrierOperate_ResetLifterIgnoreSeizedStatus.ToString())
                                            {
                                                cmdList.IsTubeSeizedUp = true;
                                                bRunCommandSuccess = false;
                                                break;
                                            }
                                            break;
                                        }
                                        else
                                        {
                                            FuncCommandFeedback(cmdOriginal.GetCmdDetail(), CommandFlag.Command_Error, 1, cmdOriginal);
                                            cmdList.IsSamplerError = true;
                                            bRunCommandSuccess = false;
                                            break;
                                        }
                                    }
                                }
                                else
                                {

                                    // Only non-polling commands become PreviousCommand, which the
                                    // sampler-status branch checks for a preceding
                                    // Cmd_Sampler_MoveZ.
                                    CTG_CommandFeedback.PreviousCommand = cmdOriginal;
                                }
                                #endregion

                                // Ends the send loop after a single successful exchange for
                                // commands that need no polling.
                                break;
                            }

                            // Post-processing, meaning restart feedback and delay logging, runs
                            // only for successful commands.
                            if (cmdOriginal.CmdResult == CommandResult.Cmd_Success)
                            {
                                PostCommand(cmdOriginal);
                            }

                            //程序退出指令就退出指令
                            if (cmdOriginal.CmdType.CmdID == ECommand.Cmd_SoftExit)
                            {
                                // The worker still finishes this list and drains the queue. The
                                // outer loop stops at its next check of m_bRun.
                                m_bRun = false;
                            }

                            // A positive CmdDelay left after success becomes a wait before the
                            // next command. Long waits probe the connection, and a failed probe
                            // marks the list as disconnected.
                            if (cmdOriginal.CmdDelay > 0)
                            {
                                if (bWaitRecvCommand && bCmdListSuccess && bRunCommandSuccess)
                                {
                                    bRunCommandSuccess = CheckConnectionWhileWait(cmdOriginal.CmdDelay);
                                    if (!bRunCommandSuccess)
                                    {
                                        cmdList.IsDisconnect = true; 
                                    }
                                }
                            }

                            // Any timeout, error or polling failure marks the list as failed and
                            // skips its remaining commands.
                            if (!bWaitRecvCommand || !bCmdListSuccess || !bRunCommandSuccess)
                            {
                                cmdList.CmdListSuccess = false;
                                break;
                            }

                        }

                        // Releases a caller blocked in the list SendCommand, whether the list
                        // completed or stopped early.
                        if (cmdList.CmdListWait)
                        {
                            m_SemaphoreReturn.Release();
                            bFinishCmdWait = true;
                        }
                        if (cmdList.CytometerStatus != ECytometerStatus.None)
                        {
                            // Operate_End is sent only when the whole list succeeded. Operate
                            // feedback and sample-carrier completion are raised in both cases, so
                            // listeners read the list's flags to tell the outcomes apart.
                            if (bWaitRecvCommand && bCmdListSuccess && bRunCommandSuccess)
                            {
                                FuncCommandFeedback(cmdList.EndInfo, CommandFlag.Operate_End, 0, null);
                            }
                            FuncOperateFeedback(cmdList);
                            if (IsSampleCarrierCmdList(cmdList.CmdListName))
                            {
                                if (SampleCarrierOperateFinished != null)
                                {
                                    SampleCarrierOperateFinished(cmdList);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions are logged and swallowed, so the worker keeps running.
                        if (m_log.IsFatalEnabled)
                        {
                            m_log.Fatal(e);
                        }

                        // Releases a waiting caller only if no release happened before the
                        // exception, so the caller is not left blocked and the semaphore is not
                        // released twice for the same wait.
                        if ((cmdOriginal != null && cmdOriginal.CmdWait) || cmdList.CmdListWait)
                        {
                            if (!bFinishCmdWait)
                            {
                                m_SemaphoreReturn.Release();
                            }
                        }
                    }
                    m_isIdle = true;
                }
            }
        }

        /// <summary>
        /// Builds the setup list sent after the control process is attached or the configuration
        /// changes. It starts with Cmd_Set_DeviceType, whose parameter is 2 for a sorter and 1
        /// otherwise, followed by one Cmd_Set_Laser_Type per used laser carrying [BoardNo,
        /// SerialNo, flag].
        /// </summary>
        private CTG_CommandList GenerateSetDeviceTypeAndSetLaserTypeCmdList()
        {
            CTG_CommandList cmdList = new CTG_CommandList();
            CytometerType type;
            List<List<int>> paraOfSetLaserType = null;
            lock (m_deviceTypeInfo)
            {
                type = m_deviceTypeInfo.CytometerType;
                // Copied under the snapshot's lock, so a concurrent UpdateInfos cannot swap the
                // list while it is being read.
                paraOfSetLaserType = new List<List<int>>(m_deviceTypeInfo.ListParaOfSetLaserType);
            }
            CTG_Command cmdSetDevice = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Set_DeviceType);
            if (type == CytometerType.FlowVision)
            {
                cmdSetDevice.ListPara.Add(2);
            }
            else
            {
                cmdSetDevice.ListPara.Add(1);
            }
            cmdList.Add(cmdSetDevice);
            foreach (var item in paraOfSetLaserType)
            {
                CTG_Command cmdSetLaserType = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Set_Laser_Type);
                cmdSetLaserType.ListPara.AddRange(item);
                cmdList.Add(cmdSetLaserType);
            }
            return cmdList;
        }

        /// <summary>
        /// Compares the list name with the names of EnumSampleCarrierOperate values 1 to 57, using
        /// ordinal comparison. A value missing from the enum converts to its number, which does not
        /// match a name.
        /// </summary>
        private bool IsSampleCarrierCmdList(string cmdListName)
        {
            for (int i = (int)EnumSampleCarrierOperate.Begin + 1; i < (int)EnumSampleCarrierOperate.End; ++i)
            {
                if (String.Equals(((EnumSampleCarrierOperate)i).ToString(), cmdListName, StringComparison.Ordinal))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Waits cmdDelay milliseconds. Below 2000 ms it just sleeps and returns true. Longer waits
        /// sleep in one-second steps and probe after every step except the last, but only while a
        /// Cmd_SoftIsConnect is queued. For example, 3500 ms gives sleep, probe, sleep, probe,
        /// sleep, then a final 500 ms sleep.
        /// </summary>
        private bool CheckConnectionWhileWait(int cmdDelay)
        {
            int eachTime = 1000;
            int times = cmdDelay / eachTime;
            if (times < 2)
            {
                Thread.Sleep(cmdDelay);
                return true;
            }

            bool bRun = true;
            while (times-- > 0)
            {
                Thread.Sleep(eachTime);
                if (times > 0)
                {
                    // A fresh probe command is sent, and the queued one stays in the queue.
                    // FindCommandType is used only to decide whether probing applies.
                    CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SoftIsConnect);
                    CTG_Command cmd1 = m_CmdListQueue.FindCommandType(cmd);
                    if (cmd1 != null)
                    {
                        SendCommandData(cmd);

                        m_EventCommandRecv.Reset();
                        m_EventCommandSend.Set();
                        bool bWaitRecvCommand = m_EventCommandRecv.WaitOne(CTG_CommandTime.WaitTimeCommand);
                        //检查返回结果
                        if (bWaitRecvCommand)
                        {
                            CTG_Result result = ReceiveCommandResult(cmd);
                            bool check = result.IsSuccess();
                            if (check)
                            {
                                if (cmd.IsSuccess())
                                {
                                    // A probe passes only with a reply, a successful result and a
                                    // first result parameter of 0. Any other outcome ends the wait
                                    // early and returns false.
                                    if (cmd.Result.ListResultPara.Count > 0 && cmd.Result.ListResultPara[0] == 0)
                                    {
                                        continue;
                                    }
                                }
                            }
                        }

                        bRun = false;
                        break;
                    }
                }
            }

            if (bRun)
            {
                // The remainder is slept only when every probe passed; for example, 3500 % 1000
                // gives a final 500 ms sleep.
                int lastTime = cmdDelay % eachTime;
                if(lastTime>0)
                {
                    Thread.Sleep(lastTime);
                }
            }
            return bRun;
        }

        /// <summary>
        /// Logs a successful exchange under the prepared command's ID, with the parameters of both
        /// commands and the reply parameters.
        /// </summary>
        private static void CommandLogInfo(CTG_Command cmd, CTG_Command cmdPrepare, CTG_Result result)
        {
            if (m_log.IsInfoEnabled)
            {
                string strTitle = cmdPrepare.CmdType.CmdID.ToString() + " Execute command successfully.\n";
                string strCmdPara = LogCommandPara(cmd, cmdPrepare);
                string strResult = LogResultPara(result);
                m_log.InfoFormat(strTitle + strCmdPara+strResult);
            }
        }

        private static void CommandLogError(CTG_Command cmd, CTG_Command cmdPrepare, CTG_Result result)
        {
            if (m_log.IsErrorEnabled)
            {
                string strTitle = cmdPrepare.CmdType.CmdID.ToString() + " Execute command failed.\n";
                string strCmdPara = LogCommandPara(cmd, cmdPrepare);
                string strResult = LogResultPara(result);
                m_log.ErrorFormat(strTitle + strCmdPara+strResult);
            }
        }

        private static void CommandLogTimeOut(CTG_Command cmd, CTG_Command cmdPrepare)
        {
            if (m_log.IsErrorEnabled)
            {
                string strTitle = cmdPrepare.CmdType.CmdID.ToString() + " Execute command timeout.\n";
                string strCmdPara = LogCommandPara(cmd, cmdPrepare);
                m_log.ErrorFormat(strTitle + strCmdPara);
            }
        }

        /// <summary>
        /// Formats the reply parameters one per line; for example, [7, 0] gives "Result
        /// Para:\nPara0 = 7\nPara1 = 0\n".
        /// </summary>
        private static string LogResultPara(CTG_Result result)
        {
            string strResult = string.Empty;

            int nParaCount = result.ListResultPara.Count;
            if (nParaCount != 0)
            {
                strResult = "Result Para:\n";
                for (int nPara = 0; nPara < nParaCount; ++nPara)
                {
                    strResult += ("Para" + nPara.ToString() + " = " + result.ListResultPara[nPara].ToString() + "\n");
                }
            }
            else
            {
                strResult = "Result No Para!\n";
            }

            return strResult;
        }

        /// <summary>
        /// Reference comparison tells whether PrepareCommand substituted a new command. If it did,
        /// the log shows the conversion and both parameter lists; otherwise only the one list.
        /// </summary>
        private static string LogCommandPara(CTG_Command cmd, CTG_Command cmdPrepare)
        {
            string strCmdPara = string.Empty;
            if (cmd != cmdPrepare)
            {
                strCmdPara += cmd.CmdType.CmdID.ToString() + " Convert to " + cmdPrepare.CmdType.CmdID.ToString() + "\n";

                strCmdPara = CommandPara(cmd, strCmdPara);
                strCmdPara = CommandPara(cmdPrepare, strCmdPara);
            }
            else
            {
                strCmdPara = CommandPara(cmd, strCmdPara);
            }

            return strCmdPara;
        }

        /// <summary>
        /// Appends the ID and parameters. For example, Cmd_SetTIA with [3, 620] appends "Cmd_SetTIA
        /// Command Para:\nPara0 = 3\nPara1 = 620\n".
        /// </summary>
        private static string CommandPara(CTG_Command cmd, string strCmdPara)
        {
            strCmdPara += cmd.CmdType.CmdID.ToString();
            int nParaCount = cmd.ListPara.Count;

            if (nParaCount != 0)
            {
                strCmdPara += " Command Para:\n";
                for (int nPara = 0; nPara < nParaCount; ++nPara)
                {
                    strCmdPara += ("Para" + nPara.ToString() + " = " + cmd.ListPara[nPara].ToString() + "\n");
                }
            }
            else
            {
                strCmdPara += " Command No Para!\n";
            }
            return strCmdPara;
        }

        /// <summary>
        /// Turns a gain setting into detector settings. A channel's APD gain table is loaded lazily
        /// by channel name and cached on the channel, and the digital gain is refreshed at the same
        /// moment. Without a channel, a new CTG_APDGain is used with the non-fluorescence flag
        /// and whatever digital gain is cached, which is 0 until a channel has been looked up.
        /// </summary>
        private APDGainInfo GetDetectorByGain(int gain , CytometerChannel channel)
        {
            if (channel != null)
            {
                if (channel.APDGain == null)
                {
                    channel.APDGain = m_CytometerInfo_Adaptor.FindAPDGain(channel.Channel.ChannelName);
                    m_DigitalGain = m_CytometerInfo_Adaptor.HardWareSetup.ControlBoard.APDGainManage.DigitalGain;
                }
                return channel.APDGain.GetDetectorByGain(gain, m_DigitalGain, channel.IsFluorescence());
            }
            else
            {
                CTG_APDGain apdGainTemp = new CTG_APDGain();
                return apdGainTemp.GetDetectorByGain(gain, m_DigitalGain, false);
            }
        }

        /// <summary>
        /// Lets the shared status model derive the state changes from this reply and forwards them
        /// to the status callback.
        /// </summary>
        private void UpdateCommandStatus(CTG_Command cmd, CTG_Result result)
        {
            IStatus status = CTG_Command_Factory.Status;
            List<EStatus> listStatusChange = status.CommandStatus(cmd, result);
            FuncStatusFeedback(cmd, listStatusChange);
        }

        /// <summary>
        /// A command with no rule always passes. Otherwise every pre-status listed in its rule must
        /// hold in the shared status model.
        /// </summary>
        private static bool CheckCommandPreStatus(CTG_Command cmd)
        {
            IStatus status = CTG_Command_Factory.Status;
            ICommandRuleManage ruleManage = CTG_Command_Factory.CommandRuleManage;
            CTG_CommandRule rule = ruleManage.GetCommandRule(cmd);
            if (rule != null)
            {
                if (!status.CheckPreStatus(rule.ListPreStatus))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the reply in the layout SendCommandData writes: command ID, direction, result and
        /// parameter count as 4-byte ints, then that many parameters, all taken under the file
        /// mutex. A reply that cannot be distilled marks the command Cmd_Vaild. The distilled
        /// result is stored on the command either way.
        /// </summary>
        private CTG_Result ReceiveCommandResult(CTG_Command cmd)
        {
            CTG_Command_DTO cmdDTO = new CTG_Command_DTO();
            m_MutexCommandFile.WaitOne();
            using (MemoryMappedViewStream mmStream = m_CmdMemoryMapperFile.CreateViewStream(0, m_nCmdFileSize, MemoryMappedFileAccess.Read))
            {
                // Result 
                byte[] bytes = new byte[4];
                mmStream.Read(bytes, 0, 4);
                cmdDTO.CmdID = (ECommand)System.BitConverter.ToInt32(bytes, 0);

                mmStream.Read(bytes, 0, 4);
                cmdDTO.Direction = System.BitConverter.ToInt32(bytes, 0);

                mmStream.Read(bytes, 0, 4);
                cmdDTO.Result = System.BitConverter.ToInt32(bytes, 0);

                mmStream.Read(bytes, 0, 4);
                int nParamCount = System.BitConverter.ToInt32(bytes, 0);
                cmdDTO.ParaCount = nParamCount;
                int nPara = 0;
                for (int nTagCount = 0; nTagCount < nParamCount; ++nTagCount)
                {
                    mmStream.Read(bytes, 0, 4);
                    nPara = System.BitConverter.ToInt32(bytes, 0);
                    cmdDTO.ListPara.Add(nPara);
                }
            }
            m_MutexCommandFile.ReleaseMutex();
            CTG_Result result = new CTG_Result();
            if (cmdDTO.Distill(ref result))
            {
                if (result.IsSuccess())
                {
                    cmd.CmdResult = CommandResult.Cmd_Success;
                }
                else
                {
                    cmd.CmdResult = CommandResult.Cmd_Error;
                }
            }
            else
            {
                cmd.CmdResult = CommandResult.Cmd_Vaild;
            }
            cmd.Result = result;
            return result;
        }

        /// <summary>
        /// Successful changes to gain, threshold, delay, delta and trigger settings are passed to
        /// the restart callback. A successful actual-delay read is written to the CSV file when
        /// OutputDelayToFile is set.
        /// </summary>
        private void PostCommand(CTG_Command cmd)
        {
            if (m_RestartFeedback != null)
            {
                if (cmd.CmdType.CmdID == ECommand.Cmd_SetHVConfig
                    || cmd.CmdType.CmdID == ECommand.Cmd_SetHV
                    || cmd.CmdType.CmdID == ECommand.Cmd_SetHVs
                    || cmd.CmdType.CmdID == ECommand.Cmd_SetThresholdConfig
                    || cmd.CmdType.CmdID == ECommand.Cmd_SetThreshold
                    || cmd.CmdType.CmdID == ECommand.Cmd_SetDelayConfig
                    || cmd.CmdType.CmdID == ECommand.Cmd_SetDelay
                    || cmd.CmdType.CmdID == ECommand.Cmd_SetDeltaConfig
                    || cmd.CmdType.CmdID == ECommand.Cmd_SetDelta
                    || cmd.CmdType.CmdID == ECommand.Cmd_SetTriggerLogicConfig
                    || cmd.CmdType.CmdID == ECommand.Cmd_SetDelays
                    || cmd.CmdType.CmdID == ECommand.Cmd_SetDeltas
                    )
                {
                    m_RestartFeedback(cmd);
                }
            }

            if (cmd.CmdType.CmdID == ECommand.Cmd_GetActualDelay)
            {
                if (m_OutputDelayToFile)
                {
                    RecordDelayValue(cmd);
                }
            }
        }

        /// <summary>
        /// The reply holds channel, delay pairs. Sixteen slots start at -100 and are marked
        /// invalid, and pairs with channels outside 0 to 15 are ignored. For example, [2, 50, 5,
        /// 80] fills slots 2 and 5, and the other fourteen stay invalid.
        /// </summary>
        private void RecordDelayValue(CTG_Command cmd)
        {
            const int nChannelCount = 16;
            CTG_Result result = cmd.Result;
            int nParaCount = result.ListResultPara.Count;
            if (nParaCount != 0)
            {
                List<bool> listVaild = new List<bool>(nChannelCount);
                List<int> listDelay = new List<int>(nChannelCount);
                for (int i = 0; i < nChannelCount; ++i)
                {
                    listVaild.Add(false);
                    listDelay.Add(-100);
                }
                for (int nPara = 0; nPara < nParaCount; nPara += 2)
                {
                    int nChannel = result.ListResultPara[nPara];
                    if (nChannel >= 0 && nChannel < nChannelCount)
                    {
                        listVaild[nChannel] = true;
                        listDelay[nChannel] = result.ListResultPara[nPara + 1];
                    }
                }

                WriteHead(nChannelCount);
                WriteActualDelay(listVaild, listDelay);

            }
        }

        /// <summary>
        /// Writes the header only when the file does not exist yet. The header is "time," followed
        /// by "index:name," per slot, with NoName where no channel has that AD ID. The relative
        /// path resolves against the current working directory.
        /// </summary>
        private void WriteHead(int nChannelCount)
        {
            if (File.Exists(strDelayStatisticFile) == false)
            {
                FileStream fs = new FileStream(strDelayStatisticFile, FileMode.Append);
                StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);

                string strHeadLine = string.Empty;
                strHeadLine += "time,";
                for (int i = 0; i < nChannelCount; ++i)
                {
                    CytometerChannel channel = CytometerInfo.FindChannelByADID(i);
                    if (channel != null)
                    {
                        strHeadLine += (i.ToString() + ":" + channel.Channel.ChannelName);
                    }
                    else
                    {
                        strHeadLine += (i.ToString() + ":" + "NoName");
                    }
                    strHeadLine += ",";
                }

                sw.WriteLine(strHeadLine);

                sw.Close();
                fs.Close();
                sw.Dispose();
                fs.Dispose();
            }
        }

        /// <summary>
        /// Appends one row: the current time, then each valid delay multiplied by TimeScale, or a
        /// literal -100 for invalid slots. For example, a raw delay of 50 with a TimeScale of 0.1
        /// is written as 5.
        /// </summary>
        private void WriteActualDelay(List<bool> listVaild, List<int> listDelay)
        {
            float timeScale = m_CytometerInfo.TimeScale;
            FileStream fs = new FileStream(strDelayStatisticFile, FileMode.Append);
            StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);

            string strLine = string.Empty;
            strLine += DateTime.Now.ToString() + ",";
            for (int i = 0; i < listVaild.Count; ++i)
            {
                if (listVaild[i])
                {
                    strLine += (listDelay[i] * timeScale).ToString() + ",";
                }
                else
                {
                    strLine += "-100,";
                }
            }

            sw.WriteLine(strLine);

            sw.Close();
            fs.Close();
            sw.Dispose();
            fs.Dispose();
        }

        /// <summary>
        /// Routes configuration commands to builders that read the current settings at send time.
        /// Every other command is returned unchanged and sent as queued.
        /// </summary>
        private CTG_Command PrepareCommand(CTG_Command cmd, CTG_CommandList cmdList)
        {
            if (cmd.CmdType.CmdID == ECommand.Cmd_SetHVConfig)
            {
                return PrepareHVConfig(cmd, cmdList);
            }
            else if (cmd.CmdType.CmdID == ECommand.Cmd_SetHV)
            {
                return PrepareHV(cmd, cmdList);
            }
            else if (cmd.CmdType.CmdID == ECommand.Cmd_SetHVs)
            {
                return PrepareHVs(cmd, cmdList);
            }
            else if (cmd.CmdType.CmdID == ECommand.Cmd_SetThresholdConfig)
            {
                return PrepareSetThresholdConfig(cmd, cmdList);
            }
            else if (cmd.CmdType.CmdID == ECommand.Cmd_SetDelayConfig)
            {
                return PrepareSetDelayConfig(cmd, cmdList);
            }
            else if (cmd.CmdType.CmdID == ECommand.Cmd_SetDelay)
            {
                return PrepareSetDelay(cmd, cmdList);
            }
            else if (cmd.CmdType.CmdID == ECommand.Cmd_SetDeltaConfig)
            {
                return PrepareSetDeltaConfig(cmd, cmdList);
            }
            else if (cmd.CmdType.CmdID == ECommand.Cmd_SetTriggerLogicConfig)
            {
                return PrepareSetTriggerLogicConfig(cmd, cmdList);
            }
            else if (cmd.CmdType.CmdID == ECommand.Cmd_SamplePPConfig)
            {
                return PrepareSamplePPConfig(cmd, cmdList);
            }
            else if (cmd.CmdType.CmdID == ECommand.Cmd_SamplePPFluidSpeed)
            {
                return PrepareSamplePPFluidSpeed(cmd, cmdList);
            }
            else if (cmd.CmdType.CmdID == ECommand.Cmd_SetLaserCurrentConfig)
            {
                return PrepareSetLaserCurrentConfig(cmd, cmdList);
            }
            else if (cmd.CmdType.CmdID == ECommand.Cmd_SetLaserPDGainConfig)
            {
                return PrepareSetLaserPDGainConfig(cmd, cmdList);
            }
            return cmd;
        }

        /// <summary>
        /// Finds this command's position in the list by reference, then builds one Cmd_Laser_Output
        /// [BoardNo, SerialNo, HighValue, LowValue] per used laser that the restriction allows. The
        /// first such command replaces the original slot, and the others follow it directly, or are
        /// appended when the command is not in the list.
        /// </summary>
        private CTG_Command PrepareSetLaserCurrentConfig(CTG_Command cmd, CTG_CommandList cmdList)
        {
            ICytometerRestriction restriction = BelriZa_Factory.CreateCytometerRestriction();
            CTG_Command retCmd = null;
            int addToInsertIndex = -1;
            for(int i = 0; i < cmdList.ListCommand.Count; ++i)
            {
                if(object.ReferenceEquals(cmd , cmdList.ListCommand[i]))
                {
                    addToInsertIndex = i;
                    break;
                }
            }

            List<CTG_Laser> listLaser = m_CytometerDevice.ControlBoard.GetListLasers(false);
            int added = 0;
            for (int i = 0; i < listLaser.Count; ++i)
            {
                CTG_Laser laser = listLaser[i];
                if(laser.Use)
                {
                    bool bAvailable = restriction.CheckLaserAvailable(laser.ID);
                    if (bAvailable)
                    {
                        CTG_Command cmdSetLaser = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Laser_Output);
                        cmdSetLaser.ListPara.Add(laser.BoardNo);
                        cmdSetLaser.ListPara.Add(laser.SerialNo);
                        cmdSetLaser.ListPara.Add(laser.HighValue);
                        cmdSetLaser.ListPara.Add(laser.LowValue);
                        if (added++ == 0)
                        {
                            retCmd = cmdSetLaser;
                        }
                        else
                        {
                            if (addToInsertIndex == -1)
                            {
                                cmdList.Add(cmdSetLaser);
                            }
                            else
                            {
                                cmdList.ListCommand.Insert(addToInsertIndex + added - 1, cmdSetLaser);
                            }
                        }
                    }
                }
            }
            return retCmd;
        }

        /// <summary>
        /// Builds one Cmd_Laser_PD_Gain_Set [BoardNo, SerialNo, PDGain] per used PD laser. The
        /// first replaces this slot and the rest follow it directly. For example, with the original
        /// at position 4 and three PD lasers, the extra commands land at 5 and 6. With no PD lasers
        /// it returns null, and the slot is skipped.
        /// </summary>
        private CTG_Command PrepareSetLaserPDGainConfig(CTG_Command cmd, CTG_CommandList cmdList)
        {
            ICytometerRestriction restriction = BelriZa_Factory.CreateCytometerRestriction();
            CTG_Command retCmd = null;
            int addToInsertIndex = -1;
            for (int i = 0; i < cmdList.ListCommand.Count; ++i)
            {
                if (object.ReferenceEquals(cmd, cmdList.ListCommand[i]))
                {
                    addToInsertIndex = i;
                    break;
                }
            }

            List<CTG_Laser> listLaser = m_CytometerDevice.ControlBoard.GetListLasers(true).FindAll(item => (item.Use && item.LaserType == EnumLaserType.LT_PD));
            for (int i = 0; i < listLaser.Count; ++i)
            {
                CTG_Laser laser = listLaser[i];
                CTG_Command cmdSetLaserPDGain = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Laser_PD_Gain_Set);
                cmdSetLaserPDGain.ListPara.Add(laser.BoardNo);
                cmdSetLaserPDGain.ListPara.Add(laser.SerialNo);
                cmdSetLaserPDGain.ListPara.Add(laser.PDGain);
                if (i == 0)
                {
                    retCmd = cmdSetLaserPDGain;
                }
                else
                {
                    if (addToInsertIndex == -1)
                    {
                        cmdList.Add(cmdSetLaserPDGain);
                    }
                    else
                    {
                        cmdList.ListCommand.Insert(addToInsertIndex + i, cmdSetLaserPDGain);
                    }
                }
            }
            return retCmd;
        }

        /// <summary>
        /// Converts a requested sample speed into a Cmd_SamplePP. The speed in ListPara[1] is
        /// clamped to SpeedMin..SpeedMax and converted with GetSpeedValue; for example, a range of
        /// 10 to 60 and a request of 80 uses GetSpeedValue(60). Status 2 sends ValueClean instead.
        /// CmdDelay is carried over, so the post-command wait still applies.
        /// </summary>
        private CTG_Command PrepareSamplePPFluidSpeed(CTG_Command cmd, CTG_CommandList cmdList)
        {
            CTG_SampleSpeed speed = m_CytometerDevice.ControlBoard.SampleSpeed;
            CTG_Command samplePP = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SamplePP);
            samplePP.CmdDelay = cmd.CmdDelay;

            int nSampleStatus = cmd.ListPara[0];
            samplePP.ListPara.Add(nSampleStatus);
            int speedValue = cmd.ListPara[1];
            if(speedValue < speed.SpeedMin)
            {
                speedValue = speed.SpeedMin;
            }
            else if(speedValue > speed.SpeedMax)
            {
                speedValue = speed.SpeedMax;
            }
            if (nSampleStatus != 2)
            {
                int fluidicsSample = speed.GetSpeedValue(speedValue);
                samplePP.ListPara.Add(fluidicsSample);
            }
            else
            {
                int fluidicsSample = speed.ValueClean;
                samplePP.ListPara.Add(fluidicsSample);

            }

            return samplePP;
        }

        /// <summary>
        /// Same conversion as the fluid-speed builder, but the speed comes from
        /// CytometerInfo.FluidicsSample and is not clamped first.
        /// </summary>
        private CTG_Command PrepareSamplePPConfig(CTG_Command cmd, CTG_CommandList cmdList)
        {
            CTG_Command samplePP = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SamplePP);
            samplePP.CmdDelay = cmd.CmdDelay;

            int nSampleStatus = cmd.ListPara[0];
            samplePP.ListPara.Add(nSampleStatus);
            //如果状态是运行和停止，传给下位机的粒度值是转换后的值
            if (nSampleStatus != 2)
            {
                int fluidicsSample = m_CytometerInfo.FluidicsSample;
                int nValue = m_CytometerDevice.ControlBoard.SampleSpeed.GetSpeedValue(fluidicsSample);
                samplePP.ListPara.Add(nValue);
            }
            else
            {
                int nValue = m_CytometerDevice.ControlBoard.SampleSpeed.ValueClean;
                samplePP.ListPara.Add(nValue);
            }
            return samplePP;
        }

        /// <summary>
        /// Matches on the channel name or any of its fluorescence names, using ordinal comparison,
        /// and returns the first channel's AD_ID. It returns -1 when nothing matches or no
        /// cytometer info is set.
        /// </summary>
        private int GetADIDByChannelName(string name)
        {
            if (m_CytometerInfo != null)
            {
                for (int i = 0; i < m_CytometerInfo.ListChannels.Count; ++i)
                {
                    if (String.Equals(m_CytometerInfo.ListChannels[i].Channel.ChannelName, name, StringComparison.Ordinal) || m_CytometerInfo.ListChannels[i].FluorescenceNames.Contains(name))
                    {
                        return m_CytometerInfo.ListChannels[i].AD_ID;
                    }
                }
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Builds Cmd_SetTriggerLogic [primary AD ID, second AD ID, logic]; an unknown channel name
        /// gives -1. It also appends threshold commands to the list, which run after this command
        /// in the same pass.
        /// </summary>
        private CTG_Command PrepareSetTriggerLogicConfig(CTG_Command cmd, CTG_CommandList cmdList)
        {
            CTG_Command cmdTiggerLogic = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetTriggerLogic);

            if (m_CytometerInfo != null)
            {
                CTG_Cytometer_RDC.CytometerTriggerLogic logic = m_CytometerInfo.CytometerTriggerLogic;

                int nPrimaryChannel = GetADIDByChannelName(logic.PrimaryChannelName);
                int nSceondChannel = GetADIDByChannelName(logic.SecondChannelName);
                cmdTiggerLogic.ListPara.Add(nPrimaryChannel);
                cmdTiggerLogic.ListPara.Add(nSceondChannel);
                cmdTiggerLogic.ListPara.Add((int)logic.TriggerLogic);

                SetTriggerThreshold(cmdList, logic);
            }

            return cmdTiggerLogic;
        }

        /// <summary>
        /// Builds Cmd_SetDeltas as [2n, AD_ID, Delta, ...]; for example, three channels give a
        /// count of 6 followed by six values.
        /// </summary>
        private CTG_Command PrepareSetDeltaConfig(CTG_Command cmd, CTG_CommandList cmdList)
        {
            int nDeltaCount = m_CytometerInfo.ListChannels.Count;
            CTG_Command cmdDeltaConfig = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetDeltas);
            if (m_CytometerInfo != null)
            {
                cmdDeltaConfig.ListPara.Add(nDeltaCount * 2);
                for (int i = 0; i < nDeltaCount; ++i)
                {
                    CytometerChannel channel = m_CytometerInfo.ListChannels[i];
                    cmdDeltaConfig.ListPara.Add(channel.AD_ID);
                    cmdDeltaConfig.ListPara.Add(channel.Delta);
                }
            }
            return cmdDeltaConfig;
        }

        /// <summary>
        /// Each delay is divided by TimeScale and rounded with Math.Round's default
        /// round-half-to-even, so 1.25 / 0.5 = 2.5 is sent as 2 and 2.5 / 0.1 is sent as 25.
        /// </summary>
        private CTG_Command PrepareSetDelayConfig(CTG_Command cmd, CTG_CommandList cmdList)
        {
            int nChannelCount = m_CytometerInfo.ListChannels.Count;
            CTG_Command cmdDelayConfig = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetDelays);
            if (m_CytometerInfo != null)
            {
                float timeScale = m_CytometerInfo.TimeScale;
                cmdDelayConfig.ListPara.Add(nChannelCount * 2);

                int nDelay = 0;
                for (int i = 0; i < nChannelCount; ++i)
                {
                    CytometerChannel channel = m_CytometerInfo.ListChannels[i];

                    cmdDelayConfig.ListPara.Add(channel.AD_ID);
                    nDelay = (int)System.Math.Round(channel.Delay / timeScale);
                    cmdDelayConfig.ListPara.Add(nDelay);
                }
            }
            return cmdDelayConfig;
        }

        /// <summary>
        /// A command that already carries CmdParaNum parameters is sent as is. A shorter one is
        /// rebuilt from the channel whose AD_ID equals ListPara[0], with that channel's delay in
        /// device units. If no channel matches, the values come from a default-constructed
        /// CytometerChannel.
        /// </summary>
        private CTG_Command PrepareSetDelay(CTG_Command cmd, CTG_CommandList cmdList)
        {
            float timeScale = m_CytometerInfo.TimeScale;
            int nDelay = 0;

            if (cmd.CmdType.CmdParaNum == cmd.ListPara.Count)
            {
                return cmd;
            }

            CTG_Command cmdDelay = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetDelay);
            if (m_CytometerInfo != null)
            {
                CytometerChannel channel = new CytometerChannel();
                for (int i = 0; i < m_CytometerInfo.ListChannels.Count; ++i)
                {
                    if (m_CytometerInfo.ListChannels[i].AD_ID == cmd.ListPara[0])
                    {
                        channel = m_CytometerInfo.ListChannels[i];
                        break;
                    }
                }

                cmdDelay.ListPara.Add(channel.AD_ID);
                nDelay = (int)System.Math.Round(channel.Delay / timeScale);
                cmdDelay.ListPara.Add(nDelay);
            }
            return cmdDelay;
        }

        /// <summary>
        /// Builds Cmd_SetThresholds with 5n values: AD_ID, relative threshold / HeightScaling,
        /// RTHUse as 1 or 0, down threshold / HeightScaling, DTHUse as 1 or 0. For example, a
        /// threshold of 300 with a HeightScaling of 2 is sent as 150. The flags are the ones
        /// SetTriggerThreshold last set.
        /// </summary>
        private CTG_Command PrepareSetThresholdConfig(CTG_Command cmd, CTG_CommandList cmdList)
        {
            CTG_Command cmdThreshold = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetThresholds);
            if (m_CytometerInfo != null)
            {
                int nThresholdCount = m_CytometerInfo.ListChannels.Count;
                cmdThreshold.ListPara.Add(nThresholdCount * 5);
                for (int i = 0; i < nThresholdCount; ++i)
                {
                    CytometerChannel channel = m_CytometerInfo.ListChannels[i];
                    cmdThreshold.ListPara.Add(channel.AD_ID);

                    {
                        int nThresHoldValue = (int)System.Math.Round(channel.RingsongThresHold_Real / channel.HeightScaling);
                        cmdThreshold.ListPara.Add(nThresHoldValue);
                        cmdThreshold.ListPara.Add(channel.RTHUse == true ? 1 : 0);
                    }
                    {
                        int nThresHoldValue = (int)System.Math.Round(channel.DownThresHold / channel.HeightScaling);
                        cmdThreshold.ListPara.Add(nThresHoldValue);
                        cmdThreshold.ListPara.Add(channel.DTHUse == true ? 1 : 0);
                    }
                }
            }
            return cmdThreshold;
        }

        /// <summary>
        /// Builds Cmd_SetTIAs from every channel's current gain. TimeClans channels get DetectorMax
        /// minus the voltage. A voltage below HopVoltage is sent as 0 and then repeated with its
        /// real value in an extra DA_ID, voltage pair, so the device first drops to 0 and then sets
        /// the low voltage.
        /// </summary>
        private CTG_Command PrepareHVConfig(CTG_Command cmd, CTG_CommandList cmdList)
        {
            CTG_Command cmdHVConfig = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetTIAs);
            if (m_CytometerInfo != null)
            {
                int nHvCount = m_CytometerInfo.ListChannels.Count;
                cmdHVConfig.ListPara.Add(nHvCount * 2);
                for (int i = 0; i < nHvCount; ++i)
                {
                    CytometerChannel channel = m_CytometerInfo.ListChannels[i];
                    cmdHVConfig.ListPara.Add(channel.DA_ID);

                    int nHvVoltage = 0;
                    APDGainInfo apdInfo = GetDetectorByGain(channel.Gain, channel);
                    nHvVoltage = apdInfo.Voltage;
                    if (channel.Channel.ChannelID == EnumChannelDefine.TimeClans)
                    {
                        cmdHVConfig.ListPara.Add(CTG_GainDefine.DetectorMax - nHvVoltage);
                    }
                    else
                    {
                        if (nHvVoltage < apdInfo.HopVoltage)
                        {
                            cmdHVConfig.ListPara.Add(0);
                            cmdHVConfig.ListPara.Add(channel.DA_ID);
                            cmdHVConfig.ListPara.Add(nHvVoltage);
                        }
                        else
                        {
                            cmdHVConfig.ListPara.Add(nHvVoltage);
                        }
                    }

                }
                // The extra pairs change the length, so the initial 2n count is replaced by the
                // real number of values. For example, [DA1, 0, DA1, v1, DA2, v2] gets a count of
                // 6.
                cmdHVConfig.ListPara[0] = cmdHVConfig.ListPara.Count - 1;
            }
            return cmdHVConfig;
        }

        /// <summary>
        /// Returns the first channel with the given DA_ID, or null when none has it.
        /// </summary>
        private CytometerChannel FindChannelByDA_ID(int id)
        {
            for (int i = 0; i < m_CytometerInfo.ListChannels.Count; ++i)
            {
                if (id == m_CytometerInfo.ListChannels[i].DA_ID)
                {
                    return m_CytometerInfo.ListChannels[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a single Cmd_SetTIA [DA_ID, value] from the requested gain in ListPara[1]. Below
        /// HopVoltage, the returned command sends 0 and a second Cmd_SetTIA carrying the real
        /// voltage is appended to the list, so it runs after the rest of the list.
        /// </summary>
        private CTG_Command PrepareHV(CTG_Command cmd, CTG_CommandList cmdList)
        {
            CTG_Command cmdHVConfig = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetTIA);
            if (m_CytometerInfo != null)
            {
                CytometerChannel channel = FindChannelByDA_ID(cmd.ListPara[0]);
                if (channel != null)
                {
                    cmdHVConfig.ListPara.Add(cmd.ListPara[0]);

                    int nHvVoltage = 0;
                    APDGainInfo apdInfo = GetDetectorByGain(cmd.ListPara[1], channel);
                    nHvVoltage = apdInfo.Voltage;

                    if (channel.Channel.ChannelID == EnumChannelDefine.TimeClans)
                    {
                        cmdHVConfig.ListPara.Add(CTG_GainDefine.DetectorMax - nHvVoltage);
                    }
                    else
                    {
                        if (nHvVoltage < apdInfo.HopVoltage)
                        {
                            CTG_Command cmdHVSingle = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetTIA);
                            cmdHVSingle.ListPara.Add(cmd.ListPara[0]);
                            cmdHVSingle.ListPara.Add(nHvVoltage);
                            cmdList.Add(cmdHVSingle);
                            cmdHVConfig.ListPara.Add(0);
                        }
                        else
                        {
                            cmdHVConfig.ListPara.Add(nHvVoltage);
                        }
                    }
                }
            }
            return cmdHVConfig;
        }

        /// <summary>
        /// Walks the id, gain pairs from index 1 and applies the same rules as PrepareHVConfig. An
        /// unknown DA_ID is converted without a channel and gets its raw voltage, with neither the
        /// TimeClans nor the hop handling. The count is then rewritten to the actual length.
        /// </summary>
        private CTG_Command PrepareHVs(CTG_Command cmd, CTG_CommandList cmdList)
        {
            CTG_Command cmdHVConfig = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetTIAs);
            if (m_CytometerInfo != null)
            {
                int nHvCount = m_CytometerInfo.ListChannels.Count;
                cmdHVConfig.ListPara.Add(nHvCount * 2);
                for (int i = 1; i < cmd.ListPara.Count; i += 2)
                {
                    CytometerChannel channel = FindChannelByDA_ID(cmd.ListPara[i]);
                    cmdHVConfig.ListPara.Add(cmd.ListPara[i]);
                    if (channel != null)
                    {
                        int nHvVoltage = 0;
                        APDGainInfo apdInfo = GetDetectorByGain(cmd.ListPara[i + 1], channel);

                        nHvVoltage = apdInfo.Voltage;

                        if (channel.Channel.ChannelID == EnumChannelDefine.TimeClans)
                        {
                            cmdHVConfig.ListPara.Add(CTG_GainDefine.DetectorMax - nHvVoltage);
                        }
                        else
                        {
                            if (nHvVoltage < apdInfo.HopVoltage)
                            {
                                cmdHVConfig.ListPara.Add(0);
                                cmdHVConfig.ListPara.Add(cmd.ListPara[i]);
                                cmdHVConfig.ListPara.Add(nHvVoltage);
                            }
                            else
                            {
                                cmdHVConfig.ListPara.Add(nHvVoltage);
                            }
                        }
                    }
                    else
                    {
                        int nHvVoltage = 0;
                        APDGainInfo apdInfo = GetDetectorByGain(cmd.ListPara[i + 1], null);
                        nHvVoltage = apdInfo.Voltage;
                        cmdHVConfig.ListPara.Add(nHvVoltage);

                    }

                }
                cmdHVConfig.ListPara[0] = cmdHVConfig.ListPara.Count - 1;

            }
            return cmdHVConfig;
        }

        /// <summary>
        /// Sets RTHUse and DTHUse on the shared channel objects. Trigger channels of
        /// RelativeThreshold type get both flags off and a Cmd_SetTVal with the default automatic
        /// value, other trigger channels get both flags on, and every other channel gets both off.
        /// A Cmd_SetThresholdConfig is appended last, so PrepareSetThresholdConfig sends these
        /// flags.
        /// </summary>
        private void SetTriggerThreshold(CTG_CommandList cmdList, CTG_Cytometer_RDC.CytometerTriggerLogic tigerLogic)
        {
            CTG_Cytometer_RDC.CytometerChannel primaryChannel = m_CytometerInfo.FindChannel(tigerLogic.PrimaryChannelName);
            CTG_Cytometer_RDC.CytometerChannel secondChannel = null;
            if (tigerLogic.SecondChannelName != null)
            {
                secondChannel = m_CytometerInfo.FindChannel(tigerLogic.SecondChannelName);
            }
            switch (tigerLogic.TriggerLogic)
            {
                case EnumTriggerLogicDefine.TriggerLogic_Single:
                    {
                        CTG_Cytometer_RDC.CytometerChannel triggerChannel = null;
                        //先判断其他通道，如果是触发，就将参加触发选项关闭，否者会有各个触发条件重叠或冲突
                        for (int i = 0; i < m_CytometerInfo.ListChannels.Count; ++i)
                        {
                            if (object.ReferenceEquals(m_CytometerInfo.ListChannels[i], primaryChannel))
                            {
                                triggerChannel = m_CytometerInfo.ListChannels[i];
                                if (tigerLogic.PrimaryChannelType == EnumThresholdTypeDefine.RelativeThreshold)
                                {
                                    triggerChannel.RTHUse = false;
                                    triggerChannel.DTHUse = false;
                                }
                                else
                                {
                                    triggerChannel.RTHUse = true;
                                    triggerChannel.DTHUse = true;
                                }
                            }
                            else
                            {
                                m_CytometerInfo.ListChannels[i].DTHUse = false;
                                m_CytometerInfo.ListChannels[i].RTHUse = false;
                            }
                        }

                        if (tigerLogic.PrimaryChannelType == EnumThresholdTypeDefine.RelativeThreshold)
                        {
                            CTG_Command cmdThreshold = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetTVal);
                            cmdThreshold.ListPara.Add(triggerChannel.AD_ID);
                            cmdThreshold.ListPara.Add(CTG_CytometerParameterConfiguration.DefaultThresholdAutomaticValue);
                            cmdList.Add(cmdThreshold);
                        }
                        CTG_Command cmdThresholdsConfig = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetThresholdConfig);
                        cmdList.Add(cmdThresholdsConfig);
                    } break;

                case EnumTriggerLogicDefine.TriggerLogic_AND:
                case EnumTriggerLogicDefine.OR:
                    {
                        CTG_Cytometer_RDC.CytometerChannel primaryTriggerChannel = null;
                        CTG_Cytometer_RDC.CytometerChannel secondTriggerChannel = null;
                        //先判断其他通道，如果是触发，就将参加触发选项关闭，否者会有各个触发条件重叠或冲突
                        for (int i = 0; i < m_CytometerInfo.ListChannels.Count; ++i)
                        {
                            CTG_Cytometer_RDC.CytometerChannel channel = m_CytometerInfo.ListChannels[i];
                            if (object.ReferenceEquals(channel, primaryChannel))
                            {
                                primaryTriggerChannel = channel;
                                if (tigerLogic.PrimaryChannelType == EnumThresholdTypeDefine.RelativeThreshold)
                                {
                                    primaryTriggerChannel.RTHUse = false;
                                    primaryTriggerChannel.DTHUse = false;
                                }
                                else
                                {
                                    primaryTriggerChannel.RTHUse = true;
                                    primaryTriggerChannel.DTHUse = true;
                                }
                            }
                            else if (object.ReferenceEquals(channel, secondChannel))
                            {
                                secondTriggerChannel = channel;
                                if (tigerLogic.SecondChannelTpye == EnumThresholdTypeDefine.RelativeThreshold)
                                {
                                    secondTriggerChannel.RTHUse = false;
                                    secondTriggerChannel.DTHUse = false;
                                }
                                else
                                {
                                    secondTriggerChannel.RTHUse = true;
                                    secondTriggerChannel.DTHUse = true;
                                }
                            }
                            else
                            {
                                channel.DTHUse = false;
                                channel.RTHUse = false;
                            }
                        }

                        if (tigerLogic.PrimaryChannelType == EnumThresholdTypeDefine.RelativeThreshold)
                        {
                            CTG_Command cmdThreshold = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetTVal);
                            cmdThreshold.ListPara.Add(primaryTriggerChannel.AD_ID);
                            cmdThreshold.ListPara.Add(CTG_CytometerParameterConfiguration.DefaultThresholdAutomaticValue);
                            cmdList.Add(cmdThreshold);
                        }
                        if (secondTriggerChannel != null && tigerLogic.SecondChannelTpye == EnumThresholdTypeDefine.RelativeThreshold)
                        {
                            CTG_Command cmdThreshold = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetTVal);
                            cmdThreshold.ListPara.Add(secondTriggerChannel.AD_ID);
                            cmdThreshold.ListPara.Add(CTG_CytometerParameterConfiguration.DefaultThresholdAutomaticValue);
                            cmdList.Add(cmdThreshold);
                        }
                        CTG_Command cmdThresholdsConfig = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetThresholdConfig);
                        cmdList.Add(cmdThresholdsConfig);

                    } break;
            }
        }

        /// <summary>
        /// Serializes the command into the shared buffer under the file mutex: command ID,
        /// direction, result and parameter count, then ParaCount parameters, each as a 4-byte int
        /// from BitConverter. Bytes beyond the message are left untouched, so the reader must go by
        /// the count.
        /// </summary>
        private void SendCommandData(CTG_Command cmd)
        {
            CTG_Command_DTO cmdDTO = new CTG_Command_DTO();
            cmdDTO.Fill(cmd);

            m_MutexCommandFile.WaitOne();
            using (MemoryMappedViewStream mmStream = m_CmdMemoryMapperFile.CreateViewStream(0, m_nCmdFileSize, MemoryMappedFileAccess.Write))
            {
                mmStream.Write(BitConverter.GetBytes((int)cmdDTO.CmdID), 0, 4);
                mmStream.Write(BitConverter.GetBytes(cmdDTO.Direction), 0, 4);
                mmStream.Write(BitConverter.GetBytes(cmdDTO.Result), 0, 4);
                mmStream.Write(BitConverter.GetBytes(cmdDTO.ParaCount), 0, 4);

                for (int nTagCount = 0; nTagCount < cmdDTO.ParaCount; ++nTagCount)
                {
                    int nTagValue = cmdDTO.ListPara[nTagCount];
                    mmStream.Write(BitConverter.GetBytes(nTagValue), 0, 4);
                }
            }
            m_MutexCommandFile.ReleaseMutex();
        }

        /// <summary>
        /// Updates the sampler part of the status model. The error status is always included in the
        /// reported changes, even when it was already set, so listeners hear about every sampler
        /// failure.
        /// </summary>
        private void UpdateSamplerStatus(CTG_Command cmd, EStatus status)
        {
            IStatus realStatus = CTG_Command_Factory.Status;
            List<EStatus> listStatusChange = realStatus.UpdateStatus(EPartment.Part_SamplerStatus, status);

            if (status == EStatus.Status_Sampler_Error)
            {
                if (!listStatusChange.Contains(EStatus.Status_Sampler_Error))
                {
                    listStatusChange.Add(EStatus.Status_Sampler_Error);
                }
            }

            FuncStatusFeedback(cmd, listStatusChange);
        }

        /// <summary>
        /// Invokes the operate callback only when one is registered; it is called from the worker
        /// once per list whose CytometerStatus is not None.
        /// </summary>
        private void FuncOperateFeedback(CTG_CommandList cmdList)
        {
            if (m_FeedbackOperate != null)
            {
                m_FeedbackOperate(cmdList);
            }
        }
    }
}
