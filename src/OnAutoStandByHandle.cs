/*
 * Parameterless void delegate; ICytometer.OnAutoStandBy holds one.
 */
namespace BelriZa
{
    public delegate void OnAutoStandByHandle();
}
