/*
 * Builds and serves an in-memory catalogue of device commands, each a CTG_CommandType that pairs
 * an ECommand ID with a display name, a description, a count, a flag and an ordered list of
 * parameter definitions. InitCommandType is the entry point. Under the shared lock it clears the
 * list and calls nine group builders. Each builder fills a local list, stamps its category on it
 * and appends it to m_listCommandType. Readers use ListCommandType, which hands out a copy, or
 * GetCommandType, which scans for one ID; both take the same lock. Until InitCommandType has run,
 * the catalogue is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelriZa.Command
{
    /// <summary>
    /// CTG 指令类型管理
    /// </summary>
    public class CTG_CommandTypeManage : ICommandTypeManage
    {
        /// <summary>
        /// 同步对象
        /// </summary>
        private Object m_syncObj = new object();

        /// <summary>
        /// 指令类型数组
        /// </summary>
        private List<CTG_CommandType> m_listCommandType = new List<CTG_CommandType>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public CTG_CommandTypeManage()
        {
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~CTG_CommandTypeManage()
        {
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// 获取指令类型数组
        /// </summary>
        public List<CTG_CommandType> ListCommandType
        {
            // Takes m_syncObj, so the copy is never made from a list that InitCommandType is in
            // the middle of clearing or refilling.
            get
            {
                lock (m_syncObj)
                {
                    if (m_listCommandType != null)
                    {
                        // new List<T>(collection) copies only the references. Callers may add,
                        // remove or reorder items in the returned list without touching the
                        // catalogue. The CTG_CommandType objects inside are the same instances
                        // GetCommandType returns, so changing one of them changes the catalogue
                        // too. The copy keeps initialization order, General entries first and
                        // Automation entries last: 215 entries after a full InitCommandType.
                        return new List<CTG_CommandType>(m_listCommandType);
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// 获取指令分类
        /// </summary>
        /// <param name="cmdID">指令ID</param>
        /// <returns>指令类型</returns>
        public CTG_CommandType GetCommandType(ECommand cmdID)
        {
            // The lock spans the whole scan, so a concurrent InitCommandType cannot clear or
            // refill the list during the enumeration. A foreach over a List that changes
            // underneath it throws InvalidOperationException.
            lock (m_syncObj)
            {
                // Linear scan in insertion order; the first entry whose CmdID equals cmdID wins.
                // Looking up Cmd_Alarm, the first General entry, takes one comparison.
                // Cmd_Automation_LockMotor, the last Automation entry, is reached only after all
                // 215 entries have been compared.
                foreach (CTG_CommandType Type in m_listCommandType)
                {
                    if (Type.CmdID == cmdID)
                    {
                        // Returns the stored instance itself, so every caller that looks up the
                        // same ID shares one object with the catalogue.
                        return Type;
                    }
                }

                // Reached when no entry carries this ID, which includes every lookup made before
                // InitCommandType has filled the list; callers must handle null.
                return null;
            }
        }

        /// <summary>
        /// Builds the three connection commands. Like every group builder here, it gathers entries
        /// in a local list first, so the category loop below stamps only this group and never
        /// re-tags entries added by earlier builders. It takes no lock itself and runs under the
        /// m_syncObj lock that InitCommandType holds.
        /// </summary>
        private void InitCommandType_Connection()
        {
            List<CTG_CommandType> lstCtrlCmdType = new List<CTG_CommandType>();     
            CTG_CommandType cmdType = null;

            //创建指令类型
            cmdType = new CTG_CommandType(ECommand.Cmd_SoftConnect, "SoftConnect", "Device connect", 1, false);
            // SoftConnect is the only connection command with a definition: one Input built from
            // 1, 2 and 1, and a constructor count of 1. In every entry of this file that count
            // equals the number of ListPara additions that follow, so adding or removing a
            // definition here means changing the count with it.
            cmdType.ListPara.Add(new CTG_CommandPara_Input(1, 2, 1));
            lstCtrlCmdType.Add(cmdType);

            // Disconnect and IsConnect pass a count of 0 and add nothing to ListPara; like
            // SoftConnect they pass false for the flag.
            cmdType = new CTG_CommandType(ECommand.Cmd_SoftDisconnect, "SoftDisconnect", "Device disconnect", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SoftIsConnect, "SoftIsConnect", "Is device connect", 0, false);
            lstCtrlCmdType.Add(cmdType);

            foreach (CTG_CommandType commandType in lstCtrlCmdType)
            {
                // The category is assigned after all entries of the group are built and before any
                // of them reaches the shared list.
                commandType.CommandType = EnumCommandType.Connection;
            }

            // AddRange appends to the end of the catalogue. InitCommandType calls the General
            // builder first, so these three commands land at positions 58 to 60.
            m_listCommandType.AddRange(lstCtrlCmdType);
        }

        /// <summary>
        /// 初始化控制指令
        /// </summary>
        private void InitCommandType_Laser()
        {
            // Builds the 14 laser commands, tagged LaserControl below, which occupy positions 61
            // to 74 after Connection.
            List<CTG_CommandType> lstCtrlCmdType = new List<CTG_CommandType>();

            //创建指令类型
            CTG_CommandType cmdType = null;
            // The six on/off laser entries, from here through Cmd_InfraredLaser, each take a
            // single Switch definition with a count of 1 and pass true for the flag.
            cmdType = new CTG_CommandType(ECommand.Cmd_RedLaser, "RedLaser", "Red Laser Switch", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_BlueLaser, "BlueLaser", "Blue Laser Switch", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_VioletLaser, "VioletLaser", "Violet Laser Switch", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_UVLaser, "YGLaser", "Yellow-Green Laser Switch", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_UltravioletLaser, "UltravioletLaser", "Ultraviolet Laser Switch", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_InfraredLaser, "InfraredLaser", "Infrared Laser Switch", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            // From here, the commands that carry extra values share the same two leading Input
            // definitions, built from (1, 3, 1) and (0, 1, 1). Set Laser Type and Set PD Gain
            // append a third, typed definition. Laser Output appends two more Inputs. The getters,
            // Laser Temperature, Get PD Gain and Laser Input, stop after the shared pair with a
            // count of 2.
            cmdType = new CTG_CommandType(ECommand.Cmd_Set_Laser_Type, "Set Laser Type", "Set Laser Type", 3, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(1, 3, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 1, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Laser_Type());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Laser_Temperature, "Get Laser Temperature", "Get Laser Temperature", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(1, 3, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 1, 1));
            lstCtrlCmdType.Add(cmdType);
          
            cmdType = new CTG_CommandType(ECommand.Cmd_Laser_PD_Gain_Set, "Set PD Gain", "Set PD Gain", 3, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(1, 3, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 1, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_PD_Gain());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Laser_PD_Gain_Get, "Get PD Gain", "Get PD Gain", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(1, 3, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 1, 1));
            lstCtrlCmdType.Add(cmdType);

            // The two Config commands take no parameters: a count of 0 and an empty ListPara.
            cmdType = new CTG_CommandType(ECommand.Cmd_SetLaserCurrentConfig, "Set Laser Current Config", "Set Laser Current Config", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetLaserPDGainConfig, "Set Laser PD Gain Config", "Set Laser PD Gain Config", 0, true);
            lstCtrlCmdType.Add(cmdType);
           
            // Four definitions, so the count is 4. The two trailing Inputs are built from the same
            // (0, 255, 1) but are separate objects, so changing one does not change the other.
            cmdType = new CTG_CommandType(ECommand.Cmd_Laser_Output, "Laser Output", "Laser Output", 4, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(1, 3, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 1, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 255, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 255, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Laser_Input, "Laser Input", "Laser Input", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(1, 3, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 1, 1));
            lstCtrlCmdType.Add(cmdType);

            foreach (CTG_CommandType commandType in lstCtrlCmdType)
            {
                commandType.CommandType = EnumCommandType.LaserControl;
            }

            // Appends the laser group after Connection; every entry now carries LaserControl.
            m_listCommandType.AddRange(lstCtrlCmdType);
        }

        /// <summary>
        /// 初始化流路指令
        /// </summary>
        private void InitCommandType_Fluid()
        {
            // Builds 15 fluidics commands tagged FluidControl, placed at positions 75 to 89. All
            // of them pass true for the flag.
            List<CTG_CommandType> lstCtrlCmdType = new List<CTG_CommandType>();

            //创建指令类型
            CTG_CommandType cmdType = null;
            // Fluidics entries use three one-value definition kinds. Switch serves SheathVM,
            // DCMotorPower and the PV valve entries; Run serves SheathDP and LiquidDischargePP;
            // RunEx serves SamplePP, SamplePPFluidSpeed, SamplePPConfig, WashPP and the two motor
            // commands.
            cmdType = new CTG_CommandType(ECommand.Cmd_SheathVM, "SheathVM", "Sheath VM Control", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SheathDP, "SheathDP", "Sheath DP Control", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Run());
            lstCtrlCmdType.Add(cmdType);

            // SamplePP and SamplePPFluidSpeed both lead with RunEx but differ in their second
            // Input: (2048, 63488, 1) here versus (0, 1000, 1) in the next entry. SamplePPConfig
            // keeps only the RunEx definition, count 1.
            cmdType = new CTG_CommandType(ECommand.Cmd_SamplePP, "SamplePP", "Sample PP Control", 2, true);            
            cmdType.ListPara.Add(new CTG_CommandPara_RunEx());
            cmdType.ListPara.Add(new CTG_CommandPara_Input(2048, 63488, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SamplePPFluidSpeed, "SamplePPFluidSpeed", "Sample PP control from fluid speed", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_RunEx());
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 1000, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SamplePPConfig, "SamplePPConfig", "Sample PP Control form config", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_RunEx());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_LiquidDischargePP, "LiquidDischargePP", "Liquid Discharge PP Control", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Run());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_WashPP, "WashPP", "Wash PP Control", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_RunEx());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SheathPV, "SheathPV", "Sheath PV Control", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_ThrottlePV, "ThrottlePV", "Throttle PV Control", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_BypassPV, "BypassPV", "Sheath Flow Bypass PV Control", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_WastePV, "WastePV", "Waste PV Control", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_BubblePV, "BubblePV", "Bubble PV Control", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            // StepMotor and DCMotor build identical three-part lists: Input (0, 7, 1), then RunEx,
            // then the same (2048, 63488, 1) Input used by SamplePP. Only the ECommand ID, the
            // names and the catalogue position tell them apart.
            cmdType = new CTG_CommandType(ECommand.Cmd_StepMotor, "StepMotor", "Step motor control", 3, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 7, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_RunEx());
            cmdType.ListPara.Add(new CTG_CommandPara_Input(2048, 63488, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_DCMotor, "DCMotor", "DC motor control", 3, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 7, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_RunEx());
            cmdType.ListPara.Add(new CTG_CommandPara_Input(2048, 63488, 1));
            lstCtrlCmdType.Add(cmdType);

            // DCMotorPower is a plain Switch, registered as its own command separate from DCMotor.
            cmdType = new CTG_CommandType(ECommand.Cmd_DCMotorPower, "DCMotorPower", "DC Motor Power Control", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            foreach (CTG_CommandType commandType in lstCtrlCmdType)
            {
                commandType.CommandType = EnumCommandType.FluidControl;
            }

            m_listCommandType.AddRange(lstCtrlCmdType);            
        }

        /// <summary>
        /// 采集指令
        /// </summary>
        private void InitCommandType_Acquisition(CTG_Cytometer_RDC.CytometerInfo info)
        {
            // Builds the 26 acquisition commands at positions 90 to 115. info is handed to every
            // Channel_AD and Channel_DA definition constructed here. Each InitCommandType call
            // therefore rebuilds these definitions from whatever CytometerInfo that call receives.
            List<CTG_CommandType> lstCtrlCmdType = new List<CTG_CommandType>();

            //创建指令类型
            CTG_CommandType cmdType = null;
            // Delay, Delta and HV settings come in triples. The per-channel command takes a
            // channel definition plus a value, the all-channel command takes one InputList built
            // with 16, and the Config command takes nothing.
            cmdType = new CTG_CommandType(ECommand.Cmd_SetDelay, "SetDelay", "Channel Delay setting", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Channel_AD(info));
            // The Delay value Input is built from -500 and 500, the only negative first argument
            // in this group apart from the short-based Input of SetWaveParam; Delta uses (0, 127,
            // 1).
            cmdType.ListPara.Add(new CTG_CommandPara_Input(-500, 500, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetDelays, "SetDelays", "All Channel Delay setting", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_InputList(16));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetDelayConfig, "SetDelayConfig", "All Channel Delay setting with config file", 0, true);
            lstCtrlCmdType.Add(cmdType);
            
            cmdType = new CTG_CommandType(ECommand.Cmd_GetDelayEnable, "GetDelayEnable", "Get Delay Enable", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_GetActualDelay, "GetActualDelay", "Get Actual Delay", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetDelta, "SetDelta", "window size adjust value", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Channel_AD(info));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 127, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetDeltas, "SetDeltas", "All channel window size adjust value", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_InputList(16));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetDeltaConfig, "SetDeltaConfig", "All channel window size adjust value with config file", 0, true);
            lstCtrlCmdType.Add(cmdType);
            //创建指令类型

            cmdType = new CTG_CommandType(ECommand.Cmd_SetHV, "SetHV", "Set HV Value", 2, true);
            // HV addresses channels through Channel_DA rather than Channel_AD. Its value Input is
            // built from CTG_GainDefine.GainMin and GainMax, so changing those constants changes
            // this definition the next time InitCommandType runs.
            cmdType.ListPara.Add(new CTG_CommandPara_Channel_DA(info));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(CTG_Cytometer_RDC.CTG_GainDefine.GainMin, CTG_Cytometer_RDC.CTG_GainDefine.GainMax, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetHVs, "SetHVs", "Set All Channel HV Value", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_InputList(16));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetHVConfig, "SetHVConfig", "Set All Channel HV with config file Value", 0, true);
            lstCtrlCmdType.Add(cmdType);

            // SetTVal and SetTTVal take the same pair of plain Inputs, (0, 31, 1) then (0, 255,
            // 1), instead of a channel definition.
            cmdType = new CTG_CommandType(ECommand.Cmd_SetTVal, "SetTVal", "set triger value", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 31, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 255, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetTTVal, "SetTTVal", "set end triger value", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 31, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 255, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetTriggerLogic, "SetTriggerLogic", "set trigger logic", 3, true);
            // SetTriggerLogic builds two separate Channel_AD definitions from the same info, then
            // a Logic definition, for a count of 3.
            cmdType.ListPara.Add(new CTG_CommandPara_Channel_AD(info));
            cmdType.ListPara.Add(new CTG_CommandPara_Channel_AD(info));
            cmdType.ListPara.Add(new CTG_CommandPara_Logic());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetTriggerLogicConfig, "SetTriggerLogicConfig", "set trigger logic from config", 0, true);
            lstCtrlCmdType.Add(cmdType);
  
            cmdType = new CTG_CommandType(ECommand.Cmd_SetWaveParam, "SetWaveParam", "Set Wave Params", 3, true);
            // 0xf is 15. The third Input is built from short.MinValue and short.MaxValue, -32768
            // and 32767.
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 0xf, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 1, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(short.MinValue, short.MaxValue, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_GetWaveData, "GetWaveData", "Get Wave data", 0, true);
            lstCtrlCmdType.Add(cmdType);
         
            cmdType = new CTG_CommandType(ECommand.Cmd_WaveCollectStart, "WaveCollectStart", "Start Wave Collect", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_WaveCollectStop, "WaveCollectStop", "Stop Wave Collect", 0, true);
            lstCtrlCmdType.Add(cmdType);

            // From SetThreshold to the end of this group the flag is false, while the earlier
            // acquisition entries pass true. SetThreshold follows its channel with two Input and
            // Switch pairs, each Input built from 0 and 1048575, for a count of 5.
            cmdType = new CTG_CommandType(ECommand.Cmd_SetThreshold, "SetThreshold", "Channel Threshold setting", 5, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Channel_AD(info));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 1048575, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 1048575, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            // The all-channel threshold list is built with 40, rather than the 16 used by the
            // Delay, Delta, HV and TIA list commands.
            cmdType = new CTG_CommandType(ECommand.Cmd_SetThresholds, "SetThresholds", "All Channel Threshold setting", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_InputList(40));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetThresholdConfig, "SetThresholdConfig", "All Channel Threshold setting with config file", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetActualDelayThreshold, "SetActualDelayThreshold", "Set Actual Delay Threshold", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 1000000000, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetTIA, "SetTIA", "Set TIA Value", 2, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Channel_DA(info));
            // TIA uses Channel_DA like HV, but its value Input is built from
            // CTG_GainDefine.DetectorMin and DetectorMax instead of the gain constants.
            cmdType.ListPara.Add(new CTG_CommandPara_Input(CTG_Cytometer_RDC.CTG_GainDefine.DetectorMin, CTG_Cytometer_RDC.CTG_GainDefine.DetectorMax, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetTIAs, "SetTIAs", "Set All Channel TIA Value", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_InputList(16));
            lstCtrlCmdType.Add(cmdType);

            // SetChannel is the last acquisition entry and takes a single Channel_AD built from
            // info.
            cmdType = new CTG_CommandType(ECommand.Cmd_SetChannel, "SetChannel", "Set Triger Channel", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Channel_AD(info));
            lstCtrlCmdType.Add(cmdType);

            foreach (CTG_CommandType commandType in lstCtrlCmdType)
            {
                // Every acquisition entry, including the false-flag ones after SetThreshold, gets
                // the Acquisition category here.
                commandType.CommandType = EnumCommandType.Acquisition;
            }

            m_listCommandType.AddRange(lstCtrlCmdType);
        }

        /// <summary>
        /// 初始化半自动指令
        /// </summary>
        private void InitCommandType_SemiAutomatic()
        {
            // Builds eight sampler commands tagged SemiAutomatic, at positions 116 to 123; all
            // pass true for the flag.
            List<CTG_CommandType> lstCtrlCmdType = new List<CTG_CommandType>();

            //创建指令类型
            CTG_CommandType cmdType = null;       
            cmdType = new CTG_CommandType(ECommand.Cmd_Sampler_Status, "Sampler Status", "Sampler Status", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_SamplerStatus());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Sampler_Reset, "Sampler Reset", "Sampler Reset", 0, true);
            lstCtrlCmdType.Add(cmdType);

            // Sampler Control combines a SamplerControl definition with two Inputs, (0, 5000, 1)
            // and (10, 1000, 1), hence the count of 3.
            cmdType = new CTG_CommandType(ECommand.Cmd_Sampler_Control, "Sampler Control", "Sampler Control", 3, true);
            cmdType.ListPara.Add(new CTG_CommandPara_SamplerControl());
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 5000, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(10, 1000, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Sampler_Shake, "Sampler Shake", "Sampler Shake", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Sampler_StepMotor, "Sampler StepMotor", "Sampler StepMotor", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(200, 1000, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Sampler_StepMotorLock, "Sampler StepMotor Lock", "Sampler StepMotor Lock", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            // Move Z uses an Input built from the signed short range, -32768 to 32767. Offset Z
            // below starts at 0 and runs to ushort.MaxValue, 65535.
            cmdType = new CTG_CommandType(ECommand.Cmd_Sampler_MoveZ, "Sampler Move Z", "Sampler Move Z", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(short.MinValue, short.MaxValue, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Sampler_OffsetZ, "Sampler Offset Z", "Sampler Offset Z", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, ushort.MaxValue, 1));
            lstCtrlCmdType.Add(cmdType);

            foreach (CTG_CommandType commandType in lstCtrlCmdType)
            {
                commandType.CommandType = EnumCommandType.SemiAutomatic;
            }

            m_listCommandType.AddRange(lstCtrlCmdType);
        }        
       
        /// <summary>
        /// 初始化管路盘指令
        /// </summary>
        private void InitCommandType_TubePlate()
        {
            // Builds 12 tube-plate commands, every one passing false for the flag. InitCommandType
            // calls this after the PlateLoader builder, so these entries sit at positions 138 to
            // 149 even though the method appears earlier in the file.
            List<CTG_CommandType> lstCtrlCmdType = new List<CTG_CommandType>();

            //创建指令类型
            CTG_CommandType cmdType = null;
            // The four reset commands, and the four status queries at the end of the group, take
            // no parameters.
            cmdType = new CTG_CommandType(ECommand.Cmd_TubePlate_Reset, "Tube Plate Reset", "Tube Plate Reset", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_TubePlate_ResetZ, "Tube Plate Reset Z", "Tube Plate Reset Z", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_TubePlate_ResetX, "Tube Plate Reset X", "Tube Plate Reset X", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_TubePlate_ResetNeedle, "Tube Plate Reset Needle", "Tube Plate Reset Needle", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_TubePlate_MoveZ, "Tube Plate Move Z", "Tube Plate Move Z", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(short.MinValue, short.MaxValue, 1));
            lstCtrlCmdType.Add(cmdType);

            // X movement comes in two forms. By-step uses an Input built from the full signed
            // short range; by-position starts at 0 and runs to short.MaxValue, 32767.
            cmdType = new CTG_CommandType(ECommand.Cmd_TubePlate_MoveXByStep, "Tube Plate Move X", "Tube Plate Move X", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(short.MinValue, short.MaxValue, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_TubePlate_MoveXByPosition, "Tube Plate Move Tube", "Tube Plate Move Tube", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, short.MaxValue, 1));
            lstCtrlCmdType.Add(cmdType);

            // Move Needle takes a dedicated TubePlate_NeedlePosition definition rather than a
            // numeric Input.
            cmdType = new CTG_CommandType(ECommand.Cmd_TubePlate_MoveNeedle, "Tube Plate Move Needle", "Tube Plate Move Needle", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_TubePlate_NeedlePosition());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_TubePlate_Status_Exec, "Tube Plate Status Exec", "Tube Plate Status Exec", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_TubePlate_ExistTube, "Tube Plate Exist Tube", "Tube Plate Exist Tube", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_TubePlate_Covered, "Tube Plate Covered", "Tube Plate Covered", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_TubePlate_Status, "Tube Plate Status", "Tube Plate Status", 0, false);
            lstCtrlCmdType.Add(cmdType);

            foreach (CTG_CommandType commandType in lstCtrlCmdType)
            {
                commandType.CommandType = EnumCommandType.TubePlate;
            }

            m_listCommandType.AddRange(lstCtrlCmdType);
        }

        /// <summary>
        /// 初始化全自动指令
        /// </summary>
        private void InitCommandType_PlateLoader()
        {
            // Builds 14 fully-automatic loader commands tagged PlateLoader, placed at positions
            // 124 to 137. InitCommandType calls this builder before the TubePlate one.
            List<CTG_CommandType> lstCtrlCmdType = new List<CTG_CommandType>();

            //创建指令类型
            CTG_CommandType cmdType = null;
            cmdType = new CTG_CommandType(ECommand.Cmd_FullAuto_ResetAll, "Reset(Fully-Auto)", "Reset(Fully-Auto)", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_FullAuto_Mode, "Mode(Fully-Auto)", "Mode(Fully-Auto)", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_FullAuto_Mode());
            lstCtrlCmdType.Add(cmdType);

            // MoveY, MoveX and MoveZ each take one Input built from -65536 and 65535.
            cmdType = new CTG_CommandType(ECommand.Cmd_FullAuto_MoveY, "Move Y(Fully-Auto)", "Move Y(Fully-Auto)", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(-65536, 65535, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_FullAuto_MoveX, "Move X(Fully-Auto)", "Move X(Fully-Auto)", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(-65536, 65535, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_FullAuto_MoveZ, "Move Z(Fully-Auto)", "Move Z(Fully-Auto)", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(-65536, 65535, 1));
            lstCtrlCmdType.Add(cmdType);    
            
            // Sampling position takes two Inputs, each built from -128 and 127, for a count of 2.
            cmdType = new CTG_CommandType(ECommand.Cmd_FullAuto_Sampling, "Sampling Position(Fully-Auto)", "Sampling Position(Fully-Auto)", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(-128, 127, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(-128, 127, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_FullAuto_InAndOut, "In and Out(Fully-Auto)", "In and Out(Fully-Auto)", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_FullAuto_InAndOut());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_FullAuto_ResetY, "Reset Y(Fully-Auto)", "Reset Y(Fully-Auto)", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_FullAuto_ResetX, "Reset X(Fully-Auto)", "Reset X(Fully-Auto)", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_FullAuto_ResetZ, "Reset Z(Fully-Auto)", "Reset Z(Fully-Auto)", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_FullAuto_Status, "Status(Fully-Auto)", "Status(Fully-Auto)", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_FullAuto_Status_Exec, "Status_Exec(Fully-Auto)", "Status_Exec(Fully-Auto)", 0, true);
            lstCtrlCmdType.Add(cmdType);

            // The two vibration-frequency entries pass false for the flag, unlike the twelve
            // loader entries above, which pass true.
            cmdType = new CTG_CommandType(ECommand.Cmd_FAS_VibrationFrequence_Set, "Set Vibration Frequence", "Set Vibration Frequence", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_FSAVibrationFrequence());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_FAS_VibrationFrequence_Get, "Get Vibration Frequence", "Get Vibration Frequence", 0, false);
            lstCtrlCmdType.Add(cmdType);

            foreach (CTG_CommandType commandType in lstCtrlCmdType)
            {
                commandType.CommandType = EnumCommandType.PlateLoader;
            }

            m_listCommandType.AddRange(lstCtrlCmdType);
        }

        /// <summary>
        /// 其他指令
        /// </summary>
        private void InitCommandType_General(CTG_Cytometer_RDC.CytometerInfo info)
        {
            // Builds the 58 general commands. InitCommandType adds this group first, so it takes
            // positions 0 to 57 and is the quickest for GetCommandType to reach. info is used only
            // by the SetMonChannel definition.
            List<CTG_CommandType> lstCtrlCmdType = new List<CTG_CommandType>();

            //创建指令类型
            CTG_CommandType cmdType = null;       
            // Alarm, Alarm Enable and Indicator each take a single Switch, count 1.
            cmdType = new CTG_CommandType(ECommand.Cmd_Alarm, "Alarm", "Alarm Control", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_AlarmEnable, "Alarm Enable", "Alarm Enable", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Indicator, "Indicator", "Indicator Control", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            // I2C Output and I2C Input share the leading Inputs (1, 6, 1) and (0, 511, 1). Output
            // then takes an InputList built with 16, and input takes a single (0, 23, 1) Input;
            // both have a count of 3.
            cmdType = new CTG_CommandType(ECommand.Cmd_I2C_Output, "I2C Output", "I2C output", 3, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(1, 6, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 511, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_InputList(16));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_I2C_Input, "I2C Input", "I2C input", 3, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(1, 6, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 511, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 23, 1));
            lstCtrlCmdType.Add(cmdType);

            // Of the device-info and sampler-type queries, only the setter carries a definition, a
            // Sampler_Type; the getters pass a count of 0.
            cmdType = new CTG_CommandType(ECommand.Cmd_GetDeviceInfo, "Get Device Info", "Get Device Info", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SamplerType_Set, "Set Sampler Type", "Set Sampler Type", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Sampler_Type());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SamplerType_Get, "Get Sampler Type", "Get Sampler Type", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SamplerTypeUsing_Get, "Get Sampler Type Using", "Get Sampler Type Using", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Dongle_Get, "Get Dongle", "Get Dongle", 0, true);
            lstCtrlCmdType.Add(cmdType);

            // Set Dongle pairs an Input built from 1 and 12 with an InputList also built with 12,
            // for a count of 2.
            cmdType = new CTG_CommandType(ECommand.Cmd_Dongle_Set, "Set Dongle", "Set Dongle", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(1, 12, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_InputList(12));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Set_DeviceType, "Set device type", "Set device type", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Device_Type());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Status, "Status", "Status", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Cytometer_PowerControl, "Power Control", "Power Control", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Cytometer_PowerStatus, "Power Status", "Power Status", 0, true);
            lstCtrlCmdType.Add(cmdType);

            // IO Output takes a (0, 25, 1) Input plus an InputBit definition; IO Input, next,
            // takes none.
            cmdType = new CTG_CommandType(ECommand.Cmd_IO_Output, "IO Output", "IO output", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 25, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_InputBit());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_IO_Input, "IO Input", "IO input", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_LED_Output, "LED Output", "LED Output", 1, true);
            cmdType.ListPara.Add( new CTG_CommandPara_Color());
            lstCtrlCmdType.Add(cmdType);

            // From SetHVMode to the end of this group every entry passes false for the flag; the
            // entries above pass true. SetHVMode takes a TIAMode definition.
            cmdType = new CTG_CommandType(ECommand.Cmd_SetHVMode, "SetHVMode", "set HV mode value", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_TIAMode());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetSimCell, "SetSimCell", "Set simulate cell width", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 16, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetSimDelay, "SetSimDelay", "Set simulate delay time", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 255, 1));
            lstCtrlCmdType.Add(cmdType);

            // SetMonChannel is the only general command whose definition is built from info.
            cmdType = new CTG_CommandType(ECommand.Cmd_SetMonChannel, "SetMonChannel", "set monitor channel", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Channel_AD(info));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetMonScale, "SetMonScale", "set monitor scale", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 255, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetMonTriggerVal, "SetMonTriggerVal", "Set monitor trigger voltage value", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 32767, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SetGPIO4, "SetGPIO4", "set GPOI4 data", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 255, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_DebugAD, "DebugAD", "Debug AD", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 65535, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_GetMonitorDataFilter, "GetMonitorDataFilter", "Get Monitor Data Filter", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_GetMonitorData, "GetMonitorData", "Get Monitor Data", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_GetMonitor2Data, "GetMonitor2Data", "Get Monitor 2 Data", 0, false);
            lstCtrlCmdType.Add(cmdType);

            // From Bubble through WashOut, the device operation commands carry no parameters and a
            // count of 0.
            cmdType = new CTG_CommandType(ECommand.Cmd_Bubble, "Bubble", "Bubble", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Bypass, "FlowBypass", "Sheath Flow bypass PV", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Clean, "Clean", "Clean", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_OpenLaser, "OpenLaser", "OpenLaser", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_RunLow, "RunLow", "run device with sample low speed", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_RunMiddle, "RunMiddle", "run device with sample middle speed", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_RunHigh, "RunHigh", "run device with sample high speed", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Run, "Run", "run device with sample no speed", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_StopClean, "StopClean", "Clean Device and Stop Device", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Stop, "Stop", "stop Device", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_WashIn, "WashIn", "Wash in Device", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_WashOut, "WashOut", "Wash out Device", 0, false);
            lstCtrlCmdType.Add(cmdType);

            // RS485 Input and Output share a leading (0, 7, 1) Input. Input adds a (0, 24, 1)
            // Input, while Output adds an InputList built with 8.
            cmdType = new CTG_CommandType(ECommand.Cmd_RS485_Input, "RS485 Input", "RS485 Input", 2, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 7, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 24, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_RS485_Output, "RS485 Output", "RS485 Output", 2, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 7, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_InputList(8));
            lstCtrlCmdType.Add(cmdType);

            // Of the Soft* operation commands, only SoftRun takes a definition: a Channel,
            // constructed without info, unlike Channel_AD and Channel_DA.
            cmdType = new CTG_CommandType(ECommand.Cmd_SoftRun, "SoftRun", "Soft Run Operate", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Channel());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SoftStop, "SoftStop", "Soft Stop Operate", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SoftPause, "SoftPause", "Soft Pause Operate", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SoftContinue, "SoftContinue", "Soft Continue Operate", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SoftRestart, "SoftRestart", "Soft Restart Operate", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SoftInitialize, "SoftInitialize", "Soft Initialize Operate", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SoftExit, "SoftExit", "Soft Exit Operate", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SoftPrime, "SoftPrime", "Soft Prime Operate", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SoftClean, "SoftClean", "Soft Clean Operate", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SoftOperate1, "SoftOperate1", "Soft Operate 1", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SoftOperate2, "SoftOperate2", "Soft Operate 2", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SoftOperate3, "SoftOperate3", "Soft Operate 3", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SoftOperate4, "SoftOperate4", "Soft Operate 4", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_SoftCheckDataSrc, "SoftCheckDataSrc", "Check Data Source is use simulate", 0, false);
            lstCtrlCmdType.Add(cmdType);

            // SoftSetLog, the last general entry, takes a single Switch.
            cmdType = new CTG_CommandType(ECommand.Cmd_SoftSetLog, "SoftSetLog", "Set Data log", 1, false);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            m_listCommandType.AddRange(lstCtrlCmdType);
        }

        /// <summary>
        /// 初始化自动化控制指令
        /// </summary>
        public void InitCommandType_Automation()
        {
            // Builds 65 automation commands tagged Automation, the last group InitCommandType
            // adds, at positions 150 to 214. Inside InitCommandType it runs under m_syncObj. A
            // further call appends another 65 entries, and GetCommandType would still return the
            // first entry for each ID.
            List<CTG_CommandType> lstCtrlCmdType = new List<CTG_CommandType>();

            //创建指令类型
            CTG_CommandType cmdType = null;
            // Connect and IsConnect pass false for the flag; every other automation entry passes
            // true.
            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_Connect, "Auto Connect", "Auto Connect", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_IsConnect, "AutomationIsConnected", "Is automation connected", 0, false);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_Check, "Auto Check", "Auto Check", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_Version, "Auto Version", "Auto Version", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_SetMode, "Auto SetMode", "Auto SetMode", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Automation_Mode());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_GetMode, "Auto GetMode", "Auto GetMode", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_Power, "Auto Power", "Auto Power", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_CapStatus, "Auto Cap", "Auto Cap", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_Bay, "Auto Bay", "Auto Bay", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_Barcode, "Auto Barcode", "Auto Barcode", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_StepAll, "Auto All Step", "Auto All Step", 0, true);
            lstCtrlCmdType.Add(cmdType);

            // Tube and plate variants mirror each other. Set Original Position takes two Inputs
            // built from -9999 and 9999, and Set Probe Adjust takes one InputList, built with 32
            // for tube and 96 for plate. The getters take nothing, and Mix takes a Run definition
            // plus a (1, 4, 1) Input.
            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_TubePlate_SetOriginalPosition, "Auto Set Start Position(Tube)", "Auto Set Start Position(Tube)", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(-9999, 9999, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(-9999, 9999, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_TubePlate_GetOriginalPosition, "Auto Get Start Position(Tube)", "Auto Get Start Position(Tube)", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_TubePlate_SetProbeAdjust, "Auto Set Probe Position(Tube)", "Auto Set Probe Position(Tube)", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_InputList(32));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_TubePlate_GetProbeAdjust, "Auto Get Probe Position(Tube)", "Auto Get Probe Position(Tube)", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_TubePlate_Mix, "Auto Mix(Tube)", "Auto Mix(Tube)", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Run());
            cmdType.ListPara.Add(new CTG_CommandPara_Input(1, 4, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_WellPlate96_SetOriginalPosition, "Auto Set Start Position(Plate)", "Auto Set Start Position(Plate)", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(-9999, 9999, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(-9999, 9999, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_WellPlate96_GetOriginalPosition, "Auto Get Start Position(Plate)", "Auto Get Start Position(Plate)", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_WellPlate96_SetProbeAdjust, "Auto Set Probe Position(Plate)", "Auto Set Probe Position(Plate)", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_InputList(96));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_WellPlate96_GetProbeAdjust, "Auto Get Probe Position(Plate)", "Auto Get Probe Position(Plate)", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_WellPlate96_Mix, "Auto Mix(Plate)", "Auto Mix(Plate)", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Run());
            cmdType.ListPara.Add(new CTG_CommandPara_Input(1, 4, 1));
            lstCtrlCmdType.Add(cmdType);

            // Reset Mix exists only in the plate form and takes no parameters.
            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_WellPlate96_Reset_Mix, "Auto Reset Mix(Plate)", "Auto Reset Mix(Plate)", 0, true);
            lstCtrlCmdType.Add(cmdType);

            // The X, Y, Z and E axes repeat one group of four commands. Reset takes no parameters,
            // Move takes one Input built from -9999 and 9999, and MoveStatus and Step take none.
            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_ResetX, "Auto Reset X", "Auto Reset X", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_MoveX, "Auto Move X", "Auto Move X", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(-9999, 9999, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_MoveStatusX, "Auto Move Status X", "Auto Move Status X", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_StepX, "Auto Get Step X", "Auto Get Step X", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_ResetY, "Auto Reset Y", "Auto Reset Y", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_MoveY, "Auto Move Y", "Auto Move Y", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(-9999, 9999, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_MoveStatusY, "Auto Move Status Y", "Auto Move Status Y", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_StepY, "Auto Get Step Y", "Auto Get Step Y", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_ResetZ, "Auto Reset Z", "Auto Reset Z", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_MoveZ, "Auto Move Z", "Auto Move Z", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(-9999, 9999, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_MoveStatusZ, "Auto Move Status Z", "Auto Move Status Z", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_StepZ, "Auto Get Step Z", "Auto Get Step Z", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_ResetE, "Auto Reset Rise Tube", "Auto Reset Rise Tube", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_MoveE, "Auto Move Rise Tube", "Auto Move Rise Tube", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(-9999, 9999, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_MoveStatusE, "Auto Move Status Rise Tube", "Auto Move Status Rise Tube", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_StepE, "Auto Get Step Rise Tube", "Auto Get Step Rise Tube", 0, true);
            lstCtrlCmdType.Add(cmdType);

            // Write EEPROM and Read EEPROM share a leading (0, 4095, 1) Input. Write follows it
            // with an InputList built with 255, and Read with a single (0, 255, 1) Input.
            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_Write_EEPROM, "Auto Write EEPROM", "Auto Write EEPROM", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 4095, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_InputList(255));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_Read_EEPROM, "Auto Read EEPROM", "Auto Read EEPROM", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 4095, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(0, 255, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_PhotoStatus, "Auto Photo Status", "Auto Photo Status", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_TubeStatus, "Auto Tube Status", "Auto Tube Status", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_SetUserMode, "Auto Set User Mode", "Auto Set User Mode", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Automation_UserMode());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_GetUserMode, "Auto Get User Mode", "Auto Get User Mode", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_SetAlarmEnable, "Auto Set Alarm Enable", "Auto Set Alarm Enable", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Enabel());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_GetAlarmEnable, "Auto Get Alarm Enable", "Auto Get Alarm Enable", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_SetSwitch_ResetAfterCloseCap, "Auto Set Switch Reset After Close Cap", "Auto Set Switch Reset After Close Cap", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Switch());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_GetSwitch_ResetAfterCloseCap, "Auto Get Switch Reset After Close Cap", "Auto Get Switch Reset After Close Cap", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_EmergencyStop, "Auto Emergency Stop", "Auto Emergency Stop", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_MuteAlarm, "Auto Mute Alarm", "Auto Mute Alarm", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_GetTubeMixSpeed, "Auto Get Tube Mix Speed", "Auto Get Tube Mix Speed", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_GetPlateMixSpeed, "Auto Get Plate Mix Speed", "Auto Get Plate Mix Speed", 0, true);
            lstCtrlCmdType.Add(cmdType);

            // The three Set Light commands each build their own Automation_Light_Status
            // definition; the matching getters take nothing.
            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_SetRedLight, "Auto Set Red Light", "Auto Set Red Light", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Automation_Light_Status());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_SetGreenLight, "Auto Set Green Light", "Auto Set Green Light", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Automation_Light_Status());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_SetYellowLight, "Auto Set Yellow Light", "Auto Set Yellow Light", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Automation_Light_Status());
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_GetRedLight, "Auto Get Red Light", "Auto Get Red Light", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_GetGreenLight, "Auto Get Green Light", "Auto Get Green Light", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_GetYellowLight, "Auto Get Yellow Light", "Auto Get Yellow Light", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_SetBeep, "Auto Set Beep Status", "Auto Set Beep Status", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Automation_Beep_Status());
            lstCtrlCmdType.Add(cmdType);

            // Tube and plate mix-speed parameters differ only in the first Input: built from 2 and
            // 4 for tube, and from 2 and 5 for plate. The getters repeat that first Input alone,
            // with a count of 1.
            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_SetTubeMixSpeedParam, "Auto Set Tube Mix Speed Param", "Auto Set Tube Mix Speed Param", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(2, 4, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(1, 999, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_SetPlateMixSpeedParam, "Auto Set Plate Mix Speed Param", "Auto Set Plate Mix Speed Param", 2, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(2, 5, 1));
            cmdType.ListPara.Add(new CTG_CommandPara_Input(1, 999, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_GetTubeMixSpeedParam, "Auto Get Tube Mix Speed Param", "Auto Get Tube Mix Speed Param", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(2, 4, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_GetPlateMixSpeedParam, "Auto Get Plate Mix Speed Param", "Auto Get Plate Mix Speed Param", 1, true);
            cmdType.ListPara.Add(new CTG_CommandPara_Input(2, 5, 1));
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_RelaxMotor, "Auto Relax Motor", "Auto Relax Motor", 0, true);
            lstCtrlCmdType.Add(cmdType);

            cmdType = new CTG_CommandType(ECommand.Cmd_Automation_LockMotor, "Auto Lock Motor", "Auto Lock Motor", 0, true);
            lstCtrlCmdType.Add(cmdType);

            foreach (CTG_CommandType commandType in lstCtrlCmdType)
            {
                commandType.CommandType = EnumCommandType.Automation;
            }

            // Appends the automation group last; nothing after it adds to the catalogue.
            m_listCommandType.AddRange(lstCtrlCmdType);
        }

        #region 初始化
        /// <summary>
        /// 初始化流式指令类型
        /// </summary>
        public void InitCommandType(CTG_Cytometer_RDC.CytometerInfo info)
        {
            // Holding m_syncObj across the clear and all nine builders makes the rebuild look
            // atomic to ListCommandType and GetCommandType, which lock the same object. A reader
            // sees either the previous catalogue or the complete new one. If a builder throws, the
            // lock is released with only the groups added so far.
            lock (m_syncObj)
            {
                // Clearing first means repeated calls end with 215 entries, not 430.
                m_listCommandType.Clear();
                // Call order fixes catalogue order and so lookup order: General 58, Connection 3,
                // Laser 14, Fluid 15, Acquisition 26, SemiAutomatic 8, PlateLoader 14, TubePlate
                // 12, Automation 65. Only General and Acquisition receive info.
                InitCommandType_General(info);
                InitCommandType_Connection();
                InitCommandType_Laser();
                InitCommandType_Fluid();
                InitCommandType_Acquisition(info);
                InitCommandType_SemiAutomatic();
                InitCommandType_PlateLoader();
                InitCommandType_TubePlate();
                InitCommandType_Automation();
            }
        }
        #endregion
    }
}
