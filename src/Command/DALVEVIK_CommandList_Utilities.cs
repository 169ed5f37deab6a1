/*
 * Finds pump wash steps (Cmd_WashPP) inside stored command sequences, telling forward from reverse
 * by the first parameter. Two methods take three wash steps from the fluidic self-check sequence,
 * choosing its laser variant when the laser deployment type is LDT_Dual. Another takes prime's
 * forward and reverse steps plus deep clean's forward step. The last three methods pair prime's
 * wash steps with the self-check's last ones and copy their delays across. Found commands are the
 * list's own objects, so changing them changes the stored sequence.
 */
using System;
using System.Collections.Generic;

namespace BelriZa.Command
{
    /// <summary>
    /// Phase命令序列工具类
    /// </summary>
    public class CTG_CommandList_Utilities
    {
        /// <summary>
        /// 从流路模块自检操作中获取对于Prime和DeepClean命令（WashPP 3组参数）
        /// </summary>
        /// <param name="operMng">操作管理者</param>
        /// <param name="cmdT1">在DeepClean界面使用的Margin命令（WashPP 3组）</param>
        /// <param name="cmdT2">在DeepClean界面使用的Whole命令（WashPP 3组）</param>
        /// <param name="cmdT3">在Prime界面使用的命令（WashPP 3组）</param>
        /// <returns>True获取成功，False获取失败</returns>
        public static bool GetWashPPCmdsFromFluidicModuleSelfChecking(IOperateManage operMng, out CTG_Command cmdT1, out CTG_Command cmdT2, out CTG_Command cmdT3)
        {
            ECommand cmdFluidicSelfChecking = ECommand.Cmd_FluidicModuleSelfChecking;
            // LDT_Dual hardware keeps its self-check steps under the _LX operation; every other
            // type uses the standard one.
            if (CTG_CytometerInfo_Adaptor.Current_CytometerInfo_Adaptor.HardWareSetup.ControlBoard.LaserDeploymentType == CTG_Cytometer_RDC.EnumLaser_DeploymentType.LDT_Dual)
            {
                cmdFluidicSelfChecking = ECommand.Cmd_FluidicModuleSelfChecking_LX;
            }
            CTG_Operate operFluidicSelfChecking = operMng.GetOperate(cmdFluidicSelfChecking);
            // Hands the chosen operation's command list to the overload below, which does the
            // searching.
            return GetWashPPCmdsFromFluidicModuleSelfChecking(operFluidicSelfChecking.CmdList.ListCommand, out cmdT1, out cmdT2, out cmdT3);
        }

        /// <summary>
        /// 从流路模块自检操作中获取对于Prime和DeepClean命令（WashPP 3组参数）
        /// </summary>
        /// <param name="listCommand">命令列表</param>
        /// <param name="cmdT1">在DeepClean Margin界面使用的命令（WashPP 3组）</param>
        /// <param name="cmdT2">在DeepClean Whole界面使用的命令（WashPP 3组）</param>
        /// <param name="cmdT3">在Prime界面使用的命令（WashPP 3组）</param>
        /// <returns>True获取成功，False获取失败</returns>
        public static bool GetWashPPCmdsFromFluidicModuleSelfChecking(List<CTG_Command> listCommand, out CTG_Command cmdT1, out CTG_Command cmdT2, out CTG_Command cmdT3)
        {
            // On a false return, steps that were found stay set and only the missing ones are
            // null.
            cmdT1 = null;
            cmdT2 = null;
            cmdT3 = null;

            int nOffset = 0;
            for (int i = nOffset; i < listCommand.Count; ++i)
            {
                // ListPara[0] holds the direction, so every wash step must carry at least one
                // parameter. The first forward wash becomes cmdT1 and the second becomes cmdT2.
                if (listCommand[i].CmdType.CmdID == ECommand.Cmd_WashPP && listCommand[i].ListPara[0] == (int)EnumWashSwitch.Forward)
                {
                    if (cmdT1 == null)
                    {
                        cmdT1 = listCommand[i];
                    }
                    else if (cmdT2 == null)
                    {
                        cmdT2 = listCommand[i];
                    }
                    if (cmdT1 != null && cmdT2 != null)
                    {
                        // The reverse search starts at the second forward wash: e.g. forward at 2
                        // and 5, with reverse at 3 and 8, gives cmdT3 = the step at 8.
                        nOffset = i;
                        break;
                    }
                }
            }
            // If fewer than two forward washes exist, nOffset is still 0 and the reverse search
            // scans from the start.
            for (int i = nOffset; i < listCommand.Count; ++i)
            {
                if (listCommand[i].CmdType.CmdID == ECommand.Cmd_WashPP && listCommand[i].ListPara[0] == (int)EnumWashSwitch.Reverse)
                {
                    cmdT3 = listCommand[i];
                    break;
                }
            }

            // All three are required; one missing step fails the whole lookup.
            if (cmdT1 != null && cmdT2 != null && cmdT3 != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 从Prime和DeepClean操作中获取命令（WashPP 3组参数）
        /// </summary>
        /// <param name="operMng">操作管理者</param>
        /// <param name="primeRun">在Prime界面使用的run命令（WashPP 3组参数）</param>
        /// <param name="primeReverse">在Prime界面使用的reverse命令（WashPP 3组参数）</param>
        /// <param name="deepCleanRun">在DeepClean界面使用的run命令（WashPP 3组）</param>
        /// <returns>True获取成功，False获取失败</returns>
        public static bool GetWashPPCmdsFromPrimeAndDeepClean(IOperateManage operMng, out CTG_Command primeRun, out CTG_Command primeReverse, out CTG_Command deepCleanRun)
        {
            primeRun = null;
            primeReverse = null;
            deepCleanRun = null;

            int nOffset = 0;
            CTG_Operate operPrime = operMng.GetOperate(ECommand.Cmd_SoftPrime);
            List<CTG_Command> listCmdPrime = operPrime.CmdList.ListCommand;
            for (int i = nOffset; i < listCmdPrime.Count; ++i)
            {
                if (listCmdPrime[i].CmdType.CmdID == ECommand.Cmd_WashPP && listCmdPrime[i].ListPara[0] == (int)EnumWashSwitch.Forward)
                {
                    primeRun = listCmdPrime[i];
                    // The reverse search starts at this forward wash, so a reverse step placed
                    // before it is skipped; with no forward wash, the search scans from index 0.
                    nOffset = i;
                    break;
                }
            }
            for (int i = nOffset; i < listCmdPrime.Count; ++i)
            {
                // primeReverse is the first reverse wash at or after primeRun's index.
                if (listCmdPrime[i].CmdType.CmdID == ECommand.Cmd_WashPP && listCmdPrime[i].ListPara[0] == (int)EnumWashSwitch.Reverse)
                {
                    primeReverse = listCmdPrime[i];
                    break;
                }
            }

            CTG_Operate operDeepClean = operMng.GetOperate(ECommand.Cmd_SoftWashIn);
            List<CTG_Command> listCmdDeepClean = operDeepClean.CmdList.ListCommand;
            // Deep clean is searched from its own start; nOffset belongs to the prime list only.
            for (int i = 0; i < listCmdDeepClean.Count; ++i)
            {
                if (listCmdDeepClean[i].CmdType.CmdID == ECommand.Cmd_WashPP && listCmdDeepClean[i].ListPara[0] == (int)EnumWashSwitch.Forward)
                {
                    deepCleanRun = listCmdDeepClean[i];
                    break;
                }
            }

            // Succeeds only when all three were found; partial results still come back through the
            // outs.
            if (primeRun != null && primeReverse != null && deepCleanRun != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 根据Fluidic module self-checking的完整过程中的电机参数，更新Prime首次注液时使用的参数
        /// </summary>
        /// <param name="cmdListFluidicModuleSelfChecking">Fluidic module self-checking的完整过程</param>
        /// <param name="cmdListPrime">prime的完整过程</param>
        public static void UpdatePrimePhaseParameterInCommandFluidicModuleSelfChecking(CTG_CommandList cmdListFluidicModuleSelfChecking, CTG_CommandList cmdListPrime)
        {
            // The lookup results are ignored. Each direction's delay is copied only when both
            // sides returned a command, so a missing step leaves that delay as it was.
            CTG_Command cmdWashPPRun_FluidicModuleSelfChecking;
            CTG_Command cmdWashPPReverse_FluidicModuleSelfChecking;
            GetPrimeWashPPRunAndReverseCommandInFluidicModuleSelfChecking(cmdListFluidicModuleSelfChecking, out cmdWashPPRun_FluidicModuleSelfChecking, out cmdWashPPReverse_FluidicModuleSelfChecking);

            CTG_Command cmdWashPPRun_Prime;
            CTG_Command cmdWashPPReverse_Prime;
            GetWashPPRunAndReverseCommandInPrime(cmdListPrime, out cmdWashPPRun_Prime, out cmdWashPPReverse_Prime);

            if (cmdWashPPRun_FluidicModuleSelfChecking != null && cmdWashPPRun_Prime != null)
            {
                // Only CmdDelay moves, and the other parameters of the self-check steps are
                // untouched; since these are the list's own objects, the change lands in
                // cmdListFluidicModuleSelfChecking.
                cmdWashPPRun_FluidicModuleSelfChecking.CmdDelay = cmdWashPPRun_Prime.CmdDelay;
            }
            if (cmdWashPPReverse_FluidicModuleSelfChecking != null && cmdWashPPReverse_Prime != null)
            {
                cmdWashPPReverse_FluidicModuleSelfChecking.CmdDelay = cmdWashPPReverse_Prime.CmdDelay;
            }
        }

        /// <summary>
        /// 在Prime中获取WashPP命令
        /// </summary>
        /// <param name="cmdListPrime">prime的完整过程</param>
        /// <param name="cmdWashPPRun_Prime">在Prime中的WashPP的run过程的命令</param>
        /// <param name="cmdWashPPReverse_Prime">在Prime中的WashPP的reverse过程的命令</param>
        /// <returns>True获取成功，False获取失败</returns>
        public static bool GetWashPPRunAndReverseCommandInPrime(CTG_CommandList cmdListPrime, out CTG_Command cmdWashPPRun_Prime, out CTG_Command cmdWashPPReverse_Prime)
        {
            cmdWashPPRun_Prime = null;
            cmdWashPPReverse_Prime = null;
            // Later matches overwrite earlier ones until both directions are held: [F1, F2, R1,
            // F3] yields F2 and R1, the last of one direction before the first of the other.
            foreach (CTG_Command cmdPrime in cmdListPrime.ListCommand)
            {
                if (cmdPrime.CmdType.CmdID == ECommand.Cmd_WashPP && cmdPrime.ListPara[0] == (int)EnumWashSwitch.Forward)
                {
                    cmdWashPPRun_Prime = cmdPrime;
                }
                if (cmdPrime.CmdType.CmdID == ECommand.Cmd_WashPP && cmdPrime.ListPara[0] == (int)EnumWashSwitch.Reverse)
                {
                    cmdWashPPReverse_Prime = cmdPrime;
                }
                if (cmdWashPPRun_Prime != null && cmdWashPPReverse_Prime != null)
                {
                    break;
                }
            }
            // False whenever either direction is absent, though the one that was found is still
            // returned.
            if (cmdWashPPRun_Prime != null && cmdWashPPReverse_Prime != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取流路模块自检操作里包含的供Prime首次注液使用的电机参数
        /// </summary>
        /// <param name="cmdListFluidicModuleSelfChecking">流路模块自检操作的命令列表</param>
        /// <param name="cmdWashPPRun">在流路模块自检操作中的WashPP的run过程的命令</param>
        /// <param name="cmdWashPPReverse">在流路模块自检操作中的WashPP的reverse过程的命令</param>
        public static bool GetPrimeWashPPRunAndReverseCommandInFluidicModuleSelfChecking(CTG_CommandList cmdListFluidicModuleSelfChecking, out CTG_Command cmdWashPPRun, out CTG_Command cmdWashPPReverse)
        {
            cmdWashPPRun = null;
            cmdWashPPReverse = null;
            // Reversing a copy leaves the caller's list in order while the scan runs from the end.
            List<CTG_Command> listCmd = new List<CTG_Command>(cmdListFluidicModuleSelfChecking.ListCommand);
            listCmd.Reverse();
            foreach (CTG_Command cmd in listCmd)
            {
                // The null checks keep the first hit of the backward scan, which is the last
                // forward and last reverse wash of the sequence: e.g. [F1, R1, F2, R2] gives F2
                // and R2.
                if (cmdWashPPRun == null && cmd.CmdType.CmdID == ECommand.Cmd_WashPP && cmd.ListPara[0] == (int)EnumWashSwitch.Forward)
                {
                    cmdWashPPRun = cmd;
                }
                if (cmdWashPPReverse == null && cmd.CmdType.CmdID == ECommand.Cmd_WashPP && cmd.ListPara[0] == (int)EnumWashSwitch.Reverse)
                {
                    cmdWashPPReverse = cmd;
                }
                if (cmdWashPPRun != null && cmdWashPPReverse != null)
                {
                    break;
                }
            }
            // As with the prime lookup, partial results are kept in the outs on failure.
            if (cmdWashPPRun != null && cmdWashPPReverse != null)
            {
                return true;
            }

            return false;
        }
    }
}
