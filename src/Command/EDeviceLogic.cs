/*
 * Two-state device logic: LogicNormal is 0, the default, LogicError is 1.
 */
namespace BelriZa.Command
{
    public enum EDeviceLogic
    {
        LogicNormal,
        LogicError
    }
}
