/*
 * Bay contents: None is 0, the default, and Unknown is 3.
 */
namespace BelriZa.Command
{
    public enum EUniversalLoaderBayStatus
    {
        None = 0,
        Carousel = 1,
        Plate = 2,
        Unknown = 3
    }
}
