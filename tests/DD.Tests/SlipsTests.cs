// Issue 19 slips: the clean-up's folder-size walk stops when the whole size run is cancelled.
using System.Threading;
using DD.classes;
using DD.classes.Cleanup;
using Xunit;

namespace DD.Tests
{
    public class SlipsTests
    {
        [Fact]
        public void AFolderSizeWalk_StopsOnTheRunsToken_AndKeepsTheOldSize()
        {
            using var dir = new TempDir();
            Support.MakeFile(dir.Path, "a.bin", 10);
            var folder = new CustomFolder { FullPath = dir.Path, Size = 3 };
            var run = new CancellationTokenSource();
            run.Cancel();

            FileOperation.CalculateFolderSize(folder, run);

            Assert.Equal(3UL, folder.Size);
        }
    }
}
