/*
 * Two-level fluid state; FluidNormal is 0, the default value.
 */
namespace BelriZa
{
    public enum EFluidStatus
    {
        FluidNormal,
        FluidWarning
    }
}
