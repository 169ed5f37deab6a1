/*
 * Sampler kind choice, from Common (0) to Automation (4).
 */
namespace BelriZa.Command
{
    public enum EnumOperateSampler
    {
        Common,
        Manual,
        SemiAutomatic,
        PlateLoader,
        Automation
    }
}
