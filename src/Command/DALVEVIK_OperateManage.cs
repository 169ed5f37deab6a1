/*
 * Keeps the registry of operates, each an ECommand id with its command list, and persists those
 * lists in a binary settings file. The constructor fills the registry through InitOperate, so Load
 * can then match file entries against registered ids. Both Load overloads read through LoadData:
 * the file holds an int version followed by objects in a per-version order. Older versions are
 * merged into the registry by ApplyOperateCfg. Load(path) with a version 4 file replaces the list
 * outright. SaveData always writes the version 4 layout, including the self-checking flag and two
 * integer values kept in properties here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using BelriZa.Properties;

namespace BelriZa.Command {
    public class CTG_OperateManage : IOperateManage {
        /// <summary>
        /// Filled in a fixed order by InitOperate. Lookups scan it from the front, so when an id or
        /// name appears twice, the first entry wins.
        /// </summary>
        private List<CTG_Operate> m_listOperate = new List<CTG_Operate>(); //< 操作类型列表
        /// <summary>
        /// Load replaces this object through LoadData's out parameter, so the Version property may
        /// return a different instance after a load. SaveData serializes it right after the version
        /// number.
        /// </summary>
        private CTG_OperateManagerVersion m_Version;
        /// <summary>
        /// Used by Load() and Save() in place of the main file only while UseTempCfgFile is true.
        /// DeleteTempCfgFile always removes this name, whatever that flag holds.
        /// </summary>
        private string strOperCmdListFileTemp = "OperCmdList.tmp";    //目录下的操作清单临时文件名
        /// <summary>
        /// Picks the file for the parameterless Load and Save. The path-taking overloads ignore it.
        /// The constructor sets it to false.
        /// </summary>
        public bool UseTempCfgFile {
            get;
            set;
        
        }

        /// <summary>
        /// Set only by the parameterless Load, and set before the existence check, so it holds the
        /// path even when no file was found. It stays empty until then.
        /// </summary>
        private string m_fileName = string.Empty;

        /// <summary>
        /// InitOperate must run first, because loading matches file entries against the registered
        /// ids. The two integer values start at -1, the same values LoadData reports when a file is
        /// older than version 4.
        /// </summary>
        public CTG_OperateManage() {
            //! 初始化指针对象
            InitOperate();
            m_Version = new CTG_OperateManagerVersion();
            UseTempCfgFile = false;
            IsFluidicModuleSelfCheckingEnabled = false;
            FluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms = -1;
            FluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms = -1;
        }

        ~CTG_OperateManage() {

        }

        public virtual void Dispose() {

        }

        /// <summary>
        /// The setter swaps the whole list. Load(path) does the same when it reads a version 4
        /// file.
        /// </summary>
        public List<CTG_Operate> ListOperate
        {
            get {
                return m_listOperate;
            }
            set {
                m_listOperate = value;
            }
        }
        /// <summary>
        /// Read-only here, but Load replaces the underlying object, so a reference taken before a
        /// load keeps the old version data.
        /// </summary>
        public CTG_OperateManagerVersion Version {
            get {
                return m_Version;
            }
        }

        /// <summary>
        /// Read from and written to the file only in the version 4 layout. Loading an older file
        /// sets it to false.
        /// </summary>
        public bool IsFluidicModuleSelfCheckingEnabled {
            get;
            set;
        }

        /// <summary>
        /// Persisted after the self-checking flag in the version 4 layout. Loading an older file
        /// leaves it at -1.
        /// </summary>
        public int FluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms
        {
            get;
            set;
        }
        
        /// <summary>
        /// Written last in the version 4 layout. Loading an older file leaves it at -1.
        /// </summary>
        public int FluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms
        {
            get;
            set;
        }

        /// <summary>
        /// Static, and it exposes the main file name declared further down. Its initializer runs
        /// before any instance exists, so this never sees the field unset.
        /// </summary>
        public static string OperCmdListFile {
            get {
                return strOperCmdListFile;
            }
        
        }
        /// <summary>
        /// Full path last chosen by the parameterless Load. Load(path) and Save do not change it.
        /// </summary>
        public String FileName {
            get {
                return this.m_fileName;
            }
        }

        /**
        * @brief 通过一个固定的文件名读取操作命令列表文件
        * 通过 UseTempCfgFile 的值，决定启动的文件名
        * @return 无
        */
        public void Load() {
            // Uses the process working directory, so the file found depends on where the process
            // was started. The path is joined with a backslash separator.
            string strCurPath = System.IO.Directory.GetCurrentDirectory();
            string strCfgFileName = string.Empty;
            //启动的文件名根据 UseTempCfgFile 的值
            if (!this.UseTempCfgFile) {
                strCfgFileName = strOperCmdListFile;
            } else {
                strCfgFileName = this.strOperCmdListFileTemp;
            }
            string path = strCurPath + "\\" + strCfgFileName;
            // Recorded even if the file turns out to be missing.
            m_fileName = path;
            if (System.IO.File.Exists(path)) {
                //设置文件属性,用来解决Access Denied异常问题
                File.SetAttributes(path, FileAttributes.Normal);

                // These locals receive LoadData's results. They are copied into the properties
                // only after LoadData returns without throwing.
                int nVer;
                bool isFluidicModuleSelfCheckingEnabled = false;
                int fluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms = 0;
                int fluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms = 0;
                // m_Version is passed by reference. If LoadData throws partway through, the field
                // may already have been replaced by a fresh object.
                List<CTG_Operate> listOperateCfg = LoadData(path, out nVer, out m_Version, out isFluidicModuleSelfCheckingEnabled, out fluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms, out fluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms);
                FluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms = fluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms;
                FluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms = fluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms;
                IsFluidicModuleSelfCheckingEnabled = isFluidicModuleSelfCheckingEnabled;
                // Every version, 4 included, is merged by id here. Registered operates keep their
                // order, and file entries with unknown ids are dropped.
                ApplyOperateCfg(nVer, listOperateCfg);
            } else {
                //读取默认设置
                foreach (CTG_Operate it in m_listOperate) {
                    // With no file, every registered operate takes its default command list.
                    it.CmdList.Copy(it.CmdListDefault);
                }
            }
        }

        /*!
         * Fills the registered operates from a loaded list: version 1 ids are converted by name,
         * later versions copied by id, so operates missing from the file keep their own lists.
         */
        private void ApplyOperateCfg(int nVer, List<CTG_Operate> listOperateCfg) {
            switch (nVer) {
                case 1:
                    // Version 1 clears each registered operate's list before searching the file. A
                    // registered operate with no matching entry in the file therefore ends up with
                    // an empty command list.
                    foreach (CTG_Operate operateInDefaultList in m_listOperate) {
                        //清空指令列表
                        operateInDefaultList.CmdList.ListCommand.Clear();
                        foreach (CTG_Operate operateInCfg in listOperateCfg) {
                            // File ids use ECommand_Ver1 and are matched by enum name through
                            // GetECommandFromVer1. If a name has no ECommand counterpart,
                            // Enum.Parse throws and the load aborts.
                            if (operateInDefaultList.OperateID == GetECommandFromVer1((ECommand_Ver1)operateInCfg.OperateID)) {
                                //将旧版本里所有命令复制到新版本中
                                for (int j = 0; j < operateInCfg.CmdList.ListCommand.Count; ++j) {
                                    CTG_Command cmo = operateInCfg.CmdList.ListCommand[j];
                                    // Each stored command id is translated by name the same way as
                                    // the operate id.
                                    ECommand ecmd = GetECommandFromVer1((ECommand_Ver1)cmo.CmdID);
                                    // A fresh command is built from the command type that matches
                                    // the translated id. Fields are then copied from the old one,
                                    // so the new command carries the current type rather than the
                                    // deserialized one.
                                    CTG_Command cmd = new CTG_Command(CTG_Command_Factory.CommandTypeManage.GetCommandType(ecmd));
                                    if (cmd != null) {
                                        // Wraps the parameters in a new list, so the new command
                                        // does not share its parameter list object with the
                                        // deserialized one.
                                        cmd.ListPara = new List<int>(cmo.ListPara);
                                        cmd.CmdDelay = cmo.CmdDelay;
                                        cmd.CmdWait = cmo.CmdWait;
                                        cmd.CmdNote = cmo.CmdNote;
                                        cmd.Result = cmo.Result;
                                        operateInDefaultList.CmdList.Add(cmd);
                                    }
                                }
                                //执行完后开始搜索基础列表中的下一个
                                break;
                            }
                        }
                    }
                    break;
                // Versions 2 to 4 already store ECommand ids, so operates are matched directly by
                // id. A registered operate with no entry in the file keeps whatever list it
                // already holds.
                case 2:
                case 3:
                case 4:
                    //需要把新添加的指令拷贝过去
                    foreach (CTG_Operate operateInDefaultList in m_listOperate) {
                        foreach (CTG_Operate operateInCfg in listOperateCfg) {
                            if (operateInDefaultList.OperateID == operateInCfg.OperateID) {
                                // Copy takes its content from the file's list into the registered
                                // operate's existing list object.
                                operateInDefaultList.CmdList.Copy(operateInCfg.CmdList);
                                break;
                            }
                        }
                    }
                    break;
                default:
                    // LoadData already rejects versions outside 1 to 4, so only a caller passing
                    // another number reaches this.
                    throw new SerializationException("Unreadable data version.");
            }
        }

        /**
        * @brief 将当前操作命令列表保存于一个固定名字的文件
        * 通过 UseTempCfgFile 的值，决定启动的文件名
        * @return 无
        */
        public void Save() {
            string strCurPath = System.IO.Directory.GetCurrentDirectory();
            string strCfgFileName = string.Empty;
            //启动的文件名根据 UseTempCfgFile 的值
            if (!this.UseTempCfgFile) {
                strCfgFileName = strOperCmdListFile;
            } else {
                strCfgFileName = this.strOperCmdListFileTemp;
            }
            string path = strCurPath + "\\" + strCfgFileName;
            // Strips flags such as read-only from an existing file, so FileMode.Create in SaveData
            // can truncate and overwrite it.
            if (System.IO.File.Exists(path)) {
                //设置文件属性,用来解决Access Denied异常问题
                File.SetAttributes(path, FileAttributes.Normal);
            }
            // Always writes the version 4 layout, whatever version was loaded.
            SaveData(path);
        }

        private void SaveData(String path) {
            // FileMode.Create creates the file, or truncates an existing one to zero length before
            // writing.
            using (Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write)) {
                IFormatter formater = new BinaryFormatter();
                // The write order below (version, version object, list, flag, two integers) must
                // match the case 4 read sequence in LoadData. Otherwise the casts there fail.
                int nVer = 4;   //version 4: append IsFluidicModuleSelfCheckingEnabled boolean value
                formater.Serialize(stream, nVer);
                formater.Serialize(stream, m_Version);
                // Only shrinks the list's capacity. Count and order are unchanged.
                m_listOperate.TrimExcess();
                formater.Serialize(stream, m_listOperate);
                formater.Serialize(stream, IsFluidicModuleSelfCheckingEnabled);
                formater.Serialize(stream, FluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms);
                formater.Serialize(stream, FluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms);
                stream.Close();
            }
        }

        /*!
         * 初始化所有操作的关键信息
         * \note 目前暂时支持两级菜单
         */
        public void InitOperate() {
            //General menu
            //常规
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftConnect, EnumOperateSampler.Common, EnumOperateLaser.Common, "Connect", "Execute when software connects to cytometer"));
            // Each entry pairs an ECommand id with a sampler group, a laser group and two strings.
            // The method appends without clearing, so a second call duplicates every entry, and
            // lookups would still return the first copy.
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftPrime, EnumOperateSampler.Common, EnumOperateLaser.Common, "Prime", "Eliminate bubbles"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftWashIn, EnumOperateSampler.Common, EnumOperateLaser.Common, "DeepClean", "Deep clean"));
            // These two ids are the targets that
            // UpdatePrimeParametersAndFluidicModuleSelfCheckingParameters writes into from the
            // Cmd_SoftPrime operate.
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_FluidicModuleSelfChecking, EnumOperateSampler.Common, EnumOperateLaser.Common, "Fluidic module self-checking", "Fluidic module self-checking"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_FluidicModuleSelfChecking_LX, EnumOperateSampler.Common, EnumOperateLaser.Common, "Fluidic module self-checking(LX)", "Fluidic module self-checking"));
            
            /* **************** Test **********************************/
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_Operate_Test_PP1Test, 
                EnumOperateSampler.Common, 
                EnumOperateLaser.Common, 
                "SystemTestPP1Test", 
                "Test PP1"));

            // The four generic operates are registered with empty descriptions.
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftOperate1, EnumOperateSampler.Common, EnumOperateLaser.Common, "Operate1", ""));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftOperate2, EnumOperateSampler.Common, EnumOperateLaser.Common, "Operate2", ""));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftOperate3, EnumOperateSampler.Common, EnumOperateLaser.Common, "Operate3", ""));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftOperate4, EnumOperateSampler.Common, EnumOperateLaser.Common, "Operate4", ""));

            //Manual Manu
            //手动
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftRun, EnumOperateSampler.Manual, EnumOperateLaser.Common, "Run", "Start acquisition"));
            // Manual group. Standby, Initialize and Exit below are tagged Lasers_3_4, while their
            // LX counterparts are tagged Lasers_6.
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStop, EnumOperateSampler.Manual, EnumOperateLaser.Common, "Stop", "Stop acquisition"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftClean, EnumOperateSampler.Manual, EnumOperateLaser.Common, "Backflush", "Backward clean"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftLoad, EnumOperateSampler.Manual, EnumOperateLaser.Common, "Boost", "Load sample in high speed "));            
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftPause, EnumOperateSampler.Manual, EnumOperateLaser.Common, "Pause", "Pause acquisition"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftContinue, EnumOperateSampler.Manual, EnumOperateLaser.Common, "Continue", "Continue acquisition"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftRun_FlowSpeedCheck, EnumOperateSampler.Manual, EnumOperateLaser.Common, "Run-FlowSpeedCheck", "Start flow speed calibration"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStop_FlowSpeedCheck, EnumOperateSampler.Manual, EnumOperateLaser.Common, "Stop-FlowSpeedCheck", "Stop flow speed calibration"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SystemStartupProgramStart, EnumOperateSampler.Manual, EnumOperateLaser.Common, "SystemStartupProgramStart", "Start daily Startup"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SystemStartupProgramStop, EnumOperateSampler.Manual, EnumOperateLaser.Common, "SystemStartupProgramStop", "Stop daily Startup"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_DailyCleanStart, EnumOperateSampler.Manual, EnumOperateLaser.Common, "DailyCleanStart", "Start daily clean"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_DailyCleanStop, EnumOperateSampler.Manual, EnumOperateLaser.Common, "DailyCleanStop", "Stop daily clean"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStandBy, EnumOperateSampler.Manual, EnumOperateLaser.Lasers_3_4, "Standby", "Standby"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftInitialize, EnumOperateSampler.Manual, EnumOperateLaser.Lasers_3_4, "Initialize", "Initialization"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftExit, EnumOperateSampler.Manual, EnumOperateLaser.Lasers_3_4, "Exit", "Execute while exits software"));

            // Manual menu for LX
            // 手动模式的LX
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStandby_LX, EnumOperateSampler.Manual, EnumOperateLaser.Lasers_6, "Standby(LX)", "Standby"));
            // Same three actions as the Lasers_3_4 entries above, under separate ids for the
            // Lasers_6 group.
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftInitialize_LX, EnumOperateSampler.Manual, EnumOperateLaser.Lasers_6, "Initialize(LX)", "Initialization"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftExit_LX, EnumOperateSampler.Manual, EnumOperateLaser.Lasers_6, "Exit(LX)", "Execute while exits software"));

            //SAS Manu
            //半自动菜单，仅 CCA 使用
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftRun_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "Run-SAS", "Start acquisition"));
            // 半自动菜单中，没有混匀的获取按键
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftRunWithoutMix_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "RunWithoutMix-SAS", "Start acquisition without mix"));
            // The SemiAutomatic group repeats the Manual actions under _SAS ids and adds run and
            // stop variants that skip mix, boost or backflush.
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftRunWithoutBoost_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "RunWithoutBoost-SAS", "Start acquisition without boost"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftRunWithoutMixBoost_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "RunWithoutMixBoost-SAS", "Start acquisition without mix and boost"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStop_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "Stop-SAS", "Stop acquisition"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStopWithoutBackflush_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "StopWithoutBackflush-SAS", "Stop acquisition without backflush"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftClean_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "Backflush-SAS", "Backward clean"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftLoad_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "Boost-SAS", "Load sample in high speed"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftPause_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "Pause-SAS", "Pause acquisition"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftContinue_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "Continue-SAS", "Continue acquisition"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_Reset_P0_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "Reset(P0)-SAS", "Reset sampler to P0"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_Reset_P2_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "Reset(P2)-SAS", "Reset sampler to P2"));
            // Reset and mixing entries exist only in the SemiAutomatic group.
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_Operate_Test_SAS_Mix, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "Mixing test-SAS", "Start mix"));

            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftRun_FlowSpeedCheck_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "Run-FlowSpeedCheck-SAS", "Start flow speed calibration"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStop_FlowSpeedCheck_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "Stop-FlowSpeedCheck-SAS", "Stop flow speed calibration"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SystemStartupProgramStart_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "SystemStartupProgramStart-SAS", "Start daily startup"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SystemStartupProgramStop_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "SystemStartupProgramStop-SAS", "Stop daily startup"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_DailyCleanStart_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "DailyCleanStart-SAS", "Start daily clean"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_DailyCleanStop_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Common, "DailyCleanStop-SAS", "Stop daily clean"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStandBy_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Lasers_3_4, "Standby-SAS", "Standby"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftInitialize_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Lasers_3_4, "Initialize-SAS", "Initialization"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftExit_SAS, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Lasers_3_4, "Exit-SAS", "Execute while exits software"));

            // 半自动菜单的LX
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStandby_SAS_LX, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Lasers_6, "Standby-SAS(LX)", "Standby"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftInitialize_SAS_LX, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Lasers_6, "Initialize-SAS(LX)", "Initialization"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftExit_SAS_LX, EnumOperateSampler.SemiAutomatic, EnumOperateLaser.Lasers_6, "Exit-SAS(LX)", "Execute while exits software"));

            //PL Manu FAS
            //PL 弃用 tray 版进样器，替换为 FAS 的菜单
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftRun_PL, EnumOperateSampler.PlateLoader, EnumOperateLaser.Common, "Run-PL", "Start acquisition"));
            // The PlateLoader group mixes _PL and _FAS ids. Its names all end in -PL, and
            // GetOperate(String) finds entries by those names.
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStop_PL, EnumOperateSampler.PlateLoader, EnumOperateLaser.Common, "Stop-PL", "Stop acquisition"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftClean_FAS, EnumOperateSampler.PlateLoader, EnumOperateLaser.Common, "Backflush-PL", "Backward clean"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftBoost_FAS, EnumOperateSampler.PlateLoader, EnumOperateLaser.Common, "Boost-PL", "Load sample in high speed"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftRun_FlowSpeedCheck_PL, EnumOperateSampler.PlateLoader, EnumOperateLaser.Common, "Run-FlowSpeedCheck-PL", "Start flow speed calibration"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStop_FlowSpeedCheck_PL, EnumOperateSampler.PlateLoader, EnumOperateLaser.Common, "Stop-FlowSpeedCheck-PL", "Stop flow speed calibration"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SystemStartupProgramStart_PL, EnumOperateSampler.PlateLoader, EnumOperateLaser.Common, "SystemStartupProgramStart-PL", "Start daily startup"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SystemStartupProgramStop_PL, EnumOperateSampler.PlateLoader, EnumOperateLaser.Common, "SystemStartupProgramStop-PL", "Stop daily startup"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_DailyCleanStart_FAS, EnumOperateSampler.PlateLoader, EnumOperateLaser.Common, "DailyCleanStart-PL", "Start daily clean"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_DailyCleanStop_FAS, EnumOperateSampler.PlateLoader, EnumOperateLaser.Common, "DailyCleanStop-PL", "Stop daily clean"));

            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_Operate_CleanSwab_Start_FAS, EnumOperateSampler.PlateLoader, EnumOperateLaser.Common, "CleanSwabStart-PL", "Start clean swab"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_Operate_CleanSwab_Stop_FAS, EnumOperateSampler.PlateLoader, EnumOperateLaser.Common, "CleanSwabStop-PL", "Stop clean swab"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStandBy_FAS, EnumOperateSampler.PlateLoader, EnumOperateLaser.Lasers_3_4, "Standby-PL", "Standby"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftInitialize_FAS, EnumOperateSampler.PlateLoader, EnumOperateLaser.Lasers_3_4, "Initialize-PL", "Initialization"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftExit_FAS, EnumOperateSampler.PlateLoader, EnumOperateLaser.Lasers_3_4, "Exit-PL", "Execute while exits software"));

            // PL 的 LX 菜单
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStandby_PL_LX, EnumOperateSampler.PlateLoader, EnumOperateLaser.Lasers_6, "Standby-PL(LX)", "Standby"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftInitialize_PL_LX, EnumOperateSampler.PlateLoader, EnumOperateLaser.Lasers_6, "Initialize-PL(LX)", "Initialization"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftExit_PL_LX, EnumOperateSampler.PlateLoader, EnumOperateLaser.Lasers_6, "Exit-PL(LX)", "Execute while exits software"));

            //Auto manu
            //自动测试菜单
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftRun_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Common, "Run-AL", "Start acquisition"));
            // Automation group. Its names end in -AL.
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStop_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Common, "Stop-AL", "Stop acquisition"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftClean_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Common, "BackflushInProcess-AL", "Backflush when stopping acquisition manually"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftClean_ByHandle_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Common, "BackflushManually-AL", "Backflush manually"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftBoost_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Common, "Boost-AL", "Load sample in high speed before acquisition"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftRun_FlowSpeedCheck_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Common, "Run-FlowSpeedCheck-AL", "Start sample flow rate calibration"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStop_FlowSpeedCheck_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Common, "Stop-FlowSpeedCheck-AL", "Stop sample flow rate calibration"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SystemStartupProgramStart_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Common, "SystemStartupProgramStart-AL", "Start system startup program"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SystemStartupProgramStop_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Common, "SystemStartupProgramStop-AL", "Stop system startup program"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_DailyCleanStart_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Common, "DailyCleanStart-AL", "Start daily clean"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_DailyCleanStop_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Common, "DailyCleanStop-AL", "Stop daily clean"));

            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_Operate_CleanSwab_Start_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Common, "CleanSwabStart-AL", "Start to clean swab"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_Operate_CleanSwab_Stop_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Common, "CleanSwabStop-AL", "Stop to clean swab"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_AutomationLoader_Reset, EnumOperateSampler.Automation, EnumOperateLaser.Common, "Reset-AL", "Reset AutoLoader"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStandby_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Lasers_3_4, "Standby-AL", "Cytometer standby"));
            
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftInitialize_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Lasers_3_4, "Initialize-AL", "Cytometer Initialization"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftExit_Automation, EnumOperateSampler.Automation, EnumOperateLaser.Lasers_3_4, "Exit-AL", "Exit the software"));

            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftStandby_Automation_LX, EnumOperateSampler.Automation, EnumOperateLaser.Lasers_6, "Standby-AL(LX)", "Cytometer standby (Only for LX)"));            
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftInitialize_Automation_LX, EnumOperateSampler.Automation, EnumOperateLaser.Lasers_6, "Initialize-AL(LX)", "Cytometer Initialization (Only for LX)"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_SoftExit_Automation_LX, EnumOperateSampler.Automation, EnumOperateLaser.Lasers_6, "Exit-AL(LX)", "Exit the software (Only for LX)"));

            /* 自动测试模块的单独指令 */
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_Automation_TurnOnWastePump, EnumOperateSampler.Automation, EnumOperateLaser.Common, "TurnOnWastePump-AL", "Turn on waste pump when stopping acquisition"));
            // Automation-only steps. The final four entries handle the waste pump and backflush
            // around the lifter reset.
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_Automation_TurnOffWastePump, EnumOperateSampler.Automation, EnumOperateLaser.Common, "TurnOffWastePump-AL", "Turn off waste pump when stopping acquisition"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_Automation_CleanInProcess_BeforeResetLifter, EnumOperateSampler.Automation, EnumOperateLaser.Common, "BackflushBeforeResetLifter-AL", "Backflush before resetting lifter when stopping auto record"));
            m_listOperate.Add(new CTG_Operate(ECommand.Cmd_Automation_CleanInProcess_AfterResetLifter, EnumOperateSampler.Automation, EnumOperateLaser.Common, "BackflushAfterResetLifter-AL", "Backflush after resetting lifter when stopping auto record"));
        }

        // 依据命令找到需要的Operate
        public CTG_Operate GetOperate(ECommand cmd) {
            // Linear scan by id. Returns the first match, or null when the id is not registered.
            foreach (CTG_Operate operate in m_listOperate) {
                if (operate.OperateID == cmd) {
                    return operate;
                }
            }
            return null;
        }

        // 依据命令名称找到需要的Operate
        public CTG_Operate GetOperate(String strOperateName) {
            // string.Equals compares ordinally and is case-sensitive, so "prime" does not find
            // "Prime". Returns null when nothing matches.
            foreach (CTG_Operate operate in m_listOperate) {
                if (string.Equals(operate.OperateName, strOperateName)) {
                    return operate;
                }
            }
            return null;
        }
        /// <summary>
        /// Update parameters of Cmd_SoftPrime and other commands that have the same command list with Cmd_SoftPrime
        /// </summary>
        /// <param name="cmdSrc">parameters source</param>
        public void UpdatePrimeParametersAndFluidicModuleSelfCheckingParameters(ECommand cmdSrc = ECommand.Cmd_SoftPrime) {
            // With Prime as the source, Prime's delays are pushed into both self-checking
            // operates. Example: for cmdSrc = Cmd_FluidicModuleSelfChecking_LX, its delays are
            // first copied into Prime, then Prime's values go to Cmd_FluidicModuleSelfChecking and
            // back to LX unchanged.
            if (cmdSrc == ECommand.Cmd_SoftPrime) {
                UpdatePrimeParametersWithFluidicModuleSelfChecking(ECommand.Cmd_FluidicModuleSelfChecking, true);
                UpdatePrimeParametersWithFluidicModuleSelfChecking(ECommand.Cmd_FluidicModuleSelfChecking_LX, true);
            }
            else {
                // Pulls the delays from cmdSrc into Prime first, so the two calls after it spread
                // that source's values.
                UpdatePrimeParametersWithFluidicModuleSelfChecking(cmdSrc, false);
                UpdatePrimeParametersWithFluidicModuleSelfChecking(ECommand.Cmd_FluidicModuleSelfChecking, true);
                UpdatePrimeParametersWithFluidicModuleSelfChecking(ECommand.Cmd_FluidicModuleSelfChecking_LX, true);
            }
        }

        /// <summary>
        /// leftToRight true copies from Prime into the operate found for cmdSrc. False copies from
        /// that operate into Prime.
        /// </summary>
        private void UpdatePrimeParametersWithFluidicModuleSelfChecking(ECommand cmdSrc, bool leftToRight = true) {
            CTG_Operate operateFluidicModuleSelfChecking = GetOperate(cmdSrc);
            CTG_Operate operatePrime = GetOperate(ECommand.Cmd_SoftPrime);
            // Quietly does nothing when either operate is not registered.
            if (operateFluidicModuleSelfChecking == null || operatePrime == null) {
                return;
            }
            CTG_Command cmdWashPPRunInFluidicModuleSelfChecking = null;
            CTG_Command cmdWashPPReverseInFluidicModuleSelfChecking = null;
            CTG_Command cmdWashPPRunInPrime = null;
            CTG_Command cmdWashPPReverseInPrime = null;

            //Temporarily using the cmdDelay (the fourth parameter from the right side) to store the rotate_delta value
            if (CTG_CommandList_Utilities.GetPrimeWashPPRunAndReverseCommandInFluidicModuleSelfChecking(operateFluidicModuleSelfChecking.CmdList, out cmdWashPPRunInFluidicModuleSelfChecking, out cmdWashPPReverseInFluidicModuleSelfChecking)
                && CTG_CommandList_Utilities.GetWashPPRunAndReverseCommandInPrime(operatePrime.CmdList, out cmdWashPPRunInPrime, out cmdWashPPReverseInPrime)) {
                // Reached only when both utility lookups found their run and reverse commands.
                // Only CmdDelay is copied, and every other command field stays as it was.
                if (leftToRight) {
                    cmdWashPPRunInFluidicModuleSelfChecking.CmdDelay = cmdWashPPRunInPrime.CmdDelay;
                    cmdWashPPReverseInFluidicModuleSelfChecking.CmdDelay = cmdWashPPReverseInPrime.CmdDelay;
                }
                else {
                    cmdWashPPRunInPrime.CmdDelay = cmdWashPPRunInFluidicModuleSelfChecking.CmdDelay;
                    cmdWashPPReverseInPrime.CmdDelay = cmdWashPPReverseInFluidicModuleSelfChecking.CmdDelay;
                }
            }
        }

        /*!
         * 将 CTG_Cytometer 命令序列转换至 CTG_CytometerCD命令序列
         * \param[in] id_ver1 来源于旧版本的 id
         */
        private ECommand GetECommandFromVer1(ECommand_Ver1 id_ver1) {
            // Conversion goes by name, not numeric value. A ECommand_Ver1 value named
            // Cmd_SoftPrime becomes ECommand.Cmd_SoftPrime even if the numbers differ.
            string strID = id_ver1.ToString();
            // A value undefined in the old enum yields its digits from ToString, and Enum.Parse
            // accepts that digit string as the same number.
            ECommand id = (ECommand)Enum.Parse(typeof(ECommand), strID);
            return id;
        }

        private static List<CTG_Operate> LoadData(string path, out int nVer, out CTG_OperateManagerVersion version, out bool isFluidicModuleSelfCheckingEnabled, out int fluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms, out int fluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms)
        {
            // These defaults are what callers receive for fields that an older file version does
            // not contain.
            nVer = 0;
            version = new CTG_OperateManagerVersion();
            List<CTG_Operate> listOperate = null;
            isFluidicModuleSelfCheckingEnabled = false;
            fluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms = -1;
            fluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms = -1;
            try {
                using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                    IFormatter formatter = new BinaryFormatter();
                    // Type names read from the stream are resolved through CTG_SettingFileBinder
                    // during deserialization.
                    formatter.Binder = new CTG_SettingFileBinder();
                    //过滤掉版本
                    nVer = (int)formatter.Deserialize(stream);
                    switch (nVer) {
                        // Versions 1 and 2 carry no version object, so the default instance from
                        // above is returned.
                        case 1:
                        case 2:
                            listOperate = (List<CTG_Operate>)formatter.Deserialize(stream);
                            break;
                        // Version 3 adds the version object before the list.
                        case 3:
                            version = (CTG_OperateManagerVersion)formatter.Deserialize(stream);
                            listOperate = (List<CTG_Operate>)formatter.Deserialize(stream);
                            break;
                        // Version 4 appends the flag and two integers after the list, in the order
                        // SaveData writes them.
                        case 4:
                            version = (CTG_OperateManagerVersion)formatter.Deserialize(stream);
                            listOperate = (List<CTG_Operate>)formatter.Deserialize(stream);
                            isFluidicModuleSelfCheckingEnabled = (bool)formatter.Deserialize(stream);
                            fluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms = (int)formatter.Deserialize(stream);
                            fluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms = (int)formatter.Deserialize(stream); 
                            break;
                        default:
                            // Any unknown version number stops the read here.
                            throw new SerializationException("Unreadable data version.");
                    }
                    stream.Close();
                }
            } catch (SerializationException ex) {
                // A SerializationException, including the unknown-version one above, is rethrown
                // as that same exception type.
                throw ex;
            } catch {
                // Any other failure, such as a missing file, an IO error or a failed cast, is
                // replaced by a plain Exception carrying the resource message. The original
                // exception is not attached.
                throw new Exception(Properties.Resources.STRING_OperateManageLoadException);
            }
            return listOperate;
        }

        private static String strOperCmdListFile = "OperCmdList.ocl"; //< 目录下的操作清单文件名

        /// <summary>
        /// Unlike the parameterless Load, this overload leaves FileName unchanged.
        /// </summary>
        public void Load(String path) {
            if (File.Exists(path)) {
                //设置文件属性,用来解决Access Denied异常问题
				File.SetAttributes(path, FileAttributes.Normal);
                int nVer;
                bool isFluidicModuleSelfCheckingEnabled = false;
                int fluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms = 0;
                int fluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms = 0;
                List<CTG_Operate> listOperateCfg = LoadData(path, out nVer, out m_Version, out isFluidicModuleSelfCheckingEnabled, out fluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms, out fluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms);
                FluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms = fluidicModuleSelfChecking_WashPPRunDelta_Prime_And_DeepClean_ms;
                FluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms = fluidicModuleSelfChecking_WashPPReverseDelta_Prime_ms;
                IsFluidicModuleSelfCheckingEnabled = isFluidicModuleSelfCheckingEnabled;
                // Versions 1 to 3 are merged into the registered operates by id.
                switch (nVer) {
                    case 1:
                    case 2:
                    case 3:
                        ApplyOperateCfg(nVer, listOperateCfg);
                        break;
                    case 4:
                        // Version 4 replaces the registry with the file's list as it stands.
                        // Operates registered by InitOperate but absent from the file disappear,
                        // and order follows the file.
                        m_listOperate = listOperateCfg;
                        break;
                    default:
                        throw new SerializationException("Unreadable data version.");
                }

            } else {
                // With no file, every registered operate is reset to its default command list.
                foreach (CTG_Operate it in m_listOperate) {
                    it.CmdList.Copy(it.CmdListDefault);
                }
            }
        }

        /// <summary>
        /// Same as Save() but with a caller-chosen path. It always writes the version 4 layout.
        /// </summary>
        public void Save(String path) {
            if (System.IO.File.Exists(path)) {
                //设置文件属性,用来解决Access Denied异常问题
                File.SetAttributes(path, FileAttributes.Normal);
            }
            SaveData(path);
        }

        /// <summary>
        /// Always targets the temporary name under the working directory, whatever UseTempCfgFile
        /// holds.
        /// </summary>
        public bool DeleteTempCfgFile() {
            string strCurPath = System.IO.Directory.GetCurrentDirectory();
            string path = strCurPath + "\\" + strOperCmdListFileTemp;
            try {
                // File.Delete raises no error when the file is absent, so a missing file still
                // returns true.
                File.Delete(path);
            } catch (Exception) {
                // Returns false for any exception, such as a locked file or denied access.
                return false;
            }
            return true;
        }
    }
}
