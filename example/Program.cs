using System;
using System.Xml.Linq;

namespace Check.R.Crawlers.Fix.Example
{
    /// <summary>
    /// Runs the job file named by the one argument and writes the result XML to standard output.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var fixationParameters = XElement.Load(args[0]).ToFixationParameters();
            var result = FileSystemAndRegistryFixationExecutor.New.Fixate(fixationParameters);
            Console.WriteLine(result.ToXml());
        }
    }
}
