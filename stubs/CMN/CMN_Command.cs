// Stand-in for the maker's CMN_Command assembly: the command base class and
// contract that the driver's command objects derive from.
using System;

namespace CMN_Command
{
    /// <summary>A command object: callers set its inputs, call Do, then read its outputs.</summary>
    public interface ICommand
    {
        void Do();
    }

    /// <summary>
    /// Base of the driver's command objects. Serializable because derived commands are.
    /// </summary>
    [Serializable]
    public abstract class CMN_Command : ICommand
    {
        public abstract void Do();
    }
}
