// Stand-in for the GdPicture 9 imaging SDK's licence registration: there is no key to check
// here, and nothing in this stand-in depends on one.
namespace GdPicture9
{
    /// <summary>
    /// Registers SDK licence keys.
    /// </summary>
    public class LicenseManager
    {
        /// <summary>
        /// Accepts no key: always returns false. The other classes work the same either way.
        /// </summary>
        public bool RegisterKEY(string key)
        {
            return false;
        }
    }
}
