/*
 * Restart callback; invoking it with no argument passes null.
 */
namespace BelriZa.Command
{
    public delegate void FeedbackRestart(CTG_Command cmd = null);
}
