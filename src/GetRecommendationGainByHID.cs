/*
 * Delegate that takes an int channel HID and returns an int gain.
 */
namespace BelriZa
{
    public delegate int GetRecommendationGainByHID(int nHID);
}
