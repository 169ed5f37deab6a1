// Stand-in for the maker's CTG_Cytometer_RDC assembly: codes exchanged with the CytCtrl helper
// process and the instrument (reply codes, command parameters, observer message numbers).
using System;

namespace CTG_Cytometer_RDC
{
    /// <summary>Return codes of the control methods; SCMDS_CommandOK is also the reply value 0 that means OK.</summary>
    public enum ECommandReturnCode
    {
        SCMDS_CommandOK = 0,
        SCMDS_CommandError = 1,
        SCMDS_NotConnected = 2,
    }

    /// <summary>Power parameter of Cmd_Cytometer_PowerControl.</summary>
    public enum ECytometerDevicePara
    {
        DevicePara_Off = 0,
        DevicePara_On = 1,
    }

    /// <summary>Flags of the result expected from Cmd_SoftRun; combined with |.</summary>
    [Flags]
    public enum ECommunicationResult
    {
        CommuRlt_RunSucceed = 0x1,
        CommuRlt_RunReTrg = 0x2,
    }

    /// <summary>Observer message numbers (the driver's other messages are the literals 2402-2412).</summary>
    public enum ECytometerMessage
    {
        Send_CytometerStatusChange = 2401,
        Send_SampleCarrierOperateNotify = 2409,
    }

    /// <summary>
    /// Error code in a failed CytCtrl reply (CTG_Result.Result). 5 is also the disconnect code.
    /// Message sub-keys: Arg/ArgNum "1", Cmd "3", Mass "4", Exec "5" ("2" is the timeout).
    /// </summary>
    public enum EnumCytCtrlError
    {
        ArgError = 1,
        ArgNumError = 2,
        CmdError = 3,
        MassError = 4,
        ExecError = 5,
    }

    /// <summary>Result codes of automation (loader) commands.</summary>
    public enum ResultStatus
    {
        ERR_AUTOMATION_DISCONNECT = 5,
    }

    /// <summary>Sampler type parameter of Cmd_SamplerType_Set (same numbering as BelriZa.Command.EnumSamplerMode).</summary>
    public enum EAutomationMode
    {
        None = 0,
        WellPlate96 = 1,
        TubeRack36 = 2,
        Manual = 3,
        SemiAutomatic = 4,
    }

    /// <summary>First parameter of the pump commands.</summary>
    public enum EPPStatus
    {
        Off = 0,
        DefaultOn = 1,
    }

    /// <summary>First parameter of the laser switch commands; LOW switches the laser off.</summary>
    public enum EPowerStatus
    {
        LOW = 0,
    }

    /// <summary>Mode parameter of Cmd_Automation_SetMode (same numbers as the loader's bay type).</summary>
    public enum EUniversalLoaderModeLightType
    {
        carousel = 1,
        plate = 2,
    }

    /// <summary>Position of the semi-automatic sampler arm, as reported by Cmd_Sampler_Status.</summary>
    public enum SAS_Pos
    {
        P0 = 0,
        P1 = 1,
        P2 = 2,
        P3 = 3,
        P4 = 4,
        P5 = 5,
        P6 = 6,
        P7 = 7,
    }

    /// <summary>First parameter of Cmd_Sampler_Status; -1 ("Any") only reads the current state.</summary>
    public enum EnumSamplerCmd
    {
        SAMPLER_ALL_STATUS_SEND = -1,
    }
}
