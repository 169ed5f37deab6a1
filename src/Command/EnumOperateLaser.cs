/*
 * Laser configuration choice; an unset value defaults to Common (0).
 */
namespace BelriZa.Command
{
    public enum EnumOperateLaser
    {
        Common,
        Lasers_3_4,
        Lasers_6
    }
}
