/*
 * Classifies command data as event (0), error (1) or status (2).
 */
namespace BelriZa.Command
{
    public enum EDataType //ECommand dataType
    {
        Type_Event,
        Type_Error,
        Type_Status
    }
}
