/*
 * Converts fixation jobs between XML and FixationParameters in both directions, using one shared
 * set of element and attribute names so the readers accept what the writers produce.
 * ToFixationParameters reads the root, derives the job type from which part elements exist, and
 * hands each part to its own reader. AttachToXml and the two ToXml methods write the same shape
 * back. Malformed input fails at once with an exception instead of being skipped.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Check.R.Crawlers.Fix
{
    public static class FixationParametersExtensions
    {
        // ReSharper disable InconsistentNaming
        private static readonly XName FsFixationName = "fs_fixation";
        private static readonly XName RegFixationName = "reg_fixation";
        private static readonly XName IncludeName = "include";
        private static readonly XName ExcludeName = "exclude";
        private static readonly XName DirName = "dir";
        private static readonly XName RegName = "reg";
        private static readonly XName PathName = "path";
        private static readonly XName OptionsName = "options";
        private static readonly XName ScanName = "scan";
        private static readonly XName TypeName = "type";
        private static readonly XName SearchPatternsName = "search_patterns";
        private static readonly XName PatternName = "pattern";
        private static readonly XName WildcardName = "wildcard";
        private static readonly XName ChecksumMethodName = "checksum_method";
        private static readonly XName EnableDetailedLoggingName = "enable_detailed_logging";
        // ReSharper restore InconsistentNaming



        public static FixationParameters ToFixationParameters(this XElement sourceXml)
        {
            if (sourceXml == null)
            {
                throw new ArgumentNullException(nameof(sourceXml));
            }

            // Element returns the first child with that name or null, so a second fs_fixation or
            // reg_fixation is ignored and a missing one leaves that part off.
            var fsXml = sourceXml.Element(FsFixationName);
            var regXml = sourceXml.Element(RegFixationName);
            // A missing or unparsable enable_detailed_logging yields false. bool.TryParse ignores
            // case, so "True" and "true" both turn it on.
            var enableDetailedLogging = bool.TryParse(sourceXml.Element(EnableDetailedLoggingName)?.Value, out var b) && b;

            // The type is the OR of the parts present: both elements give FileSystem | Registry,
            // and only reg_fixation gives Registry.
            var parameters = new FixationParameters { FixationType = (fsXml != null ? FixationType.FileSystem : FixationType.None) | (regXml != null ? FixationType.Registry : FixationType.None), EnableDetailedLogging = enableDetailedLogging };
            if (parameters.FixationType == FixationType.None)
            {
                throw new ArgumentException("Fixation parameters must be type determined. Possible types: Registry or File or both.");
            }
            if (fsXml != null)
            {
                parameters.FileSystem = fsXml.ToFileSystemFixationParameters();
                // checksum_method is read from the root, beside fs_fixation rather than inside it,
                // and only when a file system part exists. Without it the hash type is Level3.
                if (sourceXml.Element(ChecksumMethodName) == null) {
                    parameters.FileSystem.FixationHashType = FixationHashType.Level3;
                }
                else {
                    // The parse ignores case, and Enum.TryParse also accepts a number string, even
                    // one that matches no defined member.
                    if (!Enum.TryParse(sourceXml.Element(ChecksumMethodName)?.Value, true, out FixationHashType t)) {
                        throw new ArgumentException($"Unable to parse \"{ChecksumMethodName}\".");
                    }
                    parameters.FileSystem.FixationHashType = t;
                }
            }
            if (regXml != null)
            {
                parameters.Registry = regXml.ToRegistryFixationParameters();
            }

            return parameters;
        }



        public static FileSystemFixationParameters ToFileSystemFixationParameters(this XElement sourceXml) 
        {
            if (sourceXml == null)
            {
                throw new ArgumentNullException(nameof(sourceXml));
            }

            // Starts from the defaults, empty lists and a top-directory-only scan, which stay in
            // place when the matching elements are absent.
            var fsParameters = new FileSystemFixationParameters();

            var includeXElement = sourceXml.Element(IncludeName);
            if (includeXElement != null) {
                // Every dir element is taken in document order, duplicates included. One without a
                // path attribute stops the whole parse.
                foreach (var x in includeXElement.Elements(DirName)) {
                    var pathAttribute = x.Attribute(PathName);
                    if (pathAttribute == null)
                    {
                        throw new ArgumentNullException($"Required attribute \"{PathName}\" in \"{DirName}\" element not found.");
                    }
                    fsParameters.IncludeDirectories.Add(pathAttribute.Value);
                }
            }

            var excludeXElement = sourceXml.Element(ExcludeName);
            if (excludeXElement != null) {
                foreach (var x in excludeXElement.Elements(DirName)) {
                    var pathAttribute = x.Attribute(PathName);
                    if (pathAttribute == null)
                    {
                        throw new ArgumentNullException($"Required attribute \"{PathName}\" in \"{DirName}\" element not found.");
                    }
                    fsParameters.ExcludeDirectories.Add(pathAttribute.Value);
                }
            }

            // options, scan and search_patterns are each optional, and an absent one keeps its
            // default.
            var optionsXElement = sourceXml.Element(OptionsName);
            if (optionsXElement != null)
            {
                var scanXElement = optionsXElement.Element(ScanName);
                if (scanXElement != null)
                {
                    var typeAttribute = scanXElement.Attribute(TypeName);
                    if (typeAttribute == null)
                    {
                        throw new ArgumentNullException($"Required attribute \"{TypeName}\" in \"{ScanName}\" element not found.");
                    }

                    // type must name a SearchOption member in any case, such as "alldirectories".
                    // Any other text throws.
                    if (!Enum.TryParse(typeAttribute.Value, true, out SearchOption t)) {
                        throw new ArgumentException($"Unable to parse \"{TypeName}\" in \"{ScanName}\".");
                    }
                    fsParameters.FileSearchOption = t;
                }

                var patternsXElement = optionsXElement.Element(SearchPatternsName);
                if (patternsXElement != null) {
                    // Patterns keep document order. A pattern element without a wildcard attribute
                    // throws.
                    foreach (var x in patternsXElement.Elements(PatternName)) {
                        var wildcardAttribute = x.Attribute(WildcardName);
                        if (wildcardAttribute == null) {
                            throw new ArgumentNullException($"Required attribute \"{WildcardName}\" in \"{PatternName}\" element not found.");
                        }
                        fsParameters.FileSearchPatterns.Add(wildcardAttribute.Value);
                    }
                }
            }

            return fsParameters;
        }



        public static RegistryFixationParameters ToRegistryFixationParameters(this XElement sourceXml)
        {
            if (sourceXml == null)
            {
                throw new ArgumentNullException(nameof(sourceXml));
            }

            // Registry keys use reg elements under the same include and exclude names, so any dir
            // elements found here are ignored.
            var regParameters = new RegistryFixationParameters();

            var includeXElement = sourceXml.Element(IncludeName);
            if (includeXElement != null)
            {
                foreach (var x in includeXElement.Elements(RegName))
                {
                    var pathAttribute = x.Attribute(PathName);
                    if (pathAttribute == null)
                    {
                        throw new ArgumentNullException($"Required attribute \"{PathName}\" in \"{RegName}\" element not found.");
                    }
                    regParameters.IncludeRegistryKeys.Add(pathAttribute.Value);
                }
            }

            var excludeXElement = sourceXml.Element(ExcludeName);
            if (excludeXElement != null)
            {
                foreach (var x in excludeXElement.Elements(RegName))
                {
                    var pathAttribute = x.Attribute(PathName);
                    if (pathAttribute == null)
                    {
                        throw new ArgumentNullException($"Required attribute \"{PathName}\" in \"{RegName}\" element not found.");
                    }
                    regParameters.ExcludeRegistryKeys.Add(pathAttribute.Value);
                }
            }

            // The null-conditional chain lets options be absent. In that case the scan option
            // keeps the value RegistryFixationParameters starts with.
            var scanXElement = sourceXml.Element(OptionsName)?.Element(ScanName);
            if (scanXElement != null)
            {
                var typeAttribute = scanXElement.Attribute(TypeName);
                if (typeAttribute == null)
                {
                    throw new ArgumentNullException($"Required attribute \"{TypeName}\" in \"{ScanName}\" element not found.");
                }

                if (!Enum.TryParse(typeAttribute.Value, true, out SearchOption t)) {
                    throw new ArgumentException($"Unable to parse \"{TypeName}\" in \"{ScanName}\".");
                }
                regParameters.RegistrySearchOption = t;
            }

            return regParameters;
        }



        /// <summary>
        /// Appends the job to rootXml in the order fs_fixation, reg_fixation, checksum_method,
        /// enable_detailed_logging, mirroring what ToFixationParameters reads. checksum_method is
        /// written only when a file system part exists.
        /// </summary>
        public static XElement AttachToXml(this FixationParameters fixationParameters, XElement rootXml) {
            if (fixationParameters == null)
            {
                throw new ArgumentNullException(nameof(fixationParameters));
            }
            if (rootXml == null)
            {
                throw new ArgumentNullException(nameof(rootXml));
            }

            if (fixationParameters.FileSystem != null)
            {
                rootXml.Add(fixationParameters.FileSystem.ToXml());
            }
            if (fixationParameters.Registry != null)
            {
                rootXml.Add(fixationParameters.Registry.ToXml());
            }

            if (fixationParameters.FileSystem != null) {
                // The enum is written as its member name, such as Level3, which
                // ToFixationParameters parses back.
                rootXml.Add(new XElement(ChecksumMethodName, fixationParameters.FileSystem.FixationHashType));
            }
            // The bool is written as "true" or "false", which bool.TryParse reads back.
            rootXml.Add(new XElement(EnableDetailedLoggingName, fixationParameters.EnableDetailedLogging));

            return rootXml;
        }



        public static XElement ToXml(this FileSystemFixationParameters fileSystemFixationParameters)
        {
            if (fileSystemFixationParameters == null)
            {
                throw new ArgumentNullException(nameof(fileSystemFixationParameters));
            }

            // Empty lists still produce empty include, exclude and search_patterns elements, and
            // the reader treats these as empty.
            var includeXml = new XElement(IncludeName, fileSystemFixationParameters.IncludeDirectories.Select(x => new XElement(DirName, new XAttribute(PathName, x))));
            var excludeXml = new XElement(ExcludeName, fileSystemFixationParameters.ExcludeDirectories.Select(x => new XElement(DirName, new XAttribute(PathName, x))));
            var searchPatternsXml = new XElement(SearchPatternsName, fileSystemFixationParameters.FileSearchPatterns.Select(x => new XElement(PatternName, new XAttribute(WildcardName, x))));
            // The SearchOption is written by name, such as AllDirectories, which matches the
            // case-insensitive parse in the reader.
            var scanXml = new XElement(ScanName, new XAttribute(TypeName, fileSystemFixationParameters.FileSearchOption));

            // checksum_method is not written here. It belongs beside fs_fixation, so AttachToXml
            // adds it.
            return new XElement(FsFixationName,
                includeXml,
                excludeXml,
                new XElement(OptionsName,
                    searchPatternsXml,
                    scanXml)
            );
        }



        public static XElement ToXml(this RegistryFixationParameters registryFixationParameters)
        {
            if (registryFixationParameters == null)
            {
                throw new ArgumentNullException(nameof(registryFixationParameters));
            }

            // Keys are written as reg elements under include and exclude, the shape
            // ToRegistryFixationParameters reads.
            var includeXml = new XElement(IncludeName, registryFixationParameters.IncludeRegistryKeys.Select(x => new XElement(RegName, new XAttribute(PathName, x))));
            var excludeXml = new XElement(ExcludeName, registryFixationParameters.ExcludeRegistryKeys.Select(x => new XElement(RegName, new XAttribute(PathName, x))));
            var scanXml = new XElement(ScanName, new XAttribute(TypeName, registryFixationParameters.RegistrySearchOption));

            // Unlike the file system form, options holds only scan here.
            return new XElement(RegFixationName,
                includeXml,
                excludeXml,
                new XElement(OptionsName,
                    scanXml)
            );
        }
    }
}
