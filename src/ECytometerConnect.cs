/*
 * None is -1, so Disconnect is 0, the default value.
 */
namespace BelriZa
{
    public enum ECytometerConnect
    {
        None=-1,
        Disconnect,
        Connect
    }
}
