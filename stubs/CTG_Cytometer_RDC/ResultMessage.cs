// Stand-in for the maker's CTG_Cytometer_RDC assembly: a message returned to the caller through a ref parameter.

namespace CTG_Cytometer_RDC
{
    /// <summary>Severity of a ResultMessage.</summary>
    public enum MessageLevel
    {
        Error = 0,
    }

    /// <summary>A text for the operator plus its severity.</summary>
    public class ResultMessage
    {
        public string Message { get; private set; }
        public MessageLevel Level { get; private set; }

        /// <summary>A message of the default level (Error).</summary>
        public ResultMessage(string message)
            : this(message, MessageLevel.Error)
        {
        }

        public ResultMessage(string message, MessageLevel level)
        {
            Message = message ?? string.Empty;
            Level = level;
        }

        public override string ToString()
        {
            return Message;
        }
    }
}
