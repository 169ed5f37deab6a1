/*
 * Lists the stages of sending one instrument command. Operate_Begin (0) and Operate_End (5)
 * bracket the outcome values from Command_NoPreStatus (1) through Command_TimeOut (4).
 */
namespace BelriZa.Command
{
    public enum CommandFlag
    {
        /// <summary>
        /// 标志一条指令操作的开始
        /// </summary>
        Operate_Begin = 0,
        /// <summary>
        /// 第一次轮询状态已经接收到反馈，但是接受到第二次反馈时发送指令成功，但是上一条指令都没有反馈
        /// </summary>
        Command_NoPreStatus,

        /// <summary>
        /// 指令发送成功
        /// </summary>
        Command_Success,
        /// <summary>
        /// 指令发送报错（三次）
        /// </summary>
        Command_Error,
        /// <summary>
        /// 指令发送超时（两次超时后重发）
        /// </summary>
        Command_TimeOut,
        /// <summary>
        /// 标志一条指令操作的结束
        /// </summary>
        Operate_End,
    }
}
