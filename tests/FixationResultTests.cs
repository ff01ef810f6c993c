using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Check.R.Crawlers.Fix.Tests
{
    public class FixationResultTests
    {
        [Fact]
        public void WritesBothPartsAndLeavesOutEntriesThatXmlCantCarry()
        {
            var fileSystem = new FileSystemFixationParameters { FixationHashType = FixationHashType.Sha1, FileSearchOption = SearchOption.AllDirectories };
            fileSystem.IncludeDirectories.Add("/data");
            fileSystem.FileSearchPatterns.Add("*.dll");
            var registry = new RegistryFixationParameters();
            registry.IncludeRegistryKeys.Add("HKLM\\Software");
            var now = DateTimeOffset.Now;
            // The second entry of each part holds a control character that XML cannot carry.
            var result = FixationResult.New(new FileSystemFixation(fileSystem, new[]
            {
                new FileFixationEntry("/data/a.dll", "AB12"),
                new FileFixationEntry("/data/b\u0001.dll", "CD34")
            }, now, now)).Merge(FixationResult.New(new RegistryFixation(registry, new[]
            {
                new RegistryEntry("HKLM\\Software", "Version", RegistryValueKind.String, "1.0"),
                new RegistryEntry("HKLM\\Software", "Bad\u0001Name", RegistryValueKind.String, "x")
            }, now, now)));

            var xml = result.ToXml();

            var fs = xml.Element("fs_fixation_results");
            Assert.Equal("/data", fs.Element("fixation_job").Element("include").Element("dir").Attribute("path").Value);
            Assert.Equal("*.dll", fs.Element("fixation_job").Element("options").Element("search_patterns").Element("pattern").Attribute("wildcard").Value);
            Assert.Equal("AllDirectories", fs.Element("fixation_job").Element("options").Element("scan").Attribute("type").Value);
            // The count attribute holds 2, the number of entries collected, while only the one
            // writable file element is emitted.
            Assert.Equal("2", fs.Element("files").Attribute("count").Value);
            var file = fs.Element("files").Elements("file").Single();
            Assert.Equal("/data/a.dll", file.Attribute("path").Value);
            Assert.Equal("AB12", file.Attribute("hash").Value);

            var reg = xml.Element("reg_fixation_results");
            Assert.Equal("HKLM\\Software", reg.Element("fixation_job").Element("include").Element("reg").Attribute("path").Value);
            // The same rule applies to registry entries: the count is 2 and one element is
            // written.
            Assert.Equal("2", reg.Element("entries").Attribute("count").Value);
            var entry = reg.Element("entries").Elements("entry").Single();
            Assert.Equal(new[] { "HKLM\\Software", "Version", "String", "1.0" },
                new[] { entry.Attribute("key").Value, entry.Attribute("name").Value, entry.Attribute("kind").Value, entry.Value });

            // The method is written under its enum name.
            Assert.Equal("Sha1", xml.Element("checksum_method").Value);
        }
    }
}
