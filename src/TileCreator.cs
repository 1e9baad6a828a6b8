/*
 * Sorts a folder's children largest first and feeds them into a new RhombPacker sized to the
 * requested area, stopping when the packer is full or after 1001 items, then returns the placed
 * tiles.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

//  
// DD/TilePage.cs
//
// Class TileCreator feeds the children of a folder, largest first, into the rhomb packer
// and returns the resulting tiles for the Bubbles page.
//
namespace DD
{
  public class TileCreator
  {
    private List<DDCore.AbstractFSObject> ddfiles;

    public bool AlwaysRescale { get; set; }
    public ulong Remaining { get; set; }

    private readonly RhombPackerConstraint cst;

    public TileCreator(DDCore.ExistingFolder folder)
    {
      // A quad stops extending strips shorter than this MinSize.
      cst = new RhombPackerConstraint() { MinSize = (18.0) };

      ddfiles = folder.children;
      SetData(folder);
    }

    /// <summary>
    /// Sorts folder.children in place, so the folder's own list is reordered; TotalSpace and
    /// Remaining both start at the folder size.
    /// </summary>
    public void SetData(DDCore.ExistingFolder folder)
    {
      ddfiles = folder.children;

      // largest first
      ddfiles.Sort((x, y) => y.size.CompareTo(x.size));

      cst.TotalSpace = Remaining = folder.size;
    }

    public List<RhombTile> CreateTiles(double w, double h)
    {
      cst.Width = w;
      cst.Height = h;

      RhombPacker layout = new RhombPacker(cst);
      List<RhombTile> tiles = new List<RhombTile>();

      // Areas are scaled to Remaining when AlwaysRescale is set or Remaining is under a third of
      // TotalSpace. Example: TotalSpace 900 and Remaining 200 give 600 < 900, so TotalSpace
      // becomes 200; Remaining 400 gives 1200, so TotalSpace stays 900.
      if (AlwaysRescale == true)
        cst.TotalSpace = Remaining;
      else if (3UL * Remaining < cst.TotalSpace)
        cst.TotalSpace = Remaining;

      layout.commencePacking(tiles);

      // The two largest sizes choose the regime; with one child the second size is 0, which gives
      // Q4C.
      if (ddfiles.Count > 1)
      {
        DDCore.AbstractFSObject oFile = ddfiles[0];
        DDCore.AbstractFSObject oFile2 = ddfiles[1];
        layout.detectAndApplyRegime(oFile.size, oFile2.size);
      }
      if (ddfiles.Count == 1)
      {
        DDCore.AbstractFSObject oFile = ddfiles[0];
        layout.detectAndApplyRegime(oFile.size, 0UL);
      }

      // Feed each file into the packer until it runs out of room
      int nIndex = 0;
      foreach (var oObject in ddfiles)
      {
        // nIndex counts packed items, so at most 1001 are placed.
        if (nIndex > 1000)
          break;
        DDCore.AbstractFSObject oFile = (DDCore.AbstractFSObject)oObject;
        if (layout.packItem(oFile.size, oObject) == null)
          break;
        nIndex++;
      }

      tiles = layout.completePacking();
      return tiles;
    }
  }
}
