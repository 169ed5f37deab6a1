/*
 * Nine command categories, General (0, the default) through Automation (8).
 */
namespace BelriZa.Command
{
    public enum EnumCommandType
    {
        General,
        Connection,
        LaserControl,
        Acquisition,
        FluidControl,
        SemiAutomatic,
        PlateLoader,
        TubePlate,
        Automation
    }
}
