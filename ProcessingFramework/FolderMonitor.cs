using System;
using System.Collections.Generic;
using System.IO;

namespace ProcessingFramework
{
    /// <summary>
    /// A folder watched by ParallelProcessing: which files in it are waiting to be processed.
    /// A missing root folder simply has no files.
    /// </summary>
    public class FolderMonitor
    {
        #region Fields

        private string rootFolder = "";
        private bool subfolders = false;
        private string[] extensions = new string[0];
        private int blockSize = 0;

        /// <summary>
        /// Paths handed to a worker and not finished yet. Filled by ParallelProcessing.
        /// </summary>
        private HashSet<string> inProcess = new HashSet<string>(StringComparer.Ordinal);

        #endregion

        #region Properties

        public string RootFolder { get { return rootFolder; } set { rootFolder = value; } }

        /// <summary>
        /// When true the files of every subfolder are monitored as well.
        /// </summary>
        public bool Subfolders { get { return subfolders; } set { subfolders = value; } }

        /// <summary>
        /// Extensions to pick, without the dot ("pdf"), matched whatever their case. Null or empty
        /// picks every file.
        /// </summary>
        public string[] Extensions { get { return extensions; } set { extensions = value; } }

        /// <summary>
        /// Most files one scan hands out; 0 or less means no limit.
        /// </summary>
        public int BlockSize { get { return blockSize; } set { blockSize = value; } }

        #endregion

        #region Public methods

        /// <summary>
        /// Number of matching files waiting in the folder, not counting those being processed.
        /// </summary>
        public int GetFileCount()
        {
            return GetWaitingFiles().Count;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Matching files not being processed, sorted by path.
        /// </summary>
        internal List<string> GetWaitingFiles()
        {
            List<string> files = new List<string>();
            try
            {
                if (!string.IsNullOrEmpty(rootFolder) && Directory.Exists(rootFolder))
                    CollectFiles(rootFolder, files);
            }
            catch
            {
            }
            lock (inProcess)
            {
                files.RemoveAll(f => inProcess.Contains(f));
            }
            files.Sort(StringComparer.Ordinal);
            return files;
        }

        /// <summary>
        /// Marks a file as being processed; false when it already is.
        /// </summary>
        internal bool BeginProcessing(string filePath)
        {
            lock (inProcess)
            {
                return inProcess.Add(filePath);
            }
        }

        internal void EndProcessing(string filePath)
        {
            lock (inProcess)
            {
                inProcess.Remove(filePath);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A folder that cannot be read is skipped, not the whole scan.
        /// </summary>
        private void CollectFiles(string folder, List<string> files)
        {
            try
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    if (Matches(file))
                        files.Add(file);
                }
                if (subfolders)
                {
                    foreach (string sub in Directory.GetDirectories(folder))
                        CollectFiles(sub, files);
                }
            }
            catch
            {
            }
        }

        private bool Matches(string file)
        {
            if (extensions == null || extensions.Length == 0)
                return true;
            string extension = Path.GetExtension(file).TrimStart('.');
            foreach (string wanted in extensions)
            {
                if (wanted != null && string.Equals(extension, wanted.TrimStart('.'), StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        #endregion
    }
}
