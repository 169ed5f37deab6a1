/*
 * Declares a parameterless delegate with no return value for mute notifications.
 */
namespace BelriZa
{
    public delegate void AlerterMuteDelegate();
}
