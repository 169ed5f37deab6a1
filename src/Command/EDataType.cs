/*
 * Classifies command data as event (0), error (1) or status (2). An event packet is the data
 * packet that carries the rate information, so Type_Data and Type_Rateinfo name the same value.
 */
namespace BelriZa.Command
{
    public enum EDataType //ECommand dataType
    {
        Type_Event,
        Type_Error,
        Type_Status,
        Type_Data = Type_Event,
        Type_Rateinfo = Type_Event
    }
}
