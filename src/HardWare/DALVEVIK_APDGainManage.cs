/*
 * Holds a list of APD gain entries and a single digital gain value. IsEqual treats two instances
 * as equal only if the digital gains match and the lists are equal element by element in the same
 * order.
 */
using CTG_Cytometer_RDC.HardWare;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelriZa.HardWare
{
    public class CTG_APDGainManage
    {
        public CTG_APDGainManage()
        {
            this.ListData = new List<CTG_Cytometer_RDC.HardWare.CTG_APDGain>();
        }

        public List<CTG_Cytometer_RDC.HardWare.CTG_APDGain> ListData { get; set; }
        public Int32 DigitalGain { get; set; }

        public Boolean IsEqual(CTG_APDGainManage apdGainManage)
        {
            if (ListData.Count != apdGainManage.ListData.Count || DigitalGain != apdGainManage.DigitalGain)
            {
                return false;
            }

            for (int i = 0; i < ListData.Count; i++)
            {
                if (!ListData[i].IsEqual(apdGainManage.ListData[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
