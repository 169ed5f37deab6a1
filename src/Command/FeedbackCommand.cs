/*
 * Command result callback; the error code arrives as a plain int.
 */
namespace BelriZa.Command
{
    public delegate void FeedbackCommand(string strCommand, CommandFlag cmdFlag, int nErrCode, CTG_Command command);
}
