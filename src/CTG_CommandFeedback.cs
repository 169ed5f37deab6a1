/*
 * Turns a failed or timed-out instrument command into an operator message of the form code, colon,
 * text. Otherwise it returns a fixed communication-error text, which is also logged. Timeout and
 * Error choose the mapping by the command's ID. Ordinary commands look up a text in
 * CTG_CommandInfoDictionary by an error key, while status queries map the command sent before
 * them, held in PreviousCommand, to a fixed five-digit code. For status queries errorType 0
 * selects the timeout table and 1 the fault table; any other value gives the fallback text.
 */
using BelriZa.Command;
using BelriZa.Properties;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using log4net;
using System.Reflection;
using System.Threading;

namespace BelriZa
{
    class CTG_CommandFeedback
    {
        /// <summary>
        /// Instrument command dictionary
        /// </summary>
        static private CTG_CommandInfoDictionary CommandInfoDictionary { get { return CTG_CommandInfoDictionary.Default; } }
        

        /// <summary>
        /// Command which has been sent
        /// </summary>
        static public CTG_Command PreviousCommand { get; set; }

        /// <summary>
        /// TimeOut error message
        /// </summary>
        /// <param name="command">Command with TimeOut error</param>
        /// <returns>Error message</returns>
        static public string Timeout(CTG_Command command)
        {
            // Key "2" is the timeout entry, next to keys "1", "3", "4" and "5" used by
            // CommandError; the looked-up text is returned as is, with no fallback to
            // DefaultErrorMessage.
            string message = string.Empty;
            // A connection command always reports code 00001 with the disconnect text, whatever
            // the dictionary holds.
            if(command.CmdType.CmdID == ECommand.Cmd_SoftConnect)
            {
                message = CommandSoftConnect();
            }
            else
            {
                message = CommandInfoDictionary.GetMessage(command.CmdType.CmdID, "2");
            }
            return message;
        }

        /// <summary>
        /// Error message
        /// </summary>
        /// <param name="command">Command with error</param>
        /// <param name="errorType">Error type Timeout or Fault</param>
        /// <returns>Error message</returns>
        static public string Error(CTG_Command command,int errorType)
        {
            string message = string.Empty;
            // A status query reports the failure of an earlier command. When the query itself ends
            // in Cmd_Error, its own error goes through DefaultError; otherwise the code comes from
            // PreviousCommand.
            switch (command.CmdType.CmdID)
            {
                case ECommand.Cmd_SoftConnect:
                    message = CommandSoftConnect();
                    break;                
                case ECommand.Cmd_Sampler_Status:
                    if (command.CmdResult == CommandResult.Cmd_Error)
                    {
                        message = DefaultError(command,errorType);
                    }
                    else
                    {
                        // Reached when the query did not end in Cmd_Error, so the code is taken
                        // from the earlier sampler command.
                        message = CommandSamplerStatus();
                    }
                    break;
                case ECommand.Cmd_FullAuto_Status_Exec:
                    if (command.CmdResult == CommandResult.Cmd_Error)
                    {
                        message = DefaultError(command, errorType);
                    }
                    else
                    {
                        message = CommandFullAutoStatusExec(errorType);
                    }
                    break;
                // All five axis and photo status queries share the 403xx tables.
                case ECommand.Cmd_Automation_MoveStatusX:
                case ECommand.Cmd_Automation_MoveStatusY:
                case ECommand.Cmd_Automation_MoveStatusZ:
                case ECommand.Cmd_Automation_MoveStatusE:
                case ECommand.Cmd_Automation_PhotoStatus:
                    if (command.CmdResult == CommandResult.Cmd_Error)
                    {
                        message = DefaultError(command, errorType);
                    }
                    else
                    {
                        message = CommandAutomationStatusExec(errorType);
                    }
                    break;
                default:
                    // Every other command goes through DefaultError, which reads errorType as an
                    // EnumCytCtrlError.
                    message = DefaultError(command, errorType);
                    break;
            }
            return message;
        }
        
        /// <summary>
        /// Soft connect command error message
        /// </summary>
        /// <returns>Error message</returns>
        static private string CommandSoftConnect()
        {
            // Fixed code, with no dictionary lookup.
            string message = "00001" + Resources.PunctuationColon + Resources.STRING_Disconnect;
            return message;
        }
        static private string CommandSamplerStatus()
        {
            string code = string.Empty;

            // With no earlier command recorded there is nothing to map, so the logged fallback
            // text is returned.
            if(PreviousCommand == null)
            {
                string errorMessage = DefaultErrorMessage();
                return errorMessage;
            }
            switch (PreviousCommand.CmdType.CmdID)
            {
                case ECommand.Cmd_Sampler_Reset:
                    code = "40101";
                    break;
                case ECommand.Cmd_Sampler_Control:
                    // Parameter 0 of the control command picks the code: 1 to 6 give 40102 to
                    // 40107, 16 gives 40108 and 17 gives 40109, e.g. 5 gives 40106. Any other
                    // value leaves code empty.
                    int mixBegain = PreviousCommand.ListPara[0];
                    switch (mixBegain)
                    {
                        case 1:
                            code = "40102";
                            break;
                        case 2:
                            code = "40103";
                            break;
                        case 3:
                            code = "40104";
                            break;
                        case 4:
                            code = "40105";
                            break;
                        case 5:
                            code = "40106";
                            break;
                        case 6:
                            code = "40107";
                            break;
                        case 16:
                            code = "40108";
                            break;
                        case 17:
                            code = "40109";
                            break;
                    }
                    
                    break;
                case ECommand.Cmd_Sampler_MoveZ:
                    code = "40110";
                    break;
            }
            string message = string.Empty;
            // An unmapped earlier command leaves code empty and falls back, e.g. a
            // Cmd_Sampler_Control with parameter 7.
            if(string.IsNullOrWhiteSpace(code))
            {
                message = DefaultErrorMessage();
            }
            else
            {
                // E.g. a failed Cmd_Sampler_MoveZ gives "40110", the colon resource and then the
                // sampler error text.
                message = code + Resources.PunctuationColon + Resources.SASSamplerError;
            }
            return message;
        }
        static private string CommandFullAutoStatusExec(int errorType)
        {
            if(PreviousCommand == null)
            {
                string errorMessage = DefaultErrorMessage();
                return errorMessage;
            }
            string code = string.Empty;
            // errorType 0 selects the timeout table and 1 the fault table; any other value leaves
            // code empty and returns the fallback.
            if (errorType == 0)
            {
                code = CommandFullAutoStatusExecTimeOut();
            }
            else if(errorType == 1)
            {
                code = CommandFullAutoStatusExecFault();
            }
            string message = string.Empty;
            if (string.IsNullOrWhiteSpace(code))
            {
                message = DefaultErrorMessage();
            }
            else
            {
                message = code + Resources.PunctuationColon + Resources.FASSamplerError;
            }
            return message;
        }
        static private string CommandFullAutoStatusExecTimeOut()
        {
            string message = string.Empty;
            // PreviousCommand is non-null here because the only caller checks it first.
            switch (PreviousCommand.CmdType.CmdID)
            {
                case ECommand.Cmd_FullAuto_InAndOut:
                    // Parameter 1 gives 40202; any other value gives 40201.
                    int inOut = PreviousCommand.ListPara[0];
                    if(inOut == 1)
                    {
                        message = "40202";
                    }
                    else
                    {
                        message = "40201";
                    }
                    break;
                case ECommand.Cmd_FullAuto_ResetAll:
                    message = "40203";
                    break;
                case ECommand.Cmd_FullAuto_ResetX:
                    message = "40204";
                    break;
                case ECommand.Cmd_FullAuto_ResetY:
                    message = "40205";
                    break;
                case ECommand.Cmd_FullAuto_ResetZ:
                    message = "40206";
                    break;
                case ECommand.Cmd_FullAuto_MoveX:
                    message = "40207";
                    break;
                case ECommand.Cmd_FullAuto_MoveY:
                    message = "40208";
                    break;
                case ECommand.Cmd_FullAuto_MoveZ:
                    message = "40209";
                    break;
                case ECommand.Cmd_FullAuto_Sampling:
                    message = "40210";
                    break;
            }
            return message;
        }
        static private string CommandFullAutoStatusExecFault()
        {
            // Fault codes are the timeout codes plus 10, e.g. Cmd_FullAuto_MoveY gives 40208 on
            // timeout and 40218 on fault; unlisted commands return an empty code.
            string message = string.Empty;
            switch (PreviousCommand.CmdType.CmdID)
            {
                case ECommand.Cmd_FullAuto_InAndOut:
                    int inOut = PreviousCommand.ListPara[0];
                    if (inOut == 1)
                    {
                        message = "40212";
                    }
                    else
                    {
                        message = "40211";
                    }
                    break;
                case ECommand.Cmd_FullAuto_ResetAll:
                    message = "40213";
                    break;
                case ECommand.Cmd_FullAuto_ResetX:
                    message = "40214";
                    break;
                case ECommand.Cmd_FullAuto_ResetY:
                    message = "40215";
                    break;
                case ECommand.Cmd_FullAuto_ResetZ:
                    message = "40216";
                    break;
                case ECommand.Cmd_FullAuto_MoveX:
                    message = "40217";
                    break;
                case ECommand.Cmd_FullAuto_MoveY:
                    message = "40218";
                    break;
                case ECommand.Cmd_FullAuto_MoveZ:
                    message = "40219";
                    break;
                case ECommand.Cmd_FullAuto_Sampling:
                    message = "40220";
                    break;
            }
            return message;
        }
        static private string CommandAutomationStatusExec(int errorType)
        {
            // Same shape as CommandFullAutoStatusExec, but with the automation tables and the
            // automation error text.
            if (PreviousCommand == null)
            {
                string errorMessage = DefaultErrorMessage();
                return errorMessage;
            }
            string code = string.Empty;
            if (errorType == 0)
            {
                code = CommandAutomationStatusExecTimeOut();
            }
            else if (errorType == 1)
            {
                code = CommandAutomationStatusExecFault();
            }
            string message = string.Empty;
            if (string.IsNullOrWhiteSpace(code))
            {
                message = DefaultErrorMessage();
            }
            else
            {
                message = code + Resources.PunctuationColon + Resources.STRING_AutomationError;
            }
            return message;
        }
        static private string CommandAutomationStatusExecTimeOut()
        {
            string message = string.Empty;
            // Timeout codes are odd and each fault code is the next even number, e.g.
            // Cmd_Automation_MoveY gives 40313 on timeout and 40314 on fault. Commands not listed
            // leave the code empty and fall back.
            switch (PreviousCommand.CmdType.CmdID)
            {
                case ECommand.Cmd_Automation_ResetX:
                    message = "40301";
                    break;
                case ECommand.Cmd_Automation_ResetY:
                    message = "40303";
                    break;
                case ECommand.Cmd_Automation_ResetZ:
                    message = "40305";
                    break;
                case ECommand.Cmd_Automation_ResetE:
                    message = "40307";
                    break;
                case ECommand.Cmd_Automation_WellPlate96_Reset_Mix:
                    message = "40309";
                    break;
                case ECommand.Cmd_Automation_MoveX:
                    message = "40311";
                    break;
                case ECommand.Cmd_Automation_MoveY:
                    message = "40313";
                    break;
                case ECommand.Cmd_Automation_MoveZ:
                    message = "40315";
                    break;
                case ECommand.Cmd_Automation_MoveE:
                    message = "40317";
                    break;
            }
            return message;
        }
        static private string CommandAutomationStatusExecFault()
        {
            string message = string.Empty;
            switch (PreviousCommand.CmdType.CmdID)
            {
                case ECommand.Cmd_Automation_ResetX:
                    message = "40302";
                    break;
                case ECommand.Cmd_Automation_ResetY:
                    message = "40304";
                    break;
                case ECommand.Cmd_Automation_ResetZ:
                    message = "40306";
                    break;
                case ECommand.Cmd_Automation_ResetE:
                    message = "40308";
                    break;
                case ECommand.Cmd_Automation_WellPlate96_Reset_Mix:
                    message = "40310";
                    break;
                case ECommand.Cmd_Automation_MoveX:
                    message = "40312";
                    break;
                case ECommand.Cmd_Automation_MoveY:
                    message = "40314";
                    break;
                case ECommand.Cmd_Automation_MoveZ:
                    message = "40316";
                    break;
                case ECommand.Cmd_Automation_MoveE:
                    message = "40318";
                    break;
            }
            return message;
        }
        static private string DefaultError(CTG_Command command,int errorCode)
        {
            string error = string.Empty;
            // The same integer that picks timeout or fault in the status paths is read here as an
            // EnumCytCtrlError. Only the five listed values reach the dictionary; everything else
            // gets the logged fallback.
            EnumCytCtrlError cytCtrlError = (EnumCytCtrlError)errorCode;
            switch (cytCtrlError)
            {
                case EnumCytCtrlError.ArgError:
                case EnumCytCtrlError.ArgNumError:
                case EnumCytCtrlError.CmdError:
                case EnumCytCtrlError.MassError:
                case EnumCytCtrlError.ExecError:
                    error = CommandError(command, cytCtrlError);
                    break;
                default:
                    error = DefaultErrorMessage();
                    break;
            }
            return error;
        }
        static private string CommandError(CTG_Command command, EnumCytCtrlError error)
        {
            string errorCode = string.Empty;
            // ArgError and ArgNumError share key 1, and CmdError, MassError and ExecError use 3, 4
            // and 5; key 2 is left to Timeout.
            switch (error)
            {
                case EnumCytCtrlError.ArgError:
                case EnumCytCtrlError.ArgNumError:
                    errorCode = "1";
                    break;
                case EnumCytCtrlError.CmdError:
                    errorCode = "3";
                    break;
                case EnumCytCtrlError.MassError:
                    errorCode = "4";
                    break;
                case EnumCytCtrlError.ExecError:
                    errorCode = "5";
                    break;
                
            }
            // Lookup uses the command ID plus the key; an empty or whitespace result falls back to
            // the logged default text.
            string message = CommandInfoDictionary.GetMessage(command.CmdType.CmdID, errorCode);
            if (string.IsNullOrWhiteSpace(message))
            {
                message = DefaultErrorMessage();
            }
            return message;
        }
        static private string DefaultErrorMessage()
        {
            // Every fallback writes this text to the log at error level before returning it, so
            // each unmapped failure leaves a log entry.
            string log = "FPGA communication error.";
            m_log.Error(log);
            return log;
        }
        /// <summary>
        /// Logger named after this class; as a static field it is set up before any of the static
        /// methods above can run.
        /// </summary>
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
