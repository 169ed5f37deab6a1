/*
 * Command contract for threshold logic over two channels. Both channels are read-only, so the
 * cytometer is the only thing a caller can assign.
 */
using CMN_Command;
using CTG_Cytometer_RDC;

namespace BelriZa
{
    public interface ICommand_SetThresholdlogic : ICommand
    {
        /// <summary>
        /// 设备
        /// </summary>
        ICytometer Cytometer { get; set; }
        /// <summary>
        /// 第一个通道
        /// </summary>
        CytometerChannel PrimaryChannel { get; }
        /// <summary>
        /// 第二个通道
        /// </summary>
        CytometerChannel SecondaryChannel { get; }
    }
}
