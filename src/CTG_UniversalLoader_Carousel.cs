/*
 * Turns carousel positions into axis moves: X goes to a fixed home position, Y rotates the
 * carousel to a per-hole step count, the lifter raises the tube and Z lowers the probe. The
 * constructor copies the settings and works out three rotation step counts for every hole: reading
 * the hole barcode, reading the tube barcode and sensing a tube. Later moves then only index
 * m_holeSetting. The cleaning steps append stored operations fetched from m_operateManage and then
 * set a delay on one of their commands.
 */
using BelriZa.Command;
using CTG_Cytometer_RDC.HardWare;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelriZa
{
    internal class CTG_UniversalLoader_Carousel : CTG_UniversalLoader
    {
        /// <summary>
        /// Private settings object filled by Copy in the constructor; CalculateStep and every move
        /// read from it rather than from UniversalLoaderSetting.
        /// </summary>
        private CTG_UniversalLoaderCarouselSetting m_setting = new CTG_UniversalLoaderCarouselSetting();
        /// <summary>
        /// One entry per hole, indexed 0 to HoleCount - 1; an index outside that range throws when
        /// a move looks it up.
        /// </summary>
        private List<HoleSetting> m_holeSetting = new List<HoleSetting>();
        public CTG_UniversalLoader_Carousel(CTG_UniversalLoaderCarouselSetting setting)
        {
            UniversalLoaderSetting = setting;
            m_SampleCarrierSetting.SampleCarrierType = setting.SampleCarrierType;
            // Must come before Initialize, which reads HoleCount, CircleStep and the base
            // positions from m_setting.
            m_setting.Copy(setting);
            Initialize();
        }

        private void Initialize()
        {
            m_holeSetting.Clear();
            // A HoleCount of zero leaves the list empty, and every per-hole move then throws.
            for(int i = 0; i < m_setting.HoleCount; i++)
            {
                HoleSetting info = new HoleSetting();
                info.BarCodePosition_Hole = CalculateStep(m_setting.BarCodePosition_Hole, i);
                info.BarCodePosition_Tube = CalculateStep(m_setting.BarCodePosition_Tube, i);
                info.Position_TubeExist = CalculateStep(m_setting.TubeExist_Position, i);
                m_holeSetting.Add(info);
            }
        }

        private int CalculateStep(int step, int index)
        {
            // Holes are spaced CircleStep / (HoleCount + 1) steps apart, counted back from the
            // base step. With CircleStep 3600, HoleCount 11 and step 1000, index 2 gives 1000 -
            // 600 = 400. C#'s % keeps the sign of the left operand, so once the subtraction goes
            // below zero the result is negative, e.g. index 4 gives 1000 - 1200 = -200.
            return (step - (int)Math.Round((double)m_setting.CircleStep * index / (double)(m_setting.HoleCount + 1))) % m_setting.CircleStep;
        }
        protected override void AddCommandList_MoveToPosition(CTG_CommandList cmdList, int row, int column)
        {
            // Row is ignored; column is the hole index, and Y goes to that hole's tube-barcode
            // step count.
            AddCommandList_MoveXTo(cmdList, m_setting.OriginalPosition_X);
            AddCommandList_MoveYTo(cmdList, m_holeSetting[column].BarCodePosition_Tube);
        }

        protected override void AddCommandList_MoveZToSamplePosition(CTG_CommandList cmdList, bool mix)
        {
            AddCommandList_MoveZTo(cmdList, m_setting.Sampling_ProbeFallStep);
        }

        protected override void AddCommandList_MoveTubeToSamplePosition(CTG_CommandList cmdList)
        {
            AddCommandList_MoveLifterTo(cmdList, m_setting.Sampling_TubeLiftingStep);
        }

        protected override void AddCommandList_RestoreSwabForCarousel(CTG_CommandList cmdList, int mixIntensity, int mixDuration, int leftMove, int rightMove)
        {
            // Raises the tube and mixes, then moves X by rightMove, lowers the lifter and moves X
            // by leftMove, so the lifter reset falls between the two relative X moves.
            AddCommandList_MoveTubeToSamplePosition(cmdList);

            AddCommandList_Mix(cmdList, mixDuration, mixIntensity);

            AddCommandList_MoveX(cmdList, rightMove);
            AddCommandList_ResetLifter(cmdList);
            AddCommandList_MoveX(cmdList, leftMove);
        }

        protected override void AddCommandList_MoveCarouselToCalibratingPosition(CTG_CommandList cmdList, int index, int zSteps)
        {
            // Row 0 is passed only because MoveToPosition ignores the row.
            AddCommandList_MoveToPosition(cmdList, 0, index);
            AddCommandList_MoveTubeToSamplePosition(cmdList);
            AddCommandList_MoveZTo(cmdList, zSteps);
        }

        protected override void AddCommandList_MoveToTubeBarcode(CTG_CommandList cmdList, int index)
        {
            AddCommandList_MoveXTo(cmdList, m_setting.OriginalPosition_X);
            AddCommandList_MoveYTo(cmdList, m_holeSetting[index].BarCodePosition_Tube);
            AddCommandList_MoveLifterTo(cmdList, m_setting.ReadBarcode_TubeLiftingStep);
        }

        protected override void AddCommandList_MoveToHole(CTG_CommandList cmdList, int index)
        {
            AddCommandList_MoveXTo(cmdList, m_setting.OriginalPosition_X);
            AddCommandList_MoveYTo(cmdList, m_holeSetting[index].BarCodePosition_Hole);
        }

        protected override void AddCommandList_MoveToCarousel(CTG_CommandList cmdList)
        {
            AddCommandList_MoveXTo(cmdList, m_setting.OriginalPosition_X);
            AddCommandList_MoveYTo(cmdList, m_setting.BarCodePosition_Carousel);
        }

        protected override void AddCommandList_Mix(CTG_CommandList cmdList, int mixMilliSeconds, int intensity = 4)
        {
            // The start command carries the mixing time as CmdDelay and the parameters [1,
            // intensity]; each call ends by appending a second command with parameters [0, 0].
            CTG_Command cmdMix = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_TubePlate_Mix);
            cmdMix.CmdDelay = mixMilliSeconds;
            cmdMix.ListPara.Add(1);
            cmdMix.ListPara.Add(intensity);
            cmdList.Add(cmdMix);

            cmdMix = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_TubePlate_Mix);
            cmdMix.ListPara.Add(0);
            cmdMix.ListPara.Add(0);
            cmdList.Add(cmdMix);
        }

        protected override void AddCommandList_MoveToTubeExist(CTG_CommandList cmdList, int index)
        {
            AddCommandList_MoveXTo(cmdList, m_setting.OriginalPosition_X);
            AddCommandList_MoveYTo(cmdList, m_holeSetting[index].Position_TubeExist);
        }

        protected override void AddCommandList_DetectTubeExisting(CTG_CommandList cmdList, int index)
        {
            AddCommandList_MoveToTubeExist(cmdList, index);
            AddCommandList_IsTubeExist(cmdList);
        }

        protected override void AddCommandList_ResetAll(CTG_CommandList cmdList)
        {
            // Order is Z, lifter, Y, X: the probe and lifter are homed before the carousel rotates
            // or X moves.
            AddCommandList_ResetZ(cmdList);
            AddCommandList_ResetLifter(cmdList);
            AddCommandList_ResetY(cmdList);
            AddCommandList_ResetX(cmdList);
        }

        protected override void AddCommandList_Clean(CTG_CommandList cmdList, int cleanMilliSeconds)
        {
            CTG_Operate operateClean = m_operateManage.GetOperate(ECommand.Cmd_SoftClean_Automation);
            // If no stored operation exists, nothing is added and no error is raised.
            if (operateClean != null)
            {
                cmdList.Append(operateClean.CmdList);
                // Searches the whole list, including commands added before this call, and sets the
                // clean time on the first Cmd_SamplePP whose first parameter is 2; any later
                // matches keep their own delay.
                foreach (var cmd in cmdList.ListCommand)
                {
                    if (cmd.CmdType.CmdID == ECommand.Cmd_SamplePP && cmd.ListPara[0] == 2)
                    {
                        cmd.CmdDelay = cleanMilliSeconds;
                        break;
                    }
                }
            }
        }
        protected override void AddCommandList_Clean_BeforeResetLifter(CTG_CommandList cmdList)
        {
            CTG_Operate operateClean1 = m_operateManage.GetOperate(ECommand.Cmd_Automation_CleanInProcess_BeforeResetLifter);
            if (operateClean1 != null)
            {
                // Appended as stored; unlike the after-reset step, no delay is set here.
                cmdList.Append(operateClean1.CmdList);
            }
        }

        protected override void AddCommandList_Clean_AfterResetLifter(CTG_CommandList cmdList, int cleanMilliSeconds)
        {
            CTG_Operate operateClean2 = m_operateManage.GetOperate(ECommand.Cmd_Automation_CleanInProcess_AfterResetLifter);
            if (operateClean2 != null)
            {
                cmdList.Append(operateClean2.CmdList);
                // Same search as in AddCommandList_Clean: the first Cmd_SamplePP with first
                // parameter 2 anywhere in the list gets the clean time.
                foreach (var cmd in cmdList.ListCommand)
                {
                    if (cmd.CmdType.CmdID == ECommand.Cmd_SamplePP && cmd.ListPara[0] == 2)
                    {
                        cmd.CmdDelay = cleanMilliSeconds;
                        break;
                    }
                }
            }

        }
    }
}
