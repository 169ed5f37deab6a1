using DALVEVIK_Cytometer_RDC.HardWare;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelriZa.HardWare
{
    public class DALVEVIK_APDGainManage
    {
        public DALVEVIK_APDGainManage()
        {
            this.ListData = new List<DALVEVIK_Cytometer_RDC.HardWare.DALVEVIK_APDGain>();
        }

        public List<DALVEVIK_Cytometer_RDC.HardWare.DALVEVIK_APDGain> ListData { get; set; }
        public Int32 DigitalGain { get; set; }

        public Boolean IsEqual(DALVEVIK_APDGainManage apdGainManage)
        {
            if (ListData.Count != apdGainManage.ListData.Count)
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
