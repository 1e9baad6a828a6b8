// The engine as the app joins it: a quick scan of an attached image (a source without folders) and
// the session reset the app runs on home, quit and restart.
using System.IO;
using System.Threading;
using DD.classes;
using DDCore;
using Xunit;

namespace DD.Tests
{
    public class EngineTests
    {
        [Fact]
        public void AQuickScanOfAnImage_FindsThePhotoInItsBytes()
        {
            using var dir = new TempDir();
            string image = dir["card.img"];
            // A zeroed 64 KiB image with only a PNG signature and IHDR chunk header at 4096.
            var bytes = new byte[1 << 16];
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' };
            png.CopyTo(bytes, 4096);
            // The IEND chunk comes after 16 header bytes, 13 IHDR data bytes and a 4-byte CRC:
            // 4096 + 33 = 4129.
            new byte[] { 0, 0, 0, 0, (byte)'I', (byte)'E', (byte)'N', (byte)'D' }.CopyTo(bytes, 4096 + 16 + 13 + 4);
            File.WriteAllBytes(image, bytes);
            Utils.AttachImage(image);
            // An attached image is found under "img:" plus its full path.
            var disk = DisksEnumerator.shared.getDiskByUID("img:" + Path.GetFullPath(image));
            DisksEnumerator.shared.selected = disk;
            // Starts non-null, so a scan that never reports fails the Assert.Null below.
            string error = "not completed";
            try
            {
                using (var done = new ManualResetEventSlim())
                {
                    Scanner.shared.beginScan(ScanType.QuickScan, null, e => { error = e; done.Set(); });
                    Assert.True(done.Wait(60000), "scan did not complete");
                }
                Assert.Null(error);
                Assert.Equal(1UL, SessionManager.shared.countForFileExt("png"));
            }
            finally { Utils.ResetSession(); DisksEnumerator.shared.DetachDisk(disk); }
        }

        [Fact]
        public void TheSessionReset_LeavesNoSourceSelected_AndHidesSystemFiles()
        {
            using var dir = new TempDir();
            Utils.AttachImage(Support.MakeFile(dir.Path, "disk.img", 4096));
            var disk = DisksEnumerator.shared.getDiskByUID("img:" + Path.GetFullPath(dir["disk.img"]));
            DisksEnumerator.shared.selected = disk;
            SessionManager.shared.filterSystem = true;

            // The reset runs before the detach, while the disk is still the selected source.
            Utils.ResetSession();
            DisksEnumerator.shared.DetachDisk(disk);

            Assert.NotNull(disk);
            Assert.Null(DisksEnumerator.shared.selected);
            // The reset clears filterSystem, though it was set to true above.
            Assert.False(SessionManager.shared.filterSystem);
        }
    }
}
