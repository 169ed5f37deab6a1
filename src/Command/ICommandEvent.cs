/*
 * Declares how commands, single or in lists, are sent to the instrument, and the properties
 * through which command, status, restart and operation feedback are read back. The same contract
 * carries the instrument info, configuration objects, timing and mode flags, and the callbacks for
 * sample-carrier completion and errors.
 */
using BelriZa.Command;
using BelriZa.HardWare;


namespace BelriZa.Command
{
    /// <summary>
    /// 取液针完成事件
    /// </summary>
    public delegate void SampleCarrierOperateFinished_Handler(CTG_CommandList cmdList);

    /// <summary>
    /// 取液针错误反馈
    /// </summary>
    public delegate void SampleCarrierOperateError_Handler(CTG_CommandList cmdList, ErrorType errorType);

    public interface ICommandSend
    {
        void ResetEvent();

        int SendCommand(CTG_Command cmd);

        /// <summary>
        /// Both overloads return an int whose meaning is not fixed here.
        /// </summary>
        int SendCommand(CTG_CommandList cmdList);

        /// <summary>
        /// 命令执行的反馈信息
        /// </summary>
        FeedbackCommand CommandFeedback { get; set; }

        /// <summary>
        /// 发送状态命令的反馈信息
        /// </summary>
        FeedbackStatus StatusFeedback { get; set; }

        /// <summary>
        /// 重启命令的反馈信息
        /// </summary>
        FeedbackRestart RestartFeedback { get; set; }

        CTG_Cytometer_RDC.CytometerInfo CytometerInfo { get; set; }

        FeedbackOperate OperateFeedback { get; set; }

        /// <summary>
        /// Handlers are properties, not events, so assigning one replaces any handler set before.
        /// </summary>
        SampleCarrierOperateFinished_Handler SampleCarrierOperateFinished { get; set; }

        SampleCarrierOperateError_Handler SampleCarrierOperateError { get; set; }

        CTG_CytometerInfo_Adaptor CytometerAdaptor { get; set; }

        CTG_CytometerDeviceConfiguration CytometerDevice { get; set; }

        CTG_CytometerParameterConfiguration CytometerParameter { get; set; }

        int CheckStatusFrequency { get; set; }

        bool OutputDelayToFile { get; set; }

        bool SoftClose { get; set; }

        bool DebugMode { get; set; }
        /// <summary>
        /// Read-only, unlike the other flags.
        /// </summary>
        bool IsIdle { get; }

        void CytometerConfigurationChanged();
    }

}
