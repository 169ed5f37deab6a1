/*
 * Command contract for adapting a laser's power. Callers set the cytometer, the laser and the
 * target power, while RealPower is read-only and reports the resulting power.
 */
using CMN_Command;
using CTG_Cytometer_RDC.HardWare;

namespace BelriZa
{
    public interface ICommand_AdaptLaserPower : ICommand
    {
        /// <summary>
        /// 读取与设置方法的容器
        /// </summary>
        ICytometer Cytometer { get; set; }

        /// <summary>
        /// 读取与设置激光值
        /// </summary>
        CTG_Laser TargetLaser { get; set; }

        /// <summary>
        /// 激光功率
        /// </summary>
        float TargetPower { get; set; }

        float RealPower { get; }
    }
}
