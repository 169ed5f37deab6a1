/*
 * Callback reporting a command together with its changed statuses.
 */
using System.Collections.Generic;
namespace BelriZa.Command
{
    public delegate void FeedbackStatus(CTG_Command cmd, List<EStatus> listStatusChange);
}
