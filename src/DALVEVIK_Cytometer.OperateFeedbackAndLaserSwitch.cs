/*
 * Turns high-level requests (sampler reset, flow-speed self-check start and stop, daily clean
 * start and stop) into command lists chosen by the active sampling mode, and hands them to
 * m_CommandSend. OperateFeedback is the return path for finished lists. It decides whether a list
 * may change m_CytometerStatus, records the last operate type and result so some laser-switch
 * failure alerts can be muted, and then notifies observers with either a sample-carrier message or
 * a status-change message. Private helpers inspect status-change lists to tell whether the face
 * plate button, sampler, automation link or hatch cover changed. The laser section maps logical
 * laser IDs to switch commands, off statuses and parts, and works out which lasers share a
 * photodiode so that power can be read with the right lasers on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CMN_Patterns.Observer;
using log4net;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using BelriZa.Command;
using BelriZa.HardWare;
using System.Resources;
using System.Diagnostics;
using BelriZa.Properties;

namespace BelriZa
{
    internal partial class CTG_Cytometer : Subject, ICytometer
    {
        #region ICytometer 成员

        /// <summary>
        /// Falls back to Manual whenever the device, its control board or its sampler
        /// is still null, so reading this before the hardware tree is built yields Manual instead
        /// of throwing.
        /// </summary>
        public EnumSamplingMode HardwareSamplingMode
        {
            get
            {
                if (CytometerDevice != null && CytometerDevice.ControlBoard != null && CytometerDevice.ControlBoard.Sampler != null)
                {
                    return CytometerDevice.ControlBoard.Sampler.SamplingMode;
                }

                return EnumSamplingMode.Manual;
            }
        }

        /// <summary>
        /// The handler is stored on m_CommandSend rather than on this class, and assigning it
        /// replaces whatever handler m_CommandSend held before.
        /// </summary>
        public SampleCarrierOperateFinished_Handler SampleCarrierOperateFinished
        {
            get
            {
                return m_CommandSend.SampleCarrierOperateFinished;
            }
            set
            {
                m_CommandSend.SampleCarrierOperateFinished = value;
            }
        }

        public SampleCarrierOperateError_Handler SampleCarrierOperateError
        {
            get
            {
                return m_CommandSend.SampleCarrierOperateError;
            }
            set
            {
                m_CommandSend.SampleCarrierOperateError = value;
            }
        }

        /// <summary>
        /// Returns true only for a status command, other than the first one seen, whose change list
        /// holds a face plate switch ON or OFF entry. It also edits the caller's list: for
        /// non-status commands and for the first status command, both face plate entries are
        /// removed so they are not reported. The first status reading is treated as the baseline
        /// rather than as a press.
        /// </summary>
        private bool CalcButtonStatus(CTG_Command cmd, List<EStatus> listStatusChange)
        {
            if (cmd.CmdType.CmdID != ECommand.Cmd_Status)
            {
                listStatusChange.Remove(EStatus.Status_FacePlateSwitch_OFF);
                listStatusChange.Remove(EStatus.Status_FacePlateSwitch_ON);
                return false;
            }

            if (m_bFirstCalc)
            {
                listStatusChange.Remove(EStatus.Status_FacePlateSwitch_OFF);
                listStatusChange.Remove(EStatus.Status_FacePlateSwitch_ON);
                // Clearing the flag here means only the very first status command is treated as
                // the baseline; every later one can report a switch change.
                m_bFirstCalc = false;
                return false;
            }

            if (listStatusChange.Contains(EStatus.Status_FacePlateSwitch_OFF) || listStatusChange.Contains(EStatus.Status_FacePlateSwitch_ON))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports a sampler change whenever the change list contains Status_Sampler_Error,
        /// whatever the command was.
        /// </summary>
        private bool CalcSamplerChange(CTG_Command cmd, List<EStatus> listStatusChange)
        {
            if (listStatusChange.Contains(EStatus.Status_Sampler_Error))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the shared factory status rather than a per-command change list, and compares it
        /// with m_automationConnect. Disconnect is checked first, so it wins when both entries are
        /// present. While the state is None, a disconnect is ignored, so the first real transition
        /// is always to Connect. Examples: None with disconnect gives false and stays None; None
        /// with connect becomes Connect and returns true; Connect with disconnect becomes
        /// Disconnect and returns true.
        /// </summary>
        private bool CalcAutomationConnectionStatusChange()
        {
            IStatus status = CTG_Command_Factory.Status;
            bool bChanged = false;

            if (status.ListStatus.Contains(EStatus.Status_Automation_Disconnect))
            {
                if (m_automationConnect != ECytometerConnect.None)
                {
                    m_automationConnect = ECytometerConnect.Disconnect;
                    bChanged = true;
                }
            }
            else if (status.ListStatus.Contains(EStatus.Status_Automation_Connect) && m_automationConnect != ECytometerConnect.Connect)
            {
                m_automationConnect = ECytometerConnect.Connect;
                bChanged = true;
            }

            return bChanged;
        }

        /// <summary>
        /// A hatch cover change is either an open or a close entry in the change list.
        /// </summary>
        private bool CalcAutomationCapStatusChange(List<EStatus> listStatusChange)
        {
            if (listStatusChange.Contains(EStatus.Status_HatchCover_Close) || listStatusChange.Contains(EStatus.Status_HatchCover_Open))
            {
                return true;
            }

            return false;
        }

        public bool QuickRunFlag
        {
            get
            {
                return m_bQuickRunFlag;
            }
            set
            {
                m_bQuickRunFlag = value;
            }
        }

        public bool QuickStopFlag
        {
            get
            {
                return m_bQuickStopFlag;
            }
            set
            {
                m_bQuickStopFlag = value;
            }
        }

        /// <summary>
        /// Clears the pending operate and restarts the auto standby timer before anything else. A
        /// list that carries no target status therefore still resets the timer, but it changes no
        /// status and notifies no one.
        /// </summary>
        public void OperateFeedback(CTG_CommandList cmdList)
        {
            m_PrepareOperate = ECytometerStatus.None;

            StartAutoStandByTimer();

            if (cmdList.CytometerStatus == ECytometerStatus.None)
            {
                return;
            }

            // When set to false, observer notification is skipped for this list.
            bool bIsOperate = true;
            if (cmdList.CmdListSuccess)
            {
                if (m_log.IsDebugEnabled && this.m_CytometerStatus != cmdList.CytometerStatus)
                {
                    string sLog = string.Format("Switching status from {0} to {1}.", this.GetStatusName_CN(this.m_CytometerStatus), this.GetStatusName_CN(cmdList.CytometerStatus));
                    m_log.Debug(sLog);
                }

                // A successful switch between Collecting and Ready, in either direction, updates
                // the status silently without notifying observers.
                if ((m_CytometerStatus == ECytometerStatus.Collecting && cmdList.CytometerStatus == ECytometerStatus.Ready)
                        || (m_CytometerStatus == ECytometerStatus.Ready && cmdList.CytometerStatus == ECytometerStatus.Collecting))
                {
                    bIsOperate = false;
                }

                // On success the target status is always adopted.
                m_CytometerStatus = cmdList.CytometerStatus;
            }
            else
            {
                // On failure only the transitions below are adopted; every other failed list
                // leaves the status unchanged. The checks run in order and compare the status as
                // already updated by earlier checks. For example, once StandBy is assigned, none
                // of the later Ready checks can match.
                if (m_CytometerStatus == ECytometerStatus.Collecting && cmdList.CytometerStatus == ECytometerStatus.Ready)
                {
                    m_CytometerStatus = cmdList.CytometerStatus;
                }

                if (cmdList.CytometerStatus == ECytometerStatus.DeepClean)
                {
                    m_CytometerStatus = cmdList.CytometerStatus;
                }

                // A failed list aimed at StandBy still moves to StandBy, unless it came from the
                // P2 station button or from the bubble clean recheck.
                if (cmdList.CytometerStatus == ECytometerStatus.StandBy && cmdList.OperateType != EnumOperateType.Station_Button_P2 && cmdList.OperateType != EnumOperateType.Bubble_Clean_Check_CheckAgain)
                {
                    m_CytometerStatus = cmdList.CytometerStatus;
                }

                if (m_CytometerStatus == ECytometerStatus.DailyClean && cmdList.CytometerStatus == ECytometerStatus.Ready)
                {
                    m_CytometerStatus = cmdList.CytometerStatus;
                }

                if (m_CytometerStatus == ECytometerStatus.FlowSpeedCheck && cmdList.CytometerStatus == ECytometerStatus.Ready)
                {
                    m_CytometerStatus = cmdList.CytometerStatus;
                }

                if (m_CytometerStatus == ECytometerStatus.SystemStartup && cmdList.CytometerStatus == ECytometerStatus.Ready)
                {
                    m_CytometerStatus = cmdList.CytometerStatus;
                }
            }

            // m_LastOperateResult and m_LastOperateType still hold the previous list's values at
            // this point. A failed previous reset-sampler or switch-laser-begin operation
            // therefore mutes the failure alert for this laser switch list.
            if (cmdList.OperateType == EnumOperateType.Switch_Laser && !this.m_LastOperateResult)
            {
                if (m_LastOperateType == EnumOperateType.Reset_Sampler || m_LastOperateType == EnumOperateType.Switch_Laser_Begin || m_LastOperateType == EnumOperateType.Debug_Debug_SwitchLaser_Begin || m_LastOperateType == EnumOperateType.Debug_Debug_SwitchLaser_Close_Begin)
                {
                    cmdList.NeedAlertFailedMessage = false;
                }
            }
            // These must be updated after the check above so that the check compares against the
            // previous list, not the current one.
            m_LastOperateType = cmdList.OperateType;
            m_LastOperateResult = cmdList.CmdListSuccess;

            if (bIsOperate)
            {
                EnumSampleCarrierOperate operateType = EnumSampleCarrierOperate.Begin;
                // Matching is case sensitive. Enum.TryParse overwrites operateType even when it
                // fails, setting it to the enum's zero value, so the Begin initializer never
                // survives. Names that match none of the cases below go to the status-change
                // notification.
                Enum.TryParse(cmdList.CmdListName, false, out operateType);
                switch (operateType)
                {
                    case EnumSampleCarrierOperate.SampleCarrierOperate_ResetAll:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_ResetZ:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_ResetY:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_ResetX:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_MoveToPosition:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_MoveX:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_MoveY:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_MoveZ:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_Eject:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_Load:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_Mix:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_Status:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_Clean:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_Boost:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_MoveZToSamplePosition:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_MoveZToMixPosition:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_MoveToTubeBarocde:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_MoveToHole:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_MoveToCarousel:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_MoveTubeToSamplePosition:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_MoveToTubeExist:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_ReadBarcode:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_IsTubeExist:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_SelfInspection:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_ResetPlateMix:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_ReadBayStatus:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_MoveToReadBayStatusPosition:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_ReadUniversalLoaderBayStatus:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_OperateWastePump:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_RestoreSwabForCarousel:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_ReadSwabPhotoStatus:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_Clean_BeforeResetLifter:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_Clean_AfterResetLifter:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_CheckAutoLoaderHubPlate:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_CheckAutoLoaderHubCarousel:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_ReadCarouselBarcode:
                    case EnumSampleCarrierOperate.SampleCarrierOperate_ReadTubeBarcode:
                        // Every sample-carrier movement, read or cleaning operation named below
                        // notifies with the sample-carrier message instead of a status change.
                        Notify((int)ECytometerMessage.Send_SampleCarrierOperateNotify);
                        break;
                    default:
                        Notify((int)ECytometerMessage.Send_CytometerStatusChange);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a reset list by sampling mode and sends it. It always returns 0, whatever the
        /// outcome. In Manual mode no branch matches, so an empty list is sent that carries only
        /// the current status.
        /// </summary>
        public int ResetSampler()
        {
            CTG_CommandList cmdList = new CTG_CommandList();
            cmdList.CmdListName = "ResetSampler";
            cmdList.BeginInfo = m_ResManager.GetString("STRING_ResettingSampler", m_Culture);
            cmdList.EndInfo = m_ResManager.GetString("STRING_ResetSamplerCompleted", m_Culture);

            CTG_Operate operate = null;
            // For the semi-automatic mode, the P2 reset variant is used when the instrument is in
            // StandBy, Disconnect or DeepClean, and the P0 variant otherwise. The chosen operate
            // is appended after the branches.
            if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
            {
                // 单人份模式命令
                if (m_CytometerStatus == ECytometerStatus.StandBy || m_CytometerStatus == ECytometerStatus.Disconnect || m_CytometerStatus == ECytometerStatus.DeepClean)
                {
                    operate = m_OperateManage.GetOperate(ECommand.Cmd_Reset_P2_SAS);
                }
                else
                {
                    operate = m_OperateManage.GetOperate(ECommand.Cmd_Reset_P0_SAS);
                }
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                //平板器模式
                //这里的重置命令无法简单分为平板器重置、载物台重置、样本条重置判断，因此可以当作重置平板器处理
                CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_TubePlate_Reset);
                cmdList.Add(cmd);
                cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_TubePlate_Status_Exec);
                // The status execution command is given a CmdDelay of 20 * 1000 = 20000 after the
                // tube plate reset command.
                cmd.CmdDelay = 20 * 1000;
                cmdList.Add(cmd);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1 || m_UsedSamplingMode == EnumSamplingMode.SipperTube_50 || m_UsedSamplingMode == EnumSamplingMode.SipperTube_15)
            {
                // The current sample carrier fills the list with its own reset-all commands.
                CurrentSampleCarrier.GetResetAllCommands(cmdList);
            }

            if (operate != null)
            {
                cmdList.Append(operate.CmdList);
            }
            // The target status is the current status, so a successful reset leaves
            // m_CytometerStatus as it was when OperateFeedback adopts it.
            cmdList.CytometerStatus = m_CytometerStatus;
            cmdList.OperateType = EnumOperateType.Reset_Sampler;
            m_CommandSend.SendCommand(cmdList);
            return 0;
        }

        public bool CheckLaserPowerFlag
        {
            get;
            set;
        }

        /// <summary>
        /// Requests 16 values, or 32 for the UV configuration, and returns whatever
        /// m_WaveDataRecevice reports.
        /// </summary>
        public bool ReceiveWaveData(ref short[] arrData)
        {
            int iLength = 16;
            if (CytometerConfigurationType == CytometerType.FlowVision)
            {
                iLength = 32;
            }

            return m_WaveDataRecevice.ReceiveData(iLength, ref arrData);
        }

        /// <summary>
        /// Returns 0 on success, 2 when the list reports a disconnect, and 1 for any other failure.
        /// Success is tested first, so a successful list returns 0 even if IsDisconnect is set.
        /// CmdListWait is set because CmdListSuccess and IsDisconnect are read right after
        /// SendCommand.
        /// </summary>
        public int FlowSpeedCheck_CollectRun()
        {
            CTG_CommandList cmdList = new CTG_CommandList();
            cmdList.CmdListWait = true;
            CTG_Operate operate = null;

            // Each sampling mode has its own flow-speed run operate. For any other mode, operate
            // stays null and only the indicator command, if any, is sent.
            if (m_UsedSamplingMode == EnumSamplingMode.Manual)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftRun_FlowSpeedCheck);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftRun_FlowSpeedCheck_SAS);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftRun_FlowSpeedCheck_PL);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1 || m_UsedSamplingMode == EnumSamplingMode.SipperTube_50 || m_UsedSamplingMode == EnumSamplingMode.SipperTube_15)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftRun_FlowSpeedCheck_Automation);
            }

            if (operate != null)
            {
                cmdList.Append(operate.CmdList);
            }

            //采集指示灯
            if (!IsAutoSampleMode)
            {
                // The indicator is switched on only outside auto sample mode.
                AddIndicatorControl(cmdList, true);
            }

            // OperateFeedback adopts FlowSpeedCheck only if the list succeeds. A failure leaves
            // the previous status in place.
            cmdList.CytometerStatus = ECytometerStatus.FlowSpeedCheck;
            cmdList.OperateType = EnumOperateType.Flow_Speed_Check;
            m_CommandSend.SendCommand(cmdList);

            if (cmdList.CmdListSuccess)
            {
                return 0;
            }
            else if (cmdList.IsDisconnect)
            {
                return 2;
            }

            return 1;
        }

        /// <summary>
        /// Mirrors FlowSpeedCheck_CollectRun with the stop operates and the indicator switched off.
        /// It uses the same return codes: 0 for success, 2 for disconnect and 1 for any other
        /// failure.
        /// </summary>
        public int FlowSpeedCheck_CollectStop()
        {
            CTG_CommandList cmdList = new CTG_CommandList();
            cmdList.CmdListWait = true;
            CTG_Operate operate = null;

            if (m_UsedSamplingMode == EnumSamplingMode.Manual)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftStop_FlowSpeedCheck);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftStop_FlowSpeedCheck_SAS);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftStop_FlowSpeedCheck_PL);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1 || m_UsedSamplingMode == EnumSamplingMode.SipperTube_50 || m_UsedSamplingMode == EnumSamplingMode.SipperTube_15)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftStop_FlowSpeedCheck_Automation);
            }

            if (operate != null)
            {
                cmdList.Append(operate.CmdList);
            }

            //关闭LIS采集指示灯
            if (!IsAutoSampleMode)
            {
                AddIndicatorControl(cmdList, false);
            }

            // Ready is the target. Even on failure, OperateFeedback moves FlowSpeedCheck to Ready,
            // so a failed stop still leaves the self-check state.
            cmdList.CytometerStatus = ECytometerStatus.Ready;
            cmdList.OperateType = EnumOperateType.Flow_Speed_Check_Stop;
            m_CommandSend.SendCommand(cmdList);

            //流速自检停止成功之后要开始轻拍运行，自检停止成功之后应该是准备状态而不是待机状态
            StartAutoStandByTimer();
            // Cleared after the send, whether the stop succeeded or not.
            m_PrepareOperate = ECytometerStatus.None;

            if (cmdList.CmdListSuccess)
            {
                return 0;
            }
            else if (cmdList.IsDisconnect)
            {
                return 2;
            }

            return 1;
        }

        /// <summary>
        /// Same shape as the flow-speed run, but the plate mode uses the _FAS daily clean operate.
        /// Returns 0 for success, 2 for disconnect and 1 otherwise.
        /// </summary>
        public int StartDailyClean()
        {
            CTG_CommandList cmdList = new CTG_CommandList();
            cmdList.CmdListWait = true;
            CTG_Operate operate = null;

            if (m_UsedSamplingMode == EnumSamplingMode.Manual)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_DailyCleanStart);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_DailyCleanStart_SAS);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_DailyCleanStart_FAS);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1 || m_UsedSamplingMode == EnumSamplingMode.SipperTube_50 || m_UsedSamplingMode == EnumSamplingMode.SipperTube_15)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_DailyCleanStart_Automation);
            }

            if (operate != null)
            {
                cmdList.Append(operate.CmdList);
            }

            //采集指示灯
            if (!IsAutoSampleMode)
            {
                AddIndicatorControl(cmdList, true);
            }

            // Like FlowSpeedCheck, DailyClean is adopted only on success.
            cmdList.CytometerStatus = ECytometerStatus.DailyClean;
            cmdList.OperateType = EnumOperateType.Daily_Clean;
            m_CommandSend.SendCommand(cmdList);

            if (cmdList.CmdListSuccess)
            {
                return 0;
            }
            else if (cmdList.IsDisconnect)
            {
                return 2;
            }

            return 1;
        }

        /// <summary>
        /// Stops daily cleaning with the mode's stop operate and switches the indicator off outside
        /// auto sample mode. Returns 0, 2 or 1 like the start method.
        /// </summary>
        public int StopDailyClean()
        {
            CTG_CommandList cmdList = new CTG_CommandList();
            cmdList.CmdListWait = true;
            CTG_Operate operate = null;

            if (m_UsedSamplingMode == EnumSamplingMode.Manual)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_DailyCleanStop);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_DailyCleanStop_SAS);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_DailyCleanStop_FAS);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1 || m_UsedSamplingMode == EnumSamplingMode.SipperTube_50 || m_UsedSamplingMode == EnumSamplingMode.SipperTube_15)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_DailyCleanStop_Automation);
            }

            if (operate != null)
            {
                cmdList.Append(operate.CmdList);
            }

            //关闭LIS采集指示灯
            if (!IsAutoSampleMode)
            {
                AddIndicatorControl(cmdList, false);
            }

            // On failure, OperateFeedback still moves DailyClean to Ready, so the instrument
            // leaves the cleaning state either way.
            cmdList.CytometerStatus = ECytometerStatus.Ready;
            cmdList.OperateType = EnumOperateType.Daily_Clean_Stop;
            m_CommandSend.SendCommand(cmdList);

            //日常清洗停止成功之后要开始轻拍运行，日常清洗停止成功之后应该是准备状态而不是待机状态
            StartAutoStandByTimer();
            // Cleared after the send, regardless of the result.
            m_PrepareOperate = ECytometerStatus.None;

            if (cmdList.CmdListSuccess)
            {
                return 0;
            }
            else if (cmdList.IsDisconnect)
            {
                return 2;
            }

            return 1;
        }

        #endregion

        #region Laser Switch Command

        /// <summary>
        /// Maps a laser switch command to that laser's OFF status. Any command that is not a laser
        /// command yields Status_None.
        /// </summary>
        private EStatus GetOffStatueForLaser(ECommand cmd)
        {
            EStatus status = EStatus.Status_None;

            switch (cmd)
            {
                case ECommand.Cmd_BlueLaser:
                    status = EStatus.Status_BlueLaser_OFF;
                    break;
                case ECommand.Cmd_RedLaser:
                    status = EStatus.Status_RedLaser_OFF;
                    break;
                case ECommand.Cmd_VioletLaser:
                    status = EStatus.Status_VioletLaser_OFF;
                    break;
                case ECommand.Cmd_UVLaser:
                    status = EStatus.Status_UVLaser_OFF;
                    break;
                case ECommand.Cmd_UltravioletLaser:
                    status = EStatus.Status_UltravioletLaser_OFF;
                    break;
                case ECommand.Cmd_InfraredLaser:
                    status = EStatus.Status_InfraredLaser_OFF;
                    break;
                default:
                    status = EStatus.Status_None;
                    break;
            }

            return status;
        }

        /// <summary>
        /// Maps a laser switch command to its part. Part_Begin serves as the result for any command
        /// that is not a laser command.
        /// </summary>
        private EPartment GetPartForLaser(ECommand cmd)
        {
            EPartment part = EPartment.Part_Begin;
            switch (cmd)
            {
                case ECommand.Cmd_BlueLaser:
                    part = EPartment.Part_BlueLaser;
                    break;
                case ECommand.Cmd_RedLaser:
                    part = EPartment.Part_RedLaser;
                    break;
                case ECommand.Cmd_VioletLaser:
                    part = EPartment.Part_VioletLaser;
                    break;
                case ECommand.Cmd_UVLaser:
                    part = EPartment.Part_UVLaser;
                    break;
                case ECommand.Cmd_UltravioletLaser:
                    part = EPartment.Part_UltravioletLaser;
                    break;
                case ECommand.Cmd_InfraredLaser:
                    part = EPartment.Part_InfraredLaser;
                    break;
                default:
                    part = EPartment.Part_Begin;
                    break;
            }

            return part;
        }

        /// <summary>
        /// The UV configuration uses six IDs in a different order from the other configurations,
        /// which use four. For example, ID_1 is the ultraviolet laser on UV and the blue laser
        /// otherwise. Any ID that has no case, such as ID_5 on a non-UV configuration, falls back
        /// to Cmd_BlueLaser.
        /// </summary>
        public ECommand GetLaserSwitchCmd(EnumLaser_ID laserID)
        {
            ECommand laserCmd = ECommand.Cmd_BlueLaser;
            if (CytometerConfigurationType == CytometerType.FlowVision)
            {
                switch (laserID)
                {
                    case EnumLaser_ID.EnumLaser_ID_1:
                        laserCmd = ECommand.Cmd_UltravioletLaser;
                        break;
                    case EnumLaser_ID.EnumLaser_ID_2:
                        laserCmd = ECommand.Cmd_BlueLaser;
                        break;
                    case EnumLaser_ID.EnumLaser_ID_3:
                        laserCmd = ECommand.Cmd_RedLaser;
                        break;
                    case EnumLaser_ID.EnumLaser_ID_4:
                        laserCmd = ECommand.Cmd_UVLaser;
                        break;
                    case EnumLaser_ID.EnumLaser_ID_5:
                        laserCmd = ECommand.Cmd_VioletLaser;
                        break;
                    case EnumLaser_ID.EnumLaser_ID_6:
                        laserCmd = ECommand.Cmd_InfraredLaser;
                        break;
                }
            }
            else
            {
                switch (laserID)
                {
                    case EnumLaser_ID.EnumLaser_ID_1:
                        laserCmd = ECommand.Cmd_BlueLaser;
                        break;
                    case EnumLaser_ID.EnumLaser_ID_2:
                        laserCmd = ECommand.Cmd_RedLaser;
                        break;
                    case EnumLaser_ID.EnumLaser_ID_3:
                        laserCmd = ECommand.Cmd_VioletLaser;
                        break;
                    case EnumLaser_ID.EnumLaser_ID_4:
                        laserCmd = ECommand.Cmd_UVLaser;
                        break;
                }
            }

            return laserCmd;
        }

        /// <summary>
        /// Splits the lasers in use into those to switch on and those to switch off for reading one
        /// laser's power. The caller's lists are appended to, not cleared. laserID must name a
        /// laser with Use set, because its PD is looked up after the loop. Example: with target A
        /// on PD1, B on PD1 matching PD1's sequence number, and C on PD2, the result is on = [A, B]
        /// and off = [C].
        /// </summary>
        private CTG_Laser GetSwitchListForReadLaserpower(EnumLaser_ID laserID, List<CTG_Laser> listONLasers, List<CTG_Laser> listOFFLasers)
        {
            List<CTG_Laser> lstLaser = m_CytometerDevice.ControlBoard.GetListLasers(false);
            CTG_Laser checkLaser = null;

            // Groups the lasers in use by photodiode so that only the target's group needs
            // checking below.
            Dictionary<EnumPD_ID, List<CTG_Laser>> lstPDLaser = new Dictionary<EnumPD_ID, List<CTG_Laser>>();

            foreach (CTG_Laser laser in lstLaser)
            {
                if (!laser.Use)
                {
                    continue;
                }

                if (laser.ID == laserID)
                {
                    checkLaser = laser;
                }
                else
                {
                    listOFFLasers.Add(laser);
                }

                if (!lstPDLaser.ContainsKey(laser.PD))
                {
                    lstPDLaser[laser.PD] = new List<CTG_Laser>();
                }

                lstPDLaser[laser.PD].Add(laser);
            }

            // Within the target's photodiode group, the target itself and any laser whose ID
            // matches that PD's sequence number are moved from off to on.
            foreach (CTG_Laser laser in lstPDLaser[checkLaser.PD])
            {
                if (laser == checkLaser || CTG_LaserPD_Utility.IsSameSequenceNo(laser.ID, checkLaser.PD))
                {
                    listONLasers.Add(laser);
                    listOFFLasers.Remove(laser);
                }
            }
            return checkLaser;
        }

        /// <summary>
        /// Returns the first laser in use with this ID, or null when none is in use.
        /// </summary>
        private CTG_Laser GetLaserByID(EnumLaser_ID laserID)
        {
            List<CTG_Laser> lstLaser = m_CytometerDevice.ControlBoard.GetListLasers(false);

            foreach (CTG_Laser laser in lstLaser)
            {
                if (!laser.Use)
                {
                    continue;
                }

                if (laser.ID == laserID)
                {
                    return laser;
                }
            }
            return null;
        }

        /// <summary>
        /// Two passes over the lasers in use. The first finds the target's photodiode. The second
        /// returns the first laser whose ID matches that photodiode's sequence number, which may be
        /// a different laser from the one asked for.
        /// </summary>
        private CTG_Laser GetRealReadPowerLaserByID(EnumLaser_ID laserID)
        {
            List<CTG_Laser> lstLaser = m_CytometerDevice.ControlBoard.GetListLasers(false);
            EnumPD_ID enumPD = EnumPD_ID.EnumPD_ID_NONE;

            foreach (CTG_Laser laser in lstLaser)
            {
                if (!laser.Use)
                {
                    continue;
                }

                if (laser.ID == laserID)
                {
                    enumPD = laser.PD;
                    break;
                }
            }

            // The result is null when the ID has no laser in use or when that laser's PD is
            // EnumPD_ID_NONE.
            if (enumPD == EnumPD_ID.EnumPD_ID_NONE)
            {
                return null;
            }

            foreach (CTG_Laser laser in lstLaser)
            {
                if (!laser.Use)
                {
                    continue;
                }

                if (CTG_LaserPD_Utility.IsSameSequenceNo(laser.ID, enumPD))
                {
                    return laser;
                }
            }
            // The result is also null when no laser in use matches the photodiode's sequence
            // number.
            return null;
        }

        #endregion
    }
}
