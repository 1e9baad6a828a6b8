// The clean-up job on a temporary folder: a custom folder's size, scan totals and large-file lists,
// then removal for good, move, an item that can't be removed, and a stopped removal.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DD.classes;
using DD.classes.Cleanup;
using DD.ViewModels;
using DDCore;
using DiskDrill;
using Xunit;

namespace DD.Tests
{
    public class CleanupTests : IDisposable
    {
        /// <summary>
        /// Sum of the six real files, 350 MiB + 34 bytes = 367001634; the links add nothing to it.
        /// </summary>
        const long MiB = 1 << 20, Total = 10 + 100 * MiB + 100 * MiB - 1 + 20 + 150 * MiB + 5;
        /// <summary>
        /// The second folder is reached only through a link from inside the first, so a scan or
        /// removal that follows links would show up there.
        /// </summary>
        readonly TempDir dir = new TempDir(), outside = new TempDir();

        public CleanupTests()
        {
            Support.MakeFile(dir.Path, "a.txt", 10);
            Support.MakeFile(dir.Path, "big.mp4", 100 * MiB);
            // One byte under 100 MiB, so this file must stay out of the large-file lists.
            Support.MakeFile(dir.Path, "almost.dat", 100 * MiB - 1);
            Support.MakeFile(dir["sub"], "b.jpg", 20);
            Support.MakeFile(dir["sub"], "huge.zip", 150 * MiB);
            Support.MakeFile(dir["sub/deeper"], "c.bin", 5);
            // If this link were followed, sub's 150 MiB + 25 bytes would be counted twice.
            Directory.CreateSymbolicLink(dir["link"], dir["sub"]);
            Support.MakeFile(outside.Path, "keep.txt", 1);
            // keep.txt sits behind this link: it must be neither counted nor deleted.
            Directory.CreateSymbolicLink(dir["sub/outside"], outside.Path);
        }

        public void Dispose()
        {
            dir.Dispose();
            outside.Dispose();
        }

        [Fact]
        public void Scan_CountsSizesAndFilesOfEveryFolder_AndListsLargeFilesByCategory()
        {
            var scanner = Support.Scan(dir.Path, out var error);

            Assert.Null(error);
            var root = scanner.rootFolder;
            // Links are not followed, so nothing is counted twice.
            Assert.Equal((ulong)Total, root.size);
            // Six real files; keep.txt behind the link is not among them.
            Assert.Equal(6, root.allCount);
            var sub = scanner.FoldersDictionary[dir["sub"]];
            Assert.Equal((ulong)(20 + 150 * MiB + 5), sub.size);
            // b.jpg, huge.zip and deeper/c.bin: a folder's count includes its subfolders.
            Assert.Equal(3, sub.allCount);
            Assert.Equal(1, scanner.FoldersDictionary[dir["sub/deeper"]].allCount);
            Assert.Equal(6, scanner.FilesDictionary.Count);

            // 100 MiB and more is large, largest first, each file also under its own kind.
            Assert.Equal(new[] { "huge.zip", "big.mp4" }, scanner.largeObjectsAll.children.Select(f => f.Name));
            // 150 MiB + 100 MiB; almost.dat adds nothing.
            Assert.Equal((ulong)(250 * MiB), scanner.largeObjectsAll.size);
            Assert.Equal("big.mp4", Assert.Single(scanner.largeObjectsVideo.children).Name);
            Assert.Equal("huge.zip", Assert.Single(scanner.largeObjectsArchives.children).Name);
            Assert.Empty(scanner.largeObjectsPictures.children);
            Assert.Empty(scanner.largeObjectsOther.children);
        }

        [Fact]
        public void ACustomFolderSize_CountsHiddenFilesOnceAndNotLinks_AndACancelOfTheFolderOrTheRunKeepsTheOldSize()
        {
            Support.MakeFile(dir["sub"], ".hidden", 7);
            // A file link to big.mp4, which must add nothing, so only the 7 hidden bytes are
            // added.
            Directory.CreateSymbolicLink(dir["sub/link.bin"], dir["big.mp4"]);
            var folder = new CustomFolder { FullPath = dir.Path };

            FileOperation.CalculateFolderSize(folder);

            Assert.Equal((ulong)(Total + 7), folder.Size);
            // With the folder's own token cancelled, the size is not recomputed: the 1-byte
            // more.bin is not counted.
            folder.CancelToken = new System.Threading.CancellationTokenSource();
            folder.CancelToken.Cancel();
            Support.MakeFile(dir.Path, "more.bin", 1);
            FileOperation.CalculateFolderSize(folder);
            Assert.Equal((ulong)(Total + 7), folder.Size);
            // The folder's token is cleared, but a cancelled run token also keeps the old size.
            folder.CancelToken = null;
            var run = new System.Threading.CancellationTokenSource();
            run.Cancel();
            FileOperation.CalculateFolderSize(folder, run);
            Assert.Equal((ulong)(Total + 7), folder.Size);
        }

        [Fact]
        public void Scan_OfAMissingFolder_CompletesWithAnErrorAndNoTree()
        {
            var scanner = Support.Scan(dir["gone"], out var error);

            Assert.False(string.IsNullOrEmpty(error));
            Assert.Null(scanner.rootFolder);
        }

        /// <summary>Removes the caddy as the process screen does: items reported removed leave the tree.</summary>
        static (bool success, List<(string path, bool ok, uint hr)> posts) Remove(CleanupScanner scanner, RemoveParams p, params string[] paths)
        {
            foreach (var path in paths)
                scanner.Caddy.Add(scanner.FilesDictionary.TryGetValue(path, out var f) ? f : scanner.FoldersDictionary[path]);
            var posts = new List<(string, bool, uint)>();
            bool? success = null;
            // The remover is handed the completion callback and the per-item callback; the other
            // callbacks are null.
            new CleanupRemover(null, (e, ok, files) => success = ok, null, (path, ok, hr) =>
            {
                posts.Add((path, ok, hr));
                // Items reported failed stay unmarked, so they stay in the tree and its totals.
                scanner.Caddy.First(i => i.fileName == path).Removed = ok;
            }, scanner).StartRemoving(p);
            // Must follow the marking, or the totals still hold the removed items.
            scanner.SetNeedRecalcSize();
            // Throws if the completion callback did not run before StartRemoving returned.
            return (success.Value, posts);
        }

        [Fact]
        public void RemovePermanently_DeletesFilesAndFolders_AndTotalsFollow()
        {
            var scanner = Support.Scan(dir.Path, out _);

            var (success, posts) = Remove(scanner, new RemoveParams { RemoveType = RmType.rmPermanently }, dir["sub"], dir["big.mp4"]);

            Assert.True(success);
            Assert.All(posts, p => Assert.True(p.ok));
            Assert.False(Directory.Exists(dir["sub"]));
            Assert.False(File.Exists(dir["big.mp4"]));
            Assert.True(File.Exists(dir["a.txt"]));
            // A link inside goes, what it points to stays.
            Assert.True(File.Exists(outside["keep.txt"]));
            var root = scanner.rootFolder;
            // a.txt and almost.dat are left, 10 + 100 MiB - 1 bytes.
            Assert.Equal((ulong)(10 + 100 * MiB - 1), root.size);
            Assert.Equal(2, root.allCount);
            // Both large files are gone, and almost.dat is under the limit.
            Assert.Empty(scanner.largeObjectsAll.children);
            Assert.False(scanner.FilesDictionary.ContainsKey(dir["sub/huge.zip"]));
            Assert.False(scanner.FoldersDictionary.ContainsKey(dir["sub/deeper"]));
        }

        [Fact]
        public void RemoveToFolder_MovesItems_AndATakenNameGetsANumber()
        {
            var scanner = Support.Scan(dir.Path, out _);
            using var target = new TempDir();
            // This 1-byte file takes the name, so the moved 10-byte a.txt must get a numbered
            // name.
            Support.MakeFile(target.Path, "a.txt", 1);

            var (success, _) = Remove(scanner, new RemoveParams { RemoveType = RmType.rmToFolder, MovePath = target.Path }, dir["a.txt"], dir["sub"]);

            Assert.True(success);
            Assert.False(File.Exists(dir["a.txt"]));
            Assert.Equal(10, new FileInfo(target["a (2).txt"]).Length);
            Assert.Equal(1, new FileInfo(target["a.txt"]).Length);
            // A folder moves with its whole subtree.
            Assert.True(File.Exists(target["sub/deeper/c.bin"]));
            Assert.False(Directory.Exists(dir["sub"]));
        }

        [Fact]
        public void AnItemThatCannotBeRemoved_IsReportedFailedAsUnreachable_AndTheRestIsRemoved()
        {
            var scanner = Support.Scan(dir.Path, out _);
            // The file goes after the scan, so the tree holds an item whose source can no longer
            // be reached.
            File.Delete(dir["sub/b.jpg"]);

            var (success, posts) = Remove(scanner, new RemoveParams { RemoveType = RmType.rmPermanently }, dir["sub/b.jpg"], dir["a.txt"]);

            // One failed item makes the whole run report failure, though a.txt is removed.
            Assert.False(success);
            var failed = posts.Single(p => p.path == dir["sub/b.jpg"]);
            Assert.False(failed.ok);
            Assert.Equal((uint)CopyEngineResult.COPYENGINE_E_CANT_REACH_SOURCE, failed.hr);
            Assert.True(posts.Single(p => p.path == dir["a.txt"]).ok);
            Assert.False(File.Exists(dir["a.txt"]));
            // The failed item stays in the tree and its totals.
            Assert.Equal(3, scanner.FoldersDictionary[dir["sub"]].allCount);
        }

        [Fact]
        public void StoppingTheRemoval_LeavesTheRemainingItems()
        {
            var scanner = Support.Scan(dir.Path, out _);
            // Order matters: a.txt is removed first.
            scanner.Caddy.Add(scanner.FilesDictionary[dir["a.txt"]]);
            scanner.Caddy.Add(scanner.FilesDictionary[dir["big.mp4"]]);
            bool? success = null;
            int calls = 0;

            // The first check returns true (1 < 2) and the second false (2 < 2), so the run stops
            // after one item.
            new CleanupRemover(r => ++calls < 2, (e, ok, f) => success = ok, null, null, scanner)
                .StartRemoving(new RemoveParams { RemoveType = RmType.rmPermanently });

            Assert.False(success);
            Assert.False(File.Exists(dir["a.txt"]));
            Assert.True(File.Exists(dir["big.mp4"]));
        }
    }
}
