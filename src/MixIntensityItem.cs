/*
 * Pairs a mixing-intensity number with its label; ToString returns the label, so the item shows as
 * that text wherever it is turned into a string.
 */
namespace BelriZa
{
    public class MixIntensityItem
    {
        public int IntensityValue;
        public string IntensityString = string.Empty;
        public override string ToString()
        {
            return IntensityString;
        }
    }
}
