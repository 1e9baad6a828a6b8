using System;
using System.Linq;
using System.Windows.Controls;
using DDCore;

namespace DD.Views
{
    /// <summary>
    /// The clean-up treemap: lays out the children of DataList with TileCreator and the rhomb
    /// packer, largest first, and shows one TileView per tile. Items waiting in the scanner's
    /// caddy, or lying inside one, are shown faded. The canvas created last is Instance.
    /// </summary>
    public class TreeMapCanvas : Canvas
    {
        public static TreeMapCanvas Instance { get; private set; }

        public ExistingFolder DataList { get; set; }
        public bool AlwaysRescale { get; set; }
        public bool LargeFilesMode { get; set; }

        /// <summary>
        /// Raised for every new tile, after its DataObject is set, so the host can wire it.
        /// </summary>
        public event Action<TileView> TileCreated;

        public TreeMapCanvas()
        {
            Instance = this;
            ClipToBounds = true;
            SizeChanged += (sender, e) => UpdateTiles();
        }

        public static TileView GetViewForFSObject(AbstractFSObject obj) => obj?.ViewObject as TileView;

        public TileView CreateTileView(object dataObject)
        {
            var tile = new TileView();
            if (dataObject is AbstractFSObject obj)
                tile.DataObject = obj;
            TileCreated?.Invoke(tile);
            return tile;
        }

        public void UpdateTiles()
        {
            foreach (var old in Children.OfType<TileView>())
                if (old.DataObject != null && old.DataObject.ViewObject == old)
                    old.DataObject.ViewObject = null;
            Children.Clear();
            if (DataList == null || DataList.children.Count == 0 || DataList.size == 0 || ActualWidth < 1 || ActualHeight < 1)
                return;

            var creator = new TileCreator(DataList) { AlwaysRescale = AlwaysRescale };
            foreach (var rect in creator.CreateTiles(ActualWidth, ActualHeight))
            {
                var obj = (AbstractFSObject)rect.DataObject;
                var tile = CreateTileView(obj);
                obj.ViewObject = tile;
                // A one-point gap keeps neighbouring tiles apart.
                SetLeft(tile, rect.nLeft + 1);
                SetTop(tile, rect.nTop + 1);
                tile.Width = Math.Max(1, rect.nWidth - 2);
                tile.Height = Math.Max(1, rect.nHeight - 2);
                tile.UpdateFrame(rect.nLeft, rect.nTop, rect.nWidth, rect.nHeight);
                Children.Add(tile);
            }
            UpdateTrashState();
        }

        public void UpdateTrashState()
        {
            foreach (var tile in Children.OfType<TileView>())
                tile.Opacity = InTrash(tile.DataObject) ? 0.4 : 1;
        }

        /// <summary>
        /// Whether the object or one of its parents is in the caddy.
        /// </summary>
        public static bool InTrash(AbstractFSObject obj)
        {
            var caddy = Global.Instance.CleanupScanner?.Caddy;
            for (var o = obj; o != null && caddy != null; o = o.parent)
                if (caddy.Contains(o))
                    return true;
            return false;
        }
    }
}
