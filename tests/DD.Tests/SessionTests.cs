// The recent-session list kept as XML in the workspace folder, and the summary of a saved session
// read from the statistics stored in its file.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Claunia.PropertyList;
using DD.classes;
using DDCore;
using Xunit;

namespace DD.Tests
{
    public class SessionTests
    {
        static string ListFile => Path.Combine(DDSettings.workspacePath, "RecentSessions.xml");

        /// <summary>
        /// Each test starts with no list file; File.Delete does not throw when the file is missing.
        /// </summary>
        public SessionTests() => File.Delete(ListFile);

        [Fact]
        public void ASavedSession_IsFoundAgainFromTheWorkspaceFile()
        {
            SessionHelper.SaveSession(new SessionInfo { SessionFile = "/s/One.ddscan", DiskName = "Disk one", ChildrenCount = 7, Size = 4096, ScanComplete = true });

            Assert.True(File.Exists(ListFile));
            // Lookup by session file ignores case.
            var found = SessionHelper.FindSession("/S/ONE.DDSCAN");
            Assert.Equal("Disk one", found.DiskName);
            Assert.Equal(7, found.ChildrenCount);
            Assert.Equal(4096UL, found.Size);
            Assert.True(found.ScanComplete);
            Assert.Null(SessionHelper.FindSession("/s/Two.ddscan"));
        }

        [Fact]
        public void SavingTheSameUidOrFileReplacesTheEntry_AndRemoveDropsIt()
        {
            var first = new SessionInfo { SessionFile = "/s/One.ddscan" };
            SessionHelper.SaveSession(first);
            SessionHelper.SaveSession(new SessionInfo { SessionFile = "/s/Two.ddscan" });

            // Same uid with a new file: the entry is replaced in place and keeps its position.
            SessionHelper.SaveSession(new SessionInfo { uid = first.uid, SessionFile = "/s/Moved.ddscan" });
            // Differs from Two.ddscan only in case, so it replaces that entry, taking the new
            // spelling and count.
            SessionHelper.SaveSession(new SessionInfo { SessionFile = "/s/two.ddscan", ChildrenCount = 3 });

            var list = SessionHelper.LoadLastSessions();
            Assert.Equal(new[] { "/s/Moved.ddscan", "/s/two.ddscan" }, list.Select(s => s.SessionFile));
            Assert.Equal(3, list[1].ChildrenCount);

            // Removing by entry rewrites the list file without it.
            SessionHelper.RemoveSession(list[0]);
            Assert.Equal("/s/two.ddscan", Assert.Single(SessionHelper.LoadLastSessions()).SessionFile);
        }

        [Fact]
        public void TheSessionJustSaved_IsRecordedOnceInTheList()
        {
            var path = Path.Combine(DDSettings.workspacePath, "Saved.ddscan");
            using (var done = new ManualResetEventSlim())
            {
                // Writes a session file; the callback signals when the save ends.
                SessionManager.shared.saveSession(path, null, e => done.Set());
                Assert.True(done.Wait(30000));
            }

            // Saving the current session twice must still leave one entry.
            SessionHelper.SaveCurrentSession();
            SessionHelper.SaveCurrentSession();

            var entry = Assert.Single(SessionHelper.LoadLastSessions());
            Assert.Equal(path, entry.SessionFile);
            // The entry's time is taken at saving.
            Assert.InRange(entry.DateTime, DateTime.Now.AddMinutes(-5), DateTime.Now);
        }

        [Fact]
        public void AnUnreadableListFile_GivesAnEmptyList()
        {
            // A list file that is not XML gives an empty list rather than an error.
            File.WriteAllText(ListFile, "not xml");

            Assert.Empty(SessionHelper.LoadLastSessions());
        }

        [Fact]
        public void TheSummaryOfASavedSession_IsReadFromItsFile_AndAnUnreadableFileLeavesDefaults()
        {
            using var dir = new TempDir();
            var header = new NSDictionary
            {
                { "diskName", new NSString("Disk A") }, { "diskUID", new NSString("uid-a") }, { "size", new NSNumber(-5L) },
                { "files", new NSNumber(12L) }, { "lost", new NSNumber(2) }, { "completed", new NSNumber(true) },
                { "scanType", new NSNumber((int)ScanType.Simple) }, { "diskType", new NSNumber((int)DiskType.Volume) },
            };
            var h = Encoding.UTF8.GetBytes(header.ToXmlPropertyList());
            using (var fs = File.Create(dir["a.ddscan"]))
            {
                // File layout: a marker line, the header length as 4 machine-order bytes, then the
                // XML property list.
                fs.Write(Encoding.ASCII.GetBytes("DDSESSION1\n"));
                fs.Write(BitConverter.GetBytes(h.Length));
                fs.Write(h);
            }

            var info = new SessionInfo(dir["a.ddscan"]);

            Assert.Equal("Disk A", info.DiskName);
            Assert.Equal("uid-a", info.DiskUID);
            Assert.Equal(0UL, info.Size);
            Assert.Equal(12, info.ChildrenCount);
            Assert.Equal(2, info.LostPartitionCount);
            Assert.True(info.ScanComplete);
            Assert.Equal(ScanType.Simple, info.ScanType);
            Assert.Equal(DiskType.Volume, info.DiskType);

            File.WriteAllText(dir["b.ddscan"], "junk");
            var other = new SessionInfo(dir["b.ddscan"]);
            // An unreadable file leaves the counts at their defaults, and the disk name falls back
            // to the file name without its extension.
            Assert.Equal(0, other.ChildrenCount);
            Assert.Equal("b", other.DiskName);
        }
    }
}
