/*
 * Places tiles whose areas follow their sizes into a rectangle split into four quads that meet at
 * its centre. RhombPacker uses the two largest items to decide whether to reserve a middle square
 * or pair first. It then offers each further item to the quads in turn, skipping any quad that has
 * reported it is full, and returns null once all four are full. Each RhombPackerQuad works in its
 * own coordinates, measured outward from the centre corner, and RhombPacker mirrors or offsets
 * every tile into area coordinates before recording it. Calls go in this order: commencePacking,
 * detectAndApplyRegime, packItem repeatedly, then completePacking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using DDCore;

//
// DD/RhombPack.cs
//
// This is a layout tool which describes how the boxes or rhomboids in the Bubbles page
// are packed into a rectangle, most sizeable to least sizeable, with areas corresponding to file size.
//
// The area is split into four quads around its centre. The largest items may first be reserved
// in the middle, depending on the detected regime. Each quad then grows outwards from its inner corner
// in layers, extending a row or column along the current layer and sticking squares beside it
// until no further tile fits.
//
namespace DD
{
  // Packs tiles into one quad, working outwards from its inner corner
  public class RhombPackerQuad
  {
    public double nLeft;            // A bounding box about features of the quad
    public double nTop;
    public double nWidth;
    public double nHeight;
    /// <summary>
    /// Outer edges reached by the first layer, set by its corner square or by reserveCorner, and by
    /// every tile placed while m_nLayers is 1.
    /// </summary>
    public double nBelowH;
    public double nBelowV;
    /// <summary>
    /// Outer limit for tiles of the current layer, copied from m_nAboveH when the layer opened, so
    /// a layer reaches only as far as the layer inside it did (the whole quad for the first layer).
    /// </summary>
    public double m_nMaxX { get; private set; }

    private TilDirection m_startDir;
    private int m_state;               // even and odd states alternate between the two growing directions
    private double m_nLayers;          // number of layers placed so far
    private double m_nMinX;            // inset of the current layer from the inner corner of the quad
    private double m_nBreadthH;        // horizontal width of the current layer
    private double m_nAboveH;          // furthest allowable horizontal extent of a new tile
    private double m_nAboveV;          // furthest allowable vertical extent of a new tile
    /// <summary>
    /// Bit 1 is set by a horizontal strip and bit 2 by a vertical strip, and a first stuck square
    /// sets both; starting at 3 lets the very first call open a layer.
    /// </summary>
    private int m_nExtentDirs;         // The directions in which the current layer has grown
    private double m_nMinY;            // inset of the current layer from the inner corner of the quad
    private double m_nBreadthV;        // vertical height of the current layer
    private double m_nMaxY;

    /// <summary>
    /// Each direction moves from extending (full-breadth strips) to sticking (squares) to corked;
    /// none in both means no layer is open.
    /// </summary>
    private eStickMode m_sL2r;
    private eStickMode m_sT2b;
    private double m_nEdgeX;           // rightmost edge reached so far in the current layer
    private double m_nEdgeY;           // bottommost edge reached so far in the current layer

    /// <summary>
    /// Sentinel compared by reference in packItem: a step that leaves oTile as RETRY changed only a
    /// mode or m_state, so the loop tries again with the same item.
    /// </summary>
    private static RhombTile RETRY = new RhombTile(0.0, 0.0, 0.0, 0.0);

    /// <summary>
    /// Resets the quad to an empty nWidth by nHeight area; with m_nExtentDirs at 3 and both modes
    /// none, the next packItem opens the first layer with a square at the inner corner.
    /// </summary>
    public RhombPackerQuad commencePacking(double nLeft, double nTop, double nWidth, double nHeight, TilDirection startDir)
    {
      this.nLeft = nLeft;
      this.nTop = nTop;
      this.nWidth = nWidth;
      this.nHeight = nHeight;
      m_startDir = startDir;

      m_state = 0;
      m_nLayers = m_nMinX = m_nMinY = m_nBreadthH = m_nBreadthV = nBelowH = nBelowV = 0.0;
      m_nAboveH = nWidth;
      m_nAboveV = nHeight;
      m_sL2r = m_sT2b = eStickMode.none;
      m_nExtentDirs = 3;
      return this;
    }

    // When this is called, the space is mandatory.  The caller must ensure that it is not 0.
    public RhombPackerShape packItem(RhombPackerConstraint oCtr, ulong nSpace, RhombPackerShape oShape)
    {
      // Loops until a step yields a tile or null, where null means the quad takes no more; even
      // states favour the start direction and odd states the other, so row and column alternate.
      oShape.oTile = RETRY;
      while (oShape.oTile == RETRY)
      {
        if (m_sT2b == eStickMode.none && m_sL2r == eStickMode.none)
        {
          oShape = makeNewLayerOrComplete(oCtr, nSpace, oShape);
        }
        else
        {
          // When the chosen direction is neither extending nor sticking, only m_state advances, so
          // the next pass tries the other direction.
          if (m_startDir == TilDirection.Horizontal && (m_state & 1) == 0 || m_startDir != TilDirection.Horizontal && (m_state & 1) == 1)
          {
            if (m_sL2r == eStickMode.extending)
            {
              oShape = extentLeft2Right(oCtr, nSpace, oShape);
            }
            else if (m_sL2r == eStickMode.sticking)
            {
              oShape = stickLeft2Right(oCtr, nSpace, oShape);
            }
            else
            {
              m_state++;
            }
          }
          else if (m_sT2b == eStickMode.extending)
          {
            oShape = extentTop2Bottom(oCtr, nSpace, oShape);
          }
          else if (m_sT2b == eStickMode.sticking)
          {
            oShape = stickTop2Bottom(oCtr, nSpace, oShape);
          }
          else
          {
            m_state++;
          }
        }
      }
      return oShape;
    }

    /// <summary>
    /// Treats an nBreadthH by nBreadthV block at the inner corner as a placed first layer without
    /// emitting a tile, so the next items extend strips from its edges. It reads m_nAboveH, so it
    /// must follow commencePacking and precede packItem; m_nExtentDirs is cleared so this layer
    /// must grow before another opens.
    /// </summary>
    public void reserveCorner(double nBreadthH, double nBreadthV)
    {
      nBelowH = nBreadthH;
      nBelowV = nBreadthV;
      ++m_nLayers;
      m_nMinX = m_nMinY = 0.0;
      m_nBreadthH = nBreadthH;
      m_nBreadthV = nBreadthV;
      m_nMaxX = m_nAboveH;
      m_nMaxY = m_nAboveV;
      m_nAboveH = m_nEdgeX = nBreadthH;
      m_nAboveV = m_nEdgeY = nBreadthV;
      m_sL2r = m_sT2b = eStickMode.extending;
      m_nExtentDirs = 0;
    }

    /// <summary>
    /// Opens the next layer with a square diagonally outward from the current layer's outer corner.
    /// It returns null if the layer did not grow both ways or the square passes the limits.
    /// Example: a first square of side 40 with a 20-long strip right and a 15-long strip below
    /// leaves m_nAboveH 60 and m_nAboveV 55; a next square of side 10 goes at (40, 40) and fits,
    /// since 50 ≤ 60 and 50 ≤ 55.
    /// </summary>
    public RhombPackerShape makeNewLayerOrComplete(RhombPackerConstraint oCtr, ulong nSpace, RhombPackerShape oShape)
    {
      if (m_nExtentDirs != 3)
      {
        oShape.oTile = null;
      }
      else
      {
        double ceilLengthForSquare = oCtr.ceilLengthForSquare(nSpace);
        double nMinX = m_nMinX;
        double nMinY = m_nMinY;
        double nTileX = nMinX + m_nBreadthH;
        double nTileY = nMinY + m_nBreadthV;
        double nOuterX = nTileX + ceilLengthForSquare;
        double nOuterY = nTileY + ceilLengthForSquare;
        if (nOuterX > m_nAboveH || nOuterY > m_nAboveV)
        {
          oShape.oTile = null;
        }
        else
        {
          // Only the very first square sets the first-layer reach; after reserveCorner m_nLayers
          // is already 1, so this is skipped.
          if (m_nLayers == 0.0)
          {
            nBelowH = nOuterX;
            nBelowV = nOuterY;
          }
          oShape.oTile = new RhombTile(nTileX, nTileY, ceilLengthForSquare, ceilLengthForSquare);
          ++m_nLayers;
          m_nMinX = nTileX;
          m_nMinY = nTileY;
          m_nBreadthH = m_nBreadthV = ceilLengthForSquare;
          // The reach of the closing layer becomes the bound for the new one, and the new square's
          // far edges become the starting limits for the layer after it.
          m_nMaxX = m_nAboveH;
          m_nMaxY = m_nAboveV;
          m_nAboveH = m_nEdgeX = nOuterX;
          m_nAboveV = m_nEdgeY = nOuterY;
          m_sL2r = m_sT2b = eStickMode.extending;
          m_nExtentDirs = 0;
        }
      }
      return oShape;
    }

    /// <summary>
    /// Adds a strip right of the row, with the row's height m_nBreadthV and a length the constraint
    /// sizes for nSpace. A strip shorter than MinSize or passing m_nMaxX switches the row to
    /// sticking and leaves RETRY for a retry. Example: edge 40, breadth 40 and length 20 give tile
    /// (40, m_nMinY, 20, 40) and move the edge to 60.
    /// </summary>
    public RhombPackerShape extentLeft2Right(RhombPackerConstraint oCtr, ulong nSpace, RhombPackerShape oShape)
    {
      double lengthForRect = oCtr.ceilLengthForRect(nSpace, m_nBreadthV);
      double nLength = lengthForRect;
      if (nLength < oCtr.MinSize || m_nEdgeX + nLength > m_nMaxX)
      {
        m_sL2r = eStickMode.sticking;
      }
      else
      {
        double nEdgeX = m_nEdgeX;
        double nNewEdgeX = nEdgeX + nLength;
        double nExtent;
        m_nAboveH = m_nEdgeX = nExtent = nNewEdgeX;
        if (m_nLayers == 1.0)
          nBelowH = nExtent;
        // Advancing m_state hands the next item to the other direction, so row and column grow in
        // turn.
        m_nExtentDirs |= 1;
        ++m_state;
        oShape.oTile = new RhombTile(nEdgeX, m_nMinY, lengthForRect, m_nBreadthV);
      }
      return oShape;
    }

    /// <summary>
    /// Mirror of extentLeft2Right down the column: the column width m_nBreadthH is the strip
    /// breadth and m_nMaxY is the limit.
    /// </summary>
    public RhombPackerShape extentTop2Bottom(RhombPackerConstraint oCtr, ulong nSpace, RhombPackerShape oShape)
    {
      double lengthForRect = oCtr.ceilLengthForRect(nSpace, m_nBreadthH);
      double nLength = lengthForRect;
      if (nLength < oCtr.MinSize || m_nEdgeY + nLength > m_nMaxY)
      {
        m_sT2b = eStickMode.sticking;
      }
      else
      {
        double nEdgeY = m_nEdgeY;
        double nNewEdgeY = nEdgeY + nLength;
        double nExtent;
        m_nAboveV = m_nEdgeY = nExtent = nNewEdgeY;
        if (m_nLayers == 1.0)
          nBelowV = nExtent;
        m_nExtentDirs |= 2;
        ++m_state;
        oShape.oTile = new RhombTile(m_nMinX, nEdgeY, m_nBreadthH, lengthForRect);
      }
      return oShape;
    }

    /// <summary>
    /// Places a square of the item's area at the row's end. It corks the row if the square would
    /// pass m_nMaxX or be taller than the row, and also advances m_state so the retry goes to the
    /// other direction.
    /// </summary>
    public RhombPackerShape stickLeft2Right(RhombPackerConstraint oCtr, ulong nSpace, RhombPackerShape oShape)
    {
      double ceilLengthForSquare = oCtr.ceilLengthForSquare(nSpace);
      double nSide = ceilLengthForSquare;
      if (m_nEdgeX + nSide > m_nMaxX || nSide > m_nBreadthV)
      {
        m_sL2r = eStickMode.corked;
        ++m_state;
      }
      else
      {
        double nEdgeX = m_nEdgeX;
        double nNewEdgeX = nEdgeX + nSide;
        // If the row has not extended yet, this first square fixes the row height and the next
        // layer's horizontal limit, and sets both bits so makeNewLayerOrComplete may later open a
        // layer.
        if (m_nExtentDirs == 0 || m_nExtentDirs == 2)
        {
          m_nAboveH = nNewEdgeX;
          m_nBreadthV = nSide;
          m_nExtentDirs |= 3;
        }
        double nExtent;
        m_nEdgeX = nExtent = nNewEdgeX;
        if (m_nLayers == 1.0)
          nBelowH = nExtent;
        // The other direction restarts as sticking if it is corked (none and corked are one
        // state).
        if (m_sT2b == eStickMode.none)
          m_sT2b = eStickMode.sticking;
        ++m_state;
        oShape.oTile = new RhombTile(nEdgeX, m_nMinY, nSide, nSide);
      }
      return oShape;
    }

    /// <summary>
    /// Mirror of stickLeft2Right down the column: limited by m_nMaxY and the column width, and a
    /// first square there fixes the column width and the next layer's vertical limit.
    /// </summary>
    public RhombPackerShape stickTop2Bottom(RhombPackerConstraint oCtr, ulong nSpace, RhombPackerShape oShape)
    {
      double ceilLengthForSquare = oCtr.ceilLengthForSquare(nSpace);
      double nSide = ceilLengthForSquare;
      if (m_nEdgeY + nSide > m_nMaxY || nSide > m_nBreadthH)
      {
        m_sT2b = eStickMode.corked;
        ++m_state;
      }
      else
      {
        double nEdgeY = m_nEdgeY;
        double nNewEdgeY = nEdgeY + nSide;
        if (m_nExtentDirs == 0 || m_nExtentDirs == 1)
        {
          m_nAboveV = nNewEdgeY;
          m_nBreadthH = nSide;
          m_nExtentDirs |= 3;
        }
        double nExtent;
        m_nEdgeY = nExtent = nNewEdgeY;
        if (m_nLayers == 1.0)
          nBelowV = nExtent;
        // As in stickLeft2Right, a row left in none restarts as sticking.
        if (m_sL2r == eStickMode.none)
          m_sL2r = eStickMode.sticking;
        ++m_state;
        oShape.oTile = new RhombTile(m_nMinX, nEdgeY, nSide, nSide);
      }
      return oShape;
    }
  }


  // Packs tiles into four quads around the centre of the area.
  // Depending on the detected regime the largest items are first reserved in the middle.
  public class RhombPacker
  {
    /// <summary>
    /// Shared empty list marking that no packing is in progress; completePacking checks for it by
    /// reference.
    /// </summary>
    private readonly static List<RhombTile> NullTiles;

    static RhombPacker()
    {
      NullTiles = new List<RhombTile>(0);
    }

    private readonly RhombPackerQuad m_oNW;
    private readonly RhombPackerQuad m_oNE;
    private readonly RhombPackerQuad m_oSW;
    private readonly RhombPackerQuad m_oSE;
    private readonly RhombPackerConstraint m_oCtr;  

    private readonly double m_nOriginalWidth;
    private readonly double m_nOriginalHeight;

    private List<RhombTile> m_rgTiles;
    private int m_nState;                   // the lowest two bits select the quad to be filled next
    private eRegimeMode m_sRegime;          // These switch between the different quad and vertical pairs patterns of arrangement
    /// <summary>
    /// Extent of the middle block on each side of the centre, written by the reserve methods.
    /// </summary>
    private double m_nCenterWestX;
    private double m_nCenterNorthY;
    private double m_nCenterEastX;
    private double m_nCenterSouthY;

    private int m_nCorked;       // one bit per quad that can take no further tile
    /// <summary>
    /// Area centre, set by ApplyRegime; the reserve methods place their tiles relative to it.
    /// </summary>
    private double m_nEastX;
    private double m_nSouthY;

    /// <summary>
    /// Builds the four quads once and fixes the area size from the constraint; packing state comes
    /// from commencePacking and ApplyRegime.
    /// </summary>
    public RhombPacker(RhombPackerConstraint cst)
    {
      m_oNW = new RhombPackerQuad();
      m_oNE = new RhombPackerQuad();
      m_oSW = new RhombPackerQuad();
      m_oSE = new RhombPackerQuad();
      m_oCtr = cst;
      m_nOriginalWidth = cst.Width;
      m_nOriginalHeight = cst.Height;
      m_rgTiles = NullTiles;
    }

    /// <summary>
    /// Starts collecting into tiles; the regime is H4 until detectAndApplyRegime replaces it, and
    /// only that call resets the quads.
    /// </summary>
    public RhombPacker commencePacking(List<RhombTile> tiles)
    {
      m_rgTiles = tiles;
      m_nState = 0;
      m_sRegime = eRegimeMode.H4;
      m_nCenterWestX = m_nCenterEastX = m_nCenterNorthY = m_nCenterSouthY = 0.0;
      return this;
    }

    /// <summary>
    /// Must run after commencePacking and before the first packItem with the two largest sizes,
    /// since it sets the centre, the corked bits and the quads.
    /// </summary>
    public void detectAndApplyRegime(ulong nSpace0, ulong nSpace1)
    {
      m_sRegime = detectRegime(nSpace0, nSpace1);
      ApplyRegime(m_sRegime);
    }

    /// <summary>
    /// States 0 to 3 are the reservation phase, in which the first one or two items become the
    /// middle block and return their tile directly. Q4C and H4N reserve one item and jump to state
    /// 4; V4 and H4 reserve two, the second on the opposite side of the centre.
    /// </summary>
    public RhombTile packItem(ulong nSpace, object DataObject)
    {
      if (m_nState <= 3)
      {
        if (m_sRegime == eRegimeMode.Q4C)
          return reserveCornerQ4C(nSpace, DataObject, 4);
        if (m_sRegime == eRegimeMode.H4N)
          return reserveCornerH4N(nSpace, DataObject, 4);
        if (m_sRegime == eRegimeMode.V4E)
        {
          if (m_nState == 0)
            return reserveCornerV4E(nSpace, DataObject, 1);
          // Under V4E only the first item is reserved; when the round robin reaches state 3 it
          // moves to 4, so the next quad offered is NE.
          if (m_nState == 3)
            m_nState = 4;
        }
        else if (m_sRegime == eRegimeMode.V4)
        {
          if (m_nState == 0)
            return reserveCornerV4E(nSpace, DataObject, 1);
          if (m_nState == 1)
            return reserveCornerV4W(nSpace, DataObject, 4);
        }
        else if (m_sRegime == eRegimeMode.H4)
        {
          if (m_nState == 0)
            return reserveCornerH4N(nSpace, DataObject, 1);
          if (m_nState == 1)
            return reserveCornerH4S(nSpace, DataObject, 4);
        }
      }

      // Offers the item to NE, NW, SW and SE by the low two bits of m_nState, skipping corked
      // quads. A quad returning null is corked and the same item goes on to the next quad; a
      // placed item also advances the state, so the next item starts at the next quad.
      RhombPackerShape oShape = new RhombPackerShape();

      while (oShape.oTile == null)
      {
        if (m_nCorked == 15) // basically we're done!
          return null;
        if ((m_nState & 3) == 0 && (m_nCorked & 1) == 0)
        {
          oShape = m_oNE.packItem(m_oCtr, nSpace, oShape);
          pushShapeNE(oShape, nSpace, DataObject);
          if (oShape.oTile == null)
            m_nCorked |= 1;
        }
        else if ((m_nState & 3) == 1 && (m_nCorked & 2) == 0)
        {
          oShape = m_oNW.packItem(m_oCtr, nSpace, oShape);
          pushShapeNW(oShape, nSpace, DataObject);
          if (oShape.oTile == null) 
            m_nCorked |= 2;
        }
        else if ((m_nState & 3) == 2 && (m_nCorked & 4) == 0)
        {
          oShape = m_oSW.packItem(m_oCtr, nSpace, oShape);
          pushShapeSW(oShape, nSpace, DataObject);
          if (oShape.oTile == null)
            m_nCorked |= 4;
        }
        else if ((m_nState & 3) == 3 && (m_nCorked & 8) == 0)
        {
          oShape = m_oSE.packItem(m_oCtr, nSpace, oShape);
          pushShapeSE(oShape, nSpace, DataObject);
          if (oShape.oTile == null)
            m_nCorked |= 8;
        }
        m_nState++;
      } // while

      return oShape.oTile;
    }

    /// <summary>
    /// Centres the item's square on the area centre and reserves half its side each way in every
    /// quad. Example: an 800 by 600 area and side 200 give a tile at (300, 200) and a 100 by 100
    /// first layer in each quad.
    /// </summary>
    public RhombTile reserveCornerQ4C(ulong nSpace, object DataObject, int nNextState)
    {
      double nSide = m_oCtr.getLengthForSquare(nSpace);
      m_oNE.reserveCorner(nSide / 2.0, nSide / 2.0);
      m_oSE.reserveCorner(nSide / 2.0, nSide / 2.0);
      m_oNW.reserveCorner(nSide / 2.0, nSide / 2.0);
      m_oSW.reserveCorner(nSide / 2.0, nSide / 2.0);
      m_nCenterWestX = m_nCenterEastX = nSide / 2.0;
      m_nCenterNorthY = m_nCenterSouthY = nSide / 2.0;
      RhombTile oTile = new RhombTile(m_nEastX - nSide / 2.0, m_nSouthY - nSide / 2.0, nSide, nSide);
      pushTile(oTile, nSpace, DataObject);
      m_nState = nNextState;
      return oTile;
    }

    /// <summary>
    /// Places the square just east of the centre, straddling the horizontal centre line, so NE and
    /// SE each reserve its full width and half its height.
    /// </summary>
    public RhombTile reserveCornerV4E(ulong nSpace, object DataObject, int nNextState)
    {
      double nSide = m_oCtr.getLengthForSquare(nSpace);
      m_oNE.reserveCorner(nSide, nSide / 2.0);
      m_oSE.reserveCorner(nSide, nSide / 2.0);
      m_nCenterEastX = nSide;
      RhombTile oTile = new RhombTile(m_nEastX, m_nSouthY - nSide / 2.0, nSide, nSide);
      pushTile(oTile, nSpace, DataObject);
      m_nState = nNextState;
      return oTile;
    }

    /// <summary>
    /// West counterpart of reserveCornerV4E: the square ends at the centre line, and NW and SW
    /// reserve its width and half its height.
    /// </summary>
    public RhombTile reserveCornerV4W(ulong nSpace, object DataObject, int nNextState)
    {
      double nSide = m_oCtr.getLengthForSquare(nSpace);
      m_oNW.reserveCorner(nSide, nSide / 2.0);
      m_oSW.reserveCorner(nSide, nSide / 2.0);
      m_nCenterWestX = nSide;
      RhombTile oTile = new RhombTile(m_nEastX - nSide, m_nSouthY - nSide / 2.0, nSide, nSide);
      pushTile(oTile, nSpace, DataObject);
      m_nState = nNextState;
      return oTile;
    }

    /// <summary>
    /// Places the square just north of the centre, straddling the vertical centre line, so NW and
    /// NE each reserve half its width and its full height.
    /// </summary>
    public RhombTile reserveCornerH4N(ulong nSpace, object DataObject, int nNextState)
    {
      double nSide = m_oCtr.getLengthForSquare(nSpace);
      m_oNW.reserveCorner(nSide / 2.0, nSide);
      m_oNE.reserveCorner(nSide / 2.0, nSide);
      m_nCenterNorthY = nSide;
      RhombTile oTile = new RhombTile(m_nEastX - nSide / 2.0, m_nSouthY - nSide, nSide, nSide);
      pushTile(oTile, nSpace, DataObject);
      m_nState = nNextState;
      return oTile;
    }

    /// <summary>
    /// South counterpart of reserveCornerH4N: the square starts at the centre line, and SW and SE
    /// reserve half its width and its full height.
    /// </summary>
    public RhombTile reserveCornerH4S(ulong nSpace, object DataObject, int nNextState)
    {
      double nSide = m_oCtr.getLengthForSquare(nSpace);
      m_oSW.reserveCorner(nSide / 2.0, nSide);
      m_oSE.reserveCorner(nSide / 2.0, nSide);
      m_nCenterSouthY = nSide;
      RhombTile oTile = new RhombTile(m_nEastX - nSide / 2.0, m_nSouthY, nSide, nSide);
      pushTile(oTile, nSpace, DataObject);
      m_nState = nNextState;
      return oTile;
    }

    /// <summary>
    /// No items give Q4 and one item gives Q4C. If the largest square fits within half the width
    /// and half the height, a pair holding from 39% to under 60% of the total is reserved (V4
    /// unless wider than high, else H4), otherwise Q4. If it fits only one half, a second side at
    /// most a quarter of it gives V4E or H4N, else V4 or H4; fitting neither half gives Q4C.
    /// </summary>
    public eRegimeMode detectRegime(ulong nSpace0, ulong nSpace1)
    {
      if (nSpace0 == 0UL)
        return eRegimeMode.Q4;
      if (nSpace1 == 0UL)
        return eRegimeMode.Q4C;
      double nHalfWidth = m_nOriginalWidth / 2.0;
      double nHalfHeight = m_nOriginalHeight / 2.0;
      double nSide0 = m_oCtr.getLengthForSquare(nSpace0);
      double nSide1 = m_oCtr.getLengthForSquare(nSpace1);
      double nShare = (nSpace0 + nSpace1) / (double)m_oCtr.TotalSpace;
      if (nSide0 < nHalfWidth && nSide0 < nHalfHeight)
        return nShare < 0.39 || nShare >= 0.6 ? eRegimeMode.Q4 : (!(m_nOriginalWidth > m_nOriginalHeight) ? eRegimeMode.V4 : eRegimeMode.H4);
      // Example: an 800 by 600 area with sides 350 and 80 fails the first test (350 is not under
      // 300), passes this one, and 80 × 4 = 320 ≤ 350 gives V4E.
      if (nSide0 < nHalfWidth)
        return nSide1 * 4.0 <= nSide0 ? eRegimeMode.V4E : eRegimeMode.V4;
      if (nSide0 < nHalfHeight)
        return nSide1 * 4.0 <= nSide0 ? eRegimeMode.H4N : eRegimeMode.H4;
      return eRegimeMode.Q4C;
    }

    /// <summary>
    /// Clears the corked bits and gives each quad one quarter of the original area, with the area
    /// centre as the inner corner every quad grows from.
    /// </summary>
    public void ApplyRegime(eRegimeMode sRegime)
    {
      m_nCorked = 0;
      double nHalfWidth, nHalfHeight;
      m_nEastX = nHalfWidth = m_nOriginalWidth / 2.0;
      m_nSouthY = nHalfHeight = m_nOriginalHeight / 2.0;

      // Diagonal quads share a start direction: NW and SE start vertical only under V4 or V4E, NE
      // and SW start horizontal only under H4 or H4N, and otherwise each takes the other
      // direction.
      TilDirection startdir = PreferVerticalForVerticalRegimes(sRegime);
      m_oNW.commencePacking(0.0, 0.0, nHalfWidth, nHalfHeight, startdir);

      startdir = PreferHorizontalForHorizontalRegimes(sRegime);
      m_oNE.commencePacking(m_nEastX, 0.0, nHalfWidth, nHalfHeight, startdir);

      startdir = PreferHorizontalForHorizontalRegimes(sRegime);
      m_oSW.commencePacking(0.0, m_nSouthY, nHalfWidth, nHalfHeight, startdir);

      startdir = PreferVerticalForVerticalRegimes(sRegime);
      m_oSE.commencePacking(m_nEastX, m_nSouthY, nHalfWidth, nHalfHeight, startdir);
    }

    /// The quads have a choice of whether to grow each layer horizontally or vertically first.
    private TilDirection PreferVerticalForVerticalRegimes(eRegimeMode r)
    {
      return (r == eRegimeMode.V4 || r == eRegimeMode.V4E) ? TilDirection.Vertical : TilDirection.Horizontal;
    }

    private TilDirection PreferHorizontalForHorizontalRegimes(eRegimeMode r)
    {
      return (r == eRegimeMode.H4 || r == eRegimeMode.H4N) ? TilDirection.Horizontal : TilDirection.Vertical;
    }

    /// <summary>
    /// Builds without a packer a single square for the whole TotalSpace, centred in the area and
    /// sized by the constraint.
    /// </summary>
    public static RhombTile PackOnlyRemaining(
      RhombPackerConstraint ctr,
      object DataObject)
    {
      double lengthForSquare = ctr.getLengthForSquare(ctr.TotalSpace);
      double nCenterX = ctr.Width / 2.0;
      double nCenterY = ctr.Height / 2.0;
      return new RhombTile(nCenterX - lengthForSquare / 2.0, nCenterY - lengthForSquare / 2.0, lengthForSquare, lengthForSquare)
      {
        nSpace = ctr.TotalSpace,
        DataObject = DataObject
      };
    }

    // Hands over the tiles collected since commencePacking and resets the packer
    public List<RhombTile> completePacking()
    {
      // A second call, or a call without commencePacking, finds the sentinel and throws.
      if (m_rgTiles == NullTiles)
        throw new InvalidOperationException("Packing is not ready");
      List<RhombTile> rgTiles = m_rgTiles;
      m_rgTiles = NullTiles;
      return rgTiles;
    }

    /// <summary>
    /// NE grows up from the centre, so the top is mirrored within the quad height and x is offset
    /// by the quad's left. Example: quad height 300 with local top 0 and height 40 gives area top
    /// 260, against the centre line.
    /// </summary>
    public void pushShapeNE(RhombPackerShape oShape, ulong nSpace, object DataObject)
    {
      RhombTile oTile = oShape.oTile;
      if (oTile == null)
        return;
      oTile.nLeft += m_oNE.nLeft;
      oTile.nTop = m_oNE.nHeight - oTile.nTop - oTile.nHeight;
      pushTile(oTile, nSpace, DataObject);
    }

    /// <summary>
    /// NW is mirrored on both axes, so growth runs up and left from the centre; its origin is the
    /// area's top-left, so no offset is added.
    /// </summary>
    public void pushShapeNW(RhombPackerShape oShape, ulong nSpace, object DataObject)
    {
      RhombTile oTile = oShape.oTile;
      if (oTile == null)
        return;
      oTile.nLeft = m_oNW.nWidth - oTile.nLeft - oTile.nWidth;
      oTile.nTop = m_oNW.nHeight - oTile.nTop - oTile.nHeight;
      pushTile(oTile, nSpace, DataObject);
    }

    /// <summary>
    /// SW mirrors x within the quad width and offsets y by the quad's top at the centre line.
    /// </summary>
    public void pushShapeSW(RhombPackerShape oShape, ulong nSpace, object DataObject)
    {
      RhombTile oTile = oShape.oTile;
      if (oTile == null)
        return;
      oTile.nLeft = m_oSW.nWidth - oTile.nLeft - oTile.nWidth;
      oTile.nTop += m_oSW.nTop;
      pushTile(oTile, nSpace, DataObject);
    }

    /// <summary>
    /// SE grows right and down from the centre, so both coordinates are only offset.
    /// </summary>
    public void pushShapeSE(RhombPackerShape oShape, ulong nSpace, object DataObject)
    {
      RhombTile oTile = oShape.oTile;
      if (oTile == null)
        return;
      oTile.nLeft += m_oSE.nLeft;
      oTile.nTop += m_oSE.nTop;
      pushTile(oTile, nSpace, DataObject);
    }

    // record the tile with its space and data object in the list of packed tiles
    public void pushTile(RhombTile oTile, ulong nSpace, object DataObject)
    {
      oTile.nSpace = nSpace;
      oTile.DataObject = DataObject;
      m_rgTiles.Add(oTile);
    }
  } // class


} // namespace
