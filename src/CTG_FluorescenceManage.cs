/*
 * Holds an ordered list of CTG_Fluorescence items, can deep-copy that list into another instance,
 * and compares two lists item by item.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using CTG_Cytometer_RDC;

namespace BelriZa
{
    public class CTG_FluorescenceManage
    {
        public List<CTG_Fluorescence> ListData { get; set; }

        public CTG_FluorescenceManage()
        {
            ListData = new List<CTG_Fluorescence>();
        }

        /// <summary>
        /// Round-trips the list through BinaryFormatter so that dst receives new, independent
        /// objects rather than shared references. This requires every item to be serializable. The
        /// old list of dst is replaced, not merged.
        /// </summary>
        public void CopyTo(CTG_FluorescenceManage dst)
        {
            MemoryStream stream = new MemoryStream();
            var formatter = new BinaryFormatter();
            formatter.Serialize(stream, ListData);
            stream.Position = 0;
            dst.ListData = (List<CTG_Fluorescence>)formatter.Deserialize(stream);
            stream.Close();
        }

        /// <summary>
        /// The comparison depends on order and uses CTG_Fluorescence.IsEqual for each pair; lists
        /// of different lengths are unequal at once.
        /// </summary>
        public bool IsEqual(CTG_FluorescenceManage fluorescenceManage)
        {
            if (ListData.Count != fluorescenceManage.ListData.Count)
            {
                return false;
            }

            for (int i = 0; i < ListData.Count; ++i)
            {
                if (false == ListData[i].IsEqual(fluorescenceManage.ListData[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
