/*
 * Builds five-character error codes for instrument commands and turns them into display messages
 * of the form code, separator, text. On first access through Default or Load, a single shared
 * instance is created and its constructor fills a dictionary that maps each ECommand to a private
 * record holding a board digit and a three-digit code. GetMessage(ECommand, string) reads that
 * record and joins the board digit, the zero-padded code and the caller's sub-code. It then either
 * uses a fixed communication-error text for sub-code "5" or looks up "Error" plus the code in the
 * SRDeviceErrorCommon resources. Commands missing from the table get the fixed code 10000 with a
 * USB communication-error text.
 */
using System.Collections.Generic;

namespace BelriZa.Command
{
    /// <summary>
    /// Holds the command-to-code table behind a lazily created shared instance; the constructor is
    /// private, so callers only reach it through Default or Load, and the table is never changed
    /// after construction.
    /// </summary>
    public class CTG_CommandInfoDictionary
    {
        #region 메시지 출력을 위한 멤버 
        //커맨드 딕셔너리를 생성할 때 멤버 변수에 5자리 에러메시지의 일부 자리수를 하드코딩함
        //에러메시지 포맷은 <1자리 PCBId><3자리 Code><1자리 SubCode>

        private const int PCBIDCommon = 0;
        /// <summary>
        /// Board digits become the first character of the five-character code, so each must stay a
        /// single digit (0 to 9) to keep the code's length fixed.
        /// </summary>
        private const int PCBIDFPGA = 1;
        /// <summary>
        /// Every entry from Cmd_RedLaser to Cmd_Automation_LockMotor uses this board digit, so
        /// their codes all start with 2.
        /// </summary>
        private const int PCBSPI = 2;
        /// <summary>
        /// Used only by the Inspection entries, whose codes start at 501, so their message codes
        /// read as 3501x and upward.
        /// </summary>
        private const int PCBDAQ = 3;
        #endregion

        /// <summary>
        /// Shared instance that starts as null and is filled by Load; Default and Load both return
        /// or create this same object, so the table is built at most once per successful creation.
        /// </summary>
        private static CTG_CommandInfoDictionary m_commandInfoDictionary;
        /// <summary>
        /// Keyed by command, so each ECommand can appear only once, while several commands may
        /// share the same board digit and code; readonly keeps the reference fixed after the
        /// constructor, though entries are added during InitCommandInfoList.
        /// </summary>
        private readonly Dictionary<ECommand, CTG_CommandInfo> m_commandInfos;

        /// <summary>
        /// Creates the dictionary before filling it, because InitCommandInfoList adds straight into
        /// m_commandInfos and would fail on a null field if the order were reversed.
        /// </summary>
        private CTG_CommandInfoDictionary()
        {
            m_commandInfos = new Dictionary<ECommand, CTG_CommandInfo>();
            // Dictionary.Add throws ArgumentException on a repeated key, so a command listed twice
            // in InitCommandInfoList makes this constructor throw and the shared instance is never
            // stored.
            InitCommandInfoList();
        }

        /// <summary>
        /// Every read runs Load first, so the first caller pays for building the full table and
        /// later callers get the stored instance straight back.
        /// </summary>
        public static CTG_CommandInfoDictionary Default
        {
            get
            {
                // Ensures m_commandInfoDictionary is non-null before it is returned; without it
                // the first access would return null.
                Load();
                return m_commandInfoDictionary;
            }
        }

        /// <summary>
        /// Can also be called on its own to build the table ahead of the first GetMessage call;
        /// repeated calls do nothing once the instance exists.
        /// </summary>
        public static void Load()
        {
            if (null == m_commandInfoDictionary)
            {
                // The private constructor fills the whole table here, so after this line every
                // registered command can be looked up.
                m_commandInfoDictionary = new CTG_CommandInfoDictionary();
            }
        }

        //커맨드 딕셔너리를 생성할 때 PCBID, Code를 하드코딩
        private void InitCommandInfoList()
        {
            // The only common-board entry: board 0 and code 0 give the prefix "0000", so with
            // sub-code "2" the message code is "00002" and the resource key is "Error00002".
            m_commandInfos.Add(ECommand.Cmd_SoftConnect
                           , new CTG_CommandInfo(PCBIDCommon, 0, ECommand.Cmd_SoftConnect));

            // SPI-board codes run in order from 1; for example board 2 and code 1 pad to "2" +
            // "001", and sub-code "3" makes "20013", looked up as "Error20013".
            m_commandInfos.Add(ECommand.Cmd_RedLaser
                           , new CTG_CommandInfo(PCBSPI, 1, ECommand.Cmd_RedLaser));

            m_commandInfos.Add(ECommand.Cmd_BlueLaser
                           , new CTG_CommandInfo(PCBSPI, 2, ECommand.Cmd_BlueLaser));

            m_commandInfos.Add(ECommand.Cmd_VioletLaser
                            , new CTG_CommandInfo(PCBSPI, 3, ECommand.Cmd_VioletLaser));

            m_commandInfos.Add(ECommand.Cmd_UVLaser
                       , new CTG_CommandInfo(PCBSPI, 4, ECommand.Cmd_UVLaser));

            m_commandInfos.Add(ECommand.Cmd_SheathDP
                            , new CTG_CommandInfo(PCBSPI, 5, ECommand.Cmd_SheathDP));

            m_commandInfos.Add(ECommand.Cmd_SamplePP
                            , new CTG_CommandInfo(PCBSPI, 6, ECommand.Cmd_SamplePP));

            // Shares code 6 with Cmd_SamplePP and Cmd_SamplePPFluidSpeed, so all three commands
            // produce the same code and resource key for a given sub-code, and their failures show
            // identical messages.
            m_commandInfos.Add(ECommand.Cmd_SamplePPConfig
                            , new CTG_CommandInfo(PCBSPI, 6, ECommand.Cmd_SamplePPConfig));

            // Reusing a code is allowed because uniqueness is only enforced on the ECommand key,
            // not on the board-and-code pair.
            m_commandInfos.Add(ECommand.Cmd_SamplePPFluidSpeed
                            , new CTG_CommandInfo(PCBSPI, 6, ECommand.Cmd_SamplePPFluidSpeed));

            m_commandInfos.Add(ECommand.Cmd_LiquidDischargePP
                            , new CTG_CommandInfo(PCBSPI, 7, ECommand.Cmd_LiquidDischargePP));

            m_commandInfos.Add(ECommand.Cmd_WashPP
                            , new CTG_CommandInfo(PCBSPI, 8, ECommand.Cmd_WashPP));

            m_commandInfos.Add(ECommand.Cmd_SheathPV
                            , new CTG_CommandInfo(PCBSPI, 9, ECommand.Cmd_SheathPV));

            m_commandInfos.Add(ECommand.Cmd_ThrottlePV
                            , new CTG_CommandInfo(PCBSPI, 10, ECommand.Cmd_ThrottlePV));

            m_commandInfos.Add(ECommand.Cmd_WastePV
                            , new CTG_CommandInfo(PCBSPI, 11, ECommand.Cmd_WastePV));

            m_commandInfos.Add(ECommand.Cmd_BubblePV
                            , new CTG_CommandInfo(PCBSPI, 12, ECommand.Cmd_BubblePV));

            m_commandInfos.Add(ECommand.Cmd_BypassPV
                            , new CTG_CommandInfo(PCBSPI, 13, ECommand.Cmd_BypassPV));

            m_commandInfos.Add(ECommand.Cmd_Alarm
                            , new CTG_CommandInfo(PCBSPI, 14, ECommand.Cmd_Alarm));

            m_commandInfos.Add(ECommand.Cmd_AlarmEnable
                            , new CTG_CommandInfo(PCBSPI, 15, ECommand.Cmd_AlarmEnable));

            m_commandInfos.Add(ECommand.Cmd_Indicator
                            , new CTG_CommandInfo(PCBSPI, 16, ECommand.Cmd_Indicator));

            m_commandInfos.Add(ECommand.Cmd_DCMotorPower
                            , new CTG_CommandInfo(PCBSPI, 17, ECommand.Cmd_DCMotorPower));

            m_commandInfos.Add(ECommand.Cmd_Status
                            , new CTG_CommandInfo(PCBSPI, 18, ECommand.Cmd_Status));

            m_commandInfos.Add(ECommand.Cmd_Bubble
                            , new CTG_CommandInfo(PCBSPI, 19, ECommand.Cmd_Bubble));

            m_commandInfos.Add(ECommand.Cmd_Bypass
                            , new CTG_CommandInfo(PCBSPI, 20, ECommand.Cmd_Bypass));

            m_commandInfos.Add(ECommand.Cmd_Clean
                            , new CTG_CommandInfo(PCBSPI, 21, ECommand.Cmd_Clean));

            m_commandInfos.Add(ECommand.Cmd_OpenLaser
                            , new CTG_CommandInfo(PCBSPI, 22, ECommand.Cmd_OpenLaser));

            m_commandInfos.Add(ECommand.Cmd_RunLow
                            , new CTG_CommandInfo(PCBSPI, 23, ECommand.Cmd_RunLow));

            m_commandInfos.Add(ECommand.Cmd_RunMiddle
                            , new CTG_CommandInfo(PCBSPI, 24, ECommand.Cmd_RunMiddle));

            m_commandInfos.Add(ECommand.Cmd_RunHigh
                            , new CTG_CommandInfo(PCBSPI, 25, ECommand.Cmd_RunHigh));

            // Code 26 pads to "026", giving message codes such as "2026" followed by the sub-code.
            m_commandInfos.Add(ECommand.Cmd_Run
                           , new CTG_CommandInfo(PCBSPI, 26, ECommand.Cmd_Run));

            m_commandInfos.Add(ECommand.Cmd_StopClean
                            , new CTG_CommandInfo(PCBSPI, 27, ECommand.Cmd_StopClean));

            m_commandInfos.Add(ECommand.Cmd_Stop
                            , new CTG_CommandInfo(PCBSPI, 28, ECommand.Cmd_Stop));

            m_commandInfos.Add(ECommand.Cmd_WashIn
                            , new CTG_CommandInfo(PCBSPI, 29, ECommand.Cmd_WashIn));

            m_commandInfos.Add(ECommand.Cmd_WashOut
                            , new CTG_CommandInfo(PCBSPI, 30, ECommand.Cmd_WashOut));

            m_commandInfos.Add(ECommand.Cmd_StepMotor
                            , new CTG_CommandInfo(PCBSPI, 31, ECommand.Cmd_StepMotor));

            m_commandInfos.Add(ECommand.Cmd_DCMotor
                            , new CTG_CommandInfo(PCBSPI, 32, ECommand.Cmd_DCMotor));

            m_commandInfos.Add(ECommand.Cmd_I2C_Output
                            , new CTG_CommandInfo(PCBSPI, 33, ECommand.Cmd_I2C_Output));

            m_commandInfos.Add(ECommand.Cmd_I2C_Input
                            , new CTG_CommandInfo(PCBSPI, 34, ECommand.Cmd_I2C_Input));

            m_commandInfos.Add(ECommand.Cmd_IO_Output
                            , new CTG_CommandInfo(PCBSPI, 35, ECommand.Cmd_IO_Output));

            m_commandInfos.Add(ECommand.Cmd_IO_Input
                            , new CTG_CommandInfo(PCBSPI, 36, ECommand.Cmd_IO_Input));

            m_commandInfos.Add(ECommand.Cmd_LED_Output
                            , new CTG_CommandInfo(PCBSPI, 37, ECommand.Cmd_LED_Output));

            m_commandInfos.Add(ECommand.Cmd_RS485_Input
                            , new CTG_CommandInfo(PCBSPI, 38, ECommand.Cmd_RS485_Input));

            m_commandInfos.Add(ECommand.Cmd_RS485_Output
                            , new CTG_CommandInfo(PCBSPI, 39, ECommand.Cmd_RS485_Output));

            m_commandInfos.Add(ECommand.Cmd_Laser_Output
                            , new CTG_CommandInfo(PCBSPI, 40, ECommand.Cmd_Laser_Output));

            m_commandInfos.Add(ECommand.Cmd_Laser_Input
                            , new CTG_CommandInfo(PCBSPI, 41, ECommand.Cmd_Laser_Input));

            m_commandInfos.Add(ECommand.Cmd_Sampler_Status
                            , new CTG_CommandInfo(PCBSPI, 42, ECommand.Cmd_Sampler_Status));

            m_commandInfos.Add(ECommand.Cmd_Sampler_Reset
                            , new CTG_CommandInfo(PCBSPI, 43, ECommand.Cmd_Sampler_Reset));

            m_commandInfos.Add(ECommand.Cmd_Sampler_Control
                            , new CTG_CommandInfo(PCBSPI, 44, ECommand.Cmd_Sampler_Control));

            m_commandInfos.Add(ECommand.Cmd_Sampler_Shake
                            , new CTG_CommandInfo(PCBSPI, 45, ECommand.Cmd_Sampler_Shake));

            m_commandInfos.Add(ECommand.Cmd_Sampler_StepMotor
                            , new CTG_CommandInfo(PCBSPI, 46, ECommand.Cmd_Sampler_StepMotor));

            m_commandInfos.Add(ECommand.Cmd_Sampler_StepMotorLock
                            , new CTG_CommandInfo(PCBSPI, 47, ECommand.Cmd_Sampler_StepMotorLock));

            m_commandInfos.Add(ECommand.Cmd_FullAuto_ResetAll
                            , new CTG_CommandInfo(PCBSPI, 48, ECommand.Cmd_FullAuto_ResetAll));

            m_commandInfos.Add(ECommand.Cmd_FullAuto_Mode
                            , new CTG_CommandInfo(PCBSPI, 49, ECommand.Cmd_FullAuto_Mode));

            m_commandInfos.Add(ECommand.Cmd_FullAuto_MoveY
                            , new CTG_CommandInfo(PCBSPI, 50, ECommand.Cmd_FullAuto_MoveY));

            m_commandInfos.Add(ECommand.Cmd_FullAuto_MoveX
                            , new CTG_CommandInfo(PCBSPI, 51, ECommand.Cmd_FullAuto_MoveX));

            m_commandInfos.Add(ECommand.Cmd_FullAuto_MoveZ
                            , new CTG_CommandInfo(PCBSPI, 52, ECommand.Cmd_FullAuto_MoveZ));

            m_commandInfos.Add(ECommand.Cmd_FullAuto_Sampling
                            , new CTG_CommandInfo(PCBSPI, 53, ECommand.Cmd_FullAuto_Sampling));

            m_commandInfos.Add(ECommand.Cmd_FullAuto_InAndOut
                            , new CTG_CommandInfo(PCBSPI, 54, ECommand.Cmd_FullAuto_InAndOut));

            m_commandInfos.Add(ECommand.Cmd_FullAuto_ResetY
                            , new CTG_CommandInfo(PCBSPI, 55, ECommand.Cmd_FullAuto_ResetY));

            m_commandInfos.Add(ECommand.Cmd_FullAuto_ResetX
                            , new CTG_CommandInfo(PCBSPI, 56, ECommand.Cmd_FullAuto_ResetX));

            m_commandInfos.Add(ECommand.Cmd_FullAuto_ResetZ
                            , new CTG_CommandInfo(PCBSPI, 57, ECommand.Cmd_FullAuto_ResetZ));

            m_commandInfos.Add(ECommand.Cmd_FullAuto_Status
                            , new CTG_CommandInfo(PCBSPI, 58, ECommand.Cmd_FullAuto_Status));

            m_commandInfos.Add(ECommand.Cmd_Dongle_Get
                            , new CTG_CommandInfo(PCBSPI, 59, ECommand.Cmd_Dongle_Get));

            m_commandInfos.Add(ECommand.Cmd_Dongle_Set
                            , new CTG_CommandInfo(PCBSPI, 60, ECommand.Cmd_Dongle_Set));

            m_commandInfos.Add(ECommand.Cmd_SamplerTypeUsing_Get
                            , new CTG_CommandInfo(PCBSPI, 61, ECommand.Cmd_SamplerTypeUsing_Get));

            m_commandInfos.Add(ECommand.Cmd_FAS_VibrationFrequence_Set
                            , new CTG_CommandInfo(PCBSPI, 62, ECommand.Cmd_FAS_VibrationFrequence_Set));

            m_commandInfos.Add(ECommand.Cmd_FAS_VibrationFrequence_Get
                            , new CTG_CommandInfo(PCBSPI, 63, ECommand.Cmd_FAS_VibrationFrequence_Get));

            m_commandInfos.Add(ECommand.Cmd_SamplerType_Set
                            , new CTG_CommandInfo(PCBSPI, 64, ECommand.Cmd_SamplerType_Set));

            m_commandInfos.Add(ECommand.Cmd_SamplerType_Get
                            , new CTG_CommandInfo(PCBSPI, 65, ECommand.Cmd_SamplerType_Get));

            m_commandInfos.Add(ECommand.Cmd_SheathVM
                            , new CTG_CommandInfo(PCBSPI, 66, ECommand.Cmd_SheathVM));

            m_commandInfos.Add(ECommand.Cmd_FullAuto_Status_Exec
                            , new CTG_CommandInfo(PCBSPI, 67, ECommand.Cmd_FullAuto_Status_Exec));

            m_commandInfos.Add(ECommand.Cmd_Sampler_MoveZ
                            , new CTG_CommandInfo(PCBSPI, 68, ECommand.Cmd_Sampler_MoveZ));

            m_commandInfos.Add(ECommand.Cmd_Sampler_OffsetZ
                            , new CTG_CommandInfo(PCBSPI, 69, ECommand.Cmd_Sampler_OffsetZ));

            m_commandInfos.Add(ECommand.Cmd_Laser_Temperature
                            , new CTG_CommandInfo(PCBSPI, 70, ECommand.Cmd_Laser_Temperature));

            m_commandInfos.Add(ECommand.Cmd_Laser_PD_Gain_Set
                            , new CTG_CommandInfo(PCBSPI, 71, ECommand.Cmd_Laser_PD_Gain_Set));

            m_commandInfos.Add(ECommand.Cmd_Laser_PD_Gain_Get
                            , new CTG_CommandInfo(PCBSPI, 72, ECommand.Cmd_Laser_PD_Gain_Get));

            // Codes 73 and 74 pad to "073" and "074"; padding only adds leading zeros, so
            // two-digit codes still fill three characters.
            m_commandInfos.Add(ECommand.Cmd_UltravioletLaser
                            , new CTG_CommandInfo(PCBSPI, 73, ECommand.Cmd_UltravioletLaser));

            m_commandInfos.Add(ECommand.Cmd_InfraredLaser
                           , new CTG_CommandInfo(PCBSPI, 74, ECommand.Cmd_InfraredLaser));
                        
            m_commandInfos.Add(ECommand.Cmd_Automation_Connect
                           , new CTG_CommandInfo(PCBSPI, 75, ECommand.Cmd_Automation_Connect));

            m_commandInfos.Add(ECommand.Cmd_Automation_Version
                , new CTG_CommandInfo(PCBSPI, 76, ECommand.Cmd_Automation_Version));

            m_commandInfos.Add(ECommand.Cmd_Automation_Check
                , new CTG_CommandInfo(PCBSPI, 77, ECommand.Cmd_Automation_Check));

            m_commandInfos.Add(ECommand.Cmd_Automation_SetMode
                , new CTG_CommandInfo(PCBSPI, 78, ECommand.Cmd_Automation_SetMode));

            m_commandInfos.Add(ECommand.Cmd_Automation_TubePlate_SetOriginalPosition
                , new CTG_CommandInfo(PCBSPI, 79, ECommand.Cmd_Automation_TubePlate_SetOriginalPosition));

            m_commandInfos.Add(ECommand.Cmd_Automation_WellPlate96_SetOriginalPosition
                , new CTG_CommandInfo(PCBSPI, 80, ECommand.Cmd_Automation_WellPlate96_SetOriginalPosition));

            m_commandInfos.Add(ECommand.Cmd_Automation_TubePlate_SetProbeAdjust
                , new CTG_CommandInfo(PCBSPI, 81, ECommand.Cmd_Automation_TubePlate_SetProbeAdjust));

            m_commandInfos.Add(ECommand.Cmd_Automation_WellPlate96_SetProbeAdjust
                , new CTG_CommandInfo(PCBSPI, 82, ECommand.Cmd_Automation_WellPlate96_SetProbeAdjust));

            m_commandInfos.Add(ECommand.Cmd_Automation_ResetX
                , new CTG_CommandInfo(PCBSPI, 83, ECommand.Cmd_Automation_ResetX));

            m_commandInfos.Add(ECommand.Cmd_Automation_ResetY
                , new CTG_CommandInfo(PCBSPI, 84, ECommand.Cmd_Automation_ResetY));

            m_commandInfos.Add(ECommand.Cmd_Automation_ResetZ
                , new CTG_CommandInfo(PCBSPI, 85, ECommand.Cmd_Automation_ResetZ));

            m_commandInfos.Add(ECommand.Cmd_Automation_ResetE
                , new CTG_CommandInfo(PCBSPI, 86, ECommand.Cmd_Automation_ResetE));

            m_commandInfos.Add(ECommand.Cmd_Automation_WellPlate96_Reset_Mix
                , new CTG_CommandInfo(PCBSPI, 87,ECommand.Cmd_Automation_WellPlate96_Reset_Mix));

            m_commandInfos.Add(ECommand.Cmd_Automation_MoveX
                , new CTG_CommandInfo(PCBSPI, 88, ECommand.Cmd_Automation_MoveX));

            m_commandInfos.Add(ECommand.Cmd_Automation_MoveY
                , new CTG_CommandInfo(PCBSPI, 89, ECommand.Cmd_Automation_MoveY));

            m_commandInfos.Add(ECommand.Cmd_Automation_MoveZ
                , new CTG_CommandInfo(PCBSPI, 90, ECommand.Cmd_Automation_MoveZ));

            m_commandInfos.Add(ECommand.Cmd_Automation_MoveE
                , new CTG_CommandInfo(PCBSPI, 91, ECommand.Cmd_Automation_MoveE));

            m_commandInfos.Add(ECommand.Cmd_Automation_TubePlate_Mix
                , new CTG_CommandInfo(PCBSPI, 92, ECommand.Cmd_Automation_TubePlate_Mix));

            m_commandInfos.Add(ECommand.Cmd_Automation_WellPlate96_Mix
                , new CTG_CommandInfo(PCBSPI, 93, ECommand.Cmd_Automation_WellPlate96_Mix));

            m_commandInfos.Add(ECommand.Cmd_Automation_Power
                , new CTG_CommandInfo(PCBSPI, 94, ECommand.Cmd_Automation_Power));

            m_commandInfos.Add(ECommand.Cmd_Automation_GetMode
                , new CTG_CommandInfo(PCBSPI, 95, ECommand.Cmd_Automation_GetMode));

            m_commandInfos.Add(ECommand.Cmd_Automation_CapStatus
                , new CTG_CommandInfo(PCBSPI, 96, ECommand.Cmd_Automation_CapStatus));

            m_commandInfos.Add(ECommand.Cmd_Automation_Bay
                , new CTG_CommandInfo(PCBSPI, 97, ECommand.Cmd_Automation_Bay));

            m_commandInfos.Add(ECommand.Cmd_Automation_Barcode
                , new CTG_CommandInfo(PCBSPI, 98, ECommand.Cmd_Automation_Barcode));

            m_commandInfos.Add(ECommand.Cmd_Automation_TubePlate_GetOriginalPosition
                , new CTG_CommandInfo(PCBSPI, 99, ECommand.Cmd_Automation_TubePlate_GetOriginalPosition));

            // From 100 upward the code already has three digits, so PadLeft leaves it unchanged,
            // as with "2100" plus the sub-code here.
            m_commandInfos.Add(ECommand.Cmd_Automation_WellPlate96_GetOriginalPosition
                , new CTG_CommandInfo(PCBSPI, 100, ECommand.Cmd_Automation_WellPlate96_GetOriginalPosition));

            m_commandInfos.Add(ECommand.Cmd_Automation_TubePlate_GetProbeAdjust
                , new CTG_CommandInfo(PCBSPI, 101, ECommand.Cmd_Automation_TubePlate_GetProbeAdjust));

            m_commandInfos.Add(ECommand.Cmd_Automation_WellPlate96_GetProbeAdjust
                , new CTG_CommandInfo(PCBSPI, 102, ECommand.Cmd_Automation_WellPlate96_GetProbeAdjust));

            m_commandInfos.Add(ECommand.Cmd_Automation_MoveStatusX
                , new CTG_CommandInfo(PCBSPI, 103, ECommand.Cmd_Automation_MoveStatusX));

            m_commandInfos.Add(ECommand.Cmd_Automation_MoveStatusY
                , new CTG_CommandInfo(PCBSPI, 104, ECommand.Cmd_Automation_MoveStatusY));

            m_commandInfos.Add(ECommand.Cmd_Automation_MoveStatusZ
                , new CTG_CommandInfo(PCBSPI, 105, ECommand.Cmd_Automation_MoveStatusZ));

            m_commandInfos.Add(ECommand.Cmd_Automation_MoveStatusE
                , new CTG_CommandInfo(PCBSPI, 106, ECommand.Cmd_Automation_MoveStatusE));

            m_commandInfos.Add(ECommand.Cmd_Automation_StepX
                , new CTG_CommandInfo(PCBSPI, 107, ECommand.Cmd_Automation_StepX));

            m_commandInfos.Add(ECommand.Cmd_Automation_StepY
                , new CTG_CommandInfo(PCBSPI, 108, ECommand.Cmd_Automation_StepY));

            m_commandInfos.Add(ECommand.Cmd_Automation_StepZ
                , new CTG_CommandInfo(PCBSPI, 109, ECommand.Cmd_Automation_StepZ));

            m_commandInfos.Add(ECommand.Cmd_Automation_StepE
                , new CTG_CommandInfo(PCBSPI, 110, ECommand.Cmd_Automation_StepE));

            m_commandInfos.Add(ECommand.Cmd_Automation_StepAll
                , new CTG_CommandInfo(PCBSPI, 111, ECommand.Cmd_Automation_StepAll));

            m_commandInfos.Add(ECommand.Cmd_Automation_Write_EEPROM
                , new CTG_CommandInfo(PCBSPI, 112, ECommand.Cmd_Automation_Write_EEPROM));

            m_commandInfos.Add(ECommand.Cmd_Automation_Read_EEPROM
                , new CTG_CommandInfo(PCBSPI, 113, ECommand.Cmd_Automation_Read_EEPROM));

            m_commandInfos.Add(ECommand.Cmd_Automation_PhotoStatus
                , new CTG_CommandInfo(PCBSPI, 114, ECommand.Cmd_Automation_PhotoStatus));

            m_commandInfos.Add(ECommand.Cmd_Automation_TubeStatus
                , new CTG_CommandInfo(PCBSPI, 115, ECommand.Cmd_Automation_TubeStatus));

            m_commandInfos.Add(ECommand.Cmd_Automation_SetAlarmEnable
                , new CTG_CommandInfo(PCBSPI, 116, ECommand.Cmd_Automation_SetAlarmEnable));

            m_commandInfos.Add(ECommand.Cmd_Automation_SetSwitch_ResetAfterCloseCap
                , new CTG_CommandInfo(PCBSPI, 117, ECommand.Cmd_Automation_SetSwitch_ResetAfterCloseCap));

            m_commandInfos.Add(ECommand.Cmd_Automation_EmergencyStop
                , new CTG_CommandInfo(PCBSPI, 118, ECommand.Cmd_Automation_EmergencyStop));

            m_commandInfos.Add(ECommand.Cmd_Automation_MuteAlarm
                , new CTG_CommandInfo(PCBSPI, 119, ECommand.Cmd_Automation_MuteAlarm));

            m_commandInfos.Add(ECommand.Cmd_Automation_GetAlarmEnable
                , new CTG_CommandInfo(PCBSPI, 120, ECommand.Cmd_Automation_GetAlarmEnable));

            m_commandInfos.Add(ECommand.Cmd_Automation_GetSwitch_ResetAfterCloseCap
                , new CTG_CommandInfo(PCBSPI, 121, ECommand.Cmd_Automation_GetSwitch_ResetAfterCloseCap));

            m_commandInfos.Add(ECommand.Cmd_Automation_SetUserMode
                , new CTG_CommandInfo(PCBSPI, 122, ECommand.Cmd_Automation_SetUserMode));

            m_commandInfos.Add(ECommand.Cmd_Automation_GetUserMode
                , new CTG_CommandInfo(PCBSPI, 123, ECommand.Cmd_Automation_GetUserMode));

            m_commandInfos.Add(ECommand.Cmd_Automation_GetTubeMixSpeed
                , new CTG_CommandInfo(PCBSPI, 124, ECommand.Cmd_Automation_GetTubeMixSpeed));

            m_commandInfos.Add(ECommand.Cmd_Automation_GetPlateMixSpeed
                , new CTG_CommandInfo(PCBSPI, 125, ECommand.Cmd_Automation_GetPlateMixSpeed));

            m_commandInfos.Add(ECommand.Cmd_Automation_SetRedLight
                , new CTG_CommandInfo(PCBSPI, 126, ECommand.Cmd_Automation_SetRedLight));

            m_commandInfos.Add(ECommand.Cmd_Automation_SetGreenLight
                , new CTG_CommandInfo(PCBSPI, 127, ECommand.Cmd_Automation_SetGreenLight));

            m_commandInfos.Add(ECommand.Cmd_Automation_SetYellowLight
                , new CTG_CommandInfo(PCBSPI, 128, ECommand.Cmd_Automation_SetYellowLight));

            m_commandInfos.Add(ECommand.Cmd_Automation_GetRedLight
                , new CTG_CommandInfo(PCBSPI, 129, ECommand.Cmd_Automation_GetRedLight));

            m_commandInfos.Add(ECommand.Cmd_Automation_GetGreenLight
                , new CTG_CommandInfo(PCBSPI, 130, ECommand.Cmd_Automation_GetGreenLight));

            m_commandInfos.Add(ECommand.Cmd_Automation_GetYellowLight
                , new CTG_CommandInfo(PCBSPI, 131, ECommand.Cmd_Automation_GetYellowLight));

            m_commandInfos.Add(ECommand.Cmd_Automation_SetBeep
                , new CTG_CommandInfo(PCBSPI, 132, ECommand.Cmd_Automation_SetBeep));

            m_commandInfos.Add(ECommand.Cmd_Automation_SetTubeMixSpeedParam
                , new CTG_CommandInfo(PCBSPI, 133, ECommand.Cmd_Automation_SetTubeMixSpeedParam));

            m_commandInfos.Add(ECommand.Cmd_Automation_SetPlateMixSpeedParam
                , new CTG_CommandInfo(PCBSPI, 134, ECommand.Cmd_Automation_SetPlateMixSpeedParam));

            m_commandInfos.Add(ECommand.Cmd_Automation_GetTubeMixSpeedParam
                , new CTG_CommandInfo(PCBSPI, 135, ECommand.Cmd_Automation_GetTubeMixSpeedParam));

            m_commandInfos.Add(ECommand.Cmd_Automation_GetPlateMixSpeedParam
                , new CTG_CommandInfo(PCBSPI, 136, ECommand.Cmd_Automation_GetPlateMixSpeedParam));

            m_commandInfos.Add(ECommand.Cmd_Automation_RelaxMotor
                , new CTG_CommandInfo(PCBSPI, 137, ECommand.Cmd_Automation_RelaxMotor));

            // The highest SPI code is 138; codes above 999 would print four digits and push the
            // sub-code one position right, so the five-character format only holds for codes 0 to
            // 999.
            m_commandInfos.Add(ECommand.Cmd_Automation_LockMotor
                , new CTG_CommandInfo(PCBSPI, 138, ECommand.Cmd_Automation_LockMotor));

            #region Inspection
            //Data Processing PCB
            m_commandInfos.Add(ECommand.Cmd_SetThreshold
                , new CTG_CommandInfo(PCBDAQ, 501, ECommand.Cmd_SetThreshold));

            // Inspection commands on the data-processing board start at 501, and each single,
            // plural and Config variant shares one code, here 501, so board 3 gives the prefix
            // "3501".
            m_commandInfos.Add(ECommand.Cmd_SetThresholds
                , new CTG_CommandInfo(PCBDAQ, 501, ECommand.Cmd_SetThresholds));

            m_commandInfos.Add(ECommand.Cmd_SetThresholdConfig
                , new CTG_CommandInfo(PCBDAQ, 501, ECommand.Cmd_SetThresholdConfig));

            // Delay variants share 502, so a failure with sub-code "1" in any of the three yields
            // "35021" and the key "Error35021".
            m_commandInfos.Add(ECommand.Cmd_SetDelay
                , new CTG_CommandInfo(PCBDAQ, 502, ECommand.Cmd_SetDelay));

            m_commandInfos.Add(ECommand.Cmd_SetDelays
                , new CTG_CommandInfo(PCBDAQ, 502, ECommand.Cmd_SetDelays));

            m_commandInfos.Add(ECommand.Cmd_SetDelayConfig
                , new CTG_CommandInfo(PCBDAQ, 502, ECommand.Cmd_SetDelayConfig));

            m_commandInfos.Add(ECommand.Cmd_SetDelta
                , new CTG_CommandInfo(PCBDAQ, 503, ECommand.Cmd_SetDelta));

            m_commandInfos.Add(ECommand.Cmd_SetDeltas
                , new CTG_CommandInfo(PCBDAQ, 503, ECommand.Cmd_SetDeltas));

            m_commandInfos.Add(ECommand.Cmd_SetDeltaConfig
                , new CTG_CommandInfo(PCBDAQ, 503, ECommand.Cmd_SetDeltaConfig));

            m_commandInfos.Add(ECommand.Cmd_SetHV
                , new CTG_CommandInfo(PCBDAQ, 504, ECommand.Cmd_SetHV));

            m_commandInfos.Add(ECommand.Cmd_SetHVs
                , new CTG_CommandInfo(PCBDAQ, 504, ECommand.Cmd_SetHVs));

            m_commandInfos.Add(ECommand.Cmd_SetHVConfig
                , new CTG_CommandInfo(PCBDAQ, 504, ECommand.Cmd_SetHVConfig));

            // Only two TIA variants exist, and both share 505; there is no Config entry for this
            // code.
            m_commandInfos.Add(ECommand.Cmd_SetTIA
                , new CTG_CommandInfo(PCBDAQ, 505, ECommand.Cmd_SetTIA));

            m_commandInfos.Add(ECommand.Cmd_SetTIAs
                , new CTG_CommandInfo(PCBDAQ, 505, ECommand.Cmd_SetTIAs));

            // Single-command codes resume here, one code per command from 506 through 525.
            m_commandInfos.Add(ECommand.Cmd_SetTVal
                , new CTG_CommandInfo(PCBDAQ, 506, ECommand.Cmd_SetTVal));

            m_commandInfos.Add(ECommand.Cmd_SetTTVal
                , new CTG_CommandInfo(PCBDAQ, 507, ECommand.Cmd_SetTTVal));

            m_commandInfos.Add(ECommand.Cmd_SetTriggerLogic
                , new CTG_CommandInfo(PCBDAQ, 508, ECommand.Cmd_SetTriggerLogic));

            m_commandInfos.Add(ECommand.Cmd_SetTriggerLogicConfig
                , new CTG_CommandInfo(PCBDAQ, 508, ECommand.Cmd_SetTriggerLogicConfig));

            m_commandInfos.Add(ECommand.Cmd_SetHVMode
                , new CTG_CommandInfo(PCBDAQ, 509, ECommand.Cmd_SetHVMode));

            m_commandInfos.Add(ECommand.Cmd_SetSimCell
                , new CTG_CommandInfo(PCBDAQ, 510, ECommand.Cmd_SetSimCell));

            m_commandInfos.Add(ECommand.Cmd_SetSimDelay
                , new CTG_CommandInfo(PCBDAQ, 511, ECommand.Cmd_SetSimDelay));

            m_commandInfos.Add(ECommand.Cmd_SetMonChannel
                , new CTG_CommandInfo(PCBDAQ, 512, ECommand.Cmd_SetMonChannel));

            m_commandInfos.Add(ECommand.Cmd_SetMonScale
                , new CTG_CommandInfo(PCBDAQ, 513, ECommand.Cmd_SetMonScale));

            m_commandInfos.Add(ECommand.Cmd_SetMonTriggerVal
                , new CTG_CommandInfo(PCBDAQ, 514, ECommand.Cmd_SetMonTriggerVal));

            m_commandInfos.Add(ECommand.Cmd_SetGPIO4
                , new CTG_CommandInfo(PCBDAQ, 515, ECommand.Cmd_SetGPIO4));

            m_commandInfos.Add(ECommand.Cmd_DebugAD
                , new CTG_CommandInfo(PCBDAQ, 516, ECommand.Cmd_DebugAD));

            m_commandInfos.Add(ECommand.Cmd_GetMonitorDataFilter
                , new CTG_CommandInfo(PCBDAQ, 517, ECommand.Cmd_GetMonitorDataFilter));

            m_commandInfos.Add(ECommand.Cmd_GetMonitorData
                , new CTG_CommandInfo(PCBDAQ, 518, ECommand.Cmd_GetMonitorData));

            m_commandInfos.Add(ECommand.Cmd_GetMonitor2Data
                , new CTG_CommandInfo(PCBDAQ, 519, ECommand.Cmd_GetMonitor2Data));

            m_commandInfos.Add(ECommand.Cmd_SetChannel
                , new CTG_CommandInfo(PCBDAQ, 520, ECommand.Cmd_SetChannel));

            m_commandInfos.Add(ECommand.Cmd_SPISend
                , new CTG_CommandInfo(PCBDAQ, 521, ECommand.Cmd_SPISend));

            m_commandInfos.Add(ECommand.Cmd_GetDelayEnable
                , new CTG_CommandInfo(PCBDAQ, 522, ECommand.Cmd_GetDelayEnable));

            m_commandInfos.Add(ECommand.Cmd_GetActualDelay
                , new CTG_CommandInfo(PCBDAQ, 523, ECommand.Cmd_GetActualDelay));

            m_commandInfos.Add(ECommand.Cmd_Cytometer_PowerControl
                , new CTG_CommandInfo(PCBDAQ, 524, ECommand.Cmd_Cytometer_PowerControl));

            // The last data-processing entry uses 525, giving message codes "3525" plus the
            // sub-code.
            m_commandInfos.Add(ECommand.Cmd_Cytometer_PowerStatus
                , new CTG_CommandInfo(PCBDAQ, 525, ECommand.Cmd_Cytometer_PowerStatus));
            #endregion
        }

        #region Private Class
        /// <summary>
        /// Immutable record of one command's board digit, code and command value, set only through
        /// the constructor; GetMessage reads only PCBID and Code from it.
        /// </summary>
        private class CTG_CommandInfo
        {
            /// <summary>
            /// Stores the command this record describes; it duplicates the dictionary key.
            /// </summary>
            private readonly ECommand m_type;
            /// <summary>
            /// Printed with PadLeft(3, '0') by GetMessage, so values from 0 to 999 give exactly
            /// three characters.
            /// </summary>
            private readonly int m_code;
            /// <summary>
            /// Printed by GetMessage as a plain ToString, so a value above 9 would lengthen the
            /// code.
            /// </summary>
            private readonly int m_PCBId;

            /// <summary>
            /// The parameter order is board digit, code, then command, matching every call in
            /// InitCommandInfoList; swapping the two ints would silently give wrong codes, because
            /// both are int.
            /// </summary>
            public CTG_CommandInfo(int PCBId, int code, ECommand type)
            {
                m_type = type;
                m_code = code;
                m_PCBId = PCBId;
            }

            public ECommand Type
            {
                get { return m_type; }
            }

            public int Code
            {
                get { return m_code; }
            }

            /// <summary>
            /// Exposes the board digit used as the first character of the message code.
            /// </summary>
            public int PCBID
            {
                get { return m_PCBId; } //0~9. 1=FPGA, 2=SPI, 3=DAQ
            }
        }
        #endregion

        #region Methods to work with data
        /// <summary>
        /// Builds the displayed message for a failed command. A registered command gets its board
        /// digit, padded code and subCode joined into one code string. Sub-code "5" always maps to
        /// the fixed communication-error text, and any other sub-code is looked up as "Error" plus
        /// that code. An unregistered command always gets "10000" with the USB communication-error
        /// text, whatever subCode is. subCode is used as given, so a null or longer sub-code
        /// changes the code's length, for example null gives "2001" and key "Error2001".
        /// </summary>
        public string GetMessage(ECommand type, string subCode)
        {
            // Both branches below assign message, so this starting value is only seen if neither
            // does, which the code cannot reach.
            var message = string.Empty;
            //확인할 커맨드 코드가 CommandDictionary에 있는지 확인
            if (m_commandInfos.ContainsKey(type))
            {
                // Reads the entry only after the ContainsKey check, so this indexer cannot throw
                // KeyNotFoundException here.
                var commandInfo = m_commandInfos[type];
                //PCBID + Code + SubCode
                string value1, value2, value3, key;
                // Board digit as text, for example "2" for SPI-board commands and "3" for
                // data-processing commands.
                value1 = commandInfo.PCBID.ToString();
                // Left-pads with zeros to three characters, so code 6 becomes "006", 74 becomes
                // "074", and 501 stays "501".
                value2 = commandInfo.Code.ToString().PadLeft(3, '0');
                // Concatenated in the order board digit, code, sub-code; for Cmd_SheathDP (board
                // 2, code 5) with sub-code "4" this is "20054".
                value3 = value1 + value2 + subCode;
                // Ordinal comparison matches only the exact one-character string "5", so " 5" or
                // "05" go to the resource lookup instead; a null subCode also fails this test and
                // goes to the lookup.
                if (string.Equals(subCode, "5", System.StringComparison.Ordinal))
                {
                    // Sub-code "5" skips the resource table entirely, so no "Error…5" key is
                    // needed for any command; for Cmd_RedLaser this yields "20015", the separator,
                    // then the communication-error text.
                    message = value3 + Properties.Resources.PunctuationColon + Properties.Resources.STRING_Command_CommunicationError;
                }
                else
                {
                    // The resource key is the literal prefix "Error" followed by the full
                    // five-character code, for example "Error35011" for Cmd_SetThreshold with
                    // sub-code "1".
                    key = "Error" + value3;
                    // Calls the private string overload, which does the resource lookup for this
                    // key.
                    message = GetMessage(key);
                    // ResourceManager.GetString returns null when the key is absent, and string
                    // concatenation treats null as empty, so a missing key gives just the code and
                    // the separator with no text after them.
                    message = value3 + Properties.Resources.PunctuationColon + message;
                }
            }
            else
            {
                // Used for any command not added in InitCommandInfoList; the code is fixed at
                // "10000" regardless of subCode, so different unregistered commands cannot be told
                // apart from this message.
                message = "10000" + Properties.Resources.PunctuationColon + Properties.Resources.STRING_USB_CommunicationError;
            }

            // Always returns a non-null string, because every branch above builds it by
            // concatenation.
            return message;
        }

        /// <summary>
        /// Resolves one error key against the SRDeviceErrorCommon resources; it is kept private so
        /// outside callers always go through the code-building overload above.
        /// </summary>
        private string GetMessage(string reskey)
        {
            // Passing SRDeviceErrorCommon.Culture selects the text in that resource class's
            // configured culture, and ResourceManager falls back to the neutral resources when a
            // localized entry is missing; the result is null if the key exists nowhere.
            return global::BelriZa.SRDeviceErrorCommon.ResourceManager.GetString(reskey, SRDeviceErrorCommon.Culture);
        }
        #endregion
    }
}
