/*
 * Unlike CommandFlag, which marks the stages of a send, these values record a command's outcome;
 * Cmd_None is 0, the default value of an unassigned field.
 */
namespace BelriZa.Command
{
    public enum CommandResult
    {
        /// <summary>
        /// 没有结果
        /// </summary>
        Cmd_None,
        /// <summary>
        /// 命令成功
        /// </summary>
        Cmd_Success,
        /// <summary>
        /// 命令失败
        /// </summary>
        Cmd_Error,
        /// <summary>
        /// 命令超时
        /// </summary>
        Cmd_Timeout,
        /// <summary>
        /// 命令重发
        /// </summary>
        Cmd_Resend,
        /// <summary>
        /// 命令已经失效，不必重发
        /// </summary>
        Cmd_Vaild
    }
}
