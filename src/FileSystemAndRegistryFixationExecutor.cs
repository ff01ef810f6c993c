/*
 * Runs the file system executor, the registry executor or both, as chosen by the bits of
 * FixationType, and merges what they return into one FixationResult. New wires in the default
 * executors.
 */
using System.Threading;

namespace Check.R.Crawlers.Fix
{
    public class FileSystemAndRegistryFixationExecutor : IFixationExecutor
    {
        private readonly IFixationExecutor _fileSystemFixationExecutor;
        private readonly IFixationExecutor _registryFixationExecutor;

        public static FileSystemAndRegistryFixationExecutor New => new FileSystemAndRegistryFixationExecutor(new FileSystemFixationExecutor(), new RegistryFixationExecutor());

        public FileSystemAndRegistryFixationExecutor(IFixationExecutor fileSystemFixationExecutor, IFixationExecutor registryFixationExecutor)
        {
            _fileSystemFixationExecutor = fileSystemFixationExecutor;
            _registryFixationExecutor = registryFixationExecutor;
        }

        public FixationResult Fixate(FixationParameters fixationParameters, CancellationToken ct = default(CancellationToken))
        {
            var result = new FixationResult();

            // The file system part runs before the registry part. Merge throws if two results
            // carry the same part, so each executor must fill only its own part.
            if ((fixationParameters.FixationType & FixationType.FileSystem) != 0)
            {
                result.Merge(_fileSystemFixationExecutor.Fixate(fixationParameters, ct));
            }
            if ((fixationParameters.FixationType & FixationType.Registry) != 0)
            {
                result.Merge(_registryFixationExecutor.Fixate(fixationParameters, ct));
            }

            return result;
        }
    }
}
