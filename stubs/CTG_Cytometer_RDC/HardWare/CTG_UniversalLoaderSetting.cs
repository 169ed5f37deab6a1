// Stand-in for the maker's CTG_Cytometer_RDC assembly (HardWare): universal loader (autoloader)
// settings of one carrier: the common part, the carousel and the plates.
using System;
using System.Drawing;

namespace CTG_Cytometer_RDC.HardWare
{
    /// <summary>
    /// Common universal loader setting. The split used by the copy methods:
    /// system part = machine constants (MaxExecuteMilliSeconds, CircleStep, and the carousel's
    /// HoleCount); customer part = calibrated positions (carousel steps, plate corners and Center).
    /// SampleCarrierType and Use identify the entry and are copied only by Copy/Clone.
    /// MoveToBayStatus_X/_Position and the plate's CarouselXPos/CarouselBarcodePos are worked out
    /// from the carousel at run time, so only Copy/Clone copy them.
    /// </summary>
    [Serializable]
    public class CTG_UniversalLoaderSetting
    {
        public EnumSampleCarrierType SampleCarrierType { get; set; }
        public bool Use { get; set; }
        /// <summary>Time allowed for one loader motion command (ms).</summary>
        public int MaxExecuteMilliSeconds { get; set; } = 30000;
        public int MoveToBayStatus_X { get; set; }
        public int MoveToBayStatus_Position { get; set; }
        /// <summary>Rotary steps per full turn; used as a modulus, so never 0.</summary>
        public int CircleStep { get; set; } = 3200;

        /// <summary>A deep copy of the same run-time type.</summary>
        public CTG_UniversalLoaderSetting Clone()
        {
            CTG_UniversalLoaderSetting copy = (CTG_UniversalLoaderSetting)Activator.CreateInstance(GetType());
            copy.Copy(this);
            return copy;
        }

        /// <summary>Copies every value; a derived setting also copies its own values when src has its type.</summary>
        public virtual void Copy(CTG_UniversalLoaderSetting src)
        {
            if (src == null)
                return;
            SampleCarrierType = src.SampleCarrierType;
            Use = src.Use;
            MaxExecuteMilliSeconds = src.MaxExecuteMilliSeconds;
            MoveToBayStatus_X = src.MoveToBayStatus_X;
            MoveToBayStatus_Position = src.MoveToBayStatus_Position;
            CircleStep = src.CircleStep;
        }

        /// <summary>Copies the system part; returns true when a value changed.</summary>
        public virtual bool CopySystemSetting(CTG_UniversalLoaderSetting src)
        {
            if (src == null)
                return false;
            bool changed = MaxExecuteMilliSeconds != src.MaxExecuteMilliSeconds || CircleStep != src.CircleStep;
            MaxExecuteMilliSeconds = src.MaxExecuteMilliSeconds;
            CircleStep = src.CircleStep;
            return changed;
        }

        public override string ToString()
        {
            return string.Format("{0}: Use={1}, MaxExecuteMilliSeconds={2}, CircleStep={3}, MoveToBayStatus_X={4}, MoveToBayStatus_Position={5}",
                SampleCarrierType, Use, MaxExecuteMilliSeconds, CircleStep, MoveToBayStatus_X, MoveToBayStatus_Position);
        }
    }

    /// <summary>The sample carousel: calibrated step positions and the number of holes.</summary>
    [Serializable]
    public class CTG_UniversalLoaderCarouselSetting : CTG_UniversalLoaderSetting
    {
        public int OriginalPosition_X { get; set; }
        public int BarCodePosition_Carousel { get; set; }
        public int BarCodePosition_Tube { get; set; }
        public int BarCodePosition_Hole { get; set; }
        public int TubeExist_Position { get; set; }
        public int HoleCount { get; set; } = 40;
        public int Sampling_ProbeFallStep { get; set; }
        public int Sampling_TubeLiftingStep { get; set; }
        public int ReadBarcode_TubeLiftingStep { get; set; }

        public void Copy(CTG_UniversalLoaderCarouselSetting src)
        {
            Copy((CTG_UniversalLoaderSetting)src);
        }

        public override void Copy(CTG_UniversalLoaderSetting src)
        {
            base.Copy(src);
            CTG_UniversalLoaderCarouselSetting carousel = src as CTG_UniversalLoaderCarouselSetting;
            if (carousel == null)
                return;
            HoleCount = carousel.HoleCount;
            CopyCustomerSetting(carousel);
        }

        public bool CopySystemSetting(CTG_UniversalLoaderCarouselSetting src)
        {
            return CopySystemSetting((CTG_UniversalLoaderSetting)src);
        }

        public override bool CopySystemSetting(CTG_UniversalLoaderSetting src)
        {
            bool changed = base.CopySystemSetting(src);
            CTG_UniversalLoaderCarouselSetting carousel = src as CTG_UniversalLoaderCarouselSetting;
            if (carousel != null && HoleCount != carousel.HoleCount)
            {
                HoleCount = carousel.HoleCount;
                changed = true;
            }
            return changed;
        }

        /// <summary>Copies the calibrated positions.</summary>
        public void CopyCustomerSetting(CTG_UniversalLoaderCarouselSetting src)
        {
            if (src == null)
                return;
            OriginalPosition_X = src.OriginalPosition_X;
            BarCodePosition_Carousel = src.BarCodePosition_Carousel;
            BarCodePosition_Tube = src.BarCodePosition_Tube;
            BarCodePosition_Hole = src.BarCodePosition_Hole;
            TubeExist_Position = src.TubeExist_Position;
            Sampling_ProbeFallStep = src.Sampling_ProbeFallStep;
            Sampling_TubeLiftingStep = src.Sampling_TubeLiftingStep;
            ReadBarcode_TubeLiftingStep = src.ReadBarcode_TubeLiftingStep;
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(
                ", OriginalPosition_X={0}, BarCodePosition_Carousel={1}, BarCodePosition_Tube={2}, BarCodePosition_Hole={3}, TubeExist_Position={4}, HoleCount={5}, Sampling_ProbeFallStep={6}, Sampling_TubeLiftingStep={7}, ReadBarcode_TubeLiftingStep={8}",
                OriginalPosition_X, BarCodePosition_Carousel, BarCodePosition_Tube, BarCodePosition_Hole, TubeExist_Position,
                HoleCount, Sampling_ProbeFallStep, Sampling_TubeLiftingStep, ReadBarcode_TubeLiftingStep);
        }
    }

    /// <summary>A plate on the loader: calibrated corner wells and the hub Center (X = rotary step, Y = linear step).</summary>
    [Serializable]
    public class CTG_UniversalLoaderPlateSetting : CTG_UniversalLoaderSetting
    {
        public CTG_WellSetting TopLeft { get; set; } = new CTG_WellSetting();
        public CTG_WellSetting TopRight { get; set; } = new CTG_WellSetting();
        public CTG_WellSetting BottomLeft { get; set; } = new CTG_WellSetting();
        public CTG_WellSetting BottomRight { get; set; } = new CTG_WellSetting();
        public Point Center { get; set; }
        public int CarouselXPos { get; set; }
        public int CarouselBarcodePos { get; set; }

        public void Copy(CTG_UniversalLoaderPlateSetting src)
        {
            Copy((CTG_UniversalLoaderSetting)src);
        }

        public override void Copy(CTG_UniversalLoaderSetting src)
        {
            base.Copy(src);
            CTG_UniversalLoaderPlateSetting plate = src as CTG_UniversalLoaderPlateSetting;
            if (plate == null)
                return;
            CarouselXPos = plate.CarouselXPos;
            CarouselBarcodePos = plate.CarouselBarcodePos;
            CopyCustomerSetting(plate);
        }

        public bool CopySystemSetting(CTG_UniversalLoaderPlateSetting src)
        {
            return CopySystemSetting((CTG_UniversalLoaderSetting)src);
        }

        /// <summary>Copies the calibrated corner wells and Center.</summary>
        public void CopyCustomerSetting(CTG_UniversalLoaderPlateSetting src)
        {
            if (src == null)
                return;
            TopLeft = CTG_WellSetting.CloneOrNew(src.TopLeft);
            TopRight = CTG_WellSetting.CloneOrNew(src.TopRight);
            BottomLeft = CTG_WellSetting.CloneOrNew(src.BottomLeft);
            BottomRight = CTG_WellSetting.CloneOrNew(src.BottomRight);
            Center = src.Center;
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(
                ", TopLeft=({0}), TopRight=({1}), BottomLeft=({2}), BottomRight=({3}), Center=({4}, {5}), CarouselXPos={6}, CarouselBarcodePos={7}",
                TopLeft, TopRight, BottomLeft, BottomRight, Center.X, Center.Y, CarouselXPos, CarouselBarcodePos);
        }
    }
}
