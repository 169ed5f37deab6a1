/*
 * Builds the mixing-intensity choices offered to the user, the values 2 through 5, each paired
 * with its label from the resources. Looking up an item by its value rebuilds this list and
 * searches it.
 */
using System.Collections.Generic;

namespace BelriZa
{
    public static class CTG_LoaderMixIntensity
    {
        public const int SHOWING_INTENSITY_MINVALUE = 2;
        public const int SHOWING_INTENSITY_MAXVALUE = 5;
        /// <summary>
        /// Makes one item for each value from SHOWING_INTENSITY_MINVALUE to
        /// SHOWING_INTENSITY_MAXVALUE inclusive, hence the + 1 in the loop bound; with 2 and 5 this
        /// gives four items, 2, 3, 4 and 5, in ascending order.
        /// </summary>
        public static List<MixIntensityItem> GetShowingSystemMixIntensityItems()
        {
            List<MixIntensityItem> listItem = new List<MixIntensityItem>();
            for (int i = SHOWING_INTENSITY_MINVALUE;i < SHOWING_INTENSITY_MAXVALUE + 1;i++)
            {
                MixIntensityItem item = new MixIntensityItem();
                item.IntensityValue = i;
                item.IntensityString = GetMixIntensityItemString(i);
                listItem.Add(item);
            }
            return listItem;
        }
        /// <summary>
        /// 目前用到的Mix设置
        /// 2 慢
        /// 3 中
        /// 4 快
        /// 5 超快
        /// </summary>
        /// <param name="mixIntensityValue"></param>
        /// <returns></returns>
        public static string GetMixIntensityItemString(int mixIntensityValue)
        {
            // A value outside 2 to 5 matches no case, so the empty string is returned.
            string MixItemString = string.Empty;
            switch (mixIntensityValue)
            {
                case 2:
                    MixItemString = Properties.Resources.STRING_MIXINTENSITY_2;
                    break;
                case 3:
                    MixItemString = Properties.Resources.STRING_MIXINTENSITY_3;
                    break;
                case 4:
                    MixItemString = Properties.Resources.STRING_MIXINTENSITY_4;
                    break;
                case 5:
                    MixItemString = Properties.Resources.STRING_MIXINTENSITY_5;
                    break;
            }
            return MixItemString;
        }
        public static MixIntensityItem GetMixIntensityItemByValue(int mixIntensityValue)
        {
            // A new list is built on every call, so the item returned is a fresh object that no
            // other caller shares.
            List<MixIntensityItem> listItem = GetShowingSystemMixIntensityItems();
            foreach (MixIntensityItem item in listItem)
            {
                if (item.IntensityValue == mixIntensityValue)
                {
                    return item;
                }
            }
            // A value that is not offered yields a new item with IntensityValue 0 and an empty
            // IntensityString, never null.
            return new MixIntensityItem();
        }
    }
}
