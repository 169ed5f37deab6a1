/*
 * Contract for an object holding command rules: it initializes them, finds a command's rule and
 * returns the commands that command depends on.
 */
using System.Collections.Generic;
namespace BelriZa.Command
{
    public interface ICommandRuleManage
    {
        List<CTG_CommandRule> ListCommandRule { get; set; }
        CTG_CommandTypeManage CommandTypeManage { get; set; }
        List<CTG_Command> GetDependCommand(CTG_Command cmd);
        CTG_CommandRule GetCommandRule(CTG_Command cmd);
        void InitRule();
    }
}
