/*
 * Two failure kinds; Timeout is 0, the default value.
 */
namespace BelriZa
{
    /// <summary>
    /// 报错类型
    /// </summary>
    public enum ErrorType
    {
        Timeout,
        Fault
    }
}
