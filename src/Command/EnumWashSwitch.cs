/*
 * Wash pump direction, the first parameter of Cmd_WashPP: 1 runs it forward, 2 in reverse
 * (CTG_Status reads 0 as stop, 1 as run and any other value as reverse).
 */
namespace BelriZa.Command
{
    public enum EnumWashSwitch
    {
        Forward = 1,
        Reverse = 2
    }
}
