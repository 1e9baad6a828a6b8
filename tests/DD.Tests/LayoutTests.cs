// The clean-up treemap: TileCreator lays a folder's children out as tiles, and each object's
// size class picks its tile colour.
using System.Linq;
using DD.classes;
using DDCore;
using Xunit;

namespace DD.Tests
{
    public class LayoutTests
    {
        [Fact]
        public void Tiles_LieInsideTheArea_DoNotOverlap_AndFollowTheSizesLargestFirst()
        {
            using var dir = new TempDir();
            var folder = new ExistingFolder(dir.Path, null);
            // Twelve sizes in no order, from 1 to 5000, summing to 10186.
            ulong[] sizes = { 300, 5000, 20, 1000, 3000, 1, 500, 100, 10, 200, 50, 5 };
            for (int i = 0; i < sizes.Length; i++)
            {
                // The result is discarded; passing folder as parent is what puts the file among
                // its children.
                new ExistingFile(dir["f" + i], folder) { size = sizes[i] };
                // The folder's size is kept as the sum by hand.
                folder.size += sizes[i];
            }

            var tiles = new TileCreator(folder).CreateTiles(400, 300);

            Assert.Equal(sizes.OrderByDescending(s => s), tiles.Select(t => ((AbstractFSObject)t.DataObject).size));
            foreach (var t in tiles)
            {
                // Left in 0..400 - width, so the whole tile lies inside the area.
                Assert.InRange(t.nLeft, 0, 400 - t.nWidth);
                Assert.InRange(t.nTop, 0, 300 - t.nHeight);
                foreach (var u in tiles.Where(u => u != t))
                    Assert.False(t.nLeft < u.nLeft + u.nWidth - 1e-6 && u.nLeft < t.nLeft + t.nWidth - 1e-6 &&
                        t.nTop < u.nTop + u.nHeight - 1e-6 && u.nTop < t.nTop + t.nHeight - 1e-6, "tiles overlap");
            }
            for (int i = 1; i < tiles.Count; i++)
                Assert.True(tiles[i].nWidth * tiles[i].nHeight <= tiles[i - 1].nWidth * tiles[i - 1].nHeight);
            // Tile areas above the smallest size keep the ratio of the sizes.
            Assert.Equal(5000.0 / 3000, tiles[0].nWidth * tiles[0].nHeight / (tiles[1].nWidth * tiles[1].nHeight), 2);
        }

        [Fact]
        public void ASizeClassStartsAbove10MiB_100MiB_1GiB_And10GiB()
        {
            // At each limit the class is i, one byte more gives i + 1, so a limit itself belongs
            // to the lower class.
            ulong[] limits = { 10UL << 20, 100UL << 20, 1UL << 30, 10UL << 30 };
            for (int i = 0; i < limits.Length; i++)
            {
                Assert.Equal((ColorSize)i, new ExistingFolder("/", null) { size = limits[i] }.SizeColor());
                Assert.Equal((ColorSize)(i + 1), new ExistingFolder("/", null) { size = limits[i] + 1 }.SizeColor());
            }
        }
    }
}
