/*
 * ECollectStatus is the type of
 * ICytometer.CollectStatus.
 */
namespace BelriZa.Command
{
    /// <summary>
    /// 为了方便状态的调试埋下的伏笔，现在状态汇报还没有启用
    /// </summary>
    public enum ECollectStatus
    {
        CollectStop,
        CollectRun,
        CollectNoExist
    }
}
