/*
 * Maps hardware detector channels, each identified by a WDM ID and a channel HID, to relation
 * records that carry filter and fluorescence settings, and stores those records with a
 * fluorescence list. ListWDMChannelReleation is the raw store. GetListData_Setted_Sorted, through
 * ListData_Setted, turns it into the ordered list of usable channels and renumbers their
 * ChannelIDs. Channel-name lookups, the SSC check and the recommended-gain helpers all work on
 * that ordered view. Recommended gains go through a CTG_RecommendedChannelGainManage that is
 * created lazily, bound to WDMChannelRelationName, and reloaded before each gain read or write.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;
using BelriZa.HardWare;

namespace BelriZa
{
    public class CTG_WDMChannelRelationManage
    {
        public String WDMChannelRelationName { get; set; }
        /// <summary>
        /// In ConstructDefaultDatas this value is also the number of WDM IDs looped over, 0 through
        /// 5.
        /// </summary>
        private const int ChannelCountPerWDM = 6;
        /// <summary>
        /// Created on first use by LoadRecommendedChannelGainManage and kept afterwards.
        /// </summary>
        private CTG_RecommendedChannelGainManage m_RecommendedChannelGainManage = null;

        public List<CTG_WDMChannelReleation> ListWDMChannelReleation { get; set; }


        // 获取WDM上的所有通道
        public List<CTG_WDMChannelReleation> GetWDMChannelReleationsByWDMID(EnumWDM_ID id)
        {
            var lst = new List<CTG_WDMChannelReleation>();
            foreach (var item in ListWDMChannelReleation)
            {
                if (item.WDM_ID == id)
                {
                    lst.Add(item);
                }
            }
            return lst;
        }

        /// <summary>
        /// Only WDMs with no relation at all get new ones, one per board channel. A WDM that
        /// already has any relation is left unchanged, even if its channel count differs.
        /// </summary>
        public void ComplementWDMChannelReleations(CTG_ControlBoard controlBoard)
        {
            List<CTG_WDM> wdms = controlBoard.GetListWDMs();

            foreach (CTG_WDM wdm  in wdms)
            {
                if (false == this.IsWDMExist(wdm.ID))
                {
                    List<CTG_WDMChannel> channels = controlBoard.GetChannelListByWDM_ID(wdm.ID);
                    List<CTG_WDMChannelReleation> releations = this.ListWDMChannelReleation;
                    for (int i = 0; i < channels.Count; i++)
                    {
                        CTG_WDMChannelReleation releation = new CTG_WDMChannelReleation();
                        releation.WDM_ID = wdm.ID;
                        releation.HID = channels[i].ID;
                        releations.Add(releation);
                    }
                }
            }
        }


        public CTG_FluorescenceManage FluorescenceManage { get; set; }

        /// <summary>
        /// Copies the name and a deep copy of the relation list. FluorescenceManage on dst is not
        /// changed.
        /// </summary>
        public void CopyTo( CTG_WDMChannelRelationManage dst )
        {
            dst.WDMChannelRelationName = this.WDMChannelRelationName;
            List<CTG_WDMChannelReleation> dstListWDMChannelReleation = null;
            this.CopyListWDMChannelReleation(this.ListWDMChannelReleation, out dstListWDMChannelReleation);
            dst.ListWDMChannelReleation = dstListWDMChannelReleation;
        }

        /// <summary>
        /// Deep copy by a BinaryFormatter round trip through memory, so dst shares no relation
        /// objects with src.
        /// </summary>
        private void CopyListWDMChannelReleation(List<CTG_WDMChannelReleation> src, out List<CTG_WDMChannelReleation> dst )
        {
            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, src );
            stream.Position = 0;
            dst = (List<CTG_WDMChannelReleation>)formatter.Deserialize(stream);
            stream.Close();
        }

        /// <summary>
        /// Writes version 2 as: name, relation list, fluorescence list. Returns false on any
        /// exception, and by then part of the data may already be in the stream.
        /// </summary>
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
                        this.ListWDMChannelReleation = (List<CTG_WDMChannelReleation>)formatter.Deserialize(stream);
                        this.FluorescenceManage.ListData = (List<CTG_Fluorescence>)formatter.Deserialize(stream);
                        return;
                    }
                // The version 1 layout stored a valid list and three invalid lists. They are
                // merged in the order invalid3, valid, invalid1, invalid2, and then the
                // fluorescence list follows.
                case (int)EnumVersionData.DataVerssion1:
                    {
                        this.WDMChannelRelationName = (String)formatter.Deserialize(stream);
                        List<CTG_WDMChannelReleation> lstValidChannel = (List<CTG_WDMChannelReleation>)formatter.Deserialize(stream);
                        List<CTG_WDMChannelReleation> lstInvalidChannel1 = (List<CTG_WDMChannelReleation>)formatter.Deserialize(stream);
                        List<CTG_WDMChannelReleation> lstInvalidChannel2 = (List<CTG_WDMChannelReleation>)formatter.Deserialize(stream);
                        List<CTG_WDMChannelReleation> lstInvalidChannel3 = (List<CTG_WDMChannelReleation>)formatter.Deserialize(stream);
                        ListWDMChannelReleation = new List<CTG_WDMChannelReleation>();
                        ListWDMChannelReleation.AddRange(lstInvalidChannel3);
                        ListWDMChannelReleation.AddRange(lstValidChannel);
                        ListWDMChannelReleation.AddRange(lstInvalidChannel1);
                        ListWDMChannelReleation.AddRange(lstInvalidChannel2);

                        this.FluorescenceManage.ListData = (List<CTG_Fluorescence>)formatter.Deserialize(stream);
                        break;
                    }
                default:
                    {
                        throw new System.Runtime.Serialization.SerializationException("Unreadable data version.");
                    }
            }
        }

        /// <summary>
        /// Each instance gets its own restriction object from the factory. It decides channel
        /// availability for the sorted view and for GetRequiredWDMs.
        /// </summary>
        private ICytometerRestriction m_CytometerRestriction = BelriZa_Factory.CreateCytometerRestriction();
        public CTG_WDMChannelRelationManage()
        {
            this.ListWDMChannelReleation = new List<CTG_WDMChannelReleation>();
            this.WDMChannelRelationName = "";
            this.FluorescenceManage = new CTG_FluorescenceManage();
        }

        /// <summary>
        /// Sorts lst in place by Filter using default string ordering. Items are looked up again
        /// through a dictionary keyed by Filter, so two items with the same filter both come out as
        /// the later one. A null Filter would throw, but the caller only passes non-empty filters.
        /// </summary>
        public void NormalChannels(List<CTG_WDMChannelReleation> lst)
        {

            Dictionary<string, CTG_WDMChannelReleation> dict = new Dictionary<string, CTG_WDMChannelReleation>();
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

        /// <summary>
        /// Static, so a value set here is shared by every instance.
        /// </summary>
        public static GetRecommendationGainByHID GetRecommendationGain { get; set; }

        /// <summary>
        /// Builds the display order. First come all NullWDM relations, unfiltered. Then, for each
        /// WDM in listWDMID order, its available channels that have a filter and fluorescence
        /// names, sorted by filter. Available SSC channels that have a filter are collected
        /// separately and inserted at index 1. Example: NullWDM [FSC], one WDM with filters
        /// "530/30" and "450/50" plus an SSC channel gives [FSC, SSC, 450/50, 530/30] with
        /// ChannelIDs 0 to 3.
        /// </summary>
        public List<CTG_WDMChannelReleation> GetListData_Setted_Sorted(List<EnumWDM_ID> listWDMID)
        {
            List<CTG_WDMChannelReleation> lstWDMChannelReleation = new List<CTG_WDMChannelReleation>();
            lstWDMChannelReleation.AddRange(this.GetWDMChannelReleationsByWDMID(EnumWDM_ID.NullWDM));

            List<CTG_WDMChannelReleation> lstSSCChannel = new List<CTG_WDMChannelReleation>();



            for (int i = 0; i < listWDMID.Count; i++)
            {
                List<CTG_WDMChannelReleation> lstTemp = GetWDMChannelReleationsByWDMID(listWDMID[i]);
                List<CTG_WDMChannelReleation> lstLocal = new List<CTG_WDMChannelReleation>();

                for (int m = 0; m < lstTemp.Count; m++)
                {
                    if (this.IsChannelAvailable_ByKey(lstTemp[m]))
                    {
                        // An SSC channel is taken out of its WDM group even if its fluorescence
                        // list is empty, because the count check applies only to the else branch.
                        if (CTG_WDMChannel.IsSSCChannelName(lstTemp[m].FluorescenceName) && !String.IsNullOrEmpty(lstTemp[m].Filter))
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
                // With several SSC channels, the first one with a pure SSC name is moved to the
                // front. If none qualifies, firstSSC is null, and Insert places a null at the
                // front.
                if (lstSSCChannel.Count > 1)
                {
                    CTG_WDMChannelReleation firstSSC = null;
                    foreach (CTG_WDMChannelReleation it in lstSSCChannel)
                    {
                        if (CTG_CytometerConstStringDefine.IsPureSSCChannelName(it.FluorescenceName))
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

                // Index 1 puts SSC right after the first NullWDM relation. This needs at least one
                // NullWDM relation, or the index is past the end and InsertRange throws.
                lstWDMChannelReleation.InsertRange(1, lstSSCChannel);
            }
            // Removes the null placeholder added when no pure SSC channel was found.
            lstWDMChannelReleation.Remove(null);

            for (int i = 0;i < lstWDMChannelReleation.Count;++i )
            {
                // ChannelID is rewritten on the shared relation objects, so each call changes the
                // IDs seen through ListWDMChannelReleation too.
                lstWDMChannelReleation[i].ChannelID = i;
            }

            return lstWDMChannelReleation;
        }

        public Boolean IsChannelAvailable_ByKey(CTG_WDMChannelReleation relation)
        {
            return m_CytometerRestriction.CheckChannelAvailable(relation.WDM_ID, relation.HID);
        }

        /// <summary>
        /// Rebuilt on each access in the priority order from CTG_ControlBoard, which also renumbers
        /// ChannelIDs.
        /// </summary>
        public List<CTG_WDMChannelReleation> ListData_Setted
        {
            get
            {
                return this.GetListData_Setted_Sorted(CTG_ControlBoard.ListWDM_ID_OrderByPriority);
            }
        }

        /// <summary>
        /// Searches only the sorted usable channels. A match is case-insensitive on ChannelName or
        /// on any fluorescence name, and the first one in display order is returned, or null.
        /// </summary>
        public CTG_WDMChannelReleation FindWDMChannelReleationByChannelName(string name)
        {
            List<CTG_WDMChannelReleation> lstWDMChannelReleation = this.ListData_Setted;
            for (int i = 0; i < lstWDMChannelReleation.Count; i++)
            {
                CTG_WDMChannelReleation releation = lstWDMChannelReleation[i];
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

        /// <summary>
        /// Appends without clearing. For each used NullWDM channel it adds an FSC-named relation,
        /// and its WDM_ID is left at its default. Then it adds one relation per board channel for
        /// WDM IDs 0 through 5.
        /// </summary>
        public void ConstructDefaultDatas(CTG_ControlBoard ControlBoard)
        {

            List<CTG_WDMChannel> lstFSC = ControlBoard.GetChannelListByWDM_ID(EnumWDM_ID.NullWDM);
            List<CTG_WDMChannelReleation> lstData = this.ListWDMChannelReleation;
            for (int i = 0; i < lstFSC.Count; i++)
            {
                if (lstFSC[i].Use)
                {
                    CTG_WDMChannelReleation releation = new CTG_WDMChannelReleation();
                    releation.HID = lstFSC[i].ID;
                    releation.ChannelName = CTG_CytometerConstStringDefine.FSC;
                    lstData.Add(releation);
                }
            }



            for (int wdmID = 0; wdmID < ChannelCountPerWDM; wdmID++)
            {
                List<CTG_WDMChannel> lstChannel = ControlBoard.GetChannelListByWDM_ID((EnumWDM_ID)wdmID);
                List<CTG_WDMChannelReleation> lstTemp = this.ListWDMChannelReleation;
                for (int j = 0; j < lstChannel.Count; j++)
                {
                    CTG_WDMChannelReleation r = new CTG_WDMChannelReleation();
                    r.WDM_ID = (EnumWDM_ID)wdmID;
                    r.HID = lstChannel[j].ID;
                    lstTemp.Add(r);
                }
            }
        }

        /// <summary>
        /// Appends 36 default relations, 6 × 6, with no hardware IDs set.
        /// </summary>
        public void ConstructDefaultDatas()
        {
            for (int i = 0; i < ChannelCountPerWDM; i++)
            {
                for (int j = 0; j < ChannelCountPerWDM; j++)
                {
                    this.ListWDMChannelReleation.Add(new CTG_WDMChannelReleation());
                }
            }
        }

        public Boolean IsValid()
        {
            List<CTG_WDMChannelReleation> lstData = this.ListWDMChannelReleation;
            foreach (CTG_WDMChannelReleation item in lstData)
            {
                if (!item.IsValid())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True if any fluorescence name in the sorted usable list is an SSC name. Building that
        /// list renumbers ChannelIDs as a side effect.
        /// </summary>
        public Boolean CheckSSC()
        {
            List<CTG_WDMChannelReleation> lstData = ListData_Setted;
            for (int i = 0; i < lstData.Count; i++)
            {
                if (lstData[i].ListFluorescenceName != null)
                {
                    foreach (String strField in lstData[i].ListFluorescenceName)
                    {
                        if (CTG_WDMChannel.IsSSCChannelName(strField))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Compares only the relation lists, element by element and in order. The name and
        /// fluorescence data are not compared.
        /// </summary>
        public Boolean IsEqual(CTG_WDMChannelRelationManage wdmChannelRelationManage)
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

        /// <summary>
        /// listGains is indexed in parallel with listChannelNames, so it must be at least as long.
        /// The file is loaded first, so entries not named here survive the Save. Names that match
        /// no usable channel are skipped.
        /// </summary>
        public void SaveRecommendedGainInfos(List<String> listChannelNames, List<int> listGains,
            Dictionary<EnumWDM_ID, CTG_WDM> dicWDMIDToWDMName)
        {
            this.LoadRecommendedChannelGainManage();
            for (int index = 0; index < listChannelNames.Count; index++)
            {
                String channelName = listChannelNames[index];
                CTG_WDMChannelReleation wdmChannelReleation = this.FindWDMChannelReleationByChannelName(channelName);
                if (wdmChannelReleation == null)
                {
                    continue;
                }
                // A relation whose WDM is not in the map, such as one on NullWDM, is stored under
                // an empty WDM name. GetRecommendedGain uses the same rule to find it again.
                if (dicWDMIDToWDMName.ContainsKey(wdmChannelReleation.WDM_ID))
                {
                    CTG_WDM wdm = dicWDMIDToWDMName[wdmChannelReleation.WDM_ID];
                    m_RecommendedChannelGainManage.SetGain(wdm.Name, wdmChannelReleation.Filter, listGains[index]);
                }
                else
                {
                    m_RecommendedChannelGainManage.SetGain(String.Empty, wdmChannelReleation.Filter, listGains[index]);
                }
            }
            m_RecommendedChannelGainManage.Save();
        }

        public Boolean GetRecommendedGain(String channelName, ref Int32 gain, Dictionary<EnumWDM_ID, CTG_WDM> dicWDMIDToWDMName)
        {
            this.LoadRecommendedChannelGainManage();
            CTG_WDMChannelReleation wdmChannelReleation = this.FindWDMChannelReleationByChannelName(channelName);
            if (wdmChannelReleation == null)
            {
                return false;
            }
            if (dicWDMIDToWDMName.ContainsKey(wdmChannelReleation.WDM_ID))
            {
                CTG_WDM wdm = dicWDMIDToWDMName[wdmChannelReleation.WDM_ID];
                return m_RecommendedChannelGainManage.GetGain(wdm.Name, wdmChannelReleation.Filter, ref gain);
            }
            return m_RecommendedChannelGainManage.GetGain(String.Empty, wdmChannelReleation.Filter, ref gain);

        }

        /// <summary>
        /// DetectorConfigurationName is copied only when the manager is created, so renaming this
        /// object later does not change which gain file is used. Load rereads only when the file
        /// has changed.
        /// </summary>
        private void LoadRecommendedChannelGainManage()
        {
            if (this.m_RecommendedChannelGainManage == null)
            {
                this.m_RecommendedChannelGainManage = new CTG_RecommendedChannelGainManage();
                this.m_RecommendedChannelGainManage.DetectorConfigurationName = this.WDMChannelRelationName;
            }
            this.m_RecommendedChannelGainManage.Load();
        }

        private Boolean IsWDMExist(EnumWDM_ID id)
        {
            foreach (CTG_WDMChannelReleation releation in this.ListWDMChannelReleation)
            {
                if (releation.WDM_ID == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns distinct WDM IDs in first-seen order, counting only relations that are not
        /// NullWDM, are used and are available on this cytometer.
        /// </summary>
        public List<CTG_Cytometer_RDC.EnumWDM_ID> GetRequiredWDMs()
        {
            List<CTG_Cytometer_RDC.EnumWDM_ID> requiredWDMIDs = new List<CTG_Cytometer_RDC.EnumWDM_ID>();
            foreach (CTG_WDMChannelReleation wdmChannelReleation in this.ListWDMChannelReleation)
            {
                if (wdmChannelReleation.WDM_ID != CTG_Cytometer_RDC.EnumWDM_ID.NullWDM &&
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
