/*
 * Event data for file-system collection progress. One constructor marks a stage change; the other
 * reports a single file and leaves Stage at None and HasStageChange false. The code that raises
 * the event sets ObjectsCount after construction.
 */
using System;

namespace Check.R.Crawlers.Fix
{
    public class FileSystemCollectEventArgs : EventArgs
    {
        public enum CollectingStage
        {
            None,
            GetDirectories,
            GetFiles,
            GetHashes
        }

        public FileSystemCollectEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public FileSystemCollectEventArgs(CollectingStage stage)
        {
            HasStageChange = true;
            Stage = stage;
        }

        public bool HasStageChange { get; }

        public CollectingStage Stage { get; }

        public string FileName { get; }

        public int ObjectsCount { get; set; }
    }
}
