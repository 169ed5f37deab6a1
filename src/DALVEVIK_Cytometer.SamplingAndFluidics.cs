/*
 * Turns high-level instrument requests into command lists for m_CommandSend, and keeps the chosen
 * sample-loading mode, the status list and the hardware sampler type in step. Each fluidics
 * routine stops the auto-standby timer and builds a CTG_CommandList. It appends the operate
 * that m_OperateManage holds for the current sampling mode and instrument type, sets the status
 * the instrument should end in, and queues the list. Setting UsedSamplingMode updates
 * m_CytometerInfo and notifies observers. Only while connected and not powered off does it also
 * update status slot 24, drive the sampler step-motor lock and call SetDeviceSamplingMode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CTG_Cytometer_RDC;
using CMN_Patterns.Observer;
using BelriZa.Command;
using RESOURCES = BelriZa.Properties.Resources;
using BelriZa.HardWare;
using CTG_Signal_RDC;
using System.Xml.Serialization;
using System.Data;
using log4net;
using CMN_Command;

namespace BelriZa
{
    internal partial class CTG_Cytometer : Subject, ICytometer
    {
        #region Status
        /// <summary>
        /// Reads and writes go straight to m_Status, so assigning a new list replaces the one
        /// m_Status holds rather than copying into it.
        /// </summary>
        public List<ErrorCode> ListErrCode
        {
            get
            {
                return m_Status.ListErrCode;
            }
            set
            {
                m_Status.ListErrCode = value;
            }
        }
        /// <summary>
        /// Shared with m_Status; the UsedSamplingMode setter writes index 24 of this list, so the
        /// list must hold at least 25 entries whenever that setter runs while connected.
        /// </summary>
        public List<EStatus> ListStatus
        {
            get
            {
                return m_Status.ListStatus;
            }
            set
            {
                m_Status.ListStatus = value;
            }
        }
        /// <summary>
        /// Read-only view of m_listStatusChange; callers get the live list, not a snapshot.
        /// </summary>
        public List<EStatus> ListStatusChange
        {
            get
            {
                return m_listStatusChange;
            }
        }
        #endregion

        #region Common
        #region Autoset

        /// <summary>
        /// Reads the list as consecutive triples (AD_ID, RingsongThresHold_User, DownThresHold) and
        /// applies each triple to the first channel in m_CytometerInfo.ListChannels with that
        /// AD_ID, enabling both DTHUse and RTHUse.
        /// </summary>
        public void AutoSetThreshold(List<int> listThresholdPara)
        {
            int iAllSetCount = listThresholdPara.Count;
            // Integer division drops an incomplete trailing triple: with 7 values, 7 / 3 * 3 = 6,
            // so only indices 0..5 are used and the seventh value is ignored; an empty list gives
            // 0 and no channel changes.
            iAllSetCount = iAllSetCount / 3 * 3;
            for (int i = 0; i < iAllSetCount; i = i + 3)
            {
                int iAD_ID = listThresholdPara[i];
                int iRingsongThresHold = listThresholdPara[i + 1];
                int iDownThresHold = listThresholdPara[i + 2];
                // An AD_ID with no matching channel is skipped silently; the break stops at the
                // first match, so a duplicate AD_ID in the channel list only updates the earlier
                // channel.
                foreach (var item in m_CytometerInfo.ListChannels)
                {
                    if (item.AD_ID == iAD_ID)
                    {
                        item.RingsongThresHold_User = iRingsongThresHold;
                        item.DownThresHold = iDownThresHold;
                        item.DTHUse = true;
                        item.RTHUse = true;
                        break;
                    }
                }
            }
            // The threshold command is built without parameters and sent once after every triple
            // has been applied, even when no channel matched.
            CTG_Command cmdThreshold = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetThresholdConfig);
            this.SendCommand(cmdThreshold);
        }
        /// <summary>
        /// These lookups only forward to m_CytometerInfo, so their results and their behaviour on
        /// an unknown signal or name are whatever that object returns.
        /// </summary>
        public int FindADID(SignalInfo signal)
        {
            return m_CytometerInfo.FindADID(signal);
        }
        public int FindDAID(SignalInfo signal)
        {
            return m_CytometerInfo.FindDAID(signal);
        }
        public CytometerChannel FindChannel(SignalInfo signal)
        {
            return m_CytometerInfo.FindChannel(signal);
        }
        public CytometerChannel FindChannel(string strChannelName)
        {
            return m_CytometerInfo.FindChannel(strChannelName);
        }
        public int FindSignalIndex(string strChannelName, EnumChannelSignalType signalType)
        {
            return m_CytometerInfo.FindSignalIndex(strChannelName, signalType);
        }
        #endregion
        #region ISampleSelectionMethod
        /// <summary>
        /// Runs its full body on every assignment, even when the value is unchanged; only the
        /// observer notification depends on an actual change, so assigning the same mode again
        /// still resends the hardware commands.
        /// </summary>
        public EnumSamplingMode UsedSamplingMode
        {
            set
            {
                bool bIsChanged = false;
                if (m_UsedSamplingMode != value)
                {
                    bIsChanged = true;
                }

                // Set for a switch between Manual and SemiAutomatic in either direction, or for
                // any SipperTube value regardless of the previous mode; SIPPER_CARRIER_TUBES never
                // sets it, so status slot 24 is left alone for that mode.
                bool bDetachOrAttachModule = false;
                if ((m_UsedSamplingMode == EnumSamplingMode.Manual && value == EnumSamplingMode.SemiAutomatic)
                    || (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic && value == EnumSamplingMode.Manual)
                    || (value == EnumSamplingMode.SipperTube_1 || value == EnumSamplingMode.SipperTube_15 || value == EnumSamplingMode.SipperTube_50))
                {
                    bDetachOrAttachModule = true;
                }
                // Local state and m_CytometerInfo are updated before the connection checks, so the
                // new mode is kept even when the instrument is offline and the device commands are
                // skipped.
                m_UsedSamplingMode = value;
                m_CytometerInfo.UsedSamplingMode = m_UsedSamplingMode;
                if (bIsChanged)
                {
                    // Observers are told about the change before any hardware command is sent, and
                    // they are told even when the early returns below then skip the device update.
                    this.Notify(2412);
                }
                // Without a connection, or with the instrument powered off, nothing is sent;
                // SetDeviceSamplingMode repeats these same checks.
                if(m_CytometerConnect!=ECytometerConnect.Connect)
                {
                    return;
                }
                if(m_CytometerStatus==ECytometerStatus.PowerOff)
                {
                    return;
                }
                if(bDetachOrAttachModule)
                {
                    // Maps the new mode to the status shown in slot 24, for example SipperTube_15
                    // becomes Status_Sampler_UniversalLoader_Carousel.
                    if (m_UsedSamplingMode == EnumSamplingMode.Manual)
                    {
                        ListStatus[(int)EPartment.Part_SamplerMode] = EStatus.Status_Sampler_Manual;
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
                    {
                        ListStatus[(int)EPartment.Part_SamplerMode] = EStatus.Status_Sampler_SemiAutomatic;
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1)
                    {
                        ListStatus[(int)EPartment.Part_SamplerMode] = EStatus.Status_Sampler_UniversalLoader_Single;
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_15)
                    {
                        ListStatus[(int)EPartment.Part_SamplerMode] = EStatus.Status_Sampler_UniversalLoader_Carousel;
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_50)
                    {
                        ListStatus[(int)EPartment.Part_SamplerMode] = EStatus.Status_Sampler_UniversalLoader_Plate;
                    }
                }
                

                // The step-motor lock is driven only when the hardware sampler reports
                // SemiAutomatic or SIPPER_CARRIER_TUBES and the new software mode is Manual or
                // SemiAutomatic.
                if (m_CytometerDevice.ControlBoard.Sampler.SamplingMode == EnumSamplingMode.SemiAutomatic
                    || m_CytometerDevice.ControlBoard.Sampler.SamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
                {
                    if(m_UsedSamplingMode== EnumSamplingMode.Manual||m_UsedSamplingMode==EnumSamplingMode.SemiAutomatic)
                    {
                        CTG_Command cmdNew = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Sampler_StepMotorLock);
                        // Sent without waiting so the setter does not block on the motor command;
                        // parameter 0 is sent for Manual and 1 for SemiAutomatic.
                        cmdNew.CmdWait = false;
                        if (m_UsedSamplingMode == EnumSamplingMode.Manual)
                        {
                            cmdNew.ListPara.Add(0);
                        }
                        else 
                        {
                            cmdNew.ListPara.Add(1);
                        }
                        m_CommandSend.SendCommand(cmdNew);
                    }
                }
                // Only these three modes are synchronised with the device; for the SipperTube
                // modes only the status slot is updated.
                if (m_UsedSamplingMode == EnumSamplingMode.Manual
                   || m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic
                   || m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
                {
                    //同步设备信路选择模式。
                    SetDeviceSamplingMode();
                }
            }
            get
            {
                return m_UsedSamplingMode;
            }
        }
        /// <summary>
        /// True for the three SipperTube modes and SIPPER_CARRIER_TUBES, false for Manual and
        /// SemiAutomatic; read through the property, so it always reflects the last value assigned.
        /// </summary>
        public bool IsAutoSampleMode
        {
            get
            {
                if (UsedSamplingMode == EnumSamplingMode.SipperTube_1
                    || UsedSamplingMode == EnumSamplingMode.SipperTube_15
                    || UsedSamplingMode == EnumSamplingMode.SipperTube_50
                    || UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Asks the device which sampler type it is using and sends a set command only when the
        /// reading does not already suit m_UsedSamplingMode. Either way it compares
        /// GetSamplerTypeUsing() with the expected type and raises m_DeviceSamplerModeChangedHandle
        /// when they differ and a handler is attached.
        /// </summary>
        private void SetDeviceSamplingMode()
        {
            if (m_CytometerConnect != ECytometerConnect.Connect)
            {
                return;
            }
            if (m_CytometerStatus == ECytometerStatus.PowerOff)
            {
                return;
            }
            CTG_Command cmdNew = null;
            cmdNew = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SamplerType_Get);
            // Waits for the reply, because the decision below depends on the returned parameter.
            cmdNew.CmdWait = true;
            m_CommandSend.SendCommand(cmdNew);
            bool bSet = true;
            // Stays 0 when the query fails or returns no parameters; bSet then stays true, so a
            // failed query always leads to a set attempt.
            int iSamplerMode = 0;
            if (cmdNew.IsSuccess() && cmdNew.Result.ListResultPara.Count > 0)
            {
                iSamplerMode = cmdNew.Result.ListResultPara[0];
                // Example: the device answers 4 while the software mode is Manual, so no set
                // command is sent; the same answer with SIPPER_CARRIER_TUBES falls through and a
                // set is sent.
                if (iSamplerMode == (int)EnumSamplerMode.Semi_Automatic)
                {
                    //全采模式或者半自动模式工作。不需要切换。
                    if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic || m_UsedSamplingMode == EnumSamplingMode.Manual)
                    {
                        bSet = false;
                    }
                }
                else if (iSamplerMode == (int)EnumSamplerMode.TubePlate_36 || iSamplerMode == (int)EnumSamplerMode.WellPlate_96 || iSamplerMode == (int)EnumSamplerMode.Single)
                {
                    if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
                    {
                        bSet = false;
                    }
                }
            }
            EnumSamplerMode enumSamplerMode;
            // The device already matches, so only the handler may be raised; it receives the
            // device reading cast to EnumSamplerMode.
            if (!bSet)
            {
                //提示用户模式有改变
                enumSamplerMode = GetSamplerTypeUsing();
                if (enumSamplerMode != (EnumSamplerMode)iSamplerMode && m_DeviceSamplerModeChangedHandle != null)
                {
                    m_DeviceSamplerModeChangedHandle((EnumSamplerMode)iSamplerMode);
                }
                return;
            }
            bool bAdd = true;
            // A new command object replaces the query, so the query's result is no longer
            // reachable through cmdNew after this line.
            cmdNew = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SamplerType_Set);
            EnumSamplerMode newModel = EnumSamplerMode.Unknown;
            // Both Manual and SemiAutomatic map to device type 4, so switching between the two
            // never changes the hardware sampler type.
            if (m_UsedSamplingMode == EnumSamplingMode.Manual || m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
            {
                cmdNew.ListPara.Add(4);   //4.半自动模式
                newModel = EnumSamplerMode.Semi_Automatic;
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                // Only a CTG_WellPlate carrier of the 1.5 ml tube, 2 ml tube
                // or 96-well plate type produces parameter 1; any other carrier sends nothing, and only the
                // well-plate case logs a warning.
                if(CurrentSampleCarrier is CTG_WellPlate)
                {
                    CTG_WellPlate currentWellPlate = CurrentSampleCarrier as CTG_WellPlate;
                    if (currentWellPlate.SampleCarrierSetting.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_1_5_ML_TUBE
                        || currentWellPlate.SampleCarrierSetting.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_2_ML_TUBE
                        || currentWellPlate.SampleCarrierSetting.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_96_WELL_PLATE)
                    {
                        cmdNew.ListPara.Add(1);
                        newModel = EnumSamplerMode.WellPlate_96;
                    }
                    else
                    {
                        bAdd = false;
                        if(m_log.IsWarnEnabled)
                        {
                            m_log.WarnFormat("Failed to set sampling mode. {0} is not supported.", currentWellPlate.SampleCarrierSetting.SampleCarrierType.ToString());
                        }
                    }
                }
                else
                {
                    bAdd = false;
                }
               
            }
            else { bAdd = false; }

            // When nothing was added, the set command is discarded, ResetIsRestartRequired is not
            // called and no handler is raised.
            if (bAdd)
            {
                m_CommandSend.SendCommand(cmdNew);
                // Called only after a set command has actually been sent.
                ResetIsRestartRequired();
                enumSamplerMode = GetSamplerTypeUsing();
                // Checks whether the type now reported by GetSamplerTypeUsing matches the one just
                // requested, and raises the handler if it does not.
                if (enumSamplerMode != newModel && m_DeviceSamplerModeChangedHandle != null)
                {
                    m_DeviceSamplerModeChangedHandle(enumSamplerMode);
                }
            }

        }
        #endregion

        /// <summary>
        /// Both settings pass straight through to m_CommandSend; this class keeps no copy.
        /// </summary>
        public int CheckStatusFrequency
        {
            get { return m_CommandSend.CheckStatusFrequency; }
            set { m_CommandSend.CheckStatusFrequency = value; }
        }
        public bool OutputDelayToFile
        {
            get { return m_CommandSend.OutputDelayToFile; }
            set { m_CommandSend.OutputDelayToFile = value; }
        }
        #endregion
        #region CTG_ICommand
        /// <summary>
        /// Queues the prime routine and returns 0 at once; the return value never reports the
        /// outcome.
        /// </summary>
        public int Prime()
        {
            // Every fluidics routine in this class stops the auto-standby timer before queuing its
            // list; Operate1 to Operate4 do not.
            StopAutoStandByTimer();
            CTG_CommandList cmdlist = new CTG_CommandList();
            cmdlist.CmdListName = "Prime";
            cmdlist.BeginInfo = m_ResManager.GetString("STRING_Priming", m_Culture);
            cmdlist.EndInfo = m_ResManager.GetString("STRING_CompletedPriming", m_Culture);
            CTG_Operate v = m_OperateManage.GetOperate(ECommand.Cmd_SoftPrime);
            // In any automated mode the list is renamed to the carrier-operate name, so code that
            // matches on the name sees SampleCarrierOperate_Prime instead of "Prime".
            if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES || m_UsedSamplingMode == EnumSamplingMode.SipperTube_1
                || m_UsedSamplingMode == EnumSamplingMode.SipperTube_15 || m_UsedSamplingMode == EnumSamplingMode.SipperTube_50)
            {
                cmdlist.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Prime.ToString();
            }
            // If no Cmd_SoftPrime operate is configured, an empty list carrying only the name,
            // texts and status is still sent.
            if (v != null)
            {
                cmdlist.Append(v.CmdList);
            }
            // A prime started from DeepClean ends in StandBy; from any other status the status is
            // carried through unchanged.
            if (m_CytometerStatus == ECytometerStatus.DeepClean)
            {
                cmdlist.CytometerStatus = ECytometerStatus.StandBy;
            }
            else
            {
                cmdlist.CytometerStatus = m_CytometerStatus;
            }
            cmdlist.OperateType = EnumOperateType.Prime;
            this.m_CommandSend.SendCommand(cmdlist);
            return 0;
        }
        public int DoFluidicModuleSelfChecking()
        {
            StopAutoStandByTimer();
            CTG_CommandList cmdlist = new CTG_CommandList();
            cmdlist.CmdListName = "Fluidic module self-checking";
            cmdlist.BeginInfo = m_ResManager.GetString("STRING_FluidicModuleSelfChecking", m_Culture);
            cmdlist.EndInfo = m_ResManager.GetString("STRING_CompletedFluidicModuleSelfChecking", m_Culture);
            ECommand eCmd = ECommand.Cmd_FluidicModuleSelfChecking;
            // An LDT_Dual laser deployment uses the _LX self-check operate; any other deployment uses
            // the default one.
            if(m_CytometerDevice.ControlBoard.LaserDeploymentType==EnumLaser_DeploymentType.LDT_Dual)
            {
                eCmd= ECommand.Cmd_FluidicModuleSelfChecking_LX;
            }
            CTG_Operate v = m_OperateManage.GetOperate(eCmd);
            // Uses the carrier-prime name in every automated mode, the same set of modes that
            // Prime checks explicitly.
            if (IsAutoSampleMode)
            {
                cmdlist.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Prime.ToString();
            }
            if (v != null)
            {
                cmdlist.Append(v.CmdList);
                // The prime-phase parameters are copied from the configured Cmd_SoftPrime operate
                // into the self-check list, so both routines prime the same way. This is skipped
                // when either operate is missing.
                CTG_Operate vOperate = m_OperateManage.GetOperate(ECommand.Cmd_SoftPrime);
                if (vOperate != null)
                {
                    CTG_CommandList_Utilities.UpdatePrimePhaseParameterInCommandFluidicModuleSelfChecking(cmdlist, vOperate.CmdList);
                }
            }
            // Same rule as Prime: DeepClean becomes StandBy, any other status is kept.
            if (m_CytometerStatus == ECytometerStatus.DeepClean)
            {
                cmdlist.CytometerStatus = ECytometerStatus.StandBy;
            }
            else
            {
                cmdlist.CytometerStatus = m_CytometerStatus;
            }
            cmdlist.OperateType = EnumOperateType.FluidicModuleSelfChecking;
            this.m_CommandSend.SendCommand(cmdlist);
            return 0;
        }
        public int Clean()
        {
            StopAutoStandByTimer();
            CTG_CommandList cmdlist = new CTG_CommandList();
            cmdlist.CmdListName = "Clean";
            cmdlist.BeginInfo = m_ResManager.GetString("STRING_Backflushing", m_Culture);
            cmdlist.EndInfo = m_ResManager.GetString("STRING_Backfluskcompleted", m_Culture);
            CTG_Operate v = null;
            // One clean operate per sampling mode; the automated modes also rename the list to the
            // carrier-clean name. A mode matching none of these branches sends a list with no
            // commands.
            if (m_UsedSamplingMode == EnumSamplingMode.Manual)
            {
                v = m_OperateManage.GetOperate(ECommand.Cmd_SoftClean);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
            {
                v = m_OperateManage.GetOperate(ECommand.Cmd_SoftClean_SAS);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                cmdlist.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Clean.ToString();
                v = m_OperateManage.GetOperate(ECommand.Cmd_SoftClean_FAS);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1
                || m_UsedSamplingMode == EnumSamplingMode.SipperTube_15
                || m_UsedSamplingMode == EnumSamplingMode.SipperTube_50)
            {
                cmdlist.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Clean.ToString();
                v = m_OperateManage.GetOperate(ECommand.Cmd_SoftClean_ByHandle_Automation);
            }
            if (v != null)
            {
                cmdlist.Append(v.CmdList);
            }

            // Unlike Prime, the current status is kept as is, so a clean started in DeepClean
            // still ends in DeepClean.
            cmdlist.CytometerStatus = m_CytometerStatus;
            cmdlist.OperateType = EnumOperateType.Clean;
            this.m_CommandSend.SendCommand(cmdlist);
            return 0;
        }
        public int StandBy()
        {
            StopAutoStandByTimer();
            CTG_CommandList cmdlist = new CTG_CommandList();
            cmdlist.CmdListName = "Standby";
            cmdlist.BeginInfo = m_ResManager.GetString("STRING_Instrumentreadystandby", m_Culture);
            cmdlist.EndInfo = m_ResManager.GetString("STRING_Instrumentstandby", m_Culture);
            CTG_Operate v = null;
            // FlowVision instruments use the _LX standby operates; otherwise the plain ones are used,
            // with the same branch for each sampling mode.
            if (this.CytometerConfigurationType == CytometerType.FlowVision)
            {
                if (m_UsedSamplingMode == EnumSamplingMode.Manual)
                {
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandby_LX);
                }
                else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
                {
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandby_SAS_LX);
                }
                else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
                {
                    cmdlist.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Standby.ToString();
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandby_PL_LX);
                }
                else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1
                    || m_UsedSamplingMode == EnumSamplingMode.SipperTube_15
                    || m_UsedSamplingMode == EnumSamplingMode.SipperTube_50)
                {
                    cmdlist.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Standby.ToString();
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandby_Automation_LX);
                }
            }
            else
            {
                if (m_UsedSamplingMode == EnumSamplingMode.Manual)
                {
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandBy);
                }
                else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
                {
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandBy_SAS);
                }
                else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
                {
                    cmdlist.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Standby.ToString();
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandBy_FAS);
                }
                else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1
                    || m_UsedSamplingMode == EnumSamplingMode.SipperTube_15
                    || m_UsedSamplingMode == EnumSamplingMode.SipperTube_50)
                {
                    cmdlist.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Standby.ToString();
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandby_Automation);
                }
            }
            if (v != null)
            {
                cmdlist.Append(v.CmdList);
            }
            // m_bDeepCleanFlag chooses between DeepClean and StandBy as the target status,
            // whatever the status is now.
            if (m_bDeepCleanFlag)
            {
                cmdlist.CytometerStatus = ECytometerStatus.DeepClean;
            }
            else
            {
                cmdlist.CytometerStatus = ECytometerStatus.StandBy;
            }
            cmdlist.OperateType = EnumOperateType.StandBy;

            this.m_CommandSend.SendCommand(cmdlist);
            return 0;
        }
        /// <summary>
        /// 执行Standby，但是不考虑软件当前的采样模式，而是指定的采样模式。
        /// </summary>
        public int StandBy(EnumSamplingMode samplingMode)
        {
            StopAutoStandByTimer();
            CTG_CommandList cmdlist = new CTG_CommandList();
            cmdlist.CmdListName = "Standby";
            cmdlist.BeginInfo = m_ResManager.GetString("STRING_Instrumentreadystandby", m_Culture);
            cmdlist.EndInfo = m_ResManager.GetString("STRING_Instrumentstandby", m_Culture);
            CTG_Operate v = null;
            if (this.CytometerConfigurationType == CytometerType.FlowVision)
            {
                if (samplingMode == EnumSamplingMode.Manual)
                {
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandby_LX);
                }
                else if (samplingMode == EnumSamplingMode.SemiAutomatic)
                {
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandby_SAS_LX);
                }
                else if (samplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
                {
                    cmdlist.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Standby.ToString();
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandby_PL_LX);
                }
                else if (samplingMode == EnumSamplingMode.SipperTube_1
                    || samplingMode == EnumSamplingMode.SipperTube_15
                    || samplingMode == EnumSamplingMode.SipperTube_50)
                {
                    cmdlist.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Standby.ToString();
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandby_Automation_LX);
                }
            }
            else
            {
                if (samplingMode == EnumSamplingMode.Manual)
                {
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandBy);
                }
                else if (samplingMode == EnumSamplingMode.SemiAutomatic)
                {
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandBy_SAS);
                }
                else if (samplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
                {
                    cmdlist.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Standby.ToString();
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandBy_FAS);
                }
                else if (samplingMode == EnumSamplingMode.SipperTube_1
                    || samplingMode == EnumSamplingMode.SipperTube_15
                    || samplingMode == EnumSamplingMode.SipperTube_50)
                {
                    cmdlist.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Standby.ToString();
                    v = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandby_Automation);
                }
            }
            if (v != null)
            {
                cmdlist.Append(v.CmdList);
            }
            if (m_bDeepCleanFlag)
            {
                cmdlist.CytometerStatus = ECytometerStatus.DeepClean;
            }
            else
            {
                cmdlist.CytometerStatus = ECytometerStatus.StandBy;
            }
            cmdlist.OperateType = EnumOperateType.StandBy;
            this.m_CommandSend.SendCommand(cmdlist);
            m_log.Debug("Excute StandBy");
            return 0;
        }
        /// <summary>
        /// Sends a list with no commands and no begin or end text, so the instrument does not move;
        /// the list only carries the StandBy operate type and the target status chosen from
        /// m_bDeepCleanFlag.
        /// </summary>
        public int VirtualStandby()
        {
            StopAutoStandByTimer();
            CTG_CommandList cmdlist = new CTG_CommandList();
            if (IsAutoSampleMode)
            {
                cmdlist.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Standby.ToString();
            }
            else
            {
                cmdlist.CmdListName = "Virtual Standby";
            }
            if (m_bDeepCleanFlag)
            {
                cmdlist.CytometerStatus = ECytometerStatus.DeepClean;
            }
            else
            {
                cmdlist.CytometerStatus = ECytometerStatus.StandBy;
            }
            cmdlist.OperateType = EnumOperateType.StandBy;
            this.m_CommandSend.SendCommand(cmdlist);
            return 0;
        }
        public int Load()
        {
            StopAutoStandByTimer();
            CTG_CommandList cmdlist = new CTG_CommandList();
            cmdlist.CmdListName = "Load";
            cmdlist.BeginInfo = m_ResManager.GetString("STRING_SampleBoosting", m_Culture);
            cmdlist.EndInfo = m_ResManager.GetString("STRING_SampleBoostCompleted", m_Culture);
            CTG_Operate v = null;
            // Only Manual and SemiAutomatic have a load operate; in the automated modes an empty
            // list is still queued with the Load operate type.
            if (m_UsedSamplingMode == EnumSamplingMode.Manual)
            {
                v = m_OperateManage.GetOperate(ECommand.Cmd_SoftLoad);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
            {
                v = m_OperateManage.GetOperate(ECommand.Cmd_SoftLoad_SAS);
            }
            if (v != null)
            {
                cmdlist.Append(v.CmdList);
            }
            // Load keeps the current status rather than setting a new one.
            cmdlist.CytometerStatus = m_CytometerStatus;
            cmdlist.OperateType = EnumOperateType.Load;
            m_CommandSend.SendCommand(cmdlist);
            return 0;
        }
        public int WashIn()
        {
            StopAutoStandByTimer();
            CTG_CommandList cmdlist = new CTG_CommandList();
            cmdlist.CmdListName = "WashIn";
            cmdlist.BeginInfo = m_ResManager.GetString("STRING_DeepCleaning", m_Culture);
            cmdlist.EndInfo = m_ResManager.GetString("STRING_CompletedDeepCleaning", m_Culture);
            // Always targets DeepClean, whatever the current status, which is why Prime and
            // StandBy treat DeepClean specially.
            CTG_Operate v = m_OperateManage.GetOperate(ECommand.Cmd_SoftWashIn);
            if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES
                || m_UsedSamplingMode == EnumSamplingMode.SipperTube_1
                || m_UsedSamplingMode == EnumSamplingMode.SipperTube_15
                || m_UsedSamplingMode == EnumSamplingMode.SipperTube_50)
            {
                cmdlist.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_DeepClean.ToString();
            }
            if (v != null)
            {
                cmdlist.Append(v.CmdList);
            }
            cmdlist.CytometerStatus = ECytometerStatus.DeepClean;
            cmdlist.OperateType = EnumOperateType.WashIn;

            this.m_CommandSend.SendCommand(cmdlist);
            return 0;
        }
        /// <summary>
        /// Operate1 to Operate4 only wrap the matching user-defined operate; they neither stop the
        /// auto-standby timer nor set CytometerStatus or OperateType, so those keep the
        /// CTG_CommandList defaults.
        /// </summary>
        public int Operate1()
        {
            CTG_CommandList cmdlist = new CTG_CommandList();
            cmdlist.CmdListName = "Operate1";
            CTG_Operate v = m_OperateManage.GetOperate(ECommand.Cmd_SoftOperate1);
            if (v != null)
            {
                cmdlist.Append(v.CmdList);
            }
            this.m_CommandSend.SendCommand(cmdlist);
            return 0;
        }
        public int Operate2()
        {
            CTG_CommandList cmdlist = new CTG_CommandList();
            cmdlist.CmdListName = "Operate2";
            CTG_Operate v = m_OperateManage.GetOperate(ECommand.Cmd_SoftOperate2);
            if (v != null)
            {
                cmdlist.Append(v.CmdList);
            }
            m_CommandSend.SendCommand(cmdlist);
            return 0;
        }
        public int Operate3()
        {
            CTG_CommandList cmdlist = new CTG_CommandList();
            cmdlist.CmdListName = "Operate3";
            CTG_Operate v = m_OperateManage.GetOperate(ECommand.Cmd_SoftOperate3);
            if (v != null)
            {
                cmdlist.Append(v.CmdList);
            }
            m_CommandSend.SendCommand(cmdlist);
            return 0;
        }
        public int Operate4()
        {
            CTG_CommandList cmdlist = new CTG_CommandList();
            cmdlist.CmdListName = "Operate4";
            CTG_Operate v = m_OperateManage.GetOperate(ECommand.Cmd_SoftOperate4);
            if (v != null)
            {
                cmdlist.Append(v.CmdList);
            }
            m_CommandSend.SendCommand(cmdlist);
            return 0;
        }

        /// <summary>
        /// A null command is ignored and 0 is returned either way, so callers cannot tell a skipped
        /// send from a queued one.
        /// </summary>
        public int SendCommand(CTG_Command cmd)
        {
            if (cmd != null)
            {
                m_CommandSend.SendCommand(cmd);
            }
            return 0;
        }
        public int SendCommandList(CTG_CommandList cmdList)
        {
            if (cmdList != null)
            {
                m_CommandSend.SendCommand(cmdList);
            }
            return 0;
        }
        /// <summary>
        /// Wraps the operate's commands in a new list named after OperateName; no status or operate
        /// type is set on that list.
        /// </summary>
        public int SendOperate(CTG_Operate oper)
        {
            if (oper != null)
            {
                CTG_CommandList CmdList = new CTG_CommandList(); ;
                if (oper != null)
                {
                    CmdList.CmdListName = oper.OperateName;
                    CmdList.Append(oper.CmdList);
                }
                m_CommandSend.SendCommand(CmdList);
            }

            return 0;
        }
        public bool GetStatus(ref EStatus[] arrStatus)
        {
            return true;
        }
        public EStatus GetStatus(EPartment part)
        {
            return EStatus.Status_None;
        }
        #endregion
    }
}
