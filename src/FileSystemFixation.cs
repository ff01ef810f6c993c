/*
 * Records one file system run behind get-only properties: the parameters it used, the path and
 * hash pairs it collected, and its start and finish times, which FixationResultExtensions turns
 * into XML.
 */
using System;
using System.Collections.Generic;

namespace Check.R.Crawlers.Fix
{
    public class FileSystemFixation
    {
        public FileSystemFixation(FileSystemFixationParameters fixationParameters, IList<FileFixationEntry> fileFixationEntries, DateTimeOffset startTime, DateTimeOffset finishTime)
        {
            FixationParameters = fixationParameters;
            FileFixationEntries = fileFixationEntries;
            StartTime = startTime;
            FinishTime = finishTime;
        }

        public FileSystemFixationParameters FixationParameters { get; }
        public IList<FileFixationEntry> FileFixationEntries { get; }
        public DateTimeOffset StartTime { get; }
        public DateTimeOffset FinishTime { get; }
    }
}
