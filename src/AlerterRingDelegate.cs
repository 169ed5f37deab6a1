/*
 * Declares a parameterless void delegate, the type ICytometerAlerter takes for ring notification.
 */
namespace BelriZa
{
    public delegate void AlerterRingDelegate();
}
