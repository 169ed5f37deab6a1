/*
 * EJECT is 0, the default, so an unassigned gate value reads as ejected.
 */
namespace BelriZa
{
    /// <summary>
    /// 进样门状态
    /// Eject：弹出
    /// Load：载入
    /// </summary>
    public enum EnumGateStatus
    {
        EJECT = 0,
        LOAD
    }
}
