/*
 * Turns the instrument's status reports into the connection, run and fluid state fields, and sends
 * the connect, power, initialize, exit and acquisition commands. The status methods read the
 * shared status object from CTG_Command_Factory.Status, update m_CytometerConnect,
 * m_CytometerStatus and m_FluidStatus, and return whether anything changed. Each control method
 * builds a CTG_CommandList. It often copies in the command list of an operate that
 * m_OperateManage picks by instrument type and sampling mode, tags the list with a target status
 * and operate type, and passes it to m_CommandSend. Most control methods stop the auto standby
 * timer first. Results come from CmdListSuccess, IsDisconnect or IsSuccess and are returned as
 * ECommandReturnCode values. Exit has to be the last call, because it sets SoftClose on the
 * sender.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.NetworkInformation;
using System.Text;

using log4net;

using CMN_Checker;
using CMN_Command;
using CMN_Patterns.Observer;

using BelriZa.Command;
using CTG_Cytometer_RDC;
using CTG_Signal_RDC;


namespace BelriZa
{
    internal partial class CTG_Cytometer : Subject, ICytometer
    {
        #region 更新状态，判断仪器状态

        /// <summary>
        /// Returns true when the connection flag or the cytometer status changed. A disconnect
        /// report anywhere in the shared status list takes priority over everything else: both
        /// flags go to Disconnect, and the automation link and its tracked status are reset.
        /// Without a disconnect report, a status other than Disconnect is left as it is, so the
        /// result then only shows whether the connection flag flipped. Example: the status is
        /// Disconnect, the instrument reports again and slot 27 holds Status_Power_Off, so the
        /// status becomes PowerOff and the method returns true.
        /// </summary>
        private bool CalcCytometerStatus()
        {
            IStatus status = CTG_Command_Factory.Status;
            bool change = false;
            if (status.ListStatus.Contains(EStatus.Status_Disconnect))
            {
                if (m_CytometerConnect != ECytometerConnect.Disconnect)
                {
                    m_CytometerConnect = ECytometerConnect.Disconnect;
                    m_automationConnect = ECytometerConnect.None;
                    ListStatus[(int)EPartment.Part_AutomationConnect] = EStatus.Status_Automation_Unknown;//取消对上次仪器自动上样设备的状态跟踪
                    change = true;
                }

                // The log line is written only on a real transition, so repeated disconnect
                // reports do not add lines.
                if (m_CytometerStatus != ECytometerStatus.Disconnect)
                {
                    if (m_log.IsInfoEnabled)
                    {
                        string logInfo = string.Format("Switching cytometer status from {0} to {1}.", GetStatusName_CN(m_CytometerStatus), GetStatusName_CN(ECytometerStatus.Disconnect));
                        m_log.Info(logInfo);
                    }
                    m_CytometerStatus = ECytometerStatus.Disconnect;
                    //如果当前仪器状态不是断开连接，则将仪器状态置为断开连接
                    return true;
                }
                else
                {
                    // When the status is already Disconnect, the result is true only if the
                    // connection flag itself had not yet been marked disconnected.
                    return change;
                }
            }
            else
            {
                if (m_CytometerConnect != ECytometerConnect.Connect)
                {
                    // This is the same flag that CollectStop raises after stopping acquisition;
                    // here it is set on every new connection.
                    m_bFirstCalc = true;
                    m_CytometerConnect = ECytometerConnect.Connect;
                    change = true;
                    // Slot 27 of m_Status.ListStatus holds the power state. On a new connection,
                    // Connected() runs only when that slot reports power on, so reconnecting to a
                    // powered-off instrument does not push the connect sequence from here.
                    if (m_Status.ListStatus[(int)EPartment.Part_Power] == EStatus.Status_Power_On)
                    {
                        // 如果是仪器开机，则通知MessageBox进行仪器检验组参数配置一致性检查。 
                        Connected();
                    }
                }
                // The status is recomputed only when leaving Disconnect. Power off is checked
                // before the deep clean flag, and StandBy is the fallback, so a powered-off
                // instrument is never marked DeepClean.
                if (m_CytometerStatus == ECytometerStatus.Disconnect)
                {
                    if (m_Status.ListStatus[(int)EPartment.Part_Power] == EStatus.Status_Power_Off)
                    {
                        m_CytometerStatus = ECytometerStatus.PowerOff;
                    }
                    else if (m_bDeepCleanFlag)
                    {
                        m_CytometerStatus = ECytometerStatus.DeepClean;
                    }
                    else
                    {
                        m_CytometerStatus = ECytometerStatus.StandBy;
                    }
                    return true;
                }
                else
                {
                    return change;
                }
            }
        }

        /// <summary>
        /// Gives the Chinese display name of a status for the transition log line. States without a
        /// branch, such as DeepClean, PowerOn or None, return null, which string.Format prints as
        /// empty text.
        /// </summary>
        private string GetStatusName_CN(ECytometerStatus status)
        {
            string name = null;

            if (status == ECytometerStatus.PowerOff)
            {
                name = "关机";
            }
            else if (status == ECytometerStatus.StandBy)
            {
                name = "待机";
            }
            else if (status == ECytometerStatus.Ready)
            {
                name = "可运行";
            }
            else if (status == ECytometerStatus.Collecting)
            {
                name = "采集";
            }
            else if (status == ECytometerStatus.Cleaning)
            {
                name = "反向清洗";
            }
            else if (status == ECytometerStatus.Priming)
            {
                name = "排气泡";
            }
            else if (status == ECytometerStatus.Loading)
            {
                name = "上样";
            }
            else if (status == ECytometerStatus.Disconnect)
            {
                name = "错误";
            }
            else if (status == ECytometerStatus.FluidicModuleSelfChecking)
            {
                name = "液路模块自检";
            }

            return name;
        }

        /// <summary>
        /// Recomputes m_FluidStatus only when the change list contains a sheath or waste status.
        /// The fluid status is FluidNormal only when the current status list has both Waste_Normal
        /// and Sheath_Normal; every other mix, including error states, gives FluidWarning. Example:
        /// the changes hold Sheath_Warning and the current list has Waste_Normal but not
        /// Sheath_Normal, so the result is FluidWarning and the method returns true. It returns
        /// true even when the new fluid status equals the old one.
        /// </summary>
        private bool CalcFluidStatus(List<EStatus> listStatusChange)
        {
            EStatus[] status1 = new EStatus[] { 
                EStatus.Status_Sheath_Normal, 
                EStatus.Status_Sheath_Warning, 
                EStatus.Status_Sheath_Error,
                EStatus.Status_Waste_Normal,
                EStatus.Status_Waste_Warning,
                EStatus.Status_Waste_Error,
            };

            bool change = false;
            // One matching entry is enough to trigger the recompute, so the loop stops at the
            // first match.
            foreach (EStatus v in status1)
            {
                if (listStatusChange.Contains(v))
                {
                    change = true;
                    break;
                }
            }

            if (change)
            {
                IStatus status = CTG_Command_Factory.Status;
                // The check is on the current full status list, not on the change list. A change
                // from Waste_Warning back to Waste_Normal is therefore judged together with the
                // present sheath state.
                EStatus[] status2 = { EStatus.Status_Waste_Normal, EStatus.Status_Sheath_Normal };
                bool normal = true;
                foreach (EStatus v in status2)
                {
                    if (!status.ListStatus.Contains(v))
                    {
                        normal = false;
                        break;
                    }
                }
                if (normal)
                {
                    m_FluidStatus = EFluidStatus.FluidNormal;
                }
                else
                {
                    m_FluidStatus = EFluidStatus.FluidWarning;
                }
            }
            return change;
        }
        /// <summary>
        /// Reports only whether any sampler mode status appears in the change list. It stores
        /// nothing and never reads the current status, so the caller has to act on a true result
        /// itself.
        /// </summary>
        private bool CalcSamplerModeStatus(List<EStatus> listStatusChange)
        {
            EStatus[] status = new EStatus[] { 
                EStatus.Status_Sampler_Unknown, 
                EStatus.Status_Sampler_Manual, 
                EStatus.Status_Sampler_SemiAutomatic,
                EStatus.Status_Sampler_WellPlate_96,
                EStatus.Status_Sampler_TubePlate_36,
                EStatus.Status_Sampler_UniversalLoader_Carousel,
                EStatus.Status_Sampler_UniversalLoader_Plate,
                EStatus.Status_Sampler_UniversalLoader_Single
            };

            bool change = false;
            foreach (EStatus v in status)
            {
                if (listStatusChange.Contains(v))
                {
                    change = true;
                    break;
                }
            }
            return change;
        }
        #endregion

        #region 控制相关函数

        /// <summary>
        /// Sends a connection query and waits for it (CmdWait). Returns true only when the command
        /// succeeded, returned at least one result parameter, and the first parameter equals
        /// SCMDS_CommandOK. Checking Count first keeps an empty result from throwing on index 0.
        /// </summary>
        public bool IsConnect()
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SoftIsConnect);
            cmd.CmdWait = true;
            m_CommandSend.SendCommand(cmd);
            if (cmd.IsSuccess() && (cmd.Result.ListResultPara.Count) > 0 && cmd.Result.ListResultPara[0] == (int)ECommandReturnCode.SCMDS_CommandOK)
            {
                return true;
            }
            return false;
        }

        public bool Connect()
        {
            return CheckConnect();
        }

        /// <summary>
        /// Sends the soft connect command and waits for it; the result is simply IsSuccess, without
        /// checking a return code.
        /// </summary>
        private bool CheckConnect()
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SoftConnect);
            // 如果当前连接的设备是二代仪器，通讯方式使用USB连接（传入2）。如果为一代仪器，则使用网口连接（传入1）。
            bool isCollect_ID2 = CytometerDevice.CollectBoardManage.ListData[1].Use;
            // The connection type parameter is 2 when the collect board entry at index 1 of
            // ListData is in use, and 1 otherwise, following the USB or network choice in the
            // existing comments.
            int connectType = 1;
            if (isCollect_ID2)
            {
                connectType = 2; // 此处用于设定采集接口连接方式：（1）网口连接；（2）USB连接。
            }
            cmd.ListPara.Add(connectType); 
            // The connect command carries an explicit CmdDelay of 1000, unlike the query commands
            // here, which set no delay.
            cmd.CmdDelay = 1000;
            cmd.CmdWait = true;
            m_CommandSend.SendCommand(cmd);
            return cmd.IsSuccess();
        }

        /// <summary>
        /// Waits for the automation connection query and returns true when the command succeeded
        /// and its first result parameter equals SCMDS_CommandOK.
        /// </summary>
        public bool IsAutomationConnected()
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_IsConnect);
            cmd.CmdWait = true;
            m_CommandSend.SendCommand(cmd);
            if (cmd.IsSuccess() && cmd.Result.ListResultPara[0] == (int)ECommandReturnCode.SCMDS_CommandOK)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Asks the automatic loader to connect and waits; the same three checks as IsConnect
        /// decide the result: success, at least one result parameter, and that parameter equal to
        /// SCMDS_CommandOK.
        /// </summary>
        public bool ConnectAutomation()
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_Connect);
            cmd.CmdWait = true;
            m_CommandSend.SendCommand(cmd);
            if (cmd.IsSuccess() && cmd.Result.ListResultPara.Count > 0 && cmd.Result.ListResultPara[0] == (int)ECommandReturnCode.SCMDS_CommandOK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 连接成功后调用！初始化仪器相关数据
        /// </summary>
        /// <returns></returns>
        public int Connected()
        {
            // Returns 0 without sending anything when the required configuration does not match
            // the instrument. Otherwise the list is sent without waiting (CmdListWait false) and
            // SCMDS_CommandOK is returned at once, so the return value says nothing about how the
            // queued commands end. CalcCytometerStatus also calls this method on a new connection
            // to a powered-on instrument.
            if (!IsCytometerConfigurationMatchWithCytometer())
            {
                // 如果当前连接的设备要求的配置与实际配置不相符，则不进行通讯连接。
                return 0;
            }

            StopAutoStandByTimer();

            // Send order: the soft connect operate's commands first, then the device info and
            // dongle reads, then the delay, delta, high voltage and trigger logic configuration.
            CTG_CommandList cmdList = new CTG_CommandList();
            cmdList.CmdListName = "Connect";
            cmdList.CmdListWait = false;

            CTG_Operate operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftConnect);
            if (operate != null)
            {
                cmdList.Append(operate.CmdList);
            }

            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_GetDeviceInfo);
            cmdList.Add(cmd);

            cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Dongle_Get);
            cmdList.Add(cmd);

            // Unlike the other lists in this file, which each name the status they lead to, this
            // list is tagged with None as its target status.
            cmdList.CytometerStatus = ECytometerStatus.None;
            cmdList.OperateType = EnumOperateType.Connect;
            CTG_Command command = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetDelayConfig);
            cmdList.Add(command);
            CTG_Command command1 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetDeltaConfig);
            cmdList.Add(command1);
            CTG_Command command2 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetHVConfig);
            cmdList.Add(command2);
            CTG_Command command3 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetTriggerLogicConfig);
            cmdList.Add(command3);

            m_CommandSend.SendCommand(cmdList);

            return (int)ECommandReturnCode.SCMDS_CommandOK;
        }

        /// <summary>
        /// Sends one power control command with the off parameter and a CmdDelay of 3000, targeting
        /// PowerOff. In auto sample mode the list takes the sample carrier power-off name instead
        /// of "PowerOff". CmdListWait is not set, and the method always returns 0 whatever the
        /// outcome.
        /// </summary>
        public int PowerOff()
        {
            StopAutoStandByTimer();

            CTG_CommandList cmdList = new CTG_CommandList();
            if (IsAutoSampleMode)
            {
                cmdList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_PowerOff.ToString();
            }
            else
            {
                cmdList.CmdListName = "PowerOff";
            }
            cmdList.BeginInfo = m_ResManager.GetString("STRING_PowerOffing", m_Culture);//"正在关机...";
            cmdList.EndInfo = m_ResManager.GetString("STRING_CompletedPowerOffing", m_Culture);//"关机完成!";

            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Cytometer_PowerControl);
            cmd.CmdDelay = 3000;
            cmd.ListPara.Add((int)ECytometerDevicePara.DevicePara_Off);//0：关机。
            cmdList.Add(cmd);
            cmdList.CytometerStatus = ECytometerStatus.PowerOff;
            cmdList.OperateType = EnumOperateType.PowerOff;
            m_CommandSend.SendCommand(cmdList);
            return 0;
        }

        /// <summary>
        /// Mirrors PowerOff with the on parameter and target status PowerOn. It also always returns
        /// 0 and uses the sample carrier power-on name in auto sample mode.
        /// </summary>
        public int PowerOn()
        {
            StopAutoStandByTimer();

            CTG_CommandList cmdList = new CTG_CommandList();
            if (IsAutoSampleMode)
            {
                cmdList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_PowerOn.ToString();
            }
            else
            {
                cmdList.CmdListName = "PowerOn";
            }
            cmdList.BeginInfo = m_ResManager.GetString("STRING_PowerOning", m_Culture);//"正在开机...";
            cmdList.EndInfo = m_ResManager.GetString("STRING_CompletedPowerOning", m_Culture);//"开机完成!";

            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Cytometer_PowerControl);
            cmd.CmdDelay = 3000;
            cmd.ListPara.Add((int)ECytometerDevicePara.DevicePara_On);//1：开机。
            cmdList.Add(cmd);
            cmdList.CytometerStatus = ECytometerStatus.PowerOn;
            cmdList.OperateType = EnumOperateType.PowerOn;
            m_CommandSend.SendCommand(cmdList);
            return 0;
        }

        /// <summary>
        /// Waits for the list (CmdListWait true), so CmdListSuccess is final once SendCommand
        /// returns. The method returns 0 on success and -1 otherwise. The laser current and PD gain
        /// configuration is always sent first. FAPD test mode overrides the instrument type and
        /// sampling mode and uses the soft standby operate.
        /// </summary>
        public int Initialize()
        {
            StopAutoStandByTimer();

            CTG_CommandList cmdList = new CTG_CommandList();
            cmdList.CmdListName = "Initialize";
            cmdList.BeginInfo = m_ResManager.GetString("STRING_InstrumentInitializing", m_Culture);//"仪器初始化...";
            cmdList.EndInfo = m_ResManager.GetString("STRING_CompletedInitializing", m_Culture);//"初始化完成!";
            cmdList.CmdListWait = true;

            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetLaserCurrentConfig);
            cmdList.Add(cmd);
            cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetLaserPDGainConfig);
            cmdList.Add(cmd);

            CTG_Operate operate = null;
            if (IsFAPDTestMode)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftStandBy);
            }
            else
            {
                // LX instruments use the _LX operate for each sampling mode; every other
                // instrument type uses the plain variant. If no mode matches, operate stays null
                // and only the configuration and indicator commands are sent.
                if (CytometerConfigurationType == CytometerType.FlowVision)
                {
                    if (m_UsedSamplingMode == EnumSamplingMode.Manual)
                    {
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftInitialize_LX);
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
                    {
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftInitialize_SAS_LX);
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
                    {
                        // FAS and all three universal loader modes rename the list to the sample
                        // carrier initialize name; Manual and SAS keep "Initialize".
                        cmdList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Initialize.ToString();
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftInitialize_PL_LX);
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1 ||
                             m_UsedSamplingMode == EnumSamplingMode.SipperTube_50 ||
                             m_UsedSamplingMode == EnumSamplingMode.SipperTube_15)
                    {
                        cmdList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Initialize.ToString();
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftInitialize_Automation_LX);
                    }
                }
                else
                {
                    if (m_UsedSamplingMode == EnumSamplingMode.Manual)
                    {
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftInitialize);
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
                    {
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftInitialize_SAS);
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
                    {
                        cmdList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Initialize.ToString();
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftInitialize_FAS);
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1 ||
                             m_UsedSamplingMode == EnumSamplingMode.SipperTube_50 ||
                             m_UsedSamplingMode == EnumSamplingMode.SipperTube_15)
                    {
                        cmdList.CmdListName = EnumSampleCarrierOperate.SampleCarrierOperate_Initialize.ToString();
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftInitialize_Automation);
                    }
                }
            }
            // The operate's commands are not appended directly. What is sent is the list that
            // GetLaserControlFromDongle returns for them, after GetLaserControlFromSwitchConfig
            // has worked on that same list, so the operate's commands reach the instrument only
            // through what these two helpers return.
            if (operate != null)
            {
                // 1、获取Dongle板的激光器控制命令，插入列表中；
                List<CTG_Command> cmdLaserDongle = GetLaserControlFromDongle(operate.CmdList.ListCommand);

                // 2、从Switch板配置中获取激光器控制命令，插入列表中；
                GetLaserControlFromSwitchConfig(cmdLaserDongle);

                cmdList.ListCommand.AddRange(cmdLaserDongle);
            }

            // The indicator command is added only outside auto sample mode. Initialize and
            // CollectStop pass false, CollectRun passes true.
            if (!IsAutoSampleMode)
            {
                AddIndicatorControl(cmdList, false);
            }

            cmdList.CytometerStatus = ECytometerStatus.Ready;
            cmdList.OperateType = EnumOperateType.Initialize;
            m_CommandSend.SendCommand(cmdList);

            if (cmdList.CmdListSuccess)
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// The mode-specific exit operate and the indicator command are added only when the
        /// instrument is connected and not powered off. A requested power-off command is appended
        /// after them, so the instrument shuts down last. FAPD test mode is not checked here, and
        /// the auto standby timer is not stopped. The method always returns SCMDS_CommandOK.
        /// </summary>
        public int Exit(bool poweroffWhenExit)
        {
            CTG_CommandList cmdList = new CTG_CommandList();
            cmdList.CmdListName = "Exit";
            cmdList.CmdListWait = true;
            if (this.CytometerConnect == ECytometerConnect.Connect && m_CytometerStatus != ECytometerStatus.PowerOff)
            {
                CTG_Operate operate = null;
                // The choice of exit operate mirrors Initialize: LX instruments use the _LX
                // variant for each sampling mode, and others use the plain one.
                if (CytometerConfigurationType == CytometerType.FlowVision)
                {
                    if (m_UsedSamplingMode == EnumSamplingMode.Manual)
                    {
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftExit_LX);
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
                    {
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftExit_SAS_LX);
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
                    {
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftExit_PL_LX);
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1 ||
                             m_UsedSamplingMode == EnumSamplingMode.SipperTube_50 ||
                             m_UsedSamplingMode == EnumSamplingMode.SipperTube_15)
                    {
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftExit_Automation_LX);
                    }
                }
                else
                {
                    if (m_UsedSamplingMode == EnumSamplingMode.Manual)
                    {
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftExit);
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
                    {
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftExit_SAS);
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
                    {
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftExit_FAS);
                    }
                    else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1 ||
                             m_UsedSamplingMode == EnumSamplingMode.SipperTube_50 ||
                             m_UsedSamplingMode == EnumSamplingMode.SipperTube_15)
                    {
                        operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftExit_Automation);
                    }
                }

                if (operate != null)
                {
                    cmdList.Append(operate.CmdList);
                }

                AddIndicatorControl(cmdList, false);
            }

            //退出软件之前查看是否需要进行关机操作，如果需要关机，则添加关机命令
            if (poweroffWhenExit)
            {
                CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Cytometer_PowerControl);
                cmd.ListPara.Add((int)ECytometerDevicePara.DevicePara_Off);//0：关机。
                cmdList.Add(cmd);
            }

            cmdList.OperateType = EnumOperateType.Exit;
            m_CommandSend.SendCommand(cmdList);

            // A separate Cmd_SoftExit command is sent and waited on after the list, whether or not
            // the instrument was connected.
            CTG_Command command = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SoftExit);
            command.CmdWait = true;
            m_CommandSend.SendCommand(command);

            //关闭软件之后，所有有信号的线程都会卡死
            m_CommandSend.SoftClose = true;

            return (int)ECommandReturnCode.SCMDS_CommandOK;
        }
        #endregion

        #region 采集图像

        public int CollectRun()
        {
            StopAutoStandByTimer();

            // All counters, rates and error fields are cleared before any command is sent, so
            // figures from the previous run never carry over, even if this run fails to start.
            Total = 0L;
            AbortTotal = 0L;
            LostTotal = 0L;
            AbortPackage = 0L;
            LostPackage = 0L;
            Speed = 0.0f;
            AbortScale = 0.0f;
            Error = 0;
            DeviceStatus = 0;
            CollectStatus = ECollectStatus.CollectRun;//由于触发指令需要返回的时候为CollectRun状态，所以将其设置为CollectRun状态
            //-------以上状态在受到触发指令或者后面写控制寄存器失败之后需要恢复到CollectReady状态---------
            DeviceLogic = EDeviceLogic.LogicNormal;
            PackageID = 0;

            CTG_CommandList cmdList = new CTG_CommandList();
            cmdList.CmdListName = "Run";
            cmdList.BeginInfo = string.Empty;
            cmdList.EndInfo = string.Empty;
            cmdList.CmdListWait = true;

            // The data receiver is reset and enabled before the list is sent, so it is already
            // receiving when the start command goes out at the end of the list.
            m_DataReceive.ResetEvent();
            m_DataReceive.ReceiveFlag = true;

            CTG_Operate operate = null;
            if (m_UsedSamplingMode == EnumSamplingMode.Manual)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftRun);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
            {
                // SAS picks one of four operates from the boost and mix switches. Example: boost
                // on and mix off gives Cmd_SoftRunWithoutMix_SAS; both off gives
                // Cmd_SoftRunWithoutMixBoost_SAS.
                if (!m_SAS_Switch_Boost && !m_SAS_Switch_Mix)
                {
                    operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftRunWithoutMixBoost_SAS);
                }
                else if (!m_SAS_Switch_Mix)
                {
                    operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftRunWithoutMix_SAS);
                }
                else if (!m_SAS_Switch_Boost)
                {
                    operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftRunWithoutBoost_SAS);
                }
                else
                {
                    operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftRun_SAS);
                }
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftRun_PL);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1 ||
                        m_UsedSamplingMode == EnumSamplingMode.SipperTube_50 ||
                        m_UsedSamplingMode == EnumSamplingMode.SipperTube_15)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftRun_Automation);
            }

            // Send order for a run: the high voltage, trigger logic, delay and delta
            // configuration; then the mode operate; then the indicator (outside auto sample mode);
            // then the acquisition start as the very last command.
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetHVConfig);
            cmdList.Add(cmd);
            CTG_Command command1 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetTriggerLogicConfig);
            cmdList.Add(command1);
            CTG_Command command2 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetDelayConfig);
            cmdList.Add(command2);
            CTG_Command command3 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SetDeltaConfig);
            cmdList.Add(command3);

            if (operate != null)
            {
                cmdList.Append(operate.CmdList);
            }

            if (!IsAutoSampleMode)
            {
                AddIndicatorControl(cmdList, true);
            }

            // 添加开启采集功能
            CTG_Command command = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SoftRun);
            // The start command's expected result differs by instrument: LX passes RunReTrg
            // combined with RunSucceed by bitwise OR, while other types pass RunReTrg alone.
            if (CytometerConfigurationType == CytometerType.FlowVision)
            {
                command.ListPara.Add((int)ECommunicationResult.CommuRlt_RunReTrg | (int)ECommunicationResult.CommuRlt_RunSucceed);
            }
            else
            {
                command.ListPara.Add((int)ECommunicationResult.CommuRlt_RunReTrg);
            }
            cmdList.Add(command);

            cmdList.CytometerStatus = ECytometerStatus.Collecting;
            cmdList.OperateType = EnumOperateType.Run;
            m_CommandSend.SendCommand(cmdList);

            // The list is waited on, so success, disconnect and error are known here. A disconnect
            // maps to SCMDS_NotConnected, and any other failure maps to SCMDS_CommandError.
            if (cmdList.CmdListSuccess)
            {
                return (int)ECommandReturnCode.SCMDS_CommandOK;
            }
            else if (cmdList.IsDisconnect)
            {
                return (int)ECommandReturnCode.SCMDS_NotConnected;
            }

            return (int)ECommandReturnCode.SCMDS_CommandError;
        }

        public int CollectStop()
        {
            StopAutoStandByTimer();

            // Receiving is switched off before the stop commands are sent.
            m_DataReceive.ReceiveFlag = false;


            CTG_CommandList cmdList = new CTG_CommandList();
            cmdList.CmdListName = "Stop";
            cmdList.BeginInfo = string.Empty;
            cmdList.EndInfo = string.Empty;
            cmdList.CmdListWait = true;

            // The stop command goes first, and the mode operate's commands follow it. SAS skips
            // the backflush variant only when its backflush switch is off.
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SoftStop);
            cmdList.Add(cmd);

            CTG_Operate operate = null;
            if (m_UsedSamplingMode == EnumSamplingMode.Manual)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftStop);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
            {
                if (!m_SAS_Switch_Backflush)
                {
                    operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftStopWithoutBackflush_SAS);
                }
                else
                {
                    operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftStop_SAS);
                }
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SIPPER_CARRIER_TUBES)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftStop_PL);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SipperTube_1 ||
                        m_UsedSamplingMode == EnumSamplingMode.SipperTube_50 ||
                        m_UsedSamplingMode == EnumSamplingMode.SipperTube_15)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftStop_Automation);
            }
            if (operate != null)
            {
                cmdList.Append(operate.CmdList);
            }

            if (!IsAutoSampleMode)
            {
                AddIndicatorControl(cmdList, false);
            }

            cmdList.CytometerStatus = ECytometerStatus.Ready;
            cmdList.OperateType = EnumOperateType.Stop;
            m_CommandSend.SendCommand(cmdList);

            // The flag is raised after the list is sent, whatever the result, so the next status
            // calculation runs as a first one even after a failed stop.
            m_bFirstCalc = true;

            if (cmdList.CmdListSuccess)
            {
                return (int)ECommandReturnCode.SCMDS_CommandOK;
            }
            else if (cmdList.IsDisconnect)
            {
                return (int)ECommandReturnCode.SCMDS_NotConnected;
            }

            return (int)ECommandReturnCode.SCMDS_CommandError;
        }

        /// <summary>
        /// Only Manual and SAS have a pause operate. In every other mode the list sent contains no
        /// commands, and its CmdListSuccess decides the result. Unlike the run and stop methods,
        /// pause does not stop the auto standby timer.
        /// </summary>
        public int CollectPause()
        {
            CTG_CommandList cmdList = new CTG_CommandList();
            cmdList.CmdListName = "Pause";

            CTG_Operate operate = null;
            if (m_UsedSamplingMode == EnumSamplingMode.Manual)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftPause);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftPause_SAS);
            }
            if (operate != null)
            {
                cmdList.Append(operate.CmdList);
            }

            m_CommandSend.SendCommand(cmdList);

            if (cmdList.CmdListSuccess)
            {
                return (int)ECommandReturnCode.SCMDS_CommandOK;
            }
            return (int)ECommandReturnCode.SCMDS_CommandError;
        }

        /// <summary>
        /// Mirrors CollectPause with the continue operates. Only Manual and SAS get commands, and
        /// the result comes from CmdListSuccess.
        /// </summary>
        public int CollectContinue()
        {
            CTG_CommandList cmdList = new CTG_CommandList();
            cmdList.CmdListName = "Continue";

            CTG_Operate operate = null;
            if (m_UsedSamplingMode == EnumSamplingMode.Manual)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftContinue);
            }
            else if (m_UsedSamplingMode == EnumSamplingMode.SemiAutomatic)
            {
                operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftContinue_SAS);
            }
            if (operate != null)
            {
                cmdList.Append(operate.CmdList);
            }
            m_CommandSend.SendCommand(cmdList);

            if (cmdList.CmdListSuccess)
            {
                return (int)ECommandReturnCode.SCMDS_CommandOK;
            }
            return (int)ECommandReturnCode.SCMDS_CommandError;
        }

        /// <summary>
        /// Sends the restart command and waits for it. Speed and AbortScale are cleared whatever
        /// the outcome, while the totals and package counters set by CollectRun are kept.
        /// </summary>
        public int CollectRestart()
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SoftRestart);
            cmd.CmdWait = true;
            m_CommandSend.SendCommand(cmd);

            Speed = 0.0f;
            AbortScale = 0.0f;


            if (cmd.IsSuccess())
            {
                return (int)ECommandReturnCode.SCMDS_CommandOK;
            }
            else
            {
                return (int)ECommandReturnCode.SCMDS_CommandError;
            }
        }

        /// <summary>
        /// Sends the same restart command as CollectRestart and clears the same two values. It
        /// returns SCMDS_CommandOK without reading the command's result.
        /// </summary>
        public int CollectResetPara()
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SoftRestart);
            cmd.CmdWait = true;
            m_CommandSend.SendCommand(cmd);

            Speed = 0.0f;
            AbortScale = 0.0f;

            return (int)ECommandReturnCode.SCMDS_CommandOK;
        }
        #endregion
    }
}
