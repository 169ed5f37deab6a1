// Stand-in for the maker's CTG_Cytometer_RDC assembly (HardWare): collect board, sample speed table,
// event timing and the old tube plate sampler setting.
using System;

namespace CTG_Cytometer_RDC.HardWare
{
    [Serializable]
    public class CTG_CollectBoard
    {
        public int ID { get; set; }
        public bool Use { get; set; }
        public string Name { get; set; } = string.Empty;

        public bool IsEqual(CTG_CollectBoard other)
        {
            return other != null && ID == other.ID && Use == other.Use && Name == other.Name;
        }
    }

    /// <summary>
    /// Maps a sample speed (SpeedMin..SpeedMax) linearly onto pump values (ValueMin..ValueMax);
    /// ValueClean is the pump value used for cleaning. Defaults map 10..60 onto 10..60.
    /// </summary>
    [Serializable]
    public class CTG_SampleSpeed
    {
        public int SpeedMin { get; set; } = 10;
        public int SpeedMax { get; set; } = 60;
        public int ValueMin { get; set; } = 10;
        public int ValueMax { get; set; } = 60;
        public int ValueClean { get; set; } = 100;

        /// <summary>Pump value for a speed; the speed is clamped to SpeedMin..SpeedMax first.</summary>
        public int GetSpeedValue(int speed)
        {
            if (speed < SpeedMin)
                speed = SpeedMin;
            if (speed > SpeedMax)
                speed = SpeedMax;
            if (SpeedMax == SpeedMin)
                return ValueMin;
            double ratio = (speed - SpeedMin) / (double)(SpeedMax - SpeedMin);
            return (int)Math.Round(ValueMin + ratio * (ValueMax - ValueMin));
        }

        public bool IsEqual(CTG_SampleSpeed other)
        {
            return other != null && SpeedMin == other.SpeedMin && SpeedMax == other.SpeedMax
                && ValueMin == other.ValueMin && ValueMax == other.ValueMax && ValueClean == other.ValueClean;
        }
    }

    /// <summary>Event timing block of the device configuration; nothing in it is read by the driver.</summary>
    [Serializable]
    public class CTG_EventTimeInfo
    {
        public bool IsEqual(CTG_EventTimeInfo other)
        {
            return other != null;
        }
    }

    /// <summary>Tube plate sampler setting of old (version 4) device configurations.</summary>
    [Serializable]
    public class CTG_TubePlateSamplerSetting
    {
        public TubePlateType TubePlateType { get; set; } = TubePlateType.TubePlateNone;
    }
}
