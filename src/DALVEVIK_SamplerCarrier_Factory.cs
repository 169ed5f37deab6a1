/*
 * Chooses the sample-carrier class for a setting. A plain carrier setting of a tube or plate type
 * becomes a DALVEVIK_WellPlate. A universal-loader setting becomes the carousel or plate variant
 * that matches its SampleCarrierType.
 */
using DALVEVIK_Cytometer_RDC;
using DALVEVIK_Cytometer_RDC.HardWare;

namespace BelriZa
{
    class DALVEVIK_SamplerCarrier_Factory
    {
        
        /// <summary>
        /// Both tube sizes and both plate sizes share DALVEVIK_WellPlate, which sizes its well grid
        /// from the type; any other type returns null, so the caller has to check the result.
        /// </summary>
        public static DALVEVIK_SampleCarrier CreateSamplerCarrier(DALVEVIK_SampleCarrierSetting type)
        {
            DALVEVIK_SampleCarrier sampleCarrier = null;
            if ((type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_1_5_ML_TUBE)
                || (type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_2_ML_TUBE)
                || (type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_96_WELL_PLATE)
                || (type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_384_WELL_PLATE))
            {
                sampleCarrier = new DALVEVIK_WellPlate(type);
            }

            return sampleCarrier;
        }

        /// <summary>
        /// The setting is cast with as to the subclass that matches its type, so it has to be a
        /// DALVEVIK_UniversalLoaderCarouselSetting or a DALVEVIK_UniversalLoaderPlateSetting for
        /// the constructor to receive it; an unlisted type returns null.
        /// </summary>
        public static DALVEVIK_SampleCarrier CreateSamplerCarrier(DALVEVIK_UniversalLoaderSetting type)
        {
            DALVEVIK_SampleCarrier sampleCarrier = null;
            if (type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_UNIVERSALLOADERCAROUSEL)
            {
                DALVEVIK_UniversalLoaderCarouselSetting t = type as DALVEVIK_UniversalLoaderCarouselSetting;
                sampleCarrier = new DALVEVIK_UniversalLoader_Carousel(t);
            }
            else if ((type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_1_5_ML_TUBE)
                || (type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_2_ML_TUBE)
                || (type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_96_WELL_PLATE)
                || (type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_384_WELL_PLATE))
            {
                DALVEVIK_UniversalLoaderPlateSetting t = type as DALVEVIK_UniversalLoaderPlateSetting;
                sampleCarrier = new DALVEVIK_UniversalLoader_Plate(t);
            }
            return sampleCarrier;
        }
    }
}
