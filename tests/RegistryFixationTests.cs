/*
 * Checks registry fixation against a live TestKey under HKEY_CURRENT_USER. The tests cover which
 * values are read with and without subkeys, their kinds and text forms, the collector's stage
 * events and cancellation, and a job holding both the file-system and the registry part.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Check.R.Crawlers.Fix.Tests
{
    public class RegistryFixationTests
    {
        [Fact]
        public void ReadsTheValuesOfTheKeyAndItsSubkeysButNotTheExcludedOne()
        {
            using (var key = new TestKey())
            {
                var job = key.Job(SearchOption.AllDirectories);
                // The test expects a key that can't be opened not to fail the whole run; the other
                // entries still come back.
                job.Registry.IncludeRegistryKeys.Add(key.Path + "\\Missing");

                // Value names are distinct across the test key and its subkey, so keying by name
                // doesn't collide.
                var entries = new RegistryFixationExecutor().Fixate(job).RegistryFixation.RegistryEntries
                    .ToDictionary(e => e.ValueName, e => e);

                // Hidden, in the excluded Skip subkey, is missing. Ordinal sorting keeps the
                // expected order fixed.
                Assert.Equal(new[] { "Bin", "Inner", "Multi", "Num", "Str" }, entries.Keys.OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal(key.Path, entries["Str"].Key);
                // Registry key names ignore case, so case isn't part of the expectation.
                Assert.Equal(key.Path + "\\Sub", entries["Inner"].Key, StringComparer.OrdinalIgnoreCase);
                Assert.Equal(Tuple.Create(RegistryValueKind.String, "text"), Tuple.Create(entries["Str"].ValueKind, entries["Str"].Value));
                // A DWORD of 42 comes back as invariant decimal text.
                Assert.Equal(Tuple.Create(RegistryValueKind.DWord, "42"), Tuple.Create(entries["Num"].ValueKind, entries["Num"].Value));
                // The lines of a multi-string are joined by one newline.
                Assert.Equal(Tuple.Create(RegistryValueKind.MultiString, "a\nb"), Tuple.Create(entries["Multi"].ValueKind, entries["Multi"].Value));
                // The bytes 0x0A and 0xFF become "0AFF": upper-case hex with no separators.
                Assert.Equal(Tuple.Create(RegistryValueKind.Binary, "0AFF"), Tuple.Create(entries["Bin"].ValueKind, entries["Bin"].Value));

                var top = new RegistryFixationExecutor().Fixate(key.Job(SearchOption.TopDirectoryOnly)).RegistryFixation.RegistryEntries;

                // Without subkeys, Inner from Sub is no longer read.
                Assert.Equal(new[] { "Bin", "Multi", "Num", "Str" }, top.Select(e => e.ValueName).OrderBy(n => n, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void ReportsStagesAndStopsWhenCancelled()
        {
            using (var key = new TestKey())
            {
                var collector = new RegistryCollector(new List<string> { key.Path }, new List<string>());
                var stages = new List<RegistryCollectEventArgs.CollectingStage>();
                collector.RegistryCollecting += (sender, e) => stages.Add(e.Stage);

                collector.Collect(SearchOption.AllDirectories, CancellationToken.None);

                // Exactly two stage events are raised, in this order, with no event for each
                // value.
                Assert.Equal("GetKeys,GetKeyValues", string.Join(",", stages));

                var cancelled = new CancellationTokenSource();
                cancelled.Cancel();
                // Cancellation is checked even for a top-level-only run.
                Assert.ThrowsAny<OperationCanceledException>(() => collector.Collect(SearchOption.TopDirectoryOnly, cancelled.Token));
            }
        }

        [Fact]
        public void FixatesBothPartsAtOnce()
        {
            using (var tree = new TempTree())
            using (var key = new TestKey())
            {
                var job = tree.Job(FixationHashType.Md5, SearchOption.TopDirectoryOnly);
                // The registry flag is added to the file-system one, so both parts run.
                job.FixationType |= FixationType.Registry;
                job.Registry = key.Job(SearchOption.TopDirectoryOnly).Registry;

                var result = FileSystemAndRegistryFixationExecutor.New.Fixate(job);

                // With TopDirectoryOnly, only a.txt is hashed.
                Assert.Single(result.FileSystemFixation.FileFixationEntries);
                // Four values: Str, Num, Multi and Bin, without the subkeys.
                Assert.Equal(4, result.RegistryFixation.RegistryEntries.Count);

                var none = FileSystemAndRegistryFixationExecutor.New.Fixate(new FixationParameters { FixationType = FixationType.None });

                // A job of type None leaves both parts of the result null.
                Assert.Null(none.FileSystemFixation);
                Assert.Null(none.RegistryFixation);
                // Merging the same result a second time is expected to throw
                // InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => none.Merge(result).Merge(result));
            }
        }
    }
}
