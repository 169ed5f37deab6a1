// Stand-in for the maker's CTG_Cytometer_RDC assembly: fluorescence dyes, filters and recommended
// gains of the parameter configuration (stored with BinaryFormatter), and the FAS configuration type.
using System;

namespace CTG_Cytometer_RDC
{
    /// <summary>A fluorescence dye and its emission wavelength.</summary>
    [Serializable]
    public class CTG_Fluorescence
    {
        public string Name { get; set; }
        public int WaveLength { get; set; }

        public CTG_Fluorescence()
        {
            Name = string.Empty;
        }

        /// <summary>Same name (ordinal) and wavelength.</summary>
        public bool IsEqual(CTG_Fluorescence other)
        {
            if (other == null)
                return false;
            return string.Equals(Name, other.Name, StringComparison.Ordinal) && WaveLength == other.WaveLength;
        }
    }

    /// <summary>A band-pass filter: centre wavelength and pass band.</summary>
    [Serializable]
    public class CTG_Filter
    {
        public int WaveLength { get; set; }
        public int PassValue { get; set; }

        /// <summary>Same wavelength and pass band.</summary>
        public bool IsEqual(CTG_Filter other)
        {
            if (other == null)
                return false;
            return WaveLength == other.WaveLength && PassValue == other.PassValue;
        }
    }

    /// <summary>Recommended gain for a filter on a WDM.</summary>
    [Serializable]
    public class CTG_RecommendedChannelGainInfo
    {
        public string WDMName { get; set; }
        public string Filter { get; set; }
        public int Gain { get; set; }
    }

    /// <summary>Configuration of the full-automatic sampler, held by the application and passed through unread.</summary>
    [Serializable]
    public class FASConfigInfo
    {
    }
}
