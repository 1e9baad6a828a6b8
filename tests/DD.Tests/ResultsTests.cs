// The results list over a folder: FSObjectProvider pages the folder's children by index in the
// folder's sort order and tells the views to read again after a new sort.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DataVirtualization;
using DDCore;
using Xunit;

namespace DD.Tests
{
    public class ResultsTests
    {
        [Fact]
        public void TheProvider_ListsTheChildrenInTheFolderSortOrder_AndResetsAfterANewSort()
        {
            using var dir = new TempDir();
            Support.MakeFile(dir.Path, "b.txt", 30);
            Support.MakeFile(dir.Path, "a.txt", 10);
            // MakeFile also creates the folder c, so the root gets a third child, c, which holds
            // the 20 bytes of d.txt. The sizes 30, 10 and 20 put the children in a different order
            // by name than by size.
            Support.MakeFile(dir["c"], "d.txt", 20);
            var folder = Support.Scan(dir.Path, out _).rootFolder;
            folder.sort = FolderObjectSort.nameAsc;
            var provider = new FSObjectProvider(folder);
            var changes = new List<NotifyCollectionChangedAction>();
            // Only the actions are kept, so the final check can expect no event from the reads and
            // a single Reset from Refresh.
            provider.CollectionChanged += (s, e) => changes.Add(e.Action);

            Assert.Equal(3, provider.Count);
            Assert.Equal(new[] { "a.txt", "b.txt", "c" }, provider.Cast<AbstractFSObject>().Select(o => o.Name));
            Assert.Equal("b.txt", ((AbstractFSObject)provider[1]).Name);
            Assert.Equal(2, provider.IndexOf(folder.children.Single(c => c.Name == "c")));

            // With sizeDesc, the expected order is b.txt (30), c (20), a.txt (10).
            folder.sort = FolderObjectSort.sizeDesc;
            provider.Refresh();

            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, changes);
            Assert.Equal(new[] { "b.txt", "c", "a.txt" }, provider.Cast<AbstractFSObject>().Select(o => o.Name));
        }
    }
}
