/*
 * Callback that hands a DALVEVIK_CommandList to its subscriber.
 */
namespace BelriZa.Command
{
    public delegate void FeedbackOperate(DALVEVIK_CommandList cmdList);
}
