/*
 * Assigns every instrument command a fixed integer code. Hardware-level codes lie between the
 * markers Cmd_HareCommandBegin (0) and Cmd_HardCommandEnd (255). Software-level operations lie
 * between Cmd_SoftCommandBegin (256) and Cmd_SoftCommandEnd (313), and further groups continue
 * above 313 up to 474. Many names form families that repeat one operation under a suffix such as
 * _SAS, _FAS, _PL, _LX or _Automation, and some families keep a constant spacing between matching
 * members. Every value is written out, so adding or reordering members never renumbers existing
 * ones.
 */
namespace BelriZa.Command
{
    /// <summary>
    /// C# accepts two members with the same value without complaint, so a new member must take an
    /// unused number; a duplicate would make ToString on that value return an unspecified one of
    /// the two names. Unused gaps include 5 to 19, 58 to 59, 72 to 99, 125 to 139, 151 to 179 and
    /// 181 to 254.
    /// </summary>
    public enum ECommand
    {
        Cmd_HareCommandBegin = 0,
        Cmd_BtnPower = 1,
        Cmd_BtnStandBy = 2,
        Cmd_BtnRun = 3,
        Cmd_BtnPause = 4,
        /// <summary>
        /// Most setters come as a singular and plural pair on consecutive numbers, e.g.
        /// Cmd_SetThreshold 20 and Cmd_SetThresholds 21, Cmd_SetHV 49 and Cmd_SetHVs 50.
        /// </summary>
        Cmd_SetThreshold = 20,
        Cmd_SetThresholds = 21,
        Cmd_SetDelay = 22,
        Cmd_SetDelays = 23,
        Cmd_SetDelta = 24,
        Cmd_SetDeltas = 25,
        Cmd_SetTIA = 26,
        Cmd_SetTIAs = 27,
        Cmd_SetChannel = 28,
        Cmd_SetSimCell = 29,
        Cmd_SetSimDelay = 30,
        Cmd_SetMonChannel = 31,
        Cmd_SetMonScale = 32,
        Cmd_SetMonTriggerVal = 33,
        Cmd_SetGPIO4 = 34,
        Cmd_SPISend = 35,
        Cmd_SetTVal = 36,
        Cmd_SetTTVal = 37,
        Cmd_SetHVMode = 38,
        Cmd_SetThresholdConfig = 39,
        Cmd_SetDelayConfig = 40,
        Cmd_SetDeltaConfig = 41,
        Cmd_SetHVConfig = 42,
        Cmd_DebugAD = 43,
        Cmd_GetMonitorDataFilter = 44,
        Cmd_GetMonitorData = 45,
        Cmd_GetMonitor2Data = 46,
        Cmd_SetTriggerLogic = 47,
        Cmd_SetTriggerLogicConfig = 48,
        Cmd_SetHV = 49,
        Cmd_SetHVs = 50,
        Cmd_SetWaveParam = 51,
        Cmd_GetWaveData = 52,
        Cmd_WaveCollectStart = 53,
        Cmd_WaveCollectStop = 54,
        Cmd_GetDelayEnable = 55,
        Cmd_GetActualDelay = 56,
        Cmd_SetActualDelayThreshold = 57,

        Cmd_Bubble = 60,
        Cmd_Bypass = 61,
        Cmd_Clean = 62,
        Cmd_OpenLaser = 63,
        Cmd_RunLow = 64,
        Cmd_RunMiddle = 65,
        Cmd_RunHigh = 66,
        Cmd_Run = 67,
        Cmd_Stop = 68,
        Cmd_StopClean = 69,
        Cmd_WashIn = 70,
        Cmd_WashOut = 71,

        /// <summary>
        /// These codes match EPartment with an offset of 99 only from Cmd_LiquidDischargePP (100,
        /// part 1) through Cmd_Indicator (112, part 13). Cmd_VioletLaser is 113 but
        /// Part_VioletLaser is 16, so converting between the two enums needs an explicit mapping,
        /// not arithmetic.
        /// </summary>
        Cmd_LiquidDischargePP = 100,
        Cmd_RedLaser = 101,
        Cmd_BlueLaser = 102,
        Cmd_SamplePP = 103,
        Cmd_SheathDP = 104,
        Cmd_SheathPV = 105,
        Cmd_ThrottlePV = 106,
        Cmd_WastePV = 107,
        Cmd_WashPP = 108,
        Cmd_BubblePV = 109,
        Cmd_BypassPV = 110,
        Cmd_Alarm = 111,
        Cmd_Indicator = 112,
        Cmd_VioletLaser = 113,
        Cmd_DCMotorPower = 114,
        Cmd_SamplePPConfig = 115,

        Cmd_Sampler_Status = 116,
        Cmd_Sampler_Reset = 117,
        Cmd_Sampler_Control = 118,
        Cmd_Sampler_Shake = 119,
        Cmd_Sampler_StepMotor = 120,
        Cmd_AlarmEnable = 121,
        Cmd_Sampler_StepMotorLock = 122,
        Cmd_UVLaser = 123,
        Cmd_SheathVM = 124,

        Cmd_StepMotor = 140,
        Cmd_DCMotor = 141,
        Cmd_I2C_Output = 142,
        Cmd_I2C_Input = 143,
        Cmd_IO_Output = 144,
        Cmd_IO_Input = 145,
        Cmd_LED_Output = 146,
        Cmd_RS485_Output = 147,
        Cmd_RS485_Input = 148,
        Cmd_Laser_Output = 149,
        Cmd_Laser_Input = 150,
        Cmd_Status = 180,
        /// <summary>
        /// Upper marker of the hardware block; 255 is the largest value an unsigned byte holds, so
        /// every hardware code, markers included, fits in one byte, while every code from 256 on
        /// does not.
        /// </summary>
        Cmd_HardCommandEnd = 255,
        
        Cmd_SoftCommandBegin = 256,
        Cmd_SoftRun = 257,
        Cmd_SoftStop = 258,
        Cmd_SoftPause = 259,
        Cmd_SoftContinue = 260,
        Cmd_SoftInitialize = 261,
        Cmd_SoftExit = 262,
        Cmd_SoftPrime = 263,
        Cmd_SoftClean = 264,
        Cmd_SoftStandBy = 265,
        Cmd_SoftWashIn = 266,
        Cmd_SoftWashOut = 267,
        Cmd_SoftOperate1 = 268,
        Cmd_SoftOperate2 = 269,
        Cmd_SoftOperate3 = 270,
        Cmd_SoftOperate4 = 271,
        Cmd_SoftConnect = 272,
        Cmd_SoftDisconnect = 273,
        Cmd_SoftCheckDataSrc = 274,
        Cmd_SoftRestart = 275,
        Cmd_SoftLoad = 276,
        Cmd_SoftSetLog = 277,
        /// <summary>
        /// The _SAS codes from 278 to 288 sit 21 above their base commands, e.g. Cmd_SoftRun 257
        /// and Cmd_SoftRun_SAS 278, Cmd_SoftWashOut 267 and Cmd_SoftWashOut_SAS 288. The offset
        /// holds only through 288: Cmd_SoftOperate1 to Cmd_SoftSetLog have no _SAS twin, and
        /// Cmd_SoftLoad_SAS is 291 while Cmd_SoftLoad is 276.
        /// </summary>
        Cmd_SoftRun_SAS = 278,
        Cmd_SoftStop_SAS = 279,
        Cmd_SoftPause_SAS = 280,
        Cmd_SoftContinue_SAS = 281,
        Cmd_SoftInitialize_SAS = 282,
        Cmd_SoftExit_SAS = 283,
        Cmd_SoftPrime_SAS = 284,
        Cmd_SoftClean_SAS = 285,
        Cmd_SoftStandBy_SAS = 286,
        Cmd_SoftWashIn_SAS = 287,
        Cmd_SoftWashOut_SAS = 288,
        Cmd_SoftQuickRun_SAS = 289,
        Cmd_SoftQuickStop_SAS = 290,
        Cmd_SoftLoad_SAS = 291,
        Cmd_Reset_P0_SAS = 292,
        Cmd_Reset_P2_SAS = 293,

        Cmd_FullAuto_ResetAll = 294,
        Cmd_FullAuto_Mode = 295,
        Cmd_FullAuto_MoveY = 296,
        Cmd_FullAuto_MoveX = 297,
        Cmd_FullAuto_MoveZ = 298,
        Cmd_FullAuto_Sampling = 299,
        Cmd_FullAuto_InAndOut = 300,
        Cmd_FullAuto_ResetY = 301,
        Cmd_FullAuto_ResetX = 302,
        Cmd_FullAuto_ResetZ = 303,
        Cmd_FullAuto_Status = 304,
        Cmd_FullAuto_Status_Exec = 305,
        Cmd_SoftIsConnect = 306,
        Cmd_SoftInitialize_FAS = 307,
        Cmd_SoftStandBy_FAS = 308,
        Cmd_SoftRun_FlowSpeedCheck = 309,
        Cmd_SoftRun_FlowSpeedCheck_SAS = 310,
        Cmd_SoftStop_FlowSpeedCheck = 311,
        Cmd_SoftStop_FlowSpeedCheck_SAS = 312,

        /// <summary>
        /// Upper marker of the software block. Every code declared after it, 314 to 474, is larger
        /// than 313, so a test Cmd_SoftCommandBegin &lt; value &lt; Cmd_SoftCommandEnd puts those
        /// codes in neither the hardware nor the software block.
        /// </summary>
        Cmd_SoftCommandEnd = 313,

        Cmd_GetDeviceInfo = 314,

        Cmd_DailyCleanStart = 315,
        Cmd_DailyCleanStop = 316,
        Cmd_DailyCleanStart_SAS = 317,
        Cmd_DailyCleanStop_SAS = 318,

        Cmd_TubePlate_Reset = 319,
        Cmd_TubePlate_ResetZ = 320,
        Cmd_TubePlate_ResetX = 321,
        Cmd_TubePlate_ResetNeedle = 322,
        Cmd_TubePlate_MoveZ = 323,
        Cmd_TubePlate_MoveXByStep = 324,
        Cmd_TubePlate_MoveXByPosition = 325,
        Cmd_TubePlate_MoveNeedle = 326,
        Cmd_TubePlate_Status_Exec = 327,
        Cmd_TubePlate_ExistTube = 328,
        Cmd_TubePlate_Covered = 329,
        Cmd_TubePlate_Status = 330,

        /// <summary>
        /// 331 and 332 are the last codes ECommand_Ver1 also defines; everything from 333 on exists
        /// only in this enum.
        /// </summary>
        Cmd_SamplerType_Set = 331,
        Cmd_SamplerType_Get = 332,
        Cmd_SoftBoost_FAS = 333,
        Cmd_SoftClean_FAS = 334,
        Cmd_SoftExit_FAS = 335,

        Cmd_SoftRunWithoutMix_SAS = 336,
        Cmd_SoftRunWithoutBoost_SAS = 337,
        Cmd_SoftRunWithoutMixBoost_SAS = 338,
        Cmd_SoftStopWithoutBackflush_SAS = 339,

        Cmd_SystemStartupProgramStart = 340,
        Cmd_SystemStartupProgramStop = 341,
        Cmd_SystemStartupProgramStart_SAS = 342,
        Cmd_SystemStartupProgramStop_SAS = 343,
        Cmd_Dongle_Get = 344,
        Cmd_Dongle_Set = 345,
        Cmd_SamplePPFluidSpeed = 346,
        Cmd_DailyCleanStart_FAS = 347,
        Cmd_DailyCleanStop_FAS = 348,
        Cmd_SamplerTypeUsing_Get = 349,
        Cmd_FAS_VibrationFrequence_Set = 350,
        Cmd_FAS_VibrationFrequence_Get = 351,
        Cmd_SetLaserCurrentConfig = 352,
        Cmd_Operate_Test_PP1Test = 353,
        Cmd_Operate_Test_SAS_Mix = 354,
        Cmd_Operate_CleanSwab_Start_FAS = 355,
        Cmd_Operate_CleanSwab_Stop_FAS = 356,
        Cmd_Sampler_MoveZ = 357,
        Cmd_Sampler_OffsetZ = 358,

        //new commands
        Cmd_Cytometer_PowerControl = 359,
        Cmd_Cytometer_PowerStatus = 360,
        Cmd_Set_Laser_Type = 361,
        Cmd_Laser_Temperature = 362,
        Cmd_Laser_PD_Gain_Set = 363,
        Cmd_Laser_PD_Gain_Get = 364,
        Cmd_UltravioletLaser = 365,
        Cmd_InfraredLaser = 366,
        Cmd_Set_DeviceType = 367,
        Cmd_SetLaserPDGainConfig = 368,

        // 6LX
        Cmd_SoftStandby_LX = 369,
        /// <summary>
        /// The runs 369 to 371, 372 to 374 and 375 to 377 each repeat standby, initialize and exit,
        /// so the plain, _SAS and _PL variants sit 3 apart, e.g. 370, 373 and 376 for initialize.
        /// </summary>
        Cmd_SoftInitialize_LX = 370,
        Cmd_SoftExit_LX = 371,

        Cmd_SoftStandby_SAS_LX = 372,
        Cmd_SoftInitialize_SAS_LX = 373,
        Cmd_SoftExit_SAS_LX = 374,

        Cmd_SoftStandby_PL_LX = 375,
        Cmd_SoftInitialize_PL_LX = 376,
        Cmd_SoftExit_PL_LX = 377,

        Cmd_SoftRun_PL = 378,
        Cmd_SoftStop_PL = 379,
        Cmd_SystemStartupProgramStart_PL = 380,
        Cmd_SystemStartupProgramStop_PL = 381,
        Cmd_SoftRun_FlowSpeedCheck_PL = 382,
        Cmd_SoftStop_FlowSpeedCheck_PL = 383,

        //Automation
        Cmd_Automation_Connect = 384,
        Cmd_Automation_IsConnect = 385,
        Cmd_Automation_Check = 386,
        Cmd_Automation_Version = 387,
        Cmd_Automation_SetMode = 388,
        Cmd_Automation_GetMode = 389,
        Cmd_Automation_Power = 390,
        Cmd_Automation_CapStatus = 391,
        Cmd_Automation_Bay = 392,
        Cmd_Automation_Barcode = 393,

        Cmd_Automation_StepAll = 394,

        /// <summary>
        /// Tube-plate codes 395 to 399 use the same order as the 96-well codes 400 to 404, so each
        /// well-plate code is its tube-plate counterpart plus 5; Reset_Mix at 405 has no tube-plate
        /// twin.
        /// </summary>
        Cmd_Automation_TubePlate_SetOriginalPosition = 395,
        Cmd_Automation_TubePlate_GetOriginalPosition = 396,
        Cmd_Automation_TubePlate_SetProbeAdjust = 397,
        Cmd_Automation_TubePlate_GetProbeAdjust = 398,
        Cmd_Automation_TubePlate_Mix = 399,

        Cmd_Automation_WellPlate96_SetOriginalPosition = 400,
        Cmd_Automation_WellPlate96_GetOriginalPosition = 401,
        Cmd_Automation_WellPlate96_SetProbeAdjust = 402,
        Cmd_Automation_WellPlate96_GetProbeAdjust = 403,
        Cmd_Automation_WellPlate96_Mix = 404,
        Cmd_Automation_WellPlate96_Reset_Mix = 405,
        /// <summary>
        /// Axis codes come in blocks of four, Reset, Move, MoveStatus, Step, for X, Y, Z and E in
        /// that order, so the Reset codes are 406, 410, 414 and 418 and each axis repeats the
        /// previous one plus 4.
        /// </summary>
        Cmd_Automation_ResetX = 406,
        Cmd_Automation_MoveX = 407,
        Cmd_Automation_MoveStatusX = 408,
        Cmd_Automation_StepX = 409,
        Cmd_Automation_ResetY = 410,
        Cmd_Automation_MoveY = 411,
        Cmd_Automation_MoveStatusY = 412,
        Cmd_Automation_StepY = 413,
        Cmd_Automation_ResetZ = 414,
        Cmd_Automation_MoveZ = 415,
        Cmd_Automation_MoveStatusZ = 416,
        Cmd_Automation_StepZ = 417,
        Cmd_Automation_ResetE = 418,
        Cmd_Automation_MoveE = 419,
        Cmd_Automation_MoveStatusE = 420,
        Cmd_Automation_StepE = 421,
        Cmd_Automation_Write_EEPROM = 422,
        Cmd_Automation_Read_EEPROM = 423,
        Cmd_Automation_PhotoStatus = 424,
        Cmd_Automation_TubeStatus = 425,
        Cmd_Automation_SetUserMode = 426,
        Cmd_Automation_GetUserMode = 427,
        Cmd_Automation_SetAlarmEnable = 428,
        Cmd_Automation_GetAlarmEnable = 429,
        Cmd_Automation_SetSwitch_ResetAfterCloseCap = 430,
        Cmd_Automation_GetSwitch_ResetAfterCloseCap = 431,
        Cmd_Automation_EmergencyStop = 432,
        Cmd_Automation_MuteAlarm = 433,
        Cmd_Automation_GetTubeMixSpeed = 434,
        Cmd_Automation_GetPlateMixSpeed = 435,
        /// <summary>
        /// Set and Get codes are adjacent pairs up to here, but the lights list their three Set
        /// codes 436 to 438 before the three Get codes 439 to 441.
        /// </summary>
        Cmd_Automation_SetRedLight = 436,
        Cmd_Automation_SetGreenLight = 437,
        Cmd_Automation_SetYellowLight = 438,
        Cmd_Automation_GetRedLight = 439,
        Cmd_Automation_GetGreenLight = 440,
        Cmd_Automation_GetYellowLight = 441,
        Cmd_Automation_SetBeep = 442,

        /// <summary>
        /// Unlike the _SAS run, these _Automation codes keep no fixed offset from their base
        /// commands: Cmd_SoftRun 257 becomes 443 and Cmd_SoftStop 258 becomes 444, both 186 higher,
        /// but Cmd_SoftClean 264 becomes 445, 181 higher.
        /// </summary>
        Cmd_SoftRun_Automation = 443,
        Cmd_SoftStop_Automation = 444,
        Cmd_SoftClean_Automation = 445,
        Cmd_SoftBoost_Automation = 446,
        Cmd_SoftRun_FlowSpeedCheck_Automation = 447,
        Cmd_SoftStop_FlowSpeedCheck_Automation = 448,
        Cmd_SystemStartupProgramStart_Automation = 449,
        Cmd_SystemStartupProgramStop_Automation = 450,
        Cmd_DailyCleanStart_Automation = 451,
        Cmd_DailyCleanStop_Automation = 452,
        Cmd_Operate_CleanSwab_Start_Automation = 453,
        Cmd_Operate_CleanSwab_Stop_Automation = 454,
        Cmd_SoftStandby_Automation = 455,
        Cmd_SoftInitialize_Automation = 456,
        Cmd_SoftExit_Automation = 457,

        Cmd_AutomationLoader_Reset = 458,

        // 6LX
        Cmd_SoftStandby_Automation_LX = 459,
        Cmd_SoftInitialize_Automation_LX = 460,
        Cmd_SoftExit_Automation_LX = 461,
        Cmd_SoftClean_ByHandle_Automation = 462,


        Cmd_Automation_SetTubeMixSpeedParam = 463,
        Cmd_Automation_SetPlateMixSpeedParam = 464,
        Cmd_Automation_GetTubeMixSpeedParam = 465,
        Cmd_Automation_GetPlateMixSpeedParam = 466,
        Cmd_Automation_RelaxMotor = 467,
        Cmd_Automation_TurnOnWastePump = 468,
        Cmd_Automation_TurnOffWastePump = 469,
        Cmd_Automation_CleanInProcess_BeforeResetLifter = 470,
        Cmd_Automation_CleanInProcess_AfterResetLifter = 471,
        Cmd_Automation_LockMotor = 472,
        /// <summary>
        /// Every integer from 256 to 474 is taken, so a new software-side code has to start at 475
        /// to avoid duplicating a value.
        /// </summary>
        Cmd_FluidicModuleSelfChecking = 473,
        Cmd_FluidicModuleSelfChecking_LX = 474,
    }
}
