/*
 * Models a well plate or tube rack on the automatic loader. At construction it copies the carrier
 * setting and interpolates an X/Y location and a sampling Z for every well from the four
 * calibrated corner wells. Status is the only method here that sends a command; it waits for the
 * reply and caches Y, X and Z. The AddCommandList_* methods only append commands to the list they
 * are given, and their relative steps are computed from that cache, so Status has to run before a
 * sequence is built. MoveToPosition records the current well, and Mix and the Z-positioning
 * methods then read it.
 */
using System.Linq;
using BelriZa.Command;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using System.Drawing;

namespace BelriZa
{
    class HoleSetting
    {
        public int BarCodePosition_Hole;
        public int BarCodePosition_Tube;

        public int Position_TubeExist;
    }

    class CTG_WellPlate : CTG_SampleCarrier
    {
        /// <summary>
        /// Indexed [row, column] and sized Row by Col in InitWellSetting; each entry holds one
        /// well's interpolated Location and SamplingPosition_Z.
        /// </summary>
        CTG_Cytometer_RDC.HardWare.CTG_WellSetting[,] m_WellSettingArray;

        /// <summary>
        /// Taken from the command factory when the plate is constructed; it supplies the stored
        /// clean and boost sequences.
        /// </summary>
        IOperateManage m_OperateManage = CTG_Command_Factory.OperateManage;

        /// <summary>
        /// Last axis positions read by Status; no append method updates them, so while appended
        /// commands run they no longer match the hardware until Status is called again.
        /// </summary>
        public int X { get; private set; }
        public int Y { get; private set; }
        public int Z { get; private set; }

        /// <summary>
        /// The 8 by 12 defaults are replaced in InitWellSetting according to the carrier type.
        /// </summary>
        int Row = 8;
        int Col = 12;

        /// <summary>
        /// Y value that marks the carrier as ejected; GateStatus and AddCommandList_Eject compare
        /// the cached Y against it.
        /// </summary>
        private const int EJECT_POSITION_Y = -20000;

        /// <summary>
        /// X holds the row and Y holds the column, not coordinates; it stays at (0, 0) until
        /// MoveToPosition is called.
        /// </summary>
        private Point m_CurrentWell = new Point();

        /// <summary>
        /// When true, MoveToPosition moves by relative X and Y steps taken from the well table;
        /// when false, it sends the row and column to the loader in one sampling command.
        /// </summary>
        private bool m_UseStep = true;//多组测试采用步进方式 不能横跨多井

        public CTG_WellPlate(CTG_SampleCarrierSetting sampleCarrierSetting)
        {
            // The setting is copied into the inherited m_SampleCarrierSetting first, because the
            // mix and sampling offsets are read from that copy later; the well table is built from
            // the argument.
            m_SampleCarrierSetting.Copy(sampleCarrierSetting);
            InitWellSetting(sampleCarrierSetting);
        }
        /// <summary>
        /// 384-well plates get 16 by 24 wells, the carousel 1 by 32, and every other type, tubes
        /// included, 8 by 12. Example: with TopLeft at X 1000 and TopRight at X 10900 over 12
        /// columns, columns are 9900 / 11 = 900 apart, so column 3 lies at X 3700.
        /// </summary>
        void InitWellSetting(CTG_SampleCarrierSetting sampleCarrierSetting)
        {
            if (sampleCarrierSetting.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_384_WELL_PLATE)
            {
                Row = 16;
                Col = 24;
            }
            else if (sampleCarrierSetting.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_UNIVERSALLOADERCAROUSEL)
            {
                Row = 1;
                Col = 32;
            }
            else
            {
                Row = 8;
                Col = 12;
            }

            m_WellSettingArray = new CTG_WellSetting[Row, Col];

            Point[,] PointXY_Present = Math_Formula.DivQuadrilateral(sampleCarrierSetting.TopLeft.Location,
                                    sampleCarrierSetting.TopRight.Location,
                                    sampleCarrierSetting.BottomLeft.Location,
                                    sampleCarrierSetting.BottomRight.Location,
                                    Row, Col);

            int[,] PointZ_Present = Math_Formula.DivFourLine(sampleCarrierSetting.TopLeft.SamplingPosition_Z,
                                         sampleCarrierSetting.TopRight.SamplingPosition_Z,
                                         sampleCarrierSetting.BottomLeft.SamplingPosition_Z,
                                         sampleCarrierSetting.BottomRight.SamplingPosition_Z,
                                         Row, Col);
            // Each well gets its own new setting object; only Location and SamplingPosition_Z are
            // filled, and the other fields keep their defaults.
            for (int i = 0; i < Row; i++)
            {
                for (int j = 0; j < Col; j++)
                {
                    m_WellSettingArray[i, j] = new CTG_WellSetting();
                    m_WellSettingArray[i, j].Location = PointXY_Present[i, j];
                    m_WellSettingArray[i, j].SamplingPosition_Z = PointZ_Present[i, j];
                }
            }
        }
        public override EnumGateStatus GateStatus
        {
            // Each read sends a waiting Status command first. Only a Y exactly equal to
            // EJECT_POSITION_Y reports EJECT; any other value, including an old Y left in place by
            // a failed poll, reports LOAD.
            get
            {
                Status();
                if (Y == EJECT_POSITION_Y)
                {
                    return EnumGateStatus.EJECT;
                }
                else
                {
                    return EnumGateStatus.LOAD;
                }
            }
        }

        public override int Status()
        {
            // CmdWait is true so the reply is available when SendCommand returns. On success,
            // result parameters 1, 2 and 3 map to Y, X and Z; on failure the previous values are
            // kept, and 0 is returned in either case.
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_Status);
            cmd.CmdWait = true;
            CommandSend.SendCommand(cmd);
            if (cmd.CmdResult == CommandResult.Cmd_Success)
            {
                Y = cmd.Result.ListResultPara[1];
                X = cmd.Result.ListResultPara[2];
                Z = cmd.Result.ListResultPara[3];
            }
            return 0;
        }

        protected override void AddCommandList_MoveX(CTG_CommandList cmdList, int step)
        {
            // A zero step appends nothing. Otherwise the move is added as non-waiting and followed
            // by a status-execution command whose delay is m_MaxExecuteMilliSeconds; the Y, Z,
            // reset and in/out methods below use the same pair.
            if (step == 0)
                return;
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_MoveX);
            cmd.CmdWait = false;
            cmd.ListPara.Add(step);
            cmdList.Add(cmd);

            CTG_Command cmdStatus = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_Status_Exec);
            cmdStatus.CmdDelay = m_MaxExecuteMilliSeconds;
            cmdList.Add(cmdStatus);
        }

        protected override void AddCommandList_MoveY(CTG_CommandList cmdList, int step)
        {
            if (step == 0)
                return;
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_MoveY);
            cmd.CmdWait = false;
            cmd.ListPara.Add(step);
            cmdList.Add(cmd);

            CTG_Command cmdStatus = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_Status_Exec);
            cmdStatus.CmdDelay = m_MaxExecuteMilliSeconds;
            cmdList.Add(cmdStatus);
        }
        protected override void AddCommandList_MoveZ(CTG_CommandList cmdList, int step)
        {
            if (step == 0)
                return;
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_MoveZ);
            cmd.CmdWait = false;
            cmd.ListPara.Add(step);
            cmdList.Add(cmd);

            CTG_Command cmdStatus = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_Status_Exec);
            cmdStatus.CmdDelay = m_MaxExecuteMilliSeconds;
            cmdList.Add(cmdStatus);
        }
        protected override void AddCommandList_MoveXTo(CTG_CommandList cmdList, int step)
        {            
            // Turns an absolute target into a step from the cached X: with X at 1200, a target of
            // 2000 gives a step of 800, and a target equal to X appends nothing.
            AddCommandList_MoveX(cmdList, step - X);           
        }
        protected override void AddCommandList_MoveYTo(CTG_CommandList cmdList, int step)
        {            
            AddCommandList_MoveY(cmdList, step - Y);
        }
        protected override void AddCommandList_MoveZTo(CTG_CommandList cmdList, int step)
        {
            
            AddCommandList_MoveZ(cmdList, step - Z);
        }
        protected override void AddCommandList_MoveTo(CTG_CommandList cmdList, int x, int y, int z)
        {
            // When X and Y already match the cache, only Z is adjusted. Otherwise Z is reset
            // before any X or Y travel, and z is then passed as a relative step from the reset
            // position, not from the cached Z.
            if ((x == X) && (y == Y))
            {
                AddCommandList_MoveZTo(cmdList, z);
            }
            else
            {
                AddCommandList_ResetZ(cmdList);
                AddCommandList_MoveXTo(cmdList, x);
                AddCommandList_MoveYTo(cmdList, y);
                AddCommandList_MoveZ(cmdList, z);
            }
        }
        protected override void AddCommandList_MoveToPosition(CTG_CommandList cmdList, int row, int column)
        {
            // Stored before moving so that Mix and the Z-positioning methods index the same well;
            // a row or column outside the grid throws from the array access.
            m_CurrentWell.X = row;
            m_CurrentWell.Y = column;
            if (m_UseStep)
            {
                CTG_WellSetting wellSetting = m_WellSettingArray[row, column];
                // Both steps are taken from the same cached position, because moving X does not
                // refresh Y.
                AddCommandList_MoveX(cmdList, wellSetting.X - X);
                AddCommandList_MoveY(cmdList, wellSetting.Y - Y);
            }
            else
            {
                //WellPlat X Y 交叉
                CTG_Command cmdMove = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_Sampling);
                // The loader receives the column first and the row second, the reverse of this
                // method's argument order.
                cmdMove.CmdWait = false;
                cmdMove.ListPara.Add(column);//x
                cmdMove.ListPara.Add(row);//y
                cmdList.Add(cmdMove);

                CTG_Command cmdStatus = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_Status_Exec);
                cmdStatus.CmdDelay = m_MaxExecuteMilliSeconds;
                cmdList.Add(cmdStatus);
            }
        }
        protected override void AddCommandList_ResetAll(CTG_CommandList cmdList)
        {
            // The cached X, Y and Z are not cleared here, so a Status call is needed before
            // relative moves are built after a reset.
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_ResetAll);
            cmd.CmdWait = false;
            cmdList.Add(cmd);

            CTG_Command cmdStatus = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_Status_Exec);
            cmdStatus.CmdDelay = m_MaxExecuteMilliSeconds;
            cmdList.Add(cmdStatus);
        }
        protected override void AddCommandList_ResetX(CTG_CommandList cmdList)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_ResetX);
            cmd.CmdWait = false;
            cmdList.Add(cmd);
            CTG_Command cmdStatus = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_Status_Exec);
            cmdStatus.CmdDelay = m_MaxExecuteMilliSeconds;
            cmdList.Add(cmdStatus);
        }
        protected override void AddCommandList_ResetY(CTG_CommandList cmdList)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_ResetY);
            cmd.CmdWait = false;
            cmdList.Add(cmd);
            CTG_Command cmdStatus = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_Status_Exec);
            cmdStatus.CmdDelay = m_MaxExecuteMilliSeconds;
            cmdList.Add(cmdStatus);
        }
        protected override void AddCommandList_ResetZ(CTG_CommandList cmdList)
        {
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_ResetZ);
            cmd.CmdWait = false;
            cmdList.Add(cmd);
            CTG_Command cmdStatus = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_Status_Exec);
            cmdStatus.CmdDelay = m_MaxExecuteMilliSeconds;
            cmdList.Add(cmdStatus);
        }
        protected override void AddCommandList_Eject(CTG_CommandList cmdList)
        {
            // Nothing is appended when the cached Y already shows the eject position. Z is reset
            // first only when the cached Z is not zero, and InAndOut with parameter 1 ejects.
            if (Y == EJECT_POSITION_Y)
                return;
                      

            if(Z != 0)
            {
                AddCommandList_ResetZ(cmdList);
            }

            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_InAndOut);
            cmd.CmdWait = false;
            cmd.ListPara.Add(1);      
            cmdList.Add(cmd);

            CTG_Command cmdStatus = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_Status_Exec);
            cmdStatus.CmdDelay = m_MaxExecuteMilliSeconds;
            cmdList.Add(cmdStatus);

            
        }
        protected override void AddCommandList_Load(CTG_CommandList cmdList)
        {
            // There is no check for an already loaded carrier, so the load is always appended;
            // InAndOut with parameter 0 loads.
            if (Z != 0)
            {
                AddCommandList_ResetZ(cmdList);
            }

            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_InAndOut);
            cmd.CmdWait = false;
            cmd.ListPara.Add(0);   
            cmdList.Add(cmd);

            CTG_Command cmdStatus = CTG_Command_Factory.CreateCommand(ECommand.Cmd_FullAuto_Status_Exec);
            cmdStatus.CmdDelay = m_MaxExecuteMilliSeconds;
            cmdList.Add(cmdStatus);
        }
        protected override void AddCommandList_Mix(CTG_CommandList cmdList, int mixMilliSeconds, int intensity=4)
        {
            // Moves to the current well's sampling Z and then back by MixingPosition_Offset.
            // Example: sampling Z 5000, cached Z 0 and offset 800 give steps of 5000 and -800,
            // ending at 4200.
            int step = m_WellSettingArray[m_CurrentWell.X, m_CurrentWell.Y].SamplingPosition_Z - Z;
            AddCommandList_MoveZ(cmdList, step);
            AddCommandList_MoveZ(cmdList, -m_SampleCarrierSetting.MixingPosition_Offset);

            CTG_Command cmdVM = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SheathVM);//加入Mix命令
            // The delay holds the running mix for mixMilliSeconds before the stop command that
            // follows.
            cmdVM.CmdDelay = mixMilliSeconds;
            cmdVM.ListPara.Add(1);
            cmdList.Add(cmdVM);

            CTG_Command cmdStopVM = CTG_Command_Factory.CreateCommand(ECommand.Cmd_SheathVM);//加入停止Mix
            cmdStopVM.ListPara.Add(0);
            cmdList.Add(cmdStopVM);
        }
        protected override void AddCommandList_Clean(CTG_CommandList cmdList, int cleanMilliSeconds)
        {
            // When no stored soft-clean operation exists, nothing is appended.
            CTG_Operate operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftClean_FAS);
            if (operate != null)
            {
                cmdList.Append(operate.CmdList);
                // The search covers the whole list, including commands that were in it before the
                // append, and only the first Cmd_SamplePP whose first parameter is 2 gets
                // cleanMilliSeconds.
                foreach (CTG_Command cmd in cmdList.ListCommand)
                {
                    if ((cmd.CmdType.CmdID == ECommand.Cmd_SamplePP) && (cmd.ListPara[0] == 2))
                    {
                        cmd.CmdDelay = cleanMilliSeconds;
                        break;
                    }
                }
            }
        }
        protected override void AddCommandList_Boost(CTG_CommandList cmdList)
        {
            // The stored soft-boost sequence is appended as it is; if none exists, nothing is
            // added.
            CTG_Operate operate = m_OperateManage.GetOperate(ECommand.Cmd_SoftBoost_FAS);
            if (operate != null)
            {
                cmdList.Append(operate.CmdList);
            }
        }
                
        protected override void  AddCommandList_MoveZToSamplePosition(CTG_CommandList cmdList, bool mix)
        {
            int step = 0;
            // With mix, Z is taken to be at the mix height that Mix leaves, sampling Z minus the
            // offset. Example: sampling Z 5000, offset 800 and shift 100 give a step of 700, from
            // 4200 to 4900.
            if (mix)
            {
                step = m_SampleCarrierSetting.MixingPosition_Offset - m_SampleCarrierSetting.SamplingPositionShift;
                AddCommandList_MoveZ(cmdList, step);
            }
            else
            {
                // Without mix, Z moves from the cached Z to the well's sampling Z and then back by
                // the shift; with the same numbers it ends at 4900, as the mix branch does.
                step = m_WellSettingArray[m_CurrentWell.X, m_CurrentWell.Y].SamplingPosition_Z - Z;
                AddCommandList_MoveZ(cmdList, step); 
                AddCommandList_MoveZ(cmdList, -m_SampleCarrierSetting.SamplingPositionShift);
            }
        }
        protected override void AddCommandList_MoveZToMixPosition(CTG_CommandList cmdList)
        {
            // The target is the well's sampling Z minus MixingPosition_Offset, reached in one step
            // from the cached Z: 5000 - 800 = 4200, so from Z 0 the step is 4200.
            int step = m_WellSettingArray[m_CurrentWell.X, m_CurrentWell.Y].SamplingPosition_Z - m_SampleCarrierSetting.MixingPosition_Offset;
            int moveStep = step - Z;

            AddCommandList_MoveZ(cmdList, moveStep);
        }
    }

}
