// Stand-in for the maker's CMN_Auth assembly, which reads the USB licence dongle.
// This stand-in has no dongle to read: it always refuses and never yields a key.
namespace CMN_Auth
{
    public interface IAuth
    {
        /// <summary>
        /// Reads the licence key from the dongle into dongleKey. 0 means a key was read;
        /// any other value means no valid dongle.
        /// </summary>
        int GetSoftwareSerialNumber(ref string dongleKey);
    }

    public static class CMN_Auth_Factory
    {
        public static IAuth CreatAuth()
        {
            return new NoDongleAuth();
        }
    }

    /// <summary>Always reports that no dongle is present.</summary>
    internal sealed class NoDongleAuth : IAuth
    {
        /// <summary>Non-zero code returned because no dongle can be read.</summary>
        internal const int NoDongle = 1;

        public int GetSoftwareSerialNumber(ref string dongleKey)
        {
            dongleKey = string.Empty;
            return NoDongle;
        }
    }
}
