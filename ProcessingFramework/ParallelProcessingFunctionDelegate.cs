namespace ProcessingFramework
{
    /// <summary>
    /// Processes one file found in a monitored folder. It runs on a worker thread of
    /// ParallelProcessing; it is expected to move or delete the file, or the file is handed out
    /// again on a later scan.
    /// </summary>
    public delegate void ParallelProcessingFunctionDelegate(FolderMonitor monitor, string filePath);
}
