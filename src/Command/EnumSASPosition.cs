/*
 * Eight positions P0 to P7, valued 0 to 7 in order.
 */
namespace BelriZa.Command
{
    public enum EnumSASPosition
    {
        P0, P1, P2, P3, P4, P5, P6, P7
    }
}
