/*
 * Bay contents: None is 0, the default, and Unknown is 3. The cap status reply uses Close (0)
 * and Open (1), as the loader's gate reads 0 as loaded.
 */
namespace BelriZa.Command
{
    public enum EUniversalLoaderBayStatus
    {
        None = 0,
        Carousel = 1,
        Plate = 2,
        Unknown = 3,
        Close = 0,
        Open = 1
    }
}
