/*
 * Holds an ordered list of CTG_Filter items and compares two such lists item by item.
 */
using System.Collections.Generic;
using CTG_Cytometer_RDC;

namespace BelriZa
{
    public class CTG_FilterManage
    {
        public List<CTG_Filter> ListData { get; set; }

        public CTG_FilterManage()
        {
            ListData = new List<CTG_Filter>();
        }

        /// <summary>
        /// The comparison depends on order: the same filters in a different order count as unequal.
        /// Each pair is checked with CTG_Filter.IsEqual.
        /// </summary>
        public bool IsEqual(CTG_FilterManage filterManage)
        {
            if (ListData.Count != filterManage.ListData.Count)
            {
                return false;
            }

            for (int i = 0; i < ListData.Count; ++i)
            {
                if (false == ListData[i].IsEqual(filterManage.ListData[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
