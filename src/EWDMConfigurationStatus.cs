/*
 * Status of a sub-template's laser channels. None (-1) flags a wrong channel count and Normal is
 * 0. The lock reasons run from Lock_By_QC (11) to Lock_By_LJ_Setting (14), between the markers
 * Lock_Begin (10) and Lock_End (100). IWDMConfigurationStatusAccessor returns a list of these
 * values for each configuration name.
 */
namespace BelriZa
{
    public enum EWDMConfigurationStatus
    {
        /// <summary>
        /// 子模板通道数错误
        /// </summary>
        None = -1,
        /// <summary>
        /// 子模板正常
        /// </summary>
        Normal = 0,

        /// <summary>
        /// 激光通道被QC实验（在线实验和导出实验）中使用
        /// 如果该子模板有任意lock_by_QC_Experiment 且试图更改，那么要正好弹出对话框
        /// 当QC成功导出一个实验后或QC导出时保存实验失败后，删除所有LOCK_BY_QC的记录
        /// </summary>
        Lock_Begin = 10,
        /// <summary>
        /// 激光通道被QC实验（在线实验和导出实验）中使用
        /// 如果该子模板有任意lock_by_QC_Experiment 且试图更改，那么要正好弹出对话框
        /// 当QC成功导出一个实验后或QC导出时保存实验失败后，删除所有LOCK_BY_QC的记录
        /// </summary>
        Lock_By_QC,
        /// <summary>
        /// 激光通道被方案中使用
        /// 假设有一个实验A，原本锁定Lock_Acquisition和Lock_Compensation，然后用户txt导入了一个不锁定Lock_Acquisition而锁定Lock_AcquisitionMask的方案，把实验改成若当使用了Lock_AcquisitionMask的A工作台时，指定都要Lock_Acquisition，就会弹出提示（在使用Lock_AcquisitionMask的实验工作台运行实验时会弹出）
        /// </summary>
        Lock_By_CopmensationLibrary,

        /// <summary>
        /// 被工厂激光功率设置中使用的通道
        /// </summary>
        Lock_By_Factory_Configuration,
        
        /// <summary>
        /// 被激光设置中使用的通道
        /// </summary>
        Lock_By_LJ_Setting,

        /// <summary>
        /// The gap from 15 to 99 leaves room for new lock reasons to stay inside the bracket.
        /// </summary>
        Lock_End = 100,
    }
}
