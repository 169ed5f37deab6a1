// Stand-in for the maker's CTG_Cytometer_RDC assembly (HardWare): one laser of the control board.
using System;

namespace CTG_Cytometer_RDC.HardWare
{
    /// <summary>
    /// A laser and its current tables. HighValue and LowValue are digital current settings; entry i
    /// of DigitalValues drives HighFrequency_mA[i] / LowFrequency_mA[i] milliamperes. The tables
    /// are expected in ascending order. Power holds the last raw power reading from the device;
    /// GetRealPower turns a raw reading into mW with PowerCoefficient.
    /// </summary>
    [Serializable]
    public class CTG_Laser
    {
        public EnumLaser_ID ID { get; set; }
        public string Name { get; set; } = string.Empty;
        public int BoardNo { get; set; } = 1;
        public int SerialNo { get; set; }
        public EnumPD_ID PD { get; set; } = EnumPD_ID.EnumPD_ID_NONE;
        public bool Use { get; set; }
        public bool On { get; set; } = true;
        public EnumLaserType LaserType { get; set; }
        public int HighValue { get; set; }
        public int LowValue { get; set; }
        /// <summary>Last raw power reading reported by the device.</summary>
        public int Power { get; set; }
        public int PDGain { get; set; }
        public int StabilizationMilliseconds { get; set; } = 500;
        public int[] DigitalValues { get; set; }
        public float[] HighFrequency_mA { get; set; }
        public float[] LowFrequency_mA { get; set; }
        public float MaxHighCurrent { get; set; } = 250f;
        public float MaxLowCurrent { get; set; } = 250f;
        /// <summary>mW per unit of a raw power reading.</summary>
        public float PowerCoefficient { get; set; } = 1f;
        /// <summary>Nominal output in mW; 0 means not rated.</summary>
        public float RatedPower { get; set; }

        /// <summary>True when the current table has 251 ranks (digital values 0..250).</summary>
        public bool Is251RanksCurrent
        {
            get { return DigitalValues != null && DigitalValues.Length == 251; }
        }

        /// <summary>The 16-rank digital values 0, 16, ..., 240 (a new array on every call).</summary>
        public static int[] DigitalValues_16Ranks
        {
            get
            {
                int[] values = new int[16];
                for (int i = 0; i < values.Length; i++)
                    values[i] = i * 16;
                return values;
            }
        }

        public float GetRealPower(int rawPower)
        {
            return rawPower * PowerCoefficient;
        }

        public float GetHighValue_mA(int digitalValue)
        {
            return DigitalToCurrent(HighFrequency_mA, digitalValue);
        }

        public float GetLowValue_mA(int digitalValue)
        {
            return DigitalToCurrent(LowFrequency_mA, digitalValue);
        }

        /// <summary>Sets HighValue to the digital value whose current is nearest to current_mA (within MaxHighCurrent).</summary>
        public void UpdateHighValueByCurrent(float current_mA)
        {
            HighValue = CurrentToDigital(HighFrequency_mA, MaxHighCurrent, current_mA);
        }

        /// <summary>Sets LowValue to the digital value whose current is nearest to current_mA (within MaxLowCurrent).</summary>
        public void UpdateLowValueByCurrent(float current_mA)
        {
            LowValue = CurrentToDigital(LowFrequency_mA, MaxLowCurrent, current_mA);
        }

        /// <summary>The next digital value above digitalValue whose low current stays within MaxLowCurrent, or -1.</summary>
        public int GetHigherLowCurrent(int digitalValue)
        {
            int n = TableLength(LowFrequency_mA);
            for (int i = 0; i < n; i++)
            {
                if (DigitalValues[i] > digitalValue && WithinMax(LowFrequency_mA[i], MaxLowCurrent))
                    return DigitalValues[i];
            }
            return -1;
        }

        /// <summary>The next digital value below digitalValue, or -1.</summary>
        public int GetLowerLowCurrent(int digitalValue)
        {
            int n = TableLength(LowFrequency_mA);
            for (int i = n - 1; i >= 0; i--)
            {
                if (DigitalValues[i] < digitalValue && WithinMax(LowFrequency_mA[i], MaxLowCurrent))
                    return DigitalValues[i];
            }
            return -1;
        }

        /// <summary>
        /// Judges the last power reading. Nothing is judged (ON) unless checkPower is set and the
        /// laser is used and on. With a RatedPower, below 50 % is ERROR and below 80 % WARNING;
        /// without one, only a reading of 0 or less is an ERROR.
        /// </summary>
        public EnumLaserPowerStatus GetLaserPowerStatus(bool checkPower)
        {
            if (!checkPower || !Use || !On)
                return EnumLaserPowerStatus.ON;

            float real = GetRealPower(Power);
            if (RatedPower <= 0f)
                return real <= 0f ? EnumLaserPowerStatus.ERROR : EnumLaserPowerStatus.ON;
            if (real < RatedPower * 0.5f)
                return EnumLaserPowerStatus.ERROR;
            if (real < RatedPower * 0.8f)
                return EnumLaserPowerStatus.WARNING;
            return EnumLaserPowerStatus.ON;
        }

        public bool IsEqual(CTG_Laser other)
        {
            if (other == null)
                return false;
            return ID == other.ID && Name == other.Name && BoardNo == other.BoardNo && SerialNo == other.SerialNo
                && PD == other.PD && Use == other.Use && On == other.On && LaserType == other.LaserType
                && HighValue == other.HighValue && LowValue == other.LowValue && Power == other.Power
                && PDGain == other.PDGain && StabilizationMilliseconds == other.StabilizationMilliseconds
                && MaxHighCurrent == other.MaxHighCurrent && MaxLowCurrent == other.MaxLowCurrent
                && PowerCoefficient == other.PowerCoefficient && RatedPower == other.RatedPower
                && SameArray(DigitalValues, other.DigitalValues)
                && SameArray(HighFrequency_mA, other.HighFrequency_mA)
                && SameArray(LowFrequency_mA, other.LowFrequency_mA);
        }

        // Number of usable table entries (0 when a table is missing).
        private int TableLength(float[] table)
        {
            if (DigitalValues == null || table == null)
                return 0;
            return Math.Min(DigitalValues.Length, table.Length);
        }

        private static bool WithinMax(float current, float max)
        {
            return max <= 0f || current <= max;
        }

        // Without tables the digital value is taken as the current itself; between two table
        // entries the current is interpolated linearly; outside the table it is clamped.
        private float DigitalToCurrent(float[] table, int digitalValue)
        {
            int n = TableLength(table);
            if (n == 0)
                return digitalValue;
            if (digitalValue <= DigitalValues[0])
                return table[0];
            for (int i = 1; i < n; i++)
            {
                if (digitalValue <= DigitalValues[i])
                {
                    int d0 = DigitalValues[i - 1];
                    int d1 = DigitalValues[i];
                    if (d1 == d0)
                        return table[i];
                    return table[i - 1] + (table[i] - table[i - 1]) * (digitalValue - d0) / (float)(d1 - d0);
                }
            }
            return table[n - 1];
        }

        // Nearest table entry within max; without tables the current is rounded to a digital value.
        private int CurrentToDigital(float[] table, float max, float current_mA)
        {
            int n = TableLength(table);
            if (n == 0)
                return (int)Math.Round(current_mA);
            int best = 0;
            float bestDiff = float.MaxValue;
            for (int i = 0; i < n; i++)
            {
                if (!WithinMax(table[i], max))
                    continue;
                float diff = Math.Abs(table[i] - current_mA);
                if (diff < bestDiff)
                {
                    bestDiff = diff;
                    best = i;
                }
            }
            return DigitalValues[best];
        }

        private static bool SameArray<T>(T[] a, T[] b)
        {
            if (a == null || b == null)
                return a == b;
            if (a.Length != b.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (!a[i].Equals(b[i]))
                    return false;
            }
            return true;
        }
    }
}
