/*
 * Sampler modes; the default 0 is Unknown, Semi_Automatic is 4.
 */
namespace BelriZa.Command
{
    public enum EnumSamplerMode
    {
        Unknown,
        WellPlate_96,
        TubePlate_36,
        Single,
        Semi_Automatic
    }
}
