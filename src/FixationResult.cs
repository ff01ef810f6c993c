/*
 * Holds at most one file system result and one registry result. A New overload builds a result
 * with one part, and Merge combines results.
 */
using System;

namespace Check.R.Crawlers.Fix
{
    public class FixationResult
    {
        public FileSystemFixation FileSystemFixation { get; private set; }
        public RegistryFixation RegistryFixation { get; private set; }

        public static FixationResult New(FileSystemFixation fileSystemFixation)
        {
            return new FixationResult
            {
                FileSystemFixation = fileSystemFixation
            };
        }

        public static FixationResult New(RegistryFixation registryFixation)
        {
            return new FixationResult
            {
                RegistryFixation = registryFixation
            };
        }

        public FixationResult Merge(FixationResult fixationResult)
        {
            // Both conflict checks run before anything is copied, so a failed merge leaves this
            // object unchanged.
            if (FileSystemFixation != null && fixationResult.FileSystemFixation != null)
            {
                throw new InvalidOperationException("Can't merge cause source object has no-null FileSystemFixation result.");
            }
            if (RegistryFixation != null && fixationResult.RegistryFixation != null)
            {
                throw new InvalidOperationException("Can't merge cause source object has no-null RegistryFixation result.");
            }

            // Only non-null parts are copied, so merging an empty result changes nothing.
            if (fixationResult.FileSystemFixation != null)
            {
                FileSystemFixation = fixationResult.FileSystemFixation;
            }
            if (fixationResult.RegistryFixation != null)
            {
                RegistryFixation = fixationResult.RegistryFixation;
            }
            // Merge changes this object in place and returns it, which lets calls chain.
            return this;
        }
    }
}
