/*
 * Pairs each ECommand ID with a name and a note; ECollectStatus is the type of
 * ICytometer.CollectStatus.
 */
namespace BelriZa.Command
{
    public struct CytometerCommandConfigInfo
    {
        public ECommand CommandID;
        public string CommandName;
        public string CommandNote;
    }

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
