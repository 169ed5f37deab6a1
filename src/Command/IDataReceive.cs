/*
 * Pulls measurement data into a caller-supplied array and reports which data type arrived.
 */
namespace BelriZa.Command
{
    public interface IDataReceive
    {
        void ResetEvent();

        CTG_DataType ReceiveData(ref int[] arrData);

        bool ReceiveFlag { get; set; }

    }


}
