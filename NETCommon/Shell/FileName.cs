using System;
using System.IO;

namespace NETCommon.Shell
{
    /// <summary>
    /// File and folder checks that never throw: any failure, including a null or invalid path,
    /// returns false.
    /// </summary>
    public static class FileName
    {
        /// <summary>
        /// True when the path names an existing file.
        /// </summary>
        public static bool SafeFileExists(string path)
        {
            try
            {
                return !string.IsNullOrEmpty(path) && File.Exists(path);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the folder and its missing parents. True when the folder exists afterwards.
        /// </summary>
        public static bool SafeCreateFolder(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                    return false;
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                return Directory.Exists(path);
            }
            catch
            {
                return false;
            }
        }
    }
}
