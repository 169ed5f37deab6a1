/*
 * Five parameter kinds, numbered 0 to 4 in declared order.
 */
namespace BelriZa.Command
{
    public enum EParaType //ECommand paraType
    {
        Type_Input,
        Type_Switch,
        Type_List,
        Type_InputList,
        Type_InputBit,
    }
}
