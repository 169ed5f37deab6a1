/*
 * Keeps the list of fluidic operation settings, looked up by command or by name. It saves and
 * loads them at a default or given path and holds the fluidic-module self-check switch and
 * wash-pump timings in milliseconds.
 */
using System;
using System.Collections.Generic;
using BelriZa.Command;

namespace BelriZa.Command
{
    public interface IOperateManage
    {
        /// <summary>
        /// 按照cmdID的在Operate的配置列表中，返回相应的配置对象Operate.
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        CTG_Operate GetOperate(ECommand cmd);

        /// <summary>
        /// 按照strOperateName的在Operate的配置列表中，返回相应的配置对象Operate.
        /// </summary>
        /// <param name="strOperateName"></param>
        /// <returns></returns>
        CTG_Operate GetOperate(string strOperateName);

        void InitOperate();


        /// <summary>
        /// Settable, so the whole list can be swapped at once.
        /// </summary>
        List<CTG_Operate> ListOperate { get; set; }


        void Load();
        void Save();

        void Load(string path);
        void Save(string path);

        bool UseTempCfgFile { get; set; }

        CTG_OperateManagerVersion Version { get; }
        string FileName { get; }

        bool IsFluidicModuleSelfCheckingEnabled { get; set; }

        int FluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms { get; set; }

        int FluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms { get; set; }

        /// <summary>
        /// The Cmd_SoftPrime default is compiled into each call site that omits the argument.
        /// </summary>
        void UpdatePrimeParametersAndFluidicModuleSelfCheckingParameters(ECommand cmdSrc = ECommand.Cmd_SoftPrime);

    }




}
