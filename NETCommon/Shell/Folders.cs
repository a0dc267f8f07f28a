using System;

namespace NETCommon.Shell
{
    /// <summary>
    /// Well-known system folders.
    /// </summary>
    public static class Folders
    {
        /// <summary>
        /// The folder for data shared by all users (ProgramData on Windows; /usr/share under Mono).
        /// </summary>
        public static string GetCommonAppDataFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
    }
}
