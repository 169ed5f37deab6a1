/*
 * Same shape as the HID variant, but keyed by a channel name string.
 */
namespace BelriZa
{
    public delegate int GetRecommendationGainByName(string channelName);
}
