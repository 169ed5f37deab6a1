/*
 * Callback that hands a CTG_CommandList to its subscriber.
 */
namespace BelriZa.Command
{
    public delegate void FeedbackOperate(CTG_CommandList cmdList);
}
