/*
 * Keeps one control board's hardware configuration in five managers (lasers, WDM filter modules,
 * detector channels, APD gain curves, sampler), along with sample speed, event timing and
 * per-carrier sampler settings, and answers lookups across them. Channels are tied to WDMs by
 * arithmetic on their IDs: IDs 0 and 1 belong to no WDM, and each later block of ChannelCount IDs
 * belongs to one WDM, so GetChannelID and GetWDMIDByChannelID must stay inverse. Several lookups
 * index the lists by ID, so a list position must equal the ID stored there. Default data is built
 * in the order lasers, WDMs, channels, then gains, because each step reads the one before it.
 * Serialize writes a version-6 stream; Deserialize reads versions 1 to 6 and then pads the lists
 * so every board ends up with a full set of WDMs, channels and gains.
 */
using CTG_Cytometer_RDC.HardWare;
using CTG_Cytometer_RDC;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace BelriZa.HardWare
{
    /// <summary>
    /// Owns all hardware settings of one board; the managers are created with the object, while
    /// their contents come from CunstructDefaultDataInfos or Deserialize.
    /// </summary>
    public class CTG_ControlBoard
    {
        /// <summary>
        /// Number of channels that sit before the first WDM channel (the two FSC channels built
        /// with WDM_ID -1); channel ID arithmetic subtracts this first.
        /// </summary>
        const int ChannelNumExcludeWDM = 2;
        /// <summary>
        /// Despite the name, its value is 16; CreateLaserByIndex multiplies it by 7 to get the
        /// default LowValue of 112.
        /// </summary>
        const int CONST_INT_CurrentRanks_32 = 16;
        const int CONST_INT_CurrentRanks_251 = 251;
        /// <summary>
        /// Written to MaxHighCurrent and MaxLowCurrent by both default frequency tables.
        /// </summary>
        const float CONST_FLOAT_MaxCurrent = 250;
        
        /// <summary>
        /// Written to AvailableChannelCount by UpdateWDMAvailableChannelCount; single-port WDMs get
        /// 6 and every other type gets 3.
        /// </summary>
        public const int CONST_INT_DefaultSinglePortWDMAvailableChannelCount = 6;
        public const int CONST_INT_DefaultDualPortWDMAvailableChannelCount = 3;

        /// <summary>
        /// Static, so it is shared by every board instance; in this class it is assigned only at
        /// the end of Deserialize, from GetWDM_ID_OrderByPriority.
        /// </summary>
        public static List<EnumWDM_ID> ListWDM_ID_OrderByPriority { get; set; }

        public CTG_SampleSpeed SampleSpeed { get; set; }
        public CTG_EventTimeInfo EventTimeInfo { get; set; }

        /// <summary>
        /// Of the sampler, only SamplingMode is saved and reloaded; IsEqual still compares the
        /// whole sampler.
        /// </summary>
        private CTG_LaserManage m_LaserManage = new CTG_LaserManage();
        private CTG_WDMManage m_WDMManage = new CTG_WDMManage();
        private CTG_WDMChannelManage m_WDMChannelManage = new CTG_WDMChannelManage();
        private CTG_APDGainManage m_APDGainManage = new CTG_APDGainManage();
        private CTG_Sampler m_Sampler = new CTG_Sampler();
        public CTG_Sampler Sampler { get { return m_Sampler; } }

        /// <summary>
        /// The managers and the carrier list are field-initialised, so the constructor only has to
        /// create the speed and timing objects; the managers stay empty until defaults are built or
        /// data is loaded.
        /// </summary>
        public CTG_ControlBoard()
        {
            SampleSpeed = new CTG_SampleSpeed();
            EventTimeInfo = new CTG_EventTimeInfo();
        }

        /// <summary>
        /// Deserialize resets this to Default before reading, and CorrectLasers switches it to
        /// Normal for boards whose first laser uses 251 current ranks.
        /// </summary>
        public EnumLaser_DeploymentType LaserDeploymentType
        {
            get
            {
                return m_LaserManage.DeploymentType;
            }
            set
            {
                m_LaserManage.DeploymentType = value;
            }
        }

        /// <summary>
        /// Read through the property below, which adds missing carrier types; Serialize and IsEqual
        /// use this field directly, so they see only the entries that already exist.
        /// </summary>
        private List<CTG_SampleCarrierSetting> m_ListSampleCarrierSamplerSetting = new List<CTG_SampleCarrierSetting>();
        public List<CTG_SampleCarrierSetting> ListSampleCarrierSamplerSetting
        {
            // Reading this property changes the list: each carrier type from the minimum index up
            // to (but not including) the maximum index, except Plate A, gets a default setting
            // appended if it has none. Entries that already exist keep their values and their
            // position.
            get
            {
                for (EnumSampleCarrierType eType = CTG_SampleCarrierDefine.CONST_ENUM_HighUsedSampleCarrierIndexMinValue;
                    eType < CTG_SampleCarrierDefine.CONST_ENUM_HighUsedSampleCarrierIndexMaxValue; eType++)
                {
                    if (eType == EnumSampleCarrierType.EnumPlateA)
                        continue; // Plate A is not supported

                    // Linear search; the first setting with a matching type wins, so a duplicate
                    // type later in the list is never found.
                    CTG_SampleCarrierSetting SampleCarrierSettingObj = FindSampleCarrierSamplerSetting(eType);
                    if (SampleCarrierSettingObj == null)
                    {
                        SampleCarrierSettingObj = new CTG_SampleCarrierSetting();
                        SampleCarrierSettingObj.SampleCarrierType = eType;
                        m_ListSampleCarrierSamplerSetting.Add(SampleCarrierSettingObj);
                    }
                }

                return m_ListSampleCarrierSamplerSetting;
            }
        }

        /// <summary>
        /// Returns null when the type has no entry yet; the property getter relies on that null to
        /// decide which defaults to add.
        /// </summary>
        public CTG_SampleCarrierSetting FindSampleCarrierSamplerSetting(EnumSampleCarrierType tubePlateType)
        {
            foreach (CTG_SampleCarrierSetting sampleCarrier in m_ListSampleCarrierSamplerSetting)
            {
                if (sampleCarrier.SampleCarrierType == tubePlateType)
                {
                    return sampleCarrier;
                }
            }
            return null;
        }

        public CTG_APDGainManage APDGainManage { get { return m_APDGainManage; } set { m_APDGainManage = value; } }

        /// <summary>
        /// Indexes the gain list by position, so it returns the right curve only while each gain
        /// sits at the index equal to its channel ID, as ConstructDefaultAPDGainManageData lays
        /// them out.
        /// </summary>
        public CTG_APDGain GetAPDGainByHID(Int32 id)
        {
            return m_APDGainManage.ListData[id];
        }

        /// <summary>
        /// With checkRestriction, a new list holds only the lasers that the factory-created
        /// restriction object allows by ID. Without it, m_LaserManage.ListData is returned
        /// unfiltered.
        /// </summary>
        public List<CTG_Laser> GetListLasers(bool checkRestriction = true)
        {
            if (checkRestriction)
            {
                List<CTG_Laser> result = new List<CTG_Laser>();
                ICytometerRestriction cRestriction = BelriZa_Factory.CreateCytometerRestriction();

                foreach (CTG_Laser laser in m_LaserManage.ListData)
                {
                    if (cRestriction.CheckLaserAvailable(laser.ID))
                    {
                        result.Add(laser);
                    }
                }
                return result;
            }
            return m_LaserManage.ListData;
        }
        /// <summary>
        /// Returns the first laser with this ID, or null when none matches.
        /// </summary>
        public CTG_Laser FindLaser(EnumLaser_ID laserID)
        {
            foreach (CTG_Laser laser in m_LaserManage.ListData)
            {
                if (laser.ID == laserID)
                {
                    return laser;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on both board number and serial number and returns the first hit. On default
        /// data every laser has board 1 and serial 0, so the first laser is always the one
        /// returned.
        /// </summary>
        public CTG_Laser FindLaser(int nBoardID, int nSerialNo)
        {
            List<CTG_Laser> lstLaser = m_LaserManage.ListData;
            for (int i = 0; i < lstLaser.Count; i++)
            {
                CTG_Laser laser = lstLaser[i];
                if (laser.BoardNo == nBoardID && laser.SerialNo == nSerialNo)
                {
                    return laser;
                }
            }
            return null;
        }

        public List<CTG_WDM> GetListWDMs()
        {
            return m_WDMManage.ListData;
        }

        /// <summary>
        /// Channels with no WDM (GetWDMIDByChannelID gives -1, the FSC channels) are always listed;
        /// a WDM channel is listed only when its WDM is in use. The channel's own Use flag is not
        /// checked here.
        /// </summary>
        public List<CTG_WDMChannel> GetListChannelsForSetting()
        {
            List<CTG_WDMChannel> result = new List<CTG_WDMChannel>();
            List<CTG_WDMChannel> temp = m_WDMChannelManage.ListData;
            for (int i = 0; i < temp.Count; i++)
            {
                // The WDM index from this arithmetic is then used as a position in the WDM list,
                // so WDM list order must match WDM index.
                int nId = GetWDMIDByChannelID(temp[i].ID);
                if (-1 != nId)
                {
                    if (m_WDMManage.ListData[nId].Use == true)
                    {
                        result.Add(temp[i]);
                    }
                }
                else
                    result.Add(temp[i]);
            }
            return result;
        }

        /// <summary>
        /// Walks the gain list and, at the same index i, the channel list, so both lists must hold
        /// the same channels in the same order. A gain is kept when its channel is used and, for
        /// WDM channels, its WDM is also used.
        /// </summary>
        public List<CTG_APDGain> GetListAPDGainForSetting()
        {
            List<CTG_APDGain> result = new List<CTG_APDGain>();
            List<CTG_APDGain> temp = m_APDGainManage.ListData;
            for (int i = 0; i < temp.Count; i++)
            {
                int nId = GetWDMIDByChannelID(temp[i].ID);
                if (-1 != nId)
                {
                    if (m_WDMManage.ListData[nId].Use == true && m_WDMChannelManage.ListData[i].Use == true)
                    {
                        result.Add(temp[i]);
                    }
                }
                else if (m_WDMChannelManage.ListData[i].Use == true)
                    result.Add(temp[i]);
            }
            return result;
        }

        /// <summary>
        /// Position-based like GetAPDGainByHID: correct only while the channel at index id has ID
        /// id; a negative or too large id throws.
        /// </summary>
        public CTG_WDMChannel FindChannelByID(int id)
        {
            return m_WDMChannelManage.ListData[id];
        }

        /// <summary>
        /// Maps a gain to a detector value. The gain is first clamped to [GainMin, GainMax]. With
        /// no calibration points, the value is (DetectorMax - DetectorMin) scaled by how far the
        /// gain lies across the gain range; DetectorMin is not added, so GainMin gives 0. With
        /// points, the result is interpolated between them.
        /// </summary>
        public int GetVoltage(Int32 hID, int gain)
        {
            if (gain < CTG_GainDefine.GainMin)
                gain = CTG_GainDefine.GainMin;

            if (gain > CTG_GainDefine.GainMax)
                gain = CTG_GainDefine.GainMax;

            // No calibration points: for example, a gain exactly halfway between GainMin and
            // GainMax returns half of DetectorMax - DetectorMin, truncated toward zero.
            if (m_APDGainManage.ListData[hID].ListGain.Count == 0)
            {
                double deltaDetector = CTG_GainDefine.DetectorMax - CTG_GainDefine.DetectorMin;
                double deltaGain = (gain - CTG_GainDefine.GainMin);
                double percent = deltaGain / (CTG_GainDefine.GainMax - CTG_GainDefine.GainMin);
                return (int)(deltaDetector * percent);
            }
            else
                for (int i = 0; i < m_APDGainManage.ListData[hID].ListGain.Count; i++)
                {

                    if (m_APDGainManage.ListData[hID].ListGain[i] == gain)
                    {
                        return m_APDGainManage.ListData[hID].ListDetect[i];
                    }
                    else if (m_APDGainManage.ListData[hID].ListGain[i] > gain)
                    {
                        // A gain below the first calibration point takes the first detector value
                        // unchanged; no extrapolation is done.
                        if (i == 0)
                        {
                            return m_APDGainManage.ListData[hID].ListDetect[i];
                        }
                        else
                        {
                            // Linear interpolation between points i-1 and i. For example, with
                            // ListGain {10, 20}, ListDetect {100, 300} and gain 15: 100 + 5 / 10 *
                            // 200 = 200.
                            float gainDelta = gain - m_APDGainManage.ListData[hID].ListGain[i - 1];
                            float gainDifference = m_APDGainManage.ListData[hID].ListGain[i] - m_APDGainManage.ListData[hID].ListGain[i - 1];
                            float detectDifference = m_APDGainManage.ListData[hID].ListDetect[i] - m_APDGainManage.ListData[hID].ListDetect[i - 1];
                            float voltage = m_APDGainManage.ListData[hID].ListDetect[i - 1] + gainDelta / gainDifference * detectDifference;
                            return (int)voltage;
                        }
                    }
                }
            // Reached when the gain lies above every calibration point, so the last detector value
            // is used as a ceiling.
            return m_APDGainManage.ListData[hID].ListDetect[m_APDGainManage.ListData[hID].ListDetect.Count - 1];
        }

        /// <summary>
        /// True only when the channel is used and, if it belongs to a WDM, that WDM is used too;
        /// channels without a WDM depend only on their own flag.
        /// </summary>
        public bool IsChannelSettingAvailable(Int32 ChannelID)
        {
            if (m_WDMChannelManage.ListData[ChannelID].Use)
            {
                //find WDM ID by WDMChannel ID first
                int nId = GetWDMIDByChannelID(ChannelID);
                if (-1 != nId)
                {
                    if (m_WDMManage.ListData[nId].Use == true)
                    {
                        return true;
                    }
                }
                else
                    return true;
            }
            return false;
        }

        /// <summary>
        /// An unknown name gives -1 from GetChannelIDByName, which then indexes the channel list at
        /// -1 and throws ArgumentOutOfRangeException.
        /// </summary>
        public bool IsChannelSettingAvailable(String ChannelName)
        {
            return IsChannelSettingAvailable(GetChannelIDByName(ChannelName));
        }

        /// <summary>
        /// Ordinal, case-sensitive match on the channel name; returns the first hit, or -1 when no
        /// channel has this name.
        /// </summary>
        public int GetChannelIDByName(String name)
        {
            foreach (CTG_WDMChannel data in m_WDMChannelManage.ListData)
            {
                if (String.Equals(data.Name, name, StringComparison.Ordinal))
                {
                    return data.ID;
                }
            }
            return -1;
        }

        public String GetChannelNameByID(Int32 id)
        {
            return m_WDMChannelManage.ListData[id].Name;
        }

        /// <summary>
        /// Ordinal match on the WDM name; when nothing matches, it returns the enum cast of -1, the
        /// same value used as WDM_ID by channels that have no WDM.
        /// </summary>
        public EnumWDM_ID GetWDMIDByName(String name)
        {
            foreach (CTG_WDM data in m_WDMManage.ListData)
            {
                if (String.Equals(data.Name, name, StringComparison.Ordinal))
                {
                    return data.ID;
                }
            }
            return EnumWDM_ID.NullWDM;
        }

        /// <summary>
        /// Returns an empty string, not null, for an unknown ID.
        /// </summary>
        public String GetWDMNameByID(EnumWDM_ID id)
        {
            foreach (CTG_WDM data in m_WDMManage.ListData)
            {
                if (id == data.ID)
                {
                    return data.Name;
                }
            }
            return "";
        }

        /// <summary>
        /// Collects the channels whose WDM_ID matches, in channel list order; passing the enum cast
        /// of -1 returns the FSC channels.
        /// </summary>
        public List<CTG_WDMChannel> GetChannelListByWDM_ID(EnumWDM_ID ID)
        {
            List<CTG_WDMChannel> aList = new List<CTG_WDMChannel>();
            for (int i = 0; i < m_WDMChannelManage.ListData.Count; i++)
            {
                if (m_WDMChannelManage.ListData[i].WDM_ID == ID)
                    aList.Add(m_WDMChannelManage.ListData[i]);
            }
            return aList;
        }

        /// <summary>
        /// Inverse of GetChannelID. IDs 0 and 1 give -1. Later IDs have 2 subtracted and are
        /// divided by the first WDM's ChannelCount; for example, with ChannelCount 6, channel 9
        /// gives (9 - 2) / 6 = 1. This holds only while every WDM has the same ChannelCount, and it
        /// needs at least one WDM in the list.
        /// </summary>
        public Int32 GetWDMIDByChannelID(Int32 _id)
        {
            if (_id < ChannelNumExcludeWDM)
                return -1;

            _id -= ChannelNumExcludeWDM;
            _id /= m_WDMManage.ListData[0].ChannelCount;
            return _id;
        }

        /// <summary>
        /// Fixed order: the WDM step has no inputs of its own, but channel construction reads each
        /// WDM's ChannelCount and Name, and gain construction copies each channel's ID and Name.
        /// Swapping the last three steps would leave empty channel or gain lists.
        /// </summary>
        public void CunstructDefaultDataInfos()
        {
            ConstructDefaultLaserManageData();
            ConstructDefaultWDMManageData();
            ConstructDefaultWDMChannelManageData();
            ConstructDefaultAPDGainManageData();
        }

        /// <summary>
        /// Used WDMs are placed into an array slot by their Priority, so Priority must lie in [0,
        /// CONST_INT_Max6WDMNumber) or the store throws. Then every WDM not yet placed is appended
        /// in list order. For example, A (used, priority 2), B (used, priority 0) and C (unused)
        /// give B, A, C.
        /// </summary>
        public List<EnumWDM_ID> GetWDM_ID_OrderByPriority()
        {
            List<EnumWDM_ID> result = new List<EnumWDM_ID>();
            List<CTG_WDM> useOrder = new List<CTG_WDM>();

            CTG_WDM[] temp = new CTG_WDM[CTG_WDMDefine.CONST_INT_Max6WDMNumber];
            foreach (CTG_WDM wdm in m_WDMManage.ListData)
            {
                if (wdm.Use)
                {
                    // If two used WDMs share a priority, the later one overwrites the earlier one
                    // here. The earlier one then falls into the trailing loop and ends up after
                    // all the placed WDMs.
                    temp[wdm.Priority] = wdm;
                }
            }
            foreach (CTG_WDM wdm in temp)
            {
                if (wdm != null)
                {
                    result.Add(wdm.ID);
                    useOrder.Add(wdm);
                }
            }
            foreach (CTG_WDM wdm in m_WDMManage.ListData)
            {
                if (!(useOrder.Contains(wdm)))
                {
                    result.Add(wdm.ID);
                    useOrder.Add(wdm);
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces the laser's current tables with the fixed 16-entry ones, keeping the laser's
        /// present currents. The currents in mA are read before the tables change, and afterwards
        /// the digital values are chosen again from those currents. Reading them after the swap
        /// would convert old digital values through the new tables and change the current.
        /// </summary>
        public void SetDefaultFrequency_32(CTG_Laser laser)
        {
            float _hValue = laser.GetHighValue_mA(laser.HighValue);
            float _lValue = laser.GetLowValue_mA(laser.LowValue);
            int nLength = CONST_INT_CurrentRanks_32;

            // The digital values come from CTG_Laser's shared 16-rank array, and both current
            // tables below must have the same 16 entries to match it.
            laser.DigitalValues = CTG_Laser.DigitalValues_16Ranks;

            float[] temp1 =
            {
                1f, 16f, 31f, 46f, 60f, 75f, 89f, 103f, 117f, 130f, 144f, 157f, 170f, 184f, 197f, 209f
            };
            float[] temp2 =
            {
                1f, 5f, 10f, 14f,  18f,  22f,  26f,  29f,  33f,  36f,  39f,  42f,  44f,  46f,  50f,  52f
            };

            laser.HighFrequency_mA = new float[nLength];
            laser.LowFrequency_mA = new float[nLength];
            for (int i = 0; i < nLength; ++i)
            {
                // The high-current table receives the second set of values and the low-current
                // table the first, so the two must not be swapped when editing either array.
                laser.HighFrequency_mA[i] = temp2[i];
                laser.LowFrequency_mA[i] = temp1[i];
            }

            laser.MaxHighCurrent = CONST_FLOAT_MaxCurrent;
            laser.MaxLowCurrent = CONST_FLOAT_MaxCurrent;


            laser.UpdateHighValueByCurrent(_hValue);
            laser.UpdateLowValueByCurrent(_lValue);
        }

        /// <summary>
        /// Builds an identity table of 251 ranks: digital value i maps to i mA in both tables, from
        /// 0 up to 250. As in the 16-rank version, the current in mA is captured first and
        /// reapplied after the tables change.
        /// </summary>
        public void SetDefaultFrequency_251(CTG_Laser laser)
        {
            float _hValue = laser.GetHighValue_mA(laser.HighValue);
            float _lValue = laser.GetLowValue_mA(laser.LowValue);
            int nLength = CONST_INT_CurrentRanks_251;
            laser.DigitalValues = new int[nLength];
            laser.HighFrequency_mA = new float[nLength];
            laser.LowFrequency_mA = new float[nLength];

            for (int i = 0; i < nLength; ++i)
            {
                laser.DigitalValues[i] = i;
                laser.HighFrequency_mA[i] = (float)i;
                laser.LowFrequency_mA[i] = (float)i;
            }

            laser.MaxHighCurrent = CONST_FLOAT_MaxCurrent;
            laser.MaxLowCurrent = CONST_FLOAT_MaxCurrent;


            laser.UpdateHighValueByCurrent(_hValue);
            laser.UpdateLowValueByCurrent(_lValue);
        }

        /// <summary>
        /// Passes the request on to the speed table, and returns 0 when no speed object is set,
        /// which happens if a stored stream held null.
        /// </summary>
        public int GetSpeedValue(int nSpeed)
        {
            if (SampleSpeed != null)
            {
                return SampleSpeed.GetSpeedValue(nSpeed);
            }
            return 0;
        }

        /// <summary>
        /// Writes the version-6 layout: version, laser count, lasers, deployment type, WDM count,
        /// WDMs, channel count, channels, digital gain, gain count, gains, speed, event timing,
        /// sampling mode, then the carrier list. Case 6 of Deserialize reads exactly this order, so
        /// any change here needs a new version number and a matching read branch.
        /// </summary>
        public void Serialize(IFormatter formatter, Stream stream)
        {
            int version = 6;
            // The version number is written first so that Deserialize can choose its read branch
            // before it touches anything else.
            formatter.Serialize(stream, version);

            List<CTG_Laser> listLaser = m_LaserManage.ListData;
            int numLaser = listLaser.Count;

            //header
            formatter.Serialize(stream, numLaser);
            for (int i = 0; i < numLaser; ++i)
            {
                formatter.Serialize(stream, listLaser[i]);
            }

            formatter.Serialize(stream, m_LaserManage.DeploymentType);

            List<CTG_WDM> listWDM = m_WDMManage.ListData;
            int numWDM = listWDM.Count;
            //header
            formatter.Serialize(stream, numWDM);
            for (int i = 0; i < numWDM; ++i)
            {
                formatter.Serialize(stream, listWDM[i]);
            }
            List<CTG_WDMChannel> listWDMChannel = m_WDMChannelManage.ListData;
            int numWDMChannel = listWDMChannel.Count;
            //header
            formatter.Serialize(stream, numWDMChannel);
            for (int i = 0; i < numWDMChannel; ++i)
            {
                formatter.Serialize(stream, listWDMChannel[i]);
            }
            List<CTG_APDGain> listAPDGain = m_APDGainManage.ListData;
            int digitalGain = m_APDGainManage.DigitalGain;
            formatter.Serialize(stream, digitalGain);
            int numAPDGain = listAPDGain.Count;
            //header
            formatter.Serialize(stream, numAPDGain);
            for (int i = 0; i < numAPDGain; ++i)
            {
                formatter.Serialize(stream, listAPDGain[i]);
            }
            formatter.Serialize(stream, SampleSpeed);
            formatter.Serialize(stream, this.EventTimeInfo);
            formatter.Serialize(stream, m_Sampler.SamplingMode);

            // The field is written as it stands, so carrier types that were never read through the
            // property are not filled in before saving.
            formatter.Serialize(stream, m_ListSampleCarrierSamplerSetting);//sample carrier's sampler&splitter setting
        }

        /// <summary>
        /// Reads the version and then the layout for that version, refilling the existing manager
        /// lists in place. The lists are cleared before reading, so a stream that fails partway
        /// leaves the board partly loaded. Every branch ends by padding WDMs, channels and gains,
        /// and the shared priority order is recomputed afterwards.
        /// </summary>
        public void Deserialize(IFormatter formatter, Stream stream)
        {
            // Versions 1 to 5 do not store a deployment type, so it starts as Default; only
            // version 6 reads it back, and CorrectLasers may change it to Normal.
            m_LaserManage.DeploymentType = EnumLaser_DeploymentType.LDT_Default;

            // Any version number without a case below reaches the default branch and throws
            // SerializationException.
            int version = (int)formatter.Deserialize(stream);
            switch (version)
            {
                // The current layout: every value is read back as stored, including each WDM's
                // available channel count, so lasers are neither padded nor switched on here.
                case 6:
                    {
                        //Laser info
                        List<CTG_Laser> listLaser = m_LaserManage.ListData;
                        listLaser.Clear();
                        int numLaser = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numLaser; ++i)
                        {
                            listLaser.Add((CTG_Laser)formatter.Deserialize(stream));
                        }
                        m_LaserManage.DeploymentType = (EnumLaser_DeploymentType)formatter.Deserialize(stream);

                        //WDM info
                        List<CTG_WDM> listWDM = m_WDMManage.ListData;

                        listWDM.Clear();
                        int numWDM = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numWDM; ++i)
                        {
                            CTG_WDM wdm = (CTG_WDM)formatter.Deserialize(stream);
                            listWDM.Add(wdm);
                        }
                        List<CTG_WDMChannel> listWDMChannel = m_WDMChannelManage.ListData;
                        listWDMChannel.Clear();
                        int numWDMChannel = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numWDMChannel; ++i)
                        {
                            CTG_WDMChannel wdmChannel = (CTG_WDMChannel)formatter.Deserialize(stream);
                            listWDMChannel.Add(wdmChannel);
                        }

                        List<CTG_APDGain> listAPDGain = m_APDGainManage.ListData;
                        listAPDGain.Clear();

                        m_APDGainManage.DigitalGain = (int)formatter.Deserialize(stream);

                        int numAPDGain = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numAPDGain; ++i)
                        {
                            listAPDGain.Add((CTG_APDGain)formatter.Deserialize(stream));
                        }
                        SampleSpeed = (CTG_SampleSpeed)formatter.Deserialize(stream);
                        EventTimeInfo = (CTG_EventTimeInfo)formatter.Deserialize(stream);
                        m_Sampler.SamplingMode = (EnumSamplingMode)formatter.Deserialize(stream);

                        m_ListSampleCarrierSamplerSetting = (List<CTG_SampleCarrierSetting>)formatter.Deserialize(stream);

                        ComplementWDMs();
                    }
                    break;
                // Same as version 6 without the deployment type. Each WDM's available channel
                // count is reset from its port type, and lasers are padded and switched on by
                // CorrectLasers.
                case 5:
                    {
                        //Laser info

                        List<CTG_Laser> listLaser = m_LaserManage.ListData;
                        listLaser.Clear();
                        int numLaser = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numLaser; ++i)
                        {
                            CTG_Laser laser = (CTG_Laser)formatter.Deserialize(stream);
                            listLaser.Add(laser);
                        }


                        //WDM info
                        List<CTG_WDM> listWDM = m_WDMManage.ListData;
                        listWDM.Clear();
                        int numWDM = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numWDM; ++i)
                        {
                            CTG_WDM wdm = (CTG_WDM)formatter.Deserialize(stream);
                            listWDM.Add(wdm);
                            // Overwrites whatever count was read with the default for the WDM's
                            // port type: 6 for single port, 3 otherwise.
                            UpdateWDMAvailableChannelCount(wdm);
                        }
                        List<CTG_WDMChannel> listWDMChannel = m_WDMChannelManage.ListData;
                        listWDMChannel.Clear();
                        int numWDMChannel = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numWDMChannel; ++i)
                        {
                            CTG_WDMChannel wdmChannel = (CTG_WDMChannel)formatter.Deserialize(stream);
                            listWDMChannel.Add(wdmChannel);
                        }

                        List<CTG_APDGain> listAPDGain = m_APDGainManage.ListData;
                        listAPDGain.Clear();

                        m_APDGainManage.DigitalGain = (int)formatter.Deserialize(stream);

                        int numAPDGain = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numAPDGain; ++i)
                        {
                            listAPDGain.Add((CTG_APDGain)formatter.Deserialize(stream));
                        }
                        SampleSpeed = (CTG_SampleSpeed)formatter.Deserialize(stream);
                        EventTimeInfo = (CTG_EventTimeInfo)formatter.Deserialize(stream);
                        m_Sampler.SamplingMode = (EnumSamplingMode)formatter.Deserialize(stream);

                        m_ListSampleCarrierSamplerSetting = (List<CTG_SampleCarrierSetting>)formatter.Deserialize(stream);

                        CorrectLasers();

                        ComplementWDMs();
                    }
                    break;
                // Like version 5, but the sample carrier settings are stored in the older tube
                // plate form and must be converted.
                case 4:
                    {
                        //Laser info
                        List<CTG_Laser> listLaser = m_LaserManage.ListData;
                        listLaser.Clear();
                        int numLaser = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numLaser; ++i)
                        {
                            listLaser.Add((CTG_Laser)formatter.Deserialize(stream));
                        }

                        //WDM info
                        List<CTG_WDM> listWDM = m_WDMManage.ListData;
                        listWDM.Clear();
                        int numWDM = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numWDM; ++i)
                        {
                            CTG_WDM wdm = (CTG_WDM)formatter.Deserialize(stream);
                            listWDM.Add(wdm);
                            UpdateWDMAvailableChannelCount(wdm);
                        }
                        List<CTG_WDMChannel> listWDMChannel = m_WDMChannelManage.ListData;
                        listWDMChannel.Clear();
                        int numWDMChannel = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numWDMChannel; ++i)
                        {
                            CTG_WDMChannel wdmChannel = (CTG_WDMChannel)formatter.Deserialize(stream);
                            listWDMChannel.Add(wdmChannel);
                        }

                        List<CTG_APDGain> listAPDGain = m_APDGainManage.ListData;
                        listAPDGain.Clear();

                        m_APDGainManage.DigitalGain = (int)formatter.Deserialize(stream);

                        int numAPDGain = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numAPDGain; ++i)
                        {
                            listAPDGain.Add((CTG_APDGain)formatter.Deserialize(stream));
                        }
                        SampleSpeed = (CTG_SampleSpeed)formatter.Deserialize(stream);
                        EventTimeInfo = (CTG_EventTimeInfo)formatter.Deserialize(stream);
                        m_Sampler.SamplingMode = (EnumSamplingMode)formatter.Deserialize(stream);

                        //old tube plate setting
                        List<CTG_TubePlateSamplerSetting> tubePlateList = (List<CTG_TubePlateSamplerSetting>)formatter.Deserialize(stream);
                        ConvertTubePlateSettingToSampleCarrierSetting(tubePlateList);

                        CorrectLasers();

                        ComplementWDMs();
                    }
                    break;
                // The oldest layout: it has no digital gain, no sampling mode and no carrier
                // settings, so those values keep whatever the board held before loading.
                case 1:
                    {
                        //Laser info
                        List<CTG_Laser> listLaser = m_LaserManage.ListData;
                        listLaser.Clear();
                        int numLaser = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numLaser; ++i)
                        {
                            listLaser.Add((CTG_Laser)formatter.Deserialize(stream));
                        }

                        //WDM info
                        List<CTG_WDM> listWDM = m_WDMManage.ListData;
                        listWDM.Clear();
                        int numWDM = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numWDM; ++i)
                        {
                            CTG_WDM wdm = (CTG_WDM)formatter.Deserialize(stream);
                            listWDM.Add(wdm);
                            UpdateWDMAvailableChannelCount(wdm);
                        }
                        List<CTG_WDMChannel> listWDMChannel = m_WDMChannelManage.ListData;
                        listWDMChannel.Clear();
                        int numWDMChannel = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numWDMChannel; ++i)
                        {
                            CTG_WDMChannel wdmChannel = (CTG_WDMChannel)formatter.Deserialize(stream);
                            listWDMChannel.Add(wdmChannel);
                        }

                        List<CTG_APDGain> listAPDGain = m_APDGainManage.ListData;
                        listAPDGain.Clear();
                        int numAPDGain = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numAPDGain; ++i)
                        {
                            listAPDGain.Add((CTG_APDGain)formatter.Deserialize(stream));
                        }
                        SampleSpeed = (CTG_SampleSpeed)formatter.Deserialize(stream);
                        EventTimeInfo = (CTG_EventTimeInfo)formatter.Deserialize(stream);

                        CorrectLasers();

                        ComplementWDMs();
                    }
                    break;
                // Adds the sampling mode after event timing but still has no digital gain or
                // carrier settings.
                case 2:
                    {
                        //Laser info
                        List<CTG_Laser> listLaser = m_LaserManage.ListData;
                        listLaser.Clear();
                        int numLaser = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numLaser; ++i)
                        {
                            listLaser.Add((CTG_Laser)formatter.Deserialize(stream));
                        }

                        //WDM info
                        List<CTG_WDM> listWDM = m_WDMManage.ListData;
                        listWDM.Clear();
                        int numWDM = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numWDM; ++i)
                        {
                            CTG_WDM wdm = (CTG_WDM)formatter.Deserialize(stream);
                            listWDM.Add(wdm);
                            UpdateWDMAvailableChannelCount(wdm);
                        }
                        List<CTG_WDMChannel> listWDMChannel = m_WDMChannelManage.ListData;
                        listWDMChannel.Clear();
                        int numWDMChannel = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numWDMChannel; ++i)
                        {
                            CTG_WDMChannel wdmChannel = (CTG_WDMChannel)formatter.Deserialize(stream);
                            listWDMChannel.Add(wdmChannel);
                        }

                        List<CTG_APDGain> listAPDGain = m_APDGainManage.ListData;
                        listAPDGain.Clear();
                        int numAPDGain = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numAPDGain; ++i)
                        {
                            listAPDGain.Add((CTG_APDGain)formatter.Deserialize(stream));
                        }
                        SampleSpeed = (CTG_SampleSpeed)formatter.Deserialize(stream);
                        EventTimeInfo = (CTG_EventTimeInfo)formatter.Deserialize(stream);

                        m_Sampler.SamplingMode = (EnumSamplingMode)formatter.Deserialize(stream);

                        CorrectLasers();

                        ComplementWDMs();
                    }
                    break;
                // Adds the digital gain before the gain list; it has no carrier settings, so the
                // existing carrier list is kept.
                case 3:
                    {
                        //Laser info
                        List<CTG_Laser> listLaser = m_LaserManage.ListData;
                        listLaser.Clear();
                        int numLaser = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numLaser; ++i)
                        {
                            listLaser.Add((CTG_Laser)formatter.Deserialize(stream));
                        }

                        //WDM info
                        List<CTG_WDM> listWDM = m_WDMManage.ListData;
                        listWDM.Clear();
                        int numWDM = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numWDM; ++i)
                        {
                            CTG_WDM wdm = (CTG_WDM)formatter.Deserialize(stream);
                            listWDM.Add(wdm);
                            UpdateWDMAvailableChannelCount(wdm);
                        }
                        List<CTG_WDMChannel> listWDMChannel = m_WDMChannelManage.ListData;
                        listWDMChannel.Clear();
                        int numWDMChannel = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numWDMChannel; ++i)
                        {
                            CTG_WDMChannel wdmChannel = (CTG_WDMChannel)formatter.Deserialize(stream);
                            listWDMChannel.Add(wdmChannel);
                        }

                        List<CTG_APDGain> listAPDGain = m_APDGainManage.ListData;
                        listAPDGain.Clear();

                        m_APDGainManage.DigitalGain = (int)formatter.Deserialize(stream);

                        int numAPDGain = (int)formatter.Deserialize(stream);
                        for (int i = 0; i < numAPDGain; ++i)
                        {
                            listAPDGain.Add((CTG_APDGain)formatter.Deserialize(stream));
                        }
                        SampleSpeed = (CTG_SampleSpeed)formatter.Deserialize(stream);
                        EventTimeInfo = (CTG_EventTimeInfo)formatter.Deserialize(stream);
                        m_Sampler.SamplingMode = (EnumSamplingMode)formatter.Deserialize(stream);

                        CorrectLasers();

                        ComplementWDMs();
                    }
                    break;
                default:
                    throw new System.Runtime.Serialization.SerializationException("Unreadable data version.");
            }

            // Runs after the padding so that newly added, unused WDMs also appear at the end of
            // the shared order.
            ListWDM_ID_OrderByPriority = GetWDM_ID_OrderByPriority();
        }

        /// <summary>
        /// Searches only used channels and returns the first whose ADID matches, or null. Padded
        /// and disabled channels all have ADID 0, but they are skipped because they are unused.
        /// </summary>
        public CTG_WDMChannel GetWDMChannelByADID(int adID)
        {
            foreach (CTG_WDMChannel data in m_WDMChannelManage.ListData)
            {
                if (data.Use && (data.ADID == adID))
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares the parts in a fixed order and stops at the first difference. Carrier settings
        /// are compared position by position, so the same settings in a different order count as
        /// unequal. The fields are used directly, so carrier types missing on both sides do not
        /// matter.
        /// </summary>
        public bool IsEqual(CTG_ControlBoard controlBoard)
        {
            if (!m_LaserManage.IsEqual(controlBoard.m_LaserManage))
            {
                return false;
            }

            if (!m_WDMManage.IsEqual(controlBoard.m_WDMManage))
            {
                return false;
            }

            if (!m_WDMChannelManage.IsEqual(controlBoard.m_WDMChannelManage))
            {
                return false;
            }

            if (!m_APDGainManage.IsEqual(controlBoard.m_APDGainManage))
            {
                return false;
            }

            if (!SampleSpeed.IsEqual(controlBoard.SampleSpeed))
            {
                return false;
            }

            if (!EventTimeInfo.IsEqual(controlBoard.EventTimeInfo))
            {
                return false;
            }

            if (!m_Sampler.IsEqual(controlBoard.m_Sampler))
            {
                return false;
            }

            if (m_ListSampleCarrierSamplerSetting.Count != controlBoard.m_ListSampleCarrierSamplerSetting.Count)
            {
                return false;
            }

            for (int i = 0; i < m_ListSampleCarrierSamplerSetting.Count; ++i)
            {
                if (!m_ListSampleCarrierSamplerSetting[i].IsEqual(controlBoard.m_ListSampleCarrierSamplerSetting[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Resets the count to the default for the WDM's port type, discarding whatever value was
        /// loaded.
        /// </summary>
        private void UpdateWDMAvailableChannelCount(CTG_WDM data)
        {
            if (data.WDMType == EnumWDM_Type.EnumSinglePort)
                data.AvailableChannelCount = CONST_INT_DefaultSinglePortWDMAvailableChannelCount;
            else
                data.AvailableChannelCount = CONST_INT_DefaultDualPortWDMAvailableChannelCount;
        }

        #region construct default data

        /// <summary>
        /// Creates one laser per index up to CONST_INT_6LaserNumber, all enabled and all using the
        /// 16-rank current table.
        /// </summary>
        private void ConstructDefaultLaserManageData()
        {
            m_LaserManage.ListData.Clear();
            for (int i = 0; i < CTG_LaserDefine.CONST_INT_6LaserNumber; i++)
            {
                CTG_Laser newLaser = CreateLaserByIndex(i);
                SetDefaultFrequency_32(newLaser);
                m_LaserManage.ListData.Add(newLaser);
            }
        }

        /// <summary>
        /// The laser ID and photodiode ID both come from the index. Every laser gets board 1 and
        /// serial 0, so FindLaser by board and serial cannot tell default lasers apart. The name is
        /// the enum's text.
        /// </summary>
        private CTG_Laser CreateLaserByIndex(int i)
        {
            CTG_Laser newLaser = new CTG_Laser();
            newLaser.ID = (EnumLaser_ID)(i);
            newLaser.BoardNo = 1;
            newLaser.SerialNo = 0;
            newLaser.PD = (EnumPD_ID)(i);
            newLaser.Use = true;
            newLaser.HighValue = 0;
            // 16 * 7 = 112; SetDefaultFrequency_32 reads this value back as a current before
            // replacing the tables.
            newLaser.LowValue = CONST_INT_CurrentRanks_32 * 7;
            newLaser.Name = newLaser.ID.ToString();
            return newLaser;
        }

        /// <summary>
        /// Appends disabled lasers until the count reaches CONST_INT_6LaserNumber. Each new laser
        /// takes the index equal to the count at that moment, so existing lasers are assumed to
        /// fill indexes 0 to count-1. The rank table matches the first laser's.
        /// </summary>
        private void ComplementLasers(bool currentRank251)
        {
            int numLaser = (int)(CTG_LaserDefine.CONST_INT_6LaserNumber);
            while (m_LaserManage.ListData.Count < numLaser)
            {
                int laserIndex = m_LaserManage.ListData.Count;
                CTG_Laser newLaser = CreateLaserByIndex(laserIndex);
                newLaser.Use = false;
                if (currentRank251)
                {
                    SetDefaultFrequency_251(newLaser);
                }
                else
                {
                    SetDefaultFrequency_32(newLaser);
                }
                m_LaserManage.ListData.Add(newLaser);
            }
        }

        /// <summary>
        /// Appends disabled WDMs, each tied to the laser with the same index, until the maximum
        /// count is reached. Then it pads channels and gains, in that order, because gain padding
        /// reads the channel list that the step before it completes.
        /// </summary>
        private void ComplementWDMs()
        {
            int allWdmNum = (int)(CTG_WDMDefine.CONST_INT_Max6WDMNumber);
            while (m_WDMManage.ListData.Count < allWdmNum)
            {
                int wdmIndex = m_WDMManage.ListData.Count;
                CTG_WDM newWDM = new CTG_WDM();
                newWDM.ID = (EnumWDM_ID)(wdmIndex);
                newWDM.Use = false;
                newWDM.Name = newWDM.ID.ToString();
                newWDM.Laser = (EnumLaser_ID)(wdmIndex);
                m_WDMManage.ListData.Add(newWDM);
            }
            ComplementWDMChannels();
            ComplementAPDGain();
        }

        /// <summary>
        /// For each WDM, counts the channels that already name it and appends only the missing
        /// sequence numbers, from that count up to ChannelCount. New channels go after all existing
        /// ones.
        /// </summary>
        private void ComplementWDMChannels()
        {
            for (int i = 0; i < m_WDMManage.ListData.Count; i++)
            {
                CTG_WDM wdm = m_WDMManage.ListData[i];
                List<CTG_WDMChannel> existChannels = GetChannelListByWDM_ID(wdm.ID);
                int nExistChannelsCount = existChannels.Count;
                for (int j = nExistChannelsCount; j < wdm.ChannelCount; j++)
                {
                    // The position i is passed as the WDM index, so this relies on the WDM at
                    // position i having ID i, as both WDM builders create them.
                    CTG_WDMChannel newChannel = CreateWDMChannel(i, j);
                    m_WDMChannelManage.ListData.Add(newChannel);
                }
            }
        }

        /// <summary>
        /// Builds a disabled channel with its ID from GetChannelID and its name as the WDM name, a
        /// hyphen and the 1-based sequence number; for example, sequence 0 of a WDM named X is
        /// named X-1.
        /// </summary>
        private CTG_WDMChannel CreateWDMChannel(int wdmIndex, int channelIndex)
        {
            CTG_WDMChannel newChannel = new CTG_WDMChannel
            {
                ID = GetChannelID(wdmIndex, channelIndex),
                WDM_ID = (EnumWDM_ID)(wdmIndex),
                ADID = 0,
                DAID = 0,
                Use = false,
                AScaling = 200f,
                HScaling = 10f,
                AAutoFluo = 60000f,
                HAutoFluo = 3000f,
                HAvalanche = 55000000f,
                Name = m_WDMManage.ListData[wdmIndex].Name + "-" + (channelIndex + 1)
            };
            return newChannel;
        }

        /// <summary>
        /// Creates every WDM up to CONST_INT_Max6WDMNumber, all in use, each paired with the laser
        /// of the same index; ChannelCount keeps whatever CTG_WDM sets by default.
        /// </summary>
        private void ConstructDefaultWDMManageData()
        {
            m_WDMManage.ListData.Clear();
            for (int i = 0; i < CTG_WDMDefine.CONST_INT_Max6WDMNumber; i++)
            {
                CTG_WDM newWDM = new CTG_WDM();
                newWDM.ID = (EnumWDM_ID)(i);
                newWDM.Use = true;
                newWDM.Name = newWDM.ID.ToString();
                newWDM.Laser = (EnumLaser_ID)(i);
                m_WDMManage.ListData.Add(newWDM);
            }
        }

        /// <summary>
        /// Builds the two channels that belong to no WDM first, with IDs 0 and 1, which
        /// ChannelNumExcludeWDM depends on. Then all channels of every WDM follow in WDM order, so
        /// list position matches channel ID.
        /// </summary>
        private void ConstructDefaultWDMChannelManageData()
        {
            m_WDMChannelManage.ListData.Clear();

            int nIndex = 0;

            // FSC
            CTG_WDMChannel wdmChannel1 = new CTG_WDMChannel
            {
                ID = nIndex++,
                WDM_ID = EnumWDM_ID.NullWDM,
                ADID = 0,
                DAID = 0,
                Use = true,
                AScaling = 200f,
                HScaling = 10f,
                AAutoFluo = 60000f,
                HAutoFluo = 3000f,
                HAvalanche = 40000000f,
                Name = "FSC-1"
            };
            m_WDMChannelManage.ListData.Add(wdmChannel1);

            // The second FSC channel is built disabled, while every WDM channel below is enabled.
            CTG_WDMChannel wdmChannel2 = new CTG_WDMChannel
            {
                ID = nIndex++,
                WDM_ID = EnumWDM_ID.NullWDM,
                ADID = 0,
                DAID = 0,
                Use = false,
                AScaling = 200f,
                HScaling = 10f,
                AAutoFluo = 60000f,
                HAutoFluo = 3000f,
                HAvalanche = 40000000f,
                Name = "FSC-2"
            };
            m_WDMChannelManage.ListData.Add(wdmChannel2);

            for (int i = 0; i < m_WDMManage.ListData.Count; i++)
            {
                for (int j = 0; j < m_WDMManage.ListData[i].ChannelCount; j++)
                {
                    CTG_WDMChannel newChannel = CreateWDMChannel(i, j);
                    newChannel.Use = true;
                    m_WDMChannelManage.ListData.Add(newChannel);
                }
            }
        }

        /// <summary>
        /// One gain per channel, in channel order and with the channel's ID and name, so gain index
        /// equals channel ID. The calibration lists start empty, which makes GetVoltage use its
        /// linear mapping.
        /// </summary>
        private void ConstructDefaultAPDGainManageData()
        {
            m_APDGainManage.ListData.Clear();
            m_APDGainManage.DigitalGain = 10;
            for (int i = 0; i < m_WDMChannelManage.ListData.Count; i++)
            {
                CTG_APDGain newAPDGain = new CTG_APDGain();
                newAPDGain.ID = m_WDMChannelManage.ListData[i].ID;
                newAPDGain.Name = m_WDMChannelManage.ListData[i].Name;
                newAPDGain.ListDetect = new List<int>();
                newAPDGain.ListGain = new List<int>();
                m_APDGainManage.ListData.Add(newAPDGain);
            }
        }

        /// <summary>
        /// Adds an empty gain curve for any channel that has none, matched by ID; new gains go to
        /// the end of the list. The nested search grows as channels times gains.
        /// </summary>
        private void ComplementAPDGain()
        {
            foreach (CTG_WDMChannel channel in m_WDMChannelManage.ListData)
            {
                bool isFind = false;
                foreach (CTG_APDGain gain in m_APDGainManage.ListData)
                {
                    if (gain.ID == channel.ID)
                    {
                        isFind = true;
                        break;
                    }
                }
                if (!isFind)
                {
                    CTG_APDGain newGain = new CTG_APDGain();
                    newGain.ID = channel.ID;
                    newGain.Name = channel.Name;
                    newGain.ListDetect = new List<int>();
                    newGain.ListGain = new List<int>();
                    m_APDGainManage.ListData.Add(newGain);
                }
            }
        }

        /// <summary>
        /// ID = 2 + ChannelCount * WDM index + sequence. For example, with a ChannelCount of 6, WDM
        /// 1 and sequence 2 give 2 + 6 + 2 = 10, and GetWDMIDByChannelID maps 10 back to WDM 1.
        /// </summary>
        private int GetChannelID(int _WDMID, int _Seq)
        {
            return (ChannelNumExcludeWDM + m_WDMManage.ListData[_WDMID].ChannelCount * _WDMID + _Seq);
        }

        /// <summary>
        /// Clearing the list and then reading the property rebuilds one default setting for each
        /// supported carrier type.
        /// </summary>
        private void ConvertTubePlateSettingToSampleCarrierSetting(List<CTG_TubePlateSamplerSetting> tubePlateList)
        {
            m_ListSampleCarrierSamplerSetting.Clear();
            List<CTG_SampleCarrierSetting> sampleCarrierList = this.ListSampleCarrierSamplerSetting;

            for (int i = 0; i < tubePlateList.Count; ++i)
            {
                CTG_TubePlateSamplerSetting tubePlate = tubePlateList[i];
                if (tubePlate.TubePlateType == TubePlateType.TubePlateNone)
                {
                    for (int j = 0; j < sampleCarrierList.Count; ++j)
                    {
                        CTG_SampleCarrierSetting plate = sampleCarrierList[j];
                        if (plate.SampleCarrierType == CTG_SampleCarrierDefine.CONST_ENUM_HighUsedSampleCarrierIndexMinValue)
                        {
                            return;
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Used for versions 1 to 5. The first laser decides the rank table: if it uses 251 ranks,
        /// the deployment type becomes Normal and padded lasers get the 251-rank table. All lasers
        /// are then switched on. Nothing happens when the stream held no lasers.
        /// </summary>
        private void CorrectLasers()
        {
            if (m_LaserManage.ListData.Count > 0)
            {
                if (m_LaserManage.ListData[0].Is251RanksCurrent)
                {
                    m_LaserManage.DeploymentType = EnumLaser_DeploymentType.LDT_Configurable;
                }
                ComplementLasers(m_LaserManage.ListData[0].Is251RanksCurrent);
                SetLaserAsSwitchOn();
            }
        }

        /// <summary>
        /// Sets On for every laser, including the disabled ones that ComplementLasers just added.
        /// </summary>
        private void SetLaserAsSwitchOn()
        {
            foreach (CTG_Laser laser in m_LaserManage.ListData)
            {
                laser.On = true;
            }
        }

        #endregion
    }
}
