/*
 * Delegate that carries an EnumSamplerMode; ICytometer exposes a settable property of this type.
 */
namespace BelriZa
{
    public delegate void DeviceSamplerModeChangedDelegate(Command.EnumSamplerMode deviceSamplerMode);
}
