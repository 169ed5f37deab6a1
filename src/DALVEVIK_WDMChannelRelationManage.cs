using System;
using System.IO;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using DALVEVIK_Cytometer_RDC;
using DALVEVIK_Cytometer_RDC.HardWare;
using BelriZa.HardWare;

namespace BelriZa
{
    public class DALVEVIK_WDMChannelRelationManage
    {
        public String WDMChannelRelationName { get; set; }
        private const int ChannelCountPerWDM = 6;
        private DALVEVIK_RecommendedChannelGainManage m_RecommendedChannelGainManage = null;

        public List<DALVEVIK_WDMChannelReleation> ListWDMChannelReleation { get; set; }


        // 获取WDM上的所有通道
        public List<DALVEVIK_WDMChannelReleation> GetWDMChannelReleationsByWDMID(EnumWDM_ID id)
        {
            var lst = new List<DALVEVIK_WDMChannelReleation>();
            foreach (var item in ListWDMChannelReleation)
            {
                if (item.WDM_ID == id)
                {
                    lst.Add(item);
                }
            }
            return lst;
        }

        public void ComplementWDMChannelReleations(DALVEVIK_ControlBoard controlBoard)
        {
            List<DALVEVIK_WDM> wdms = controlBoard.GetListWDMs();

            foreach (DALVEVIK_WDM wdm  in wdms)
            {
                if (false == this.IsWDMExist(wdm.ID))
                {
                    List<DALVEVIK_WDMChannel> channels = controlBoard.GetChannelListByWDM_ID(wdm.ID);
                    List<DALVEVIK_WDMChannelReleation> releations = this.ListWDMChannelReleation;
                    for (int i = 0; i < channels.Count; i++)
                    {
                        DALVEVIK_WDMChannelReleation releation = new DALVEVIK_WDMChannelReleation();
                        releation.WDM_ID = wdm.ID;
                        releation.HID = channels[i].ID;
                        releations.Add(releation);
                    }
                }
            }
        }


        public DALVEVIK_FluorescenceManage FluorescenceManage { get; set; }

        public void CopyTo( DALVEVIK_WDMChannelRelationManage dst )
        {
            dst.WDMChannelRelationName = this.WDMChannelRelationName;
            List<DALVEVIK_WDMChannelReleation> listWDMChannelReleation = this.ListWDMChannelReleation;
            List<DALVEVIK_WDMChannelReleation> dstListWDMChannelReleation = null;
            this.CopyListWDMChannelReleation(listWDMChannelReleation, out dstListWDMChannelReleation);
            dst.ListWDMChannelReleation = dstListWDMChannelReleation;
        }

        private void CopyListWDMChannelReleation(List<DALVEVIK_WDMChannelReleation> src, out List<DALVEVIK_WDMChannelReleation> dst )
        {
            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, src );
            stream.Position = 0;
            dst = (List<DALVEVIK_WDMChannelReleation>)formatter.Deserialize(stream);
            stream.Close();
        }

        public Boolean Serialize(IFormatter formatter, Stream stream)
        {
            try
            {
                int dataVersion = (int)EnumVersionData.DataVerssion2;
                formatter.Serialize(stream, dataVersion);
                formatter.Serialize(stream, this.WDMChannelRelationName);
                formatter.Serialize(stream, this.ListWDMChannelReleation);
                formatter.Serialize(stream, this.FluorescenceManage.ListData);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public void Deserialize(IFormatter formatter, Stream stream)
        {
            long _position = stream.Position;

            int dataVersion = 0;
            dataVersion = (int)formatter.Deserialize(stream);
            switch (dataVersion)
            {
                case (int)EnumVersionData.DataVerssion2:
                    {
                        this.WDMChannelRelationName = (String)formatter.Deserialize(stream);
                        this.ListWDMChannelReleation = (List<DALVEVIK_WDMChannelReleation>)formatter.Deserialize(stream);
                        this.FluorescenceManage.ListData = (List<DALVEVIK_Fluorescence>)formatter.Deserialize(stream);
                        return;
                    }
                case (int)EnumVersionData.DataVerssion1:
                    {
                        this.WDMChannelRelationName = (String)formatter.Deserialize(stream);
                        List<DALVEVIK_WDMChannelReleation> lstValidChannel = (List<DALVEVIK_WDMChannelReleation>)formatter.Deserialize(stream);
                        List<DALVEVIK_WDMChannelReleation> lstInvalidChannel1 = (List<DALVEVIK_WDMChannelReleation>)formatter.Deserialize(stream);
                        List<DALVEVIK_WDMChannelReleation> lstInvalidChannel2 = (List<DALVEVIK_WDMChannelReleation>)formatter.Deserialize(stream);
                        List<DALVEVIK_WDMChannelReleation> lstInvalidChannel3 = (List<DALVEVIK_WDMChannelReleation>)formatter.Deserialize(stream);
                        ListWDMChannelReleation = new List<DALVEVIK_WDMChannelReleation>();
                        ListWDMChannelReleation.AddRange(lstInvalidChannel3);
                        ListWDMChannelReleation.AddRange(lstValidChannel);
                        ListWDMChannelReleation.AddRange(lstInvalidChannel1);
                        ListWDMChannelReleation.AddRange(lstInvalidChannel2);

                        this.FluorescenceManage.ListData = (List<DALVEVIK_Fluorescence>)formatter.Deserialize(stream);
                        break;
                    }
                default:
                    {
                        throw new System.Runtime.Serialization.SerializationException("Unreadable data version.");
                    }
            }
        }

        private ICytometerRestriction m_CytometerRestriction = BelriZa_Factory.CreateCytometerRestriction();
        public DALVEVIK_WDMChannelRelationManage()
        {
            this.ListWDMChannelReleation = new List<DALVEVIK_WDMChannelReleation>();
            this.WDMChannelRelationName = "";
            this.FluorescenceManage = new DALVEVIK_FluorescenceManage();
        }

        public void NormalChannels(List<DALVEVIK_WDMChannelReleation> lst)
        {

            Dictionary<string, DALVEVIK_WDMChannelReleation> dict = new Dictionary<string, DALVEVIK_WDMChannelReleation>();
            List<string> sortedList = new List<string>();
            for (int i = 0; i < lst.Count; i++)
            {
                dict[lst[i].Filter] = lst[i];
                sortedList.Add(lst[i].Filter);
            }

            sortedList.Sort();

            lst.Clear();
            for (int i = 0; i < sortedList.Count; i++)
            {
                lst.Add(dict[sortedList[i]]);
            }


        }

        public static GetRecommendationGainByHID GetRecommendationGain { get; set; }

        public List<DALVEVIK_WDMChannelReleation> GetListData_Setted_Sorted(List<EnumWDM_ID> listWDMID)
        {
            List<DALVEVIK_WDMChannelReleation> lstWDMChannelReleation = new List<DALVEVIK_WDMChannelReleation>();
            lstWDMChannelReleation.AddRange(this.GetWDMChannelReleationsByWDMID(EnumWDM_ID.WDMERROR));

            List<DALVEVIK_WDMChannelReleation> lstSSCChannel = new List<DALVEVIK_WDMChannelReleation>();



            for (int i = 0; i < listWDMID.Count; i++)
            {
                List<DALVEVIK_WDMChannelReleation> lstTemp = GetWDMChannelReleationsByWDMID(listWDMID[i]);
                List<DALVEVIK_WDMChannelReleation> lstLocal = new List<DALVEVIK_WDMChannelReleation>();

                for (int m = 0; m < lstTemp.Count; m++)
                {
                    if (this.IsChannelAvailable_ByKey(lstTemp[m]))
                    {
                        if (DALVEVIK_WDMChannel.IsSSCChannelName(lstTemp[m].FluorescenceName) && !String.IsNullOrEmpty(lstTemp[m].Filter))
                        {
                            lstSSCChannel.Add(lstTemp[m]);
                        }
                        else if (!String.IsNullOrEmpty(lstTemp[m].Filter) &&
                            lstTemp[m].ListFluorescenceName.Count != 0)
                        {
                            lstLocal.Add(lstTemp[m]);
                        }
                    }
                }
                NormalChannels(lstLocal);           
                lstWDMChannelReleation.AddRange(lstLocal);
            }

            if (lstSSCChannel.Count > 0)
            {
                if (lstSSCChannel.Count > 1)
                {
                    DALVEVIK_WDMChannelReleation firstSSC = null;
                    foreach (DALVEVIK_WDMChannelReleation it in lstSSCChannel)
                    {
                        if (DALVEVIK_CytometerConstStringDefine.IsPureSSCChannelName(it.FluorescenceName))
                        {
                            firstSSC = it;
                            break;
                        }
                    }
                    if (lstSSCChannel[0] != firstSSC)
                    {
                        lstSSCChannel.Remove(firstSSC);
                        lstSSCChannel.Insert(0, firstSSC);
                    }
                }

                lstWDMChannelReleation.InsertRange(1, lstSSCChannel);
            }
            lstWDMChannelReleation.Remove(null);

            for (int i = 0;i < lstWDMChannelReleation.Count;++i )
            {
                lstWDMChannelReleation[i].ChannelID = i;
            }

            return lstWDMChannelReleation;
        }

        public Boolean IsChannelAvailable_ByKey(DALVEVIK_WDMChannelReleation relation)
        {
            return m_CytometerRestriction.CheckChannelAvailable(relation.WDM_ID, relation.HID);
        }

        public List<DALVEVIK_WDMChannelReleation> ListData_Setted
        {
            get
            {
                return this.GetListData_Setted_Sorted(DALVEVIK_ControlBoard.ListWDM_ID_OrderByPriority);
            }
        }

        public DALVEVIK_WDMChannelReleation FindWDMChannelReleationByChannelName(string name)
        {
            List<DALVEVIK_WDMChannelReleation> lstWDMChannelReleation = this.ListData_Setted;
            for (int i = 0; i < lstWDMChannelReleation.Count; i++)
            {
                DALVEVIK_WDMChannelReleation releation = lstWDMChannelReleation[i];
                if (String.Equals(releation.ChannelName, name, StringComparison.OrdinalIgnoreCase) ||
                    (releation.ListFluorescenceName != null && releation.ListFluorescenceName.Exists(strData =>
                    {
                        return String.Equals(strData, name, StringComparison.OrdinalIgnoreCase);
                    })))
                {
                    return releation;
                }
            }
            return null;
        }

        public void ConstructDefaultDatas(DALVEVIK_ControlBoard ControlBoard)
        {

            List<DALVEVIK_WDMChannel> lstFSC = ControlBoard.GetChannelListByWDM_ID(EnumWDM_ID.WDMERROR);
            List<DALVEVIK_WDMChannelReleation> lstData = this.ListWDMChannelReleation;
            for (int i = 0; i < lstFSC.Count; i++)
            {
                if (lstFSC[i].Use)
                {
                    DALVEVIK_WDMChannelReleation releation = new DALVEVIK_WDMChannelReleation();
                    releation.HID = lstFSC[i].ID;
                    releation.ChannelName = DALVEVIK_CytometerConstStringDefine.FSC;
                    lstData.Add(releation);
                }
            }



            for (int wdmID = 0; wdmID < ChannelCountPerWDM; wdmID++)
            {
                List<DALVEVIK_WDMChannel> lstChannel = ControlBoard.GetChannelListByWDM_ID((EnumWDM_ID)wdmID);
                List<DALVEVIK_WDMChannelReleation> lstTemp = this.ListWDMChannelReleation;
                for (int j = 0; j < lstChannel.Count; j++)
                {
                    DALVEVIK_WDMChannelReleation r = new DALVEVIK_WDMChannelReleation();
                    r.WDM_ID = (EnumWDM_ID)wdmID;
                    r.HID = lstChannel[j].ID;
                    lstTemp.Add(r);
                }
            }
        }

        public void ConstructDefaultDatas()
        {
            for (int i = 0; i < ChannelCountPerWDM; i++)
            {
                for (int j = 0; j < ChannelCountPerWDM; j++)
                {
                    this.ListWDMChannelReleation.Add(new DALVEVIK_WDMChannelReleation());
                }
            }
        }

        public Boolean IsValid()
        {
            List<DALVEVIK_WDMChannelReleation> lstData = this.ListWDMChannelReleation;
            foreach (DALVEVIK_WDMChannelReleation item in lstData)
            {
                if (!item.IsValid())
                {
                    return false;
                }
            }
            return true;
        }

        public Boolean CheckSSC()
        {
            List<DALVEVIK_WDMChannelReleation> lstData = ListData_Setted;
            for (int i = 0; i < lstData.Count; i++)
            {
                if (lstData[i].ListFluorescenceName != null)
                {
                    foreach (String strField in lstData[i].ListFluorescenceName)
                    {
                        if (DALVEVIK_WDMChannel.IsSSCChannelName(strField))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public Boolean IsEqual(DALVEVIK_WDMChannelRelationManage wdmChannelRelationManage)
        {
            if (ListWDMChannelReleation.Count != wdmChannelRelationManage.ListWDMChannelReleation.Count)
            {
                return false;
            }

            for (int i = 0; i < ListWDMChannelReleation.Count; i++)
            {
                if (!ListWDMChannelReleation[i].IsEqual(wdmChannelRelationManage.ListWDMChannelReleation[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public void SaveRecommendedGainInfos(List<String> listChannelNames, List<int> listGains,
            Dictionary<EnumWDM_ID, DALVEVIK_WDM> dicWDMIDToWDMName)
        {
            this.LoadRecommendedChannelGainManage();
            for (int index = 0; index < listChannelNames.Count; index++)
            {
                String channelName = listChannelNames[index];
                DALVEVIK_WDMChannelReleation wdmChannelReleation = this.FindWDMChannelReleationByChannelName(channelName);
                if (wdmChannelReleation == null)
                {
                    continue;
                }
                if (dicWDMIDToWDMName.ContainsKey(wdmChannelReleation.WDM_ID))
                {
                    DALVEVIK_WDM wdm = dicWDMIDToWDMName[wdmChannelReleation.WDM_ID];
                    m_RecommendedChannelGainManage.SetGain(wdm.Name, wdmChannelReleation.Filter, listGains[index]);
                }
                else
                {
                    m_RecommendedChannelGainManage.SetGain(String.Empty, wdmChannelReleation.Filter, listGains[index]);
                }
            }
            m_RecommendedChannelGainManage.Save();
        }

        public Boolean GetRecommendedGain(String channelName, ref Int32 gain, Dictionary<EnumWDM_ID, DALVEVIK_WDM> dicWDMIDToWDMName)
        {
            this.LoadRecommendedChannelGainManage();
            DALVEVIK_WDMChannelReleation wdmChannelReleation = this.FindWDMChannelReleationByChannelName(channelName);
            if (wdmChannelReleation == null)
            {
                return false;
            }
            if (dicWDMIDToWDMName.ContainsKey(wdmChannelReleation.WDM_ID))
            {
                DALVEVIK_WDM wdm = dicWDMIDToWDMName[wdmChannelReleation.WDM_ID];
                return m_RecommendedChannelGainManage.GetGain(wdm.Name, wdmChannelReleation.Filter, ref gain);
            }
            return m_RecommendedChannelGainManage.GetGain(String.Empty, wdmChannelReleation.Filter, ref gain);

        }

        private void LoadRecommendedChannelGainManage()
        {
            if (this.m_RecommendedChannelGainManage == null)
            {
                this.m_RecommendedChannelGainManage = new DALVEVIK_RecommendedChannelGainManage();
                this.m_RecommendedChannelGainManage.DetectorConfigurationName = this.WDMChannelRelationName;
            }
            this.m_RecommendedChannelGainManage.Load();
        }

        private Boolean IsWDMExist(EnumWDM_ID id)
        {
            foreach (DALVEVIK_WDMChannelReleation releation in this.ListWDMChannelReleation)
            {
                if (releation.WDM_ID == id)
                {
                    return true;
                }
            }
            return false;
        }

        public List<DALVEVIK_Cytometer_RDC.EnumWDM_ID> GetRequiredWDMs()
        {
            List<DALVEVIK_Cytometer_RDC.EnumWDM_ID> requiredWDMIDs = new List<DALVEVIK_Cytometer_RDC.EnumWDM_ID>();
            foreach (DALVEVIK_WDMChannelReleation wdmChannelReleation in this.ListWDMChannelReleation)
            {
                if (wdmChannelReleation.WDM_ID != DALVEVIK_Cytometer_RDC.EnumWDM_ID.WDMNONE &&
                    wdmChannelReleation.IsUsed() &&
                    this.IsChannelAvailable_ByKey(wdmChannelReleation) &&
                    !requiredWDMIDs.Contains(wdmChannelReleation.WDM_ID))
                {
                    requiredWDMIDs.Add(wdmChannelReleation.WDM_ID);
                }
            }
            return requiredWDMIDs;
        }

    }
}
