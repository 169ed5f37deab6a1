// Stand-in for the maker's CTG_Cytometer_RDC assembly (HardWare): calibrated well positions and the
// tube/plate sampler setting of one sample carrier type.
using System;
using System.Drawing;

namespace CTG_Cytometer_RDC.HardWare
{
    /// <summary>Calibrated position of one well: X/Y motor steps (also as Location) and the sampling depth Z.</summary>
    [Serializable]
    public class CTG_WellSetting
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int SamplingPosition_Z { get; set; }

        public Point Location
        {
            get { return new Point(X, Y); }
            set { X = value.X; Y = value.Y; }
        }

        internal CTG_WellSetting CloneWell()
        {
            return new CTG_WellSetting { X = X, Y = Y, SamplingPosition_Z = SamplingPosition_Z };
        }

        internal bool IsEqual(CTG_WellSetting other)
        {
            return other != null && X == other.X && Y == other.Y && SamplingPosition_Z == other.SamplingPosition_Z;
        }

        internal static CTG_WellSetting CloneOrNew(CTG_WellSetting well)
        {
            return well == null ? new CTG_WellSetting() : well.CloneWell();
        }

        internal static bool AreEqual(CTG_WellSetting a, CTG_WellSetting b)
        {
            return a == null ? b == null : a.IsEqual(b);
        }

        public override string ToString()
        {
            return string.Format("X={0}, Y={1}, Z={2}", X, Y, SamplingPosition_Z);
        }
    }

    /// <summary>
    /// Tube/plate sampler setting of one carrier type. The four corner wells are calibration the
    /// customer may redo (Copy_Info copies just those); the type, Use, MixingPosition_Offset and
    /// SamplingPositionShift belong to the system setting.
    /// </summary>
    [Serializable]
    public class CTG_SampleCarrierSetting
    {
        public EnumSampleCarrierType SampleCarrierType { get; set; }
        public bool Use { get; set; }
        public CTG_WellSetting TopLeft { get; set; } = new CTG_WellSetting();
        public CTG_WellSetting TopRight { get; set; } = new CTG_WellSetting();
        public CTG_WellSetting BottomLeft { get; set; } = new CTG_WellSetting();
        public CTG_WellSetting BottomRight { get; set; } = new CTG_WellSetting();
        public int MixingPosition_Offset { get; set; }
        public int SamplingPositionShift { get; set; }

        /// <summary>Copies everything (the wells as new objects).</summary>
        public void Copy(CTG_SampleCarrierSetting src)
        {
            if (src == null)
                return;
            SampleCarrierType = src.SampleCarrierType;
            Use = src.Use;
            MixingPosition_Offset = src.MixingPosition_Offset;
            SamplingPositionShift = src.SamplingPositionShift;
            Copy_Info(src);
        }

        /// <summary>Copies only the calibrated corner wells.</summary>
        public void Copy_Info(CTG_SampleCarrierSetting src)
        {
            if (src == null)
                return;
            TopLeft = CTG_WellSetting.CloneOrNew(src.TopLeft);
            TopRight = CTG_WellSetting.CloneOrNew(src.TopRight);
            BottomLeft = CTG_WellSetting.CloneOrNew(src.BottomLeft);
            BottomRight = CTG_WellSetting.CloneOrNew(src.BottomRight);
        }

        public bool IsEqual(CTG_SampleCarrierSetting other)
        {
            if (other == null)
                return false;
            return SampleCarrierType == other.SampleCarrierType && Use == other.Use
                && MixingPosition_Offset == other.MixingPosition_Offset
                && SamplingPositionShift == other.SamplingPositionShift
                && CTG_WellSetting.AreEqual(TopLeft, other.TopLeft) && CTG_WellSetting.AreEqual(TopRight, other.TopRight)
                && CTG_WellSetting.AreEqual(BottomLeft, other.BottomLeft) && CTG_WellSetting.AreEqual(BottomRight, other.BottomRight);
        }
    }
}
