/*
 * Builds the carousel's test operations, one per axis or action, from the base class's
 * AddCommandList_ helpers. Most builders first call Status, which queries the instrument
 * synchronously while the list is being built and caches the step counters X, Y, Z and T. The
 * barcode-read builders put a conditional reset before the read and an unconditional reset after
 * it. CreateResetAllCommandList zeroes the cache, so later checks on the same object assume every
 * axis is at zero.
 */
using CTG_Cytometer_RDC.HardWare;
using System;

namespace BelriZa.Command
{
    internal class CTG_UniversalLoader_TestOperateCommandFactory_Carousel : CTG_UniversalLoader_Carousel
    {
        /// <summary>
        /// Sender that runs a command and returns once it completes; while it is null, Status
        /// leaves the cached steps unchanged.
        /// </summary>
        public Action<CTG_Command> SendCommand_Synchronous;

        public CTG_UniversalLoader_TestOperateCommandFactory_Carousel(CTG_UniversalLoaderCarouselSetting setting) : base(setting)
        {
        }

        public override int Status()
        {
            if (SendCommand_Synchronous != null)
            {
                // On success the first four result values become X, Y, Z and T in that order; on
                // any other result the old values stay, and the method always returns 0.
                var cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_StepAll);
                cmd.CmdWait = true;
                SendCommand_Synchronous(cmd);
                if (cmd.CmdResult == CommandResult.Cmd_Success)
                {
                    X = cmd.Result.ListResultPara[0];
                    Y = cmd.Result.ListResultPara[1];
                    Z = cmd.Result.ListResultPara[2];
                    T = cmd.Result.ListResultPara[3];
                }
            }
            return 0;
        }

        internal void CreateSelfinspectionCommandList(CTG_CommandList cmdList)
        {
            AddCommandList_SelfInspection(cmdList);
        }

        internal void CreateCheckAutoLoaderHubPlateCommandList(CTG_CommandList cmdList)
        {
            Status();
            // This call runs Status again itself; the reset goes in only if an axis reads
            // non-zero.
            CreateResetAllCommandList(cmdList, true);
            AddCommandList_ReadBayStatus(cmdList);
        }

        internal void CreateReadBayStatusCommandList(CTG_CommandList cmdList)
        {
            Status();
            AddCommandList_ReadUniversalLoaderBayStatus(cmdList);
        }

        internal void CreateReadCarouselBarcodetoCheckCarrierTypeCommandList(CTG_CommandList cmdList)
        {
            Status();
            AddCommandList_MoveToCarousel(cmdList);
            AddCommandList_ReadBarcode(cmdList, false);
        }

        internal void CreateHorizontalAxisInCommandList(CTG_CommandList cmdList)
        {
            Status();
            // When the stored setting is not a carousel setting, the list is left unchanged.
            CTG_UniversalLoaderCarouselSetting setting = UniversalLoaderSetting as CTG_UniversalLoaderCarouselSetting;
            if (setting != null)
            {
                AddCommandList_MoveXTo(cmdList, setting.OriginalPosition_X);
            }
        }

        internal void CreateHorizontalAxisResetCommandList(CTG_CommandList cmdList)
        {
            AddCommandList_ResetX(cmdList);
        }

        internal void CreateRotationAxisTestCommandList(CTG_CommandList cmdList)
        {
            Status();
            // Y is homed first only when the cached count is non-zero, so the turn test starts
            // from zero.
            if (Y != 0)
            {
                CTG_Command cmdReset = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_ResetY);
                cmdList.Add(cmdReset);
            }
            // Each MoveStatusY gets MaxExecuteMilliSeconds as its delay. They surround a forward
            // turn of CircleStep steps and a backward turn of the same size, e.g. CircleStep 3600
            // moves +3600 then -3600 and ends where it began.
            CTG_Command cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveStatusY);
            cmd.CmdDelay = UniversalLoaderSetting.MaxExecuteMilliSeconds;
            cmdList.Add(cmd);

            cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveY);
            cmd.ListPara.Add(UniversalLoaderSetting.CircleStep);
            cmdList.Add(cmd);

            cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveStatusY);
            cmd.CmdDelay = UniversalLoaderSetting.MaxExecuteMilliSeconds;
            cmdList.Add(cmd);

            cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveY);
            cmd.ListPara.Add(-UniversalLoaderSetting.CircleStep);
            cmdList.Add(cmd);

            cmd = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_MoveStatusY);
            cmd.CmdDelay = UniversalLoaderSetting.MaxExecuteMilliSeconds;
            cmdList.Add(cmd);
        }

        internal void CreateRotationAxisResetCommandList(CTG_CommandList cmdList)
        {
            AddCommandList_ResetY(cmdList);
        }

        internal void CreateMovetoPositionCommandList(CTG_CommandList cmdList, int tubePosition)
        {
            Status();
            // tubePosition is the hole index from 0 to HoleCount - 1; the carousel ignores the
            // row.
            AddCommandList_MoveToPosition(cmdList, 0, tubePosition);
        }

        internal void CreateLiftingShaftResetCommandList(CTG_CommandList cmdList)
        {
            AddCommandList_ResetLifter(cmdList);
        }

        internal void CreateLiftingShaftMovetoBarcodeCommandList(CTG_CommandList cmdList, int tubePosition)
        {
            Status();
            AddCommandList_MoveToTubeBarcode(cmdList, tubePosition);
        }

        internal void CreateLiftingShaftMovetoSamplingCommandList(CTG_CommandList cmdList, int tubePosition)
        {
            Status();
            AddCommandList_MoveToPosition(cmdList, 0, tubePosition);
            AddCommandList_MoveTubeToSamplePosition(cmdList);
        }
        internal void CreateProbeMovetoSamplingCommandList(CTG_CommandList cmdList)
        {
            Status();
            AddCommandList_MoveZToSamplePosition(cmdList, false);
        }

        internal void CreateProbeResetCommandList(CTG_CommandList cmdList)
        {
            AddCommandList_ResetZ(cmdList);
        }

        internal void CreateReadCarouselBarcodeCommandList(CTG_CommandList cmdList)
        {
            // Resets only if an axis is away from zero, moves to the carousel barcode and reads
            // it; the tube read below passes true where this one passes false.
            CreateResetAllCommandList(cmdList, true);
            AddCommandList_MoveToCarousel(cmdList);
            AddCommandList_ReadBarcode(cmdList, false);
            // No check here, so a full reset is always appended and the cache is zeroed again.
            CreateResetAllCommandList(cmdList);
        }

        internal void CreateReadTubeBarcodeCommandList(CTG_CommandList cmdList, int tubePosition)
        {
            CreateResetAllCommandList(cmdList, true);
            AddCommandList_MoveToTubeBarcode(cmdList, tubePosition);
            AddCommandList_ReadBarcode(cmdList, true);
            CreateResetAllCommandList(cmdList);
        }

        internal void CreateResetAllCommandList(CTG_CommandList cmdList, bool check = false)
        {
            bool reset = !check;
            if (check)
            {
                Status();
                if (X != 0 || Y != 0 || Z != 0 || T != 0)
                {
                    reset = true;
                }
            }
            if (reset)
            {
                AddCommandList_ResetAll(cmdList);
            }
            ClearAllSteps();
        }

        private void ClearAllSteps()
        {
            X = 0;
            Y = 0;
            Z = 0;
            T = 0;
        }
    }
}
