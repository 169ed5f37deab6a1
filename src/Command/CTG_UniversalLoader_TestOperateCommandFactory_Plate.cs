/*
 * Builds command lists for the plate loader's test operations from the base class's
 * AddCommandList_ helpers. Most builders first call Status, which refreshes the cached step
 * counters X, Y, Z and T. Status sends its query through SendCommand_Synchronous while the list is
 * being built, so the counters show the instrument before any of the new list runs.
 * CreateResetAllCommandList reads those counters to decide whether a reset is needed and then
 * zeroes them, so the cache stays true only if the caller runs the list it was given.
 */
using System;
using CTG_Cytometer_RDC.HardWare;

namespace BelriZa.Command
{
    internal class CTG_UniversalLoader_TestOperateCommandFactory_Plate : CTG_UniversalLoader_Plate
    {
        /// <summary>
        /// Sender that runs one command and returns once it completes; while it is null, Status
        /// does nothing and the cached steps keep their old values.
        /// </summary>
        public Action<CTG_Command> SendCommand_Synchronous;

        public CTG_UniversalLoader_TestOperateCommandFactory_Plate(CTG_UniversalLoaderPlateSetting setting) : base(setting)
        {
        }

        public override int Status()
        {
            if (SendCommand_Synchronous != null)
            {
                // Queries all axis step counters at once; on success the first four result values
                // are stored in order as X, Y, Z and T, and on any other result the previous
                // values stay. The method always returns 0.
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

        public void CreateSelfinspectionCommandList(CTG_CommandList cmdList)
        {
            Status();

            AddCommandList_SelfInspection(cmdList);
        }

        internal void CreateCheckAutoLoaderHubPlateCommandList(CTG_CommandList cmdList)
        {
            Status();
            // This call runs Status again itself, so the reset is added only when some axis reads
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

        internal void CreateMovetoWellCommandList(CTG_CommandList cmdList, int row, int column)
        {
            Status();
            AddCommandList_MoveToPosition(cmdList, row, column);
        }

        internal void CreateMixCommandList(CTG_CommandList cmdList, int intensity)
        {
            // Any positive intensity starts mixing at that intensity, e.g. 3 gives parameters [1,
            // 3]; zero or a negative value gives a stop command such as [0, 0] or [0, -2].
            int mixStatus = intensity > 0 ? 1 : 0;
            var cmdMix = CTG_Command_Factory.CreateCommand(ECommand.Cmd_Automation_WellPlate96_Mix);
            cmdMix.ListPara.Add(mixStatus);
            cmdMix.ListPara.Add(intensity);
            cmdList.Add(cmdMix);
        }

        internal void CreateMovetoSamplingCommandList(CTG_CommandList cmdList, int row, int column)
        {
            Status();
            AddCommandList_MoveToPosition(cmdList, row, column);
            AddCommandList_MoveZToSamplePosition(cmdList, false);
        }

        internal void CreateResetProbeCommandList(CTG_CommandList cmdList)
        {
            AddCommandList_ResetZ(cmdList);
        }

        internal void CreateResetAllCommandList(CTG_CommandList cmdList, bool check = false)
        {
            // Without check the reset is always added; with check a fresh Status decides, e.g.
            // X=0, Y=120, Z=0, T=0 adds it, while all zeros adds nothing.
            bool reset = !check;
            if(check)
            {
                Status();
                if(X != 0 || Y != 0 || Z != 0 || T != 0)
                {
                    reset = true;
                }
            }
            if(reset)
            {
                AddCommandList_ResetAll(cmdList);
            }
            // Zeroed in both cases, so later checks on this object see every axis at zero until
            // Status is called again.
            ClearAllSteps();
        }
        internal void CreateRelaxMotorCommandList(CTG_CommandList cmdList)
        {
            AddCommandList_RelaxMotor(cmdList);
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
