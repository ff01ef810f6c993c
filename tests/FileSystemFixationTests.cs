/*
 * Checks the file-system fixation path end to end on a TempTree. The tests cover which files are
 * hashed, the digest each checksum method gives, refusal of Level3 and of jobs without a
 * file-system part, the collector's event order and cancellation, HasherFactory name lookup,
 * folding and excluding of paths by whole segment, and the Sysnative path rewriting round trip.
 */
using Check.R.Crawlers.Fix.Hashing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Check.R.Crawlers.Fix.Tests
{
    public class FileSystemFixationTests
    {
        /// <summary>
        /// TempTree writes "abc" into a.txt, so this is the expected MD5 text for that file.
        /// </summary>
        private const string Md5OfAbc = "900150983CD24FB0D6963F7D28E17F72";

        /// <summary>
        /// Keys the entries by path so that tests can look up one file's hash; this would throw if
        /// a path came back twice.
        /// </summary>
        private static Dictionary<string, string> Fixate(FixationParameters parameters)
        {
            return new FileSystemFixationExecutor().Fixate(parameters, CancellationToken.None)
                .FileSystemFixation.FileFixationEntries.ToDictionary(e => e.Path, e => e.Hash);
        }

        [Fact]
        public void HashesTheMatchingFilesOutsideTheExcludedFolder()
        {
            using (var tree = new TempTree())
            {
                var all = Fixate(tree.Job(FixationHashType.Md5, SearchOption.AllDirectories));

                // skip.log fails the "*.txt" pattern and excluded/c.txt lies under the excluded
                // folder, so two files remain. The keys are sorted because dictionary order isn't
                // part of the expectation.
                Assert.Equal(new[] { Path.Combine(tree.Root, "a.txt"), Path.Combine(tree.Root, "sub", "b.txt") }, all.Keys.OrderBy(p => p));
                Assert.Equal(Md5OfAbc, all[Path.Combine(tree.Root, "a.txt")]);
                // Expected digest of sub/b.txt, which holds the single letter "b".
                Assert.Equal("92EB5FFEE6AE2FEC3AD71C777531578F", all[Path.Combine(tree.Root, "sub", "b.txt")]);

                var top = Fixate(tree.Job(FixationHashType.Md5, SearchOption.TopDirectoryOnly));

                // With TopDirectoryOnly, sub/b.txt is no longer reached.
                Assert.Equal(new[] { Path.Combine(tree.Root, "a.txt") }, top.Keys);
            }
        }

        [Fact]
        public void HashesWithEachManagedMethod()
        {
            // Digests of the text "abc" for each method that is not GOST, in upper-case hex
            // without separators.
            var expected = new Dictionary<FixationHashType, string>
            {
                [FixationHashType.Sha1] = "A9993E364706816ABA3E25717850C26C9CD0D89D",
                [FixationHashType.Sha256] = "BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD",
                [FixationHashType.Sha512] = "DDAF35A193617ABACC417349AE20413112E6FA4E89A97EA20A9EEEE64B55D39A2192992A274FC1A836BA3C23A3FEEBBD454D4423643CE80E2A9AC94FA54CA49F"
            };
            using (var tree = new TempTree())
            {
                foreach (var pair in expected)
                    Assert.Equal(pair.Value, Fixate(tree.Job(pair.Key, SearchOption.TopDirectoryOnly))[Path.Combine(tree.Root, "a.txt")]);
            }
        }

        [Fact]
        public void HashesWithGost()
        {
            using (var tree = new TempTree())
            {
                var top = Fixate(tree.Job(FixationHashType.Gost, SearchOption.TopDirectoryOnly));

                Assert.Equal("B285056DBF18D7392D7677369524DD14747459ED8143997E163B2986F92FD42C", top[Path.Combine(tree.Root, "a.txt")]);
            }
        }

        [Fact]
        public void RefusesAMethodWithoutHasher()
        {
            using (var tree = new TempTree())
            {
                // The message quotes a display text for Level3 rather than the member name.
                var e = Assert.Throws<NotSupportedException>(() => Fixate(tree.Job(FixationHashType.Level3, SearchOption.TopDirectoryOnly)));

                Assert.Equal("Checksum method \"Level 3 (Cbichsm3dll)\" is not supported.", e.Message);
            }
        }

        [Fact]
        public void RefusesAJobWithoutFileSystemPart()
        {
            // A registry-only job is refused by the file-system executor.
            Assert.Throws<InvalidOperationException>(() => new FileSystemFixationExecutor().Fixate(new FixationParameters { FixationType = FixationType.Registry }, CancellationToken.None));
        }

        [Fact]
        public void ReportsStagesThenEachFile()
        {
            using (var tree = new TempTree())
            {
                // Uses the MD5 hasher, includes the root and excludes the excluded folder, as the
                // job in TempTree does.
                var collector = new FileSystemCollector(HasherFactory.Create("md5"), new List<string> { tree.Root }, new List<string> { tree.Excluded });
                var events = new List<FileSystemCollectEventArgs>();
                collector.FileSystemCollecting += (sender, e) => events.Add(e);

                collector.Collect(SearchOption.AllDirectories, CancellationToken.None, "*.txt");

                // The first three events are the stage changes, in this order.
                Assert.Equal("GetDirectories,GetFiles,GetHashes", string.Join(",", events.Take(3).Select(e => e.Stage)));
                // After the stages comes one event per file. Each carries a file name and a count
                // of 2, the number of matching files.
                Assert.Equal(2, events.Skip(3).Count(e => !e.HasStageChange && e.ObjectsCount == 2 && e.FileName != null));
                // Three stages plus two files is five events, so nothing else is raised.
                Assert.Equal(5, events.Count);

                var cancelled = new CancellationTokenSource();
                cancelled.Cancel();
                // An already cancelled token stops the collector. ThrowsAny also accepts types
                // derived from OperationCanceledException.
                Assert.ThrowsAny<OperationCanceledException>(() => collector.Collect(SearchOption.AllDirectories, cancelled.Token, "*.txt"));
            }
        }

        [Fact]
        public void CreatesHashersByNameInAnyCase()
        {
            var names = new Dictionary<string, FixationHashType>
            {
                ["md5"] = FixationHashType.Md5,
                ["SHA1"] = FixationHashType.Sha1,
                ["Sha256"] = FixationHashType.Sha256,
                ["sha512"] = FixationHashType.Sha512,
                ["GOST"] = FixationHashType.Gost
            };
            foreach (var pair in names)
                Assert.Equal(pair.Value, HasherFactory.Create(pair.Key).Type);

            // Empty and unknown names give null rather than an exception.
            Assert.Null(HasherFactory.Create(""));
            Assert.Null(HasherFactory.Create("crc32"));
        }

        [Fact]
        public void FoldsAndExcludesOnlyWholeSegments()
        {
            // "/d/a/b" folds into "/d/a", but "/d/ab/c" is kept because "ab" is not the segment
            // "a".
            Assert.Equal(new[] { "/d/a", "/d/ab/c" }, new[] { "/d/ab/c", "/d/a/b", "/d/a" }.GetUniquePaths().OrderBy(p => p));

            var kept = new List<string> { "/d/x", "/d/x/y", "/d/xy" }.ExcludeDirectoriesUsing(new List<string> { "/d/x" });

            // "/d/x" and "/d/x/y" are dropped; "/d/xy" only shares a text prefix with "/d/x", so
            // it is kept.
            Assert.Equal(new[] { "/d/xy" }, kept);
        }

        [Fact]
        public void RewritesSystemPathsToSysnativeAndBack()
        {
            var helper = new RedirectionHelper();
            var path = Environment.SystemDirectory + Path.DirectorySeparatorChar + "x.sys";

            var sysnative = helper.SysnativatePath(path);

            Assert.EndsWith("Sysnative" + Path.DirectorySeparatorChar + "x.sys", sysnative);
            // UnSysnativatePath undoes SysnativatePath, giving back the original system path.
            Assert.Equal(path, helper.UnSysnativatePath(sysnative));
        }
    }
}
