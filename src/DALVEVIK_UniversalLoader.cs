/*
 * Drives a loader with linear X and Z axes, a rotary Y axis and a lifter (T) by appending device
 * commands to command lists, while the status and sensor queries send their own commands and wait
 * for the reply. Every motion helper appends a non-waiting motion command and then the matching
 * status command, which carries MaxExecuteMilliSeconds as its CmdDelay. The cached X, Y, Z and T
 * are refreshed by Status(), and the absolute "To" helpers subtract the cached value from the
 * target. Call Status() before building a list, because moves queued in a list do not update the
 * cache.
 */
using System;
using CTG_Cytometer_RDC.HardWare;

using BelriZa.Command;

namespace BelriZa
{
    internal class CTG_UniversalLoader : CTG_SampleCarrier
    {
        #region Properties
        // 当前三轴坐标信息
        public int X { get; protected set; }
        public int Y { get; protected set; }
        public int Z { get; protected set; }
        // 当前活塞杆坐标信息
        public int T { get; protected set; }

        /// <summary>
        /// Supplies MaxExecuteMilliSeconds to every status command, CircleStep to the rotary Y
        /// arithmetic and the bay-reading position, so it must be assigned before any
        /// AddCommandList_ method runs.
        /// </summary>
        public CTG_UniversalLoaderSetting UniversalLoaderSetting { get; set; }

        /// <summary>
        /// Source of the preset multi-command operations (boost, waste pump, clean), which are
        /// appended whole instead of being built here.
        /// </summary>
        protected IOperateManage m_operateManage = BelriZa.Command.CTG_Command_Factory.OperateManage;

        #endregion

        /// <summary>
        /// Sends a waiting StepAll query and copies result parameters 0 to 3 into X, Y, Z and T; it
        /// returns 0 whether or not the query succeeded, so a failed refresh cannot be seen from
        /// the return value.
        /// </summary>
        public override int Status()
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_StepAll);
            cmd.CmdWait = true;
            CommandSend.SendCommand(cmd);

            if (CommandResult.Cmd_Success == cmd.CmdResult)
            {
                X = cmd.Result.ListResultPara[0];
                Y = cmd.Result.ListResultPara[1];
                Z = cmd.Result.ListResultPara[2];
                T = cmd.Result.ListResultPara[3];
            }

            return 0;
        }

        public override EnumGateStatus GateStatus
        {
            get
            {
                CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_CapStatus);
                cmd.CmdWait = true;
                CommandSend.SendCommand(cmd);

                if (CommandResult.Cmd_Success == cmd.CmdResult)
                {
                    // A value of 0 in parameter 0 maps to LOAD and anything else to EJECT; a
                    // failed query also falls through to LOAD.
                    if (cmd.Result.ListResultPara[0] == 0)
                    {
                        return EnumGateStatus.LOAD;
                    }
                    else
                    {
                        return EnumGateStatus.EJECT;
                    }
                }

                return EnumGateStatus.LOAD;
            }
        }

        public override bool IsTubeSeizedUp
        {
            get
            {
                // If the sensor reads covered, the lifter is reset with a waiting list and the
                // sensor is read again, so a tube only counts as seized if it stays covered after
                // the reset.
                bool isOcuppied = IsPhotoCoverd();
                if (true == isOcuppied)
                {
                    CTG_CommandList cmdList = new CTG_CommandList();
                    AddCommandList_ResetLifter(cmdList);
                    cmdList.CmdListWait = true;
                    CommandSend.SendCommand(cmdList);

                    return IsPhotoCoverd();
                }
                return isOcuppied;
            }
        }

        /// <summary>
        /// Calls Status() first so that T is current. The sensor counts as covered only when the
        /// query succeeds, result parameter 5 is nonzero and the lifter sits at T == 0.
        /// </summary>
        private bool IsPhotoCoverd()
        {
            //step all
            Status();

            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_PhotoStatus);
            cmd.CmdWait = true;
            CommandSend.SendCommand(cmd);

            if (CommandResult.Cmd_Success == cmd.CmdResult && cmd.Result.ListResultPara[5] != 0 &&
                this.T == 0)
            {
                return true;
            }

            return false;
        }

        public override void LoaderVersion()
        {
            // Sent without waiting, and the reply is not read here.
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_Version);
            CommandSend.SendCommand(cmd);
        }

        protected override void AddCommandList_MoveX(CTG_CommandList cmdList, int step)
        {
            // A zero step adds nothing, so a list can end up with no X commands at all. The motion
            // command does not wait; the MoveStatusX command queued after it carries the
            // MaxExecuteMilliSeconds delay.
            if (step == 0)
            {
                return;
            }

            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveX);
            cmd.CmdWait = false;
            cmd.ListPara.Add(step);

            cmdList.Add(cmd);

            CTG_Command cmd1 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveStatusX);
            cmd1.CmdDelay = UniversalLoaderSetting.MaxExecuteMilliSeconds;
            cmdList.Add(cmd1);
        }

        protected override void AddCommandList_MoveY(CTG_CommandList cmdList, int step)
        {
            // Same pattern as the X move; when this is reached through AddCommandList_MoveYTo,
            // step is already the wrapped rotary offset.
            if (step == 0)
            {
                return;
            }

            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveY);
            cmd.CmdWait = false;
            cmd.ListPara.Add(step);

            cmdList.Add(cmd);

            CTG_Command cmd1 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveStatusY);
            cmd1.CmdDelay = UniversalLoaderSetting.MaxExecuteMilliSeconds;
            cmdList.Add(cmd1);
        }

        protected override void AddCommandList_MoveZ(CTG_CommandList cmdList, int step)
        {
            if (step == 0)
            {
                return;
            }

            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveZ);
            cmd.CmdWait = false;
            cmd.ListPara.Add(step);

            cmdList.Add(cmd);

            CTG_Command cmd1 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveStatusZ);
            cmd1.CmdDelay = UniversalLoaderSetting.MaxExecuteMilliSeconds;
            cmdList.Add(cmd1);
        }

        protected override void AddCommandList_MoveXTo(CTG_CommandList cmdList, int step)
        {
            // Absolute move as target minus cached X. For example, X = 500 and step = 1200 queue
            // +700, and a second MoveXTo in the same list is still computed from 500.
            AddCommandList_MoveX(cmdList, step - X);
        }

        protected override void AddCommandList_MoveYTo(CTG_CommandList cmdList, int step)
        {
            // The rotary axis goes through CalcMoveStepY so the move takes the shorter way round
            // within one CircleStep.
            AddCommandList_MoveY(cmdList, CalcMoveStepY(step));
        }

        protected override void AddCommandList_MoveZTo(CTG_CommandList cmdList, int step)
        {
            AddCommandList_MoveZ(cmdList, step - Z);
        }

        protected override void AddCommandList_ResetLifter(CTG_CommandList cmdList)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_ResetE);
            cmd.CmdWait = false;
            cmdList.Add(cmd);

            CTG_Command cmd1 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveStatusE);
            cmd1.CmdDelay = UniversalLoaderSetting.MaxExecuteMilliSeconds;
            cmdList.Add(cmd1);
        }

        protected override void AddCommandList_ReadSwabPhotoStatus(CTG_CommandList cmdList)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_PhotoStatus);
            cmd.CmdWait = false;
            cmdList.Add(cmd);
        }

        protected override void AddCommandList_ResetX(CTG_CommandList cmdList)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_ResetX);
            cmd.CmdWait = false;
            cmdList.Add(cmd);

            CTG_Command cmd1 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveStatusX);
            cmd1.CmdDelay = UniversalLoaderSetting.MaxExecuteMilliSeconds;
            cmdList.Add(cmd1);
        }

        protected override void AddCommandList_ResetY(CTG_CommandList cmdList)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_ResetY);
            cmd.CmdWait = false;
            cmdList.Add(cmd);

            CTG_Command cmd1 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveStatusY);
            cmd1.CmdDelay = UniversalLoaderSetting.MaxExecuteMilliSeconds;
            cmdList.Add(cmd1);
        }

        protected override void AddCommandList_ResetZ(CTG_CommandList cmdList)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_ResetZ);
            cmd.CmdWait = false;
            cmdList.Add(cmd);

            CTG_Command cmd1 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveStatusZ);
            cmd1.CmdDelay = UniversalLoaderSetting.MaxExecuteMilliSeconds;
            cmdList.Add(cmd1);
        }

        protected override void AddCommandList_MoveLifter(CTG_CommandList cmdList, int step)
        {
            // Unlike the axis moves, a zero step is not skipped, so MoveLifterTo at the current T
            // still queues a command pair.
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveE);
            cmd.CmdWait = false;
            cmd.ListPara.Add(step);

            cmdList.Add(cmd);

            CTG_Command cmd1 = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveStatusE);
            cmd1.CmdDelay = UniversalLoaderSetting.MaxExecuteMilliSeconds;
            cmdList.Add(cmd1);
        }

        protected override void AddCommandList_MoveLifterTo(CTG_CommandList cmdList, int step)
        {
            AddCommandList_MoveLifter(cmdList, step - T);
        }

        protected override void AddCommandList_ReadBarcode(CTG_CommandList cmdList, bool round)
        {
            CTG_Command cmd = null;

            // The barcode command is always queued, and the two bracketing commands are added only
            // when round is true, so the closing one never appears without the opening one.
            if (round)
            {
                // open round moving
                cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_TubePlate_Mix);
                cmd.ListPara.Add(1);
                cmd.ListPara.Add(1);
                cmdList.Add(cmd);

            }
            cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_Barcode);
            cmdList.Add(cmd);

            if (round)
            {
                // close round moving
                cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_TubePlate_Mix);
                cmd.ListPara.Add(0);
                cmd.ListPara.Add(0);
                cmdList.Add(cmd);
            }
        }

        protected override void AddCommandList_IsTubeExist(CTG_CommandList cmdList)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_TubeStatus);
            cmdList.Add(cmd);
        }

        protected override void AddCommandList_GetAutoLoaderAxisStatus(CTG_CommandList cmdList)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_StepAll);
            cmdList.Add(cmd);
        }

        protected override void AddCommandList_SelfInspection(CTG_CommandList cmdList)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_Check);
            cmdList.Add(cmd);
        }

        protected override void AddCommandList_SetUserMode(CTG_CommandList cmdList, int mode)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_SetUserMode);
            cmd.ListPara.Add(mode);
            cmdList.Add(cmd);
        }

        protected override void AddCommandList_Boost(CTG_CommandList cmdList)
        {
            // Appends the preset's commands only if the operation is registered; otherwise the
            // list is left unchanged.
            CTG_Operate boost = m_operateManage.GetOperate(ECommand.Cmd_SoftBoost_Automation);
            if (null != boost)
            {
                cmdList.Append(boost.CmdList);
            }
        }

        protected override void AddCommandList_OperateWastePump(CTG_CommandList cmdList, bool isTurnOn)
        {
            CTG_Operate wastePumpOperate = null;
            // Picks the on or off preset from isTurnOn; as with boost, nothing is added when that
            // preset is missing.
            if (true == isTurnOn)
            {
                wastePumpOperate = m_operateManage.GetOperate(ECommand.Cmd_Automation_TurnOnWastePump);
            }
            else
            {
                wastePumpOperate = m_operateManage.GetOperate(ECommand.Cmd_Automation_TurnOffWastePump);
            }

            if (null != wastePumpOperate)
            {
                cmdList.Append(wastePumpOperate.CmdList);
            }
        }

        protected override void AddCommandList_ReadBayStatus(CTG_CommandList cmdList)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_Bay);
            cmdList.Add(cmd);
        }

        protected override void AddCommandList_MoveToReadBayStatusPosition(CTG_CommandList cmdList)
        {
            // Queries the loader synchronously while the list is still being built, so the X and Y
            // offsets below use the current position; moves queued earlier in the same list are
            // not taken into account.
            Status();

            AddCommandList_MoveXTo(cmdList, UniversalLoaderSetting.MoveToBayStatus_X);
            AddCommandList_MoveYTo(cmdList, UniversalLoaderSetting.MoveToBayStatus_Position);
        }

        protected override void AddCommandList_ReadUniversalLoaderBayStatus(CTG_CommandList cmdList)
        {
            // The bay query is queued after the moves, so it runs at the reading position.
            AddCommandList_MoveToReadBayStatusPosition(cmdList);
            AddCommandList_ReadBayStatus(cmdList);
        }

        protected override void AddCommandList_RelaxMotor(CTG_CommandList cmdList)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_RelaxMotor);
            cmdList.Add(cmd);
        }

        private int CalcMoveStepY(int targetStep)
        {
            // Converts an absolute rotary target into a relative step. The raw difference is
            // reduced modulo CircleStep, and C# % keeps the difference's sign. If it exceeds half
            // a turn, the opposite direction is used; if the resulting position would pass ±9999,
            // the direction is flipped back. With CircleStep 3200, Y 100 and target 3000: 2900 >
            // 1600 becomes −300, giving position −200, so −300 is returned. With Y 9900 and a +200
            // step, 10100 exceeds 9999, so −3000 is used instead.
            int resStep = (targetStep - Y) % UniversalLoaderSetting.CircleStep;
            if(Math.Abs(resStep) > (UniversalLoaderSetting.CircleStep / 2))
            {
                resStep = RevertStep(resStep);
            }

            int target = resStep + Y;          
            if(Math.Abs(target) > 9999)
            {
                resStep = RevertStep(resStep);
            }

            return resStep;
        }

        private int RevertStep(int step)
        {
            // Returns the same end angle reached the other way round; a zero step takes the else
            // branch and becomes +CircleStep.
            if(step > 0)
            {
                step -= UniversalLoaderSetting.CircleStep;
            }
            else
            {
                step += UniversalLoaderSetting.CircleStep;
            }

            return step;
        }
    }
}
