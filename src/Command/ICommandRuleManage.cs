/*
 * Contract for an object holding command rules: it initializes them, finds a command's rule and
 * returns the commands that command depends on.
 */
using System.Collections.Generic;
namespace BelriZa.Command
{
    public interface ICommandRuleManage
    {
        List<DALVEVIK_CommandRule> ListCommandRule { get; set; }
        DALVEVIK_CommandTypeManage CommandTypeManage { get; set; }
        List<DALVEVIK_Command> GetDependCommand(DALVEVIK_Command cmd);
        DALVEVIK_CommandRule GetCommandRule(DALVEVIK_Command cmd);
        void InitRule();
    }
}
