/*
 * Chooses the sample-carrier class for a setting. A plain carrier setting of a tube or plate type
 * becomes a CTG_WellPlate. A universal-loader setting becomes the carousel or plate variant
 * that matches its SampleCarrierType.
 */
using CTG_Cytometer_RDC;
using CTG_Cytometer_RDC.HardWare;

namespace BelriZa
{
    class CTG_SamplerCarrier_Factory
    {
        
        /// <summary>
        /// Both tube sizes and both plate sizes share CTG_WellPlate, which sizes its well grid
        /// from the type; any other type returns null, so the caller has to check the result.
        /// </summary>
        public static CTG_SampleCarrier CreateSamplerCarrier(CTG_SampleCarrierSetting type)
        {
            CTG_SampleCarrier sampleCarrier = null;
            if ((type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_1_5_ML_TUBE)
                || (type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_2_ML_TUBE)
                || (type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_96_WELL_PLATE)
                || (type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_384_WELL_PLATE))
            {
                sampleCarrier = new CTG_WellPlate(type);
            }

            return sampleCarrier;
        }

        /// <summary>
        /// The setting is cast with as to the subclass that matches its type, so it has to be a
        /// CTG_UniversalLoaderCarouselSetting or a CTG_UniversalLoaderPlateSetting for
        /// the constructor to receive it; an unlisted type returns null.
        /// </summary>
        public static CTG_SampleCarrier CreateSamplerCarrier(CTG_UniversalLoaderSetting type)
        {
            CTG_SampleCarrier sampleCarrier = null;
            if (type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_UNIVERSALLOADERCAROUSEL)
            {
                CTG_UniversalLoaderCarouselSetting t = type as CTG_UniversalLoaderCarouselSetting;
                sampleCarrier = new CTG_UniversalLoader_Carousel(t);
            }
            else if ((type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_1_5_ML_TUBE)
                || (type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_2_ML_TUBE)
                || (type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_96_WELL_PLATE)
                || (type.SampleCarrierType == EnumSampleCarrierType.ENUM_SampleCarrierType_384_WELL_PLATE))
            {
                CTG_UniversalLoaderPlateSetting t = type as CTG_UniversalLoaderPlateSetting;
                sampleCarrier = new CTG_UniversalLoader_Plate(t);
            }
            return sampleCarrier;
        }
    }
}
