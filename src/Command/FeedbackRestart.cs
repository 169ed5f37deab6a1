/*
 * Restart callback; invoking it with no argument passes null.
 */
namespace BelriZa.Command
{
    public delegate void FeedbackRestart(DALVEVIK_Command cmd = null);
}
