/*
 * Turns fixation results into XML: a fixation_results element holding the file system part, the
 * registry part and the checksum method. Each part is written with an XmlWriter into a
 * StringBuilder, repeating its job settings under fixation_job, and is then parsed back through
 * XmlDocument into an XElement. Entries whose text XML cannot hold are logged and skipped rather
 * than failing the whole result.
 */
using NLog;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Check.R.Crawlers.Fix
{
    public static class FixationResultExtensions
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static XElement ToXml(this FixationResult fixationResult)
        {
            var xElement = new XElement("fixation_results");

            if (fixationResult.FileSystemFixation != null)
            {
                xElement.Add(fixationResult.FileSystemFixation.ToXml());
            }

            if (fixationResult.RegistryFixation != null)
            {
                xElement.Add(fixationResult.RegistryFixation.ToXml());
            }

            // checksum_method follows both parts and is written only when there is a file system
            // part, as in AttachToXml.
            if (fixationResult.FileSystemFixation != null)
            {
                xElement.Add(new XElement("checksum_method", fixationResult.FileSystemFixation.FixationParameters.FixationHashType));
            }

            return xElement;
        }



        public static XElement ToXml(this FileSystemFixation fileSystemFixation)
        {
            // Both times are converted to UTC. Formatted with the invariant culture, they read
            // month first, with seconds but no offset or fraction.
            var startTime = DateTime.SpecifyKind(fileSystemFixation.StartTime.UtcDateTime, DateTimeKind.Utc);
            var finishTime = DateTime.SpecifyKind(fileSystemFixation.FinishTime.UtcDateTime, DateTimeKind.Utc);

            var stringBuilder = new StringBuilder();
            using (var w = XmlWriter.Create(stringBuilder,
                new XmlWriterSettings {Encoding = Encoding.Unicode})) {
                w.WriteStartDocument();
                w.WriteStartElement("fs_fixation_results");
                w.WriteAttributeString("fixation_start", startTime.ToString(CultureInfo.InvariantCulture));
                w.WriteAttributeString("fixation_stop", finishTime.ToString(CultureInfo.InvariantCulture));

                /**
                 * FIXATION JOB
                 */
                w.WriteStartElement("fixation_job");
                // The job block repeats the run's parameters in the same include, exclude and
                // options shape as fs_fixation, so each result carries the job that produced it.
                w.WriteStartElement("include");
                foreach (var includeDirectory in fileSystemFixation.FixationParameters.IncludeDirectories)
                {
                    w.WriteStartElement("dir");
                    w.WriteAttributeString("path", includeDirectory);
                    w.WriteEndElement();
                }

                w.WriteEndElement();
                w.WriteStartElement("exclude");
                foreach (var excludeDirectory in fileSystemFixation.FixationParameters.ExcludeDirectories)
                {
                    w.WriteStartElement("dir");
                    w.WriteAttributeString("path", excludeDirectory);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteStartElement("options");
                w.WriteStartElement("search_patterns");
                foreach (var pattern in fileSystemFixation.FixationParameters.FileSearchPatterns)
                {
                    w.WriteStartElement("pattern");
                    w.WriteAttributeString("wildcard", pattern);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteStartElement("scan");
                w.WriteAttributeString("type", fileSystemFixation.FixationParameters.FileSearchOption.ToString());
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();

                /**
                 * FIXATION ENTRIES
                 */
                w.WriteStartElement("files");
                // count is the number of entries before any are skipped below, so it can exceed
                // the number of file elements written.
                w.WriteAttributeString("count", fileSystemFixation.FileFixationEntries.Count.ToString(CultureInfo.InvariantCulture));
                foreach (var fileSystemEntry in fileSystemFixation.FileFixationEntries)
                {
                    try {
                        // VerifyXmlChars throws for a character XML forbids, such as U+0001. Such
                        // a path is logged and left out rather than letting the writer throw
                        // midway. Only the path is checked here.
                        XmlConvert.VerifyXmlChars(fileSystemEntry.Path);
                    }
                    catch (Exception exception) {
                        Logger.Error(exception, "Path \"" + fileSystemEntry.Path + "\" contains incorrect chars for XML. Skipping.");
                        continue;
                    }
                    w.WriteStartElement("file");
                    w.WriteAttributeString("path", fileSystemEntry.Path);
                    w.WriteAttributeString("hash", fileSystemEntry.Hash);
                    w.WriteEndElement();
                }

                w.WriteEndElement();


                /**
                 * END DOCUMENT
                 */
                w.WriteEndDocument();
                w.Flush();
            }

            // The written text is parsed again so the caller receives an XElement tree instead of
            // the writer's string.
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(stringBuilder.ToString());
            return xmlDocument.ToXElement();
        }
        
        
        
        public static XElement ToXml(this RegistryFixation registryFixation)
        {
            var startTime = DateTime.SpecifyKind(registryFixation.StartTime.UtcDateTime, DateTimeKind.Utc);
            var finishTime = DateTime.SpecifyKind(registryFixation.FinishTime.UtcDateTime, DateTimeKind.Utc);

            var stringBuilder = new StringBuilder();
            using (var w = XmlWriter.Create(stringBuilder)) {

                w.WriteStartDocument();
                w.WriteStartElement("reg_fixation_results");
                w.WriteAttributeString("fixation_start", startTime.ToString(CultureInfo.InvariantCulture));
                w.WriteAttributeString("fixation_stop", finishTime.ToString(CultureInfo.InvariantCulture));

                /**
                 * FIXATION JOB
                 */
                w.WriteStartElement("fixation_job");
                // Registry keys are written as reg elements, the same shape reg_fixation uses for
                // a job.
                w.WriteStartElement("include");
                foreach (var includeRegistryKey in registryFixation.FixationParameters.IncludeRegistryKeys)
                {
                    w.WriteStartElement("reg");
                    w.WriteAttributeString("path", includeRegistryKey);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteStartElement("exclude");
                foreach (var excludeRegistryKey in registryFixation.FixationParameters.ExcludeRegistryKeys)
                {
                    w.WriteStartElement("reg");
                    w.WriteAttributeString("path", excludeRegistryKey);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteStartElement("options");
                w.WriteStartElement("scan");
                w.WriteAttributeString("type", registryFixation.FixationParameters.RegistrySearchOption.ToString());
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();

                /**
                 * FIXATION ENTRIES
                 */
                w.WriteStartElement("entries");
                // LongCount enumerates RegistryEntries once more before the loop below enumerates
                // it again. Like the files count, it includes any entries skipped below.
                w.WriteAttributeString("count", registryFixation.RegistryEntries.LongCount().ToString(CultureInfo.InvariantCulture));
                foreach (var registryEntry in registryFixation.RegistryEntries) {
                    try {
                        // As with file paths, a key, name or value that XML cannot represent would
                        // make the writer throw and lose the whole result, so the entry is skipped.
                        XmlConvert.VerifyXmlChars(registryEntry.Key);
                        XmlConvert.VerifyXmlChars(registryEntry.ValueName);
                        // A null value is neither checked nor written, so that entry gets no text
                        // content.
                        if (registryEntry.Value != null) {
                            XmlConvert.VerifyXmlChars(registryEntry.Value);
                        }
                    }
                    catch (Exception exception) {
                        Logger.Error(exception, "Registry entry \"" + registryEntry.Key + "\\" + registryEntry.ValueName + "\" contains incorrect chars for XML. Skipping.");
                        continue;
                    }
                    w.WriteStartElement("entry");
                    w.WriteAttributeString("key", registryEntry.Key);
                    w.WriteAttributeString("name", registryEntry.ValueName);
                    // kind holds the ValueKind member's name.
                    w.WriteAttributeString("kind", registryEntry.ValueKind.ToString());
                    if (registryEntry.Value != null) {
                        w.WriteValue(registryEntry.Value); // Handles escape sequences automatically
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();


                /**
                 * END DOCUMENT
                 */
                w.WriteEndDocument();
                w.Flush();
            }

            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(stringBuilder.ToString());
            return xmlDocument.ToXElement();
        }



        /// <summary>
        /// MoveToContent steps past the XML declaration to the root element. XDocument.Load builds
        /// the tree from there, and its Root is returned.
        /// </summary>
        private static XElement ToXElement(this XmlDocument xmlDocument)
        {
            using (var nodeReader = new XmlNodeReader(xmlDocument))
            {
                nodeReader.MoveToContent();
                return XDocument.Load(nodeReader).Root;
            }
        }
    }
}
