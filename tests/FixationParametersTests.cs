/*
 * Checks that ToFixationParameters reads a job element into FixationParameters and that
 * AttachToXml writes one that reads back unchanged. Malformed jobs are expected to throw:
 * ArgumentException when both parts are missing or a value can't be parsed, and
 * ArgumentNullException when a required attribute is missing. A job with no checksum_method falls
 * back to Level3.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Xunit;

namespace Check.R.Crawlers.Fix.Tests
{
    public class FixationParametersTests
    {
        /// <summary>
        /// The registry scan type is lower case and the checksum method is "sha256", so both are
        /// parsed without regard to case.
        /// </summary>
        private const string Job = @"<job>
  <fs_fixation>
    <include><dir path=""/data/a"" /><dir path=""/data/b"" /></include>
    <exclude><dir path=""/data/a/tmp"" /></exclude>
    <options><search_patterns><pattern wildcard=""*.dll"" /></search_patterns><scan type=""AllDirectories"" /></options>
  </fs_fixation>
  <reg_fixation>
    <include><reg path=""HKLM\Software"" /></include>
    <exclude><reg path=""HKLM\Software\Classes"" /></exclude>
    <options><scan type=""alldirectories"" /></options>
  </reg_fixation>
  <checksum_method>sha256</checksum_method>
  <enable_detailed_logging>true</enable_detailed_logging>
</job>";

        [Fact]
        public void ReadsAJobFromXml()
        {
            var parameters = XElement.Parse(Job).ToFixationParameters();

            // Having both fs_fixation and reg_fixation sets both flags.
            Assert.Equal(FixationType.FileSystem | FixationType.Registry, parameters.FixationType);
            Assert.True(parameters.EnableDetailedLogging);
            // The include folders keep their document order.
            Assert.Equal(new[] { "/data/a", "/data/b" }, parameters.FileSystem.IncludeDirectories);
            Assert.Equal(new[] { "/data/a/tmp" }, parameters.FileSystem.ExcludeDirectories);
            Assert.Equal(new[] { "*.dll" }, parameters.FileSystem.FileSearchPatterns);
            Assert.Equal(SearchOption.AllDirectories, parameters.FileSystem.FileSearchOption);
            // checksum_method sits outside fs_fixation but sets the file-system part's hash type.
            Assert.Equal(FixationHashType.Sha256, parameters.FileSystem.FixationHashType);
            Assert.Equal(new[] { "HKLM\\Software" }, parameters.Registry.IncludeRegistryKeys);
            Assert.Equal(new[] { "HKLM\\Software\\Classes" }, parameters.Registry.ExcludeRegistryKeys);
            // "alldirectories" parses to AllDirectories despite its case.
            Assert.Equal(SearchOption.AllDirectories, parameters.Registry.RegistrySearchOption);
        }

        [Fact]
        public void WritesAJobThatReadsBackTheSame()
        {
            var parameters = XElement.Parse(Job).ToFixationParameters();

            // Writes the parameters into a fresh empty job element and parses that again. Each
            // field must survive the round trip.
            var again = parameters.AttachToXml(new XElement("job")).ToFixationParameters();

            Assert.Equal(parameters.FixationType, again.FixationType);
            Assert.True(again.EnableDetailedLogging);
            Assert.Equal(parameters.FileSystem.IncludeDirectories, again.FileSystem.IncludeDirectories);
            Assert.Equal(parameters.FileSystem.ExcludeDirectories, again.FileSystem.ExcludeDirectories);
            Assert.Equal(parameters.FileSystem.FileSearchPatterns, again.FileSystem.FileSearchPatterns);
            Assert.Equal(parameters.FileSystem.FileSearchOption, again.FileSystem.FileSearchOption);
            Assert.Equal(parameters.FileSystem.FixationHashType, again.FileSystem.FixationHashType);
            Assert.Equal(parameters.Registry.IncludeRegistryKeys, again.Registry.IncludeRegistryKeys);
            Assert.Equal(parameters.Registry.ExcludeRegistryKeys, again.Registry.ExcludeRegistryKeys);
            Assert.Equal(parameters.Registry.RegistrySearchOption, again.Registry.RegistrySearchOption);
        }

        [Fact]
        public void RefusesAJobWithoutEitherPart()
        {
            // A job with neither fs_fixation nor reg_fixation is refused, even though it has a
            // checksum method.
            Assert.Throws<ArgumentException>(() => XElement.Parse("<job><checksum_method>md5</checksum_method></job>").ToFixationParameters());
        }

        [Fact]
        public void RefusesElementsWithoutTheirAttribute()
        {
            // Each element lacks the attribute it needs (path, wildcard or type), and each alone
            // is expected to make parsing throw ArgumentNullException.
            var elements = new[]
            {
                "<fs_fixation><include><dir /></include></fs_fixation>",
                "<fs_fixation><exclude><dir /></exclude></fs_fixation>",
                "<fs_fixation><options><search_patterns><pattern /></search_patterns></options></fs_fixation>",
                "<reg_fixation><include><reg /></include></reg_fixation>",
                "<reg_fixation><options><scan /></options></reg_fixation>"
            };

            foreach (var element in elements)
                Assert.Throws<ArgumentNullException>(() => XElement.Parse("<job>" + element + "</job>").ToFixationParameters());
        }

        [Fact]
        public void RefusesUnparsableScanTypeAndChecksumMethod()
        {
            // An unknown scan type is refused in either part, as is an unknown checksum method.
            Assert.Throws<ArgumentException>(() => XElement.Parse("<job><fs_fixation><options><scan type=\"Deep\" /></options></fs_fixation></job>").ToFixationParameters());
            Assert.Throws<ArgumentException>(() => XElement.Parse("<job><reg_fixation><options><scan type=\"Deep\" /></options></reg_fixation></job>").ToFixationParameters());
            Assert.Throws<ArgumentException>(() => XElement.Parse("<job><fs_fixation /><checksum_method>crc32</checksum_method></job>").ToFixationParameters());
        }

        [Fact]
        public void FallsBackToLevel3WithoutChecksumMethod()
        {
            // An empty fs_fixation alone is enough for a valid file-system job.
            var parameters = XElement.Parse("<job><fs_fixation /></job>").ToFixationParameters();

            Assert.Equal(FixationType.FileSystem, parameters.FixationType);
            // Without checksum_method the hash type becomes Level3, which has no hasher.
            Assert.Equal(FixationHashType.Level3, parameters.FileSystem.FixationHashType);
            // With no reg_fixation element, the registry part stays null.
            Assert.Null(parameters.Registry);
        }
    }
}
