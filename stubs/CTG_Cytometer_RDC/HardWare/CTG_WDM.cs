// Stand-in for the maker's CTG_Cytometer_RDC assembly (HardWare): WDM filter modules, their detector
// channels, and the mapping of channels to filters and fluorescence names.
using System;
using System.Collections.Generic;

namespace CTG_Cytometer_RDC.HardWare
{
    /// <summary>A WDM (wavelength division module) fed by one laser.</summary>
    [Serializable]
    public class CTG_WDM
    {
        public EnumWDM_ID ID { get; set; }
        public string Name { get; set; } = string.Empty;
        public bool Use { get; set; }
        public EnumLaser_ID Laser { get; set; }
        /// <summary>Channel slots per WDM; the control board's channel-ID arithmetic divides by it, so it is never 0.</summary>
        public int ChannelCount { get; set; } = 6;
        /// <summary>Slot in the priority order, 0 .. CTG_WDMDefine.CONST_INT_Max6WDMNumber - 1.</summary>
        public int Priority { get; set; }
        /// <summary>True for the WDM whose laser serves as the FSC reference.</summary>
        public bool ReferenceFSC { get; set; }
        public EnumWDM_Type WDMType { get; set; } = EnumWDM_Type.EnumSinglePort;
        public int AvailableChannelCount { get; set; } = 6;

        public bool IsEqual(CTG_WDM other)
        {
            if (other == null)
                return false;
            return ID == other.ID && Name == other.Name && Use == other.Use && Laser == other.Laser
                && ChannelCount == other.ChannelCount && Priority == other.Priority
                && ReferenceFSC == other.ReferenceFSC && WDMType == other.WDMType
                && AvailableChannelCount == other.AvailableChannelCount;
        }
    }

    /// <summary>One detector channel (hardware channel, ID = HID); WDM_ID NullWDM means a channel on no WDM (FSC).</summary>
    [Serializable]
    public class CTG_WDMChannel
    {
        public int ID { get; set; }
        public EnumWDM_ID WDM_ID { get; set; } = EnumWDM_ID.NullWDM;
        public int ADID { get; set; }
        public int DAID { get; set; }
        public bool Use { get; set; }
        public float AScaling { get; set; } = 1f;
        public float HScaling { get; set; } = 1f;
        public float AAutoFluo { get; set; }
        public float HAutoFluo { get; set; }
        public float HAvalanche { get; set; }
        public string Name { get; set; } = string.Empty;
        /// <summary>Signal delay (same unit as CytometerChannel.Delay).</summary>
        public float Delay { get; set; }
        public int Delta { get; set; }

        /// <summary>True for any side-scatter name: one that contains "SSC" (case-insensitive), e.g. "SSC", "VSSC", "SSC-B".</summary>
        public static bool IsSSCChannelName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            return name.IndexOf(CTG_CytometerConstStringDefine.SSC, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public bool IsEqual(CTG_WDMChannel other)
        {
            if (other == null)
                return false;
            return ID == other.ID && WDM_ID == other.WDM_ID && ADID == other.ADID && DAID == other.DAID
                && Use == other.Use && AScaling == other.AScaling && HScaling == other.HScaling
                && AAutoFluo == other.AAutoFluo && HAutoFluo == other.HAutoFluo && HAvalanche == other.HAvalanche
                && Name == other.Name && Delay == other.Delay && Delta == other.Delta;
        }
    }

    /// <summary>
    /// Ties a hardware channel (HID) on a WDM to a filter and the names it is shown under:
    /// ChannelName (e.g. "FSC") and/or fluorescence names. ChannelID is the position in the sorted
    /// list of set channels and is assigned by the relation manager. WDMChannel links the hardware
    /// channel at run time and is not stored.
    /// </summary>
    [Serializable]
    public class CTG_WDMChannelReleation
    {
        /// <summary>NullWDM marks channels that sit on no WDM, such as FSC.</summary>
        public EnumWDM_ID WDM_ID { get; set; } = EnumWDM_ID.NullWDM;
        public int HID { get; set; }
        public int ChannelID { get; set; }
        public string ChannelName { get; set; } = string.Empty;
        public List<string> ListFluorescenceName { get; set; } = new List<string>();
        public string Filter { get; set; } = string.Empty;

        [NonSerialized]
        private CTG_WDMChannel m_WDMChannel;
        public CTG_WDMChannel WDMChannel
        {
            get { return m_WDMChannel; }
            set { m_WDMChannel = value; }
        }

        /// <summary>The first fluorescence name, or "" when there is none; setting it replaces the first name (an empty value removes it).</summary>
        public string FluorescenceName
        {
            get
            {
                if (ListFluorescenceName == null || ListFluorescenceName.Count == 0)
                    return string.Empty;
                return ListFluorescenceName[0] ?? string.Empty;
            }
            set
            {
                if (ListFluorescenceName == null)
                    ListFluorescenceName = new List<string>();
                if (string.IsNullOrEmpty(value))
                {
                    if (ListFluorescenceName.Count > 0)
                        ListFluorescenceName.RemoveAt(0);
                }
                else if (ListFluorescenceName.Count == 0)
                    ListFluorescenceName.Add(value);
                else
                    ListFluorescenceName[0] = value;
            }
        }

        /// <summary>Used when the channel has a name or at least one fluorescence name assigned.</summary>
        public bool IsUsed()
        {
            return !string.IsNullOrEmpty(ChannelName) || HasFluorescenceName();
        }

        /// <summary>
        /// Valid when HID is not negative, no fluorescence name is empty, and a channel that has
        /// fluorescence names also has a filter.
        /// </summary>
        public bool IsValid()
        {
            if (HID < 0)
                return false;
            if (ListFluorescenceName != null)
            {
                foreach (string name in ListFluorescenceName)
                {
                    if (string.IsNullOrEmpty(name))
                        return false;
                }
            }
            if (HasFluorescenceName() && string.IsNullOrEmpty(Filter))
                return false;
            return true;
        }

        public bool IsEqual(CTG_WDMChannelReleation other)
        {
            if (other == null)
                return false;
            if (WDM_ID != other.WDM_ID || HID != other.HID || ChannelID != other.ChannelID
                || ChannelName != other.ChannelName || Filter != other.Filter)
                return false;
            if (ListFluorescenceName == null || other.ListFluorescenceName == null)
                return ListFluorescenceName == other.ListFluorescenceName;
            if (ListFluorescenceName.Count != other.ListFluorescenceName.Count)
                return false;
            for (int i = 0; i < ListFluorescenceName.Count; i++)
            {
                if (ListFluorescenceName[i] != other.ListFluorescenceName[i])
                    return false;
            }
            return true;
        }

        private bool HasFluorescenceName()
        {
            return ListFluorescenceName != null && ListFluorescenceName.Count > 0;
        }
    }
}
