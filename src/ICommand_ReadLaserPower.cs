/*
 * Command contract for reading one laser's power. Callers set the cytometer and the laser, and
 * RealPower is read-only output.
 */
using CMN_Command;
using CTG_Cytometer_RDC.HardWare;

namespace BelriZa
{
    public interface ICommand_ReadLaserPower : ICommand
    {
        /// <summary>
        /// 读取容器
        /// </summary>
        ICytometer Cytometer { get; set; }
        /// <summary>
        /// 读取的激光器ID
        /// </summary>
        CTG_Laser TargetLaser { get; set; }
        /// <summary>
        /// 读取到的激光器功率
        /// </summary>
        float RealPower { get; }
    }
}
