/*
 * Keeps a width × height × depth grid of BoardTileSlot objects in one flat array and converts
 * between board coordinates, the tile parent's local space and world rays. Layer z = 0 is the
 * topmost, and z = depth − 1 rests at local height zero, so the tile below another sits at z + 1.
 * Each column scan runs in the direction that suits it: from z = 0 when it wants the top tile,
 * from the bottom when it wants the lowest empty slot. InitialiseTileGrid must run first, because
 * slot lookups read the stored dimensions and slot array. Adding and removing tiles updates the
 * slot, the transform and which tile in a column shows its text. The query methods build top-tile,
 * neighbour and placement lists, some ordered by whether a column stands on a glyph tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoardTilePlacement : MonoBehaviour
{
    /// <summary>
    /// Parent of placed tile transforms; BoardToLocalSpace gives positions in its local space, and
    /// its world position, up axis and lossy scale define the raycast planes.
    /// </summary>
    [SerializeField]
    private Transform m_tileTransformParent;
    private int m_width;
    private int m_height;
    private int m_depth;
    /// <summary>
    /// Flat slot array indexed by GetIndexForBoardPosition; null until InitialiseTileGrid runs.
    /// </summary>
    private BoardTileSlot[] m_tileSlots;

    /// <summary>
    /// Tile footprint in local units: x across a column, y the height of one layer, z along a row
    /// of board y.
    /// </summary>
    private Vector3 m_tileSize = new Vector3(1f, 0.4f, 1f);

    public int Width
    {
        get
        {
            return m_width;
        }
    }

    public int Height
    {
        get
        {
            return m_height;
        }
    }

    public int Depth
    {
        get
        {
            return m_depth;
        }
    }


    public Transform GetTileTransformParent()
    {
        return m_tileTransformParent;
    }

    public void InitialiseTileGrid(int width, int height, int depth)
    {
        // Slots are created once here and reused; tiles move in and out of them through SetTile,
        // while the slots themselves stay in place.
        m_tileSlots = new BoardTileSlot[width * height * depth];

        m_width = width;
        m_height = height;
        m_depth = depth;

        for (int zPosition = 0; zPosition < depth; zPosition++)
        {
            for (int yPosition = 0; yPosition < height; yPosition++)
            {
                for (int xPosition = 0; xPosition < width; xPosition++)
                {
                    BoardTileSlot boardTileSlot = new BoardTileSlot(xPosition, yPosition, zPosition);
                   
                    int index = GetIndexForBoardPosition(xPosition, yPosition, zPosition);
                    m_tileSlots[index] = boardTileSlot;
                }
            }
        }
        Vector3 localScale = m_tileTransformParent.localScale;
        // Scales the board so the larger of width and height spans about six tiles, enlarging at
        // most to 6 / 4.2 ≈ 1.43: 8×6 gives 6/8 = 0.75, 6×6 gives 1 and 3×3 gives 1.43. The factor
        // multiplies the parent's current scale rather than replacing it.
        m_tileTransformParent.localScale = localScale * (6f / Mathf.Max(4.2f, Mathf.Max(m_width, m_height)));
    }

    public void UpdateTileTextVisibility()
    {
        for (int yPosition = 0; yPosition < m_height; yPosition++)
        {
            for (int xPosition = 0; xPosition < m_width; xPosition++)
            {
                // The scan runs from the bottom layer up to z = 0, so the last tile assigned to
                // topTile is the highest one; every tile is hidden first and only that one is
                // shown again.
                TileController topTile = null;

                //set all text false and find top tile in column
                for (int zPosition = m_depth-1; zPosition >= 0; zPosition--)
                {
                    TileController tile = GetTileController(xPosition, yPosition, zPosition);

                    // skip over empty tile spaces
                    if (tile != null)
                    {
                        topTile = tile;
                        tile.SetTextVisible(false);
                    }
                }

                //show text on top tile
                if (topTile != null)
                {
                    topTile.SetTextVisible(true);
                }
            }
        }
    }

    private int GetIndexForBoardPosition(int xPosition, int yPosition, int zPosition)
    {
        // Layers are stored as consecutive width × height blocks, row-major within a layer: on a
        // 4×3 board, (2,1,1) maps to 1·12 + 1·4 + 2 = 18.
        return zPosition * m_width * m_height + yPosition * m_width + xPosition;
    }

    private BoardTileSlot GetTileSlot(Vector3 boardPosition)
    {
        // The casts truncate, so the vector should already hold whole board coordinates.
        return GetTileSlot((int)boardPosition.x, (int)boardPosition.y, (int)boardPosition.z);
    }

    public BoardTileSlot GetTileSlot(int xBoardPosition, int yBoardPosition, int zBoardPosition)
    {
        // Out-of-range coordinates return null instead of indexing the array, which
        // GetTileController and GetTileSlotAtLocalPoint pass on as no slot or no tile for points
        // off the board.
        if (xBoardPosition >= 0 && xBoardPosition < m_width && yBoardPosition >= 0 && yBoardPosition < m_height && zBoardPosition >= 0 && zBoardPosition < m_depth)
        {
            int index = GetIndexForBoardPosition(xBoardPosition, yBoardPosition, zBoardPosition);
            return m_tileSlots[index];
        }
        return null;
    }
 
    public BoardTileSlot GetTileSlot(int xBoardPosition, int yBoardPosition)
    {
        if (xBoardPosition >= 0 && xBoardPosition < m_width && yBoardPosition >= 0 && yBoardPosition < m_height)
        {
            // Walks from the bottom layer toward the top and returns the first empty slot, the
            // place where a tile dropped into this column would rest; a full or out-of-range
            // column yields null.
            for (int zBoardPosition = m_depth - 1; zBoardPosition >= 0; zBoardPosition--)
            {
                int index = GetIndexForBoardPosition(xBoardPosition, yBoardPosition, zBoardPosition);
                
                if (m_tileSlots[index].GetTile() == null)
                {
                    return m_tileSlots[index];
                }
            }
            return null;
        }
        return null;
    }

    public TileController GetTileController(int xBoardPosition, int yBoardPosition, int zBoardPosition)
    {
        var bp = GetTileSlot(xBoardPosition, yBoardPosition, zBoardPosition);
        if (bp != null)
        {
            return bp.GetTile();
        }
        return null;
    }

    public TileController GetTopTileController(int xBoardPosition, int yBoardPosition)
    {
        // z counts down from the top, so the first tile found is the topmost in the column; an
        // empty or out-of-range column gives null.
        for (int z = 0; z < m_depth; z++)
        {
            var tile = GetTileController(xBoardPosition, yBoardPosition, z);
            if (tile != null)
            {
                return tile;
            }
        }
        return null;
    }

    public List<TileController> GetAllTileControllers()
    {
        // Occupied slots come back in array order, layer by layer from z = 0, not grouped by
        // column.
        return m_tileSlots.Where(bp => bp.GetTile() != null).Select(bp => bp.GetTile()).ToList();
    }

    public void AddTile(TileController tile, int xPosition, int yPosition, int zPosition)
    {
        BoardTileSlot bp = GetTileSlot(xPosition, yPosition, zPosition);
        // The coordinates must be on the board, or GetTileSlot returns null and SetTile is called
        // on null.
        bp.SetTile(tile);


        Transform transform = tile.GetComponent<Transform>();
        // Reparenting before setting localPosition makes the position relative to the tile parent,
        // which is the space BoardToLocalSpace produces.
        transform.parent = m_tileTransformParent;
        transform.localPosition = BoardToLocalSpace(new Vector3(xPosition, yPosition, zPosition));
        transform.localRotation = Quaternion.identity;

        tile.Place(new Vector3(xPosition, yPosition, zPosition));

        // z + 1 is the layer underneath; that tile is now covered and hides its text, and
        // RemoveTile shows it again.
        TileController tc = GetTileController(tile.PositionX, tile.PositionY, tile.PositionZ + 1);
        if (tc != null)
            tc.SetTextVisible(false);
    }

    //grid 1x1
    public Vector3 BoardToLocalSpace(Vector3 boardPosition)
    {
        // Centres the grid on the parent's origin and stacks layers upward from local y = 0 at z =
        // depth − 1. On a 4×4×3 board with the default tile size, board (0,0,0) becomes (−2 + 0.5,
        // 2·0.4, −2 + 0.5) = (−1.5, 0.8, −1.5) and (3,3,2) becomes (1.5, 0, 1.5).
        var center = new Vector3();        
        center.x = m_width * m_tileSize.x;
        center.z = m_height * m_tileSize.z;

        var localPosition = new Vector3();
        localPosition.x = boardPosition.x * m_tileSize.x;
        localPosition.y = (m_depth-boardPosition.z-1) * m_tileSize.y;
        // Board y runs along local z because the board lies flat in the parent's horizontal plane.
        localPosition.z = boardPosition.y * m_tileSize.z;

        var offset = 0.5f * m_tileSize;
        // The half-tile offset centres tiles in x and z only; vertically each layer sits at its
        // base height.
        offset.y = 0;
        
        localPosition = localPosition - 0.5f * center + offset;

        return localPosition;
    }

    //grid 1x1
    public Vector3 LocalToBoardSpace(Vector3 localPosition)
    {
        // Reverses BoardToLocalSpace and rounds to the nearest cell: on the 4×4×3 board, local
        // (−1.5, 0.8, −1.5) shifts to (0, 0.8, 0), giving column 0, layer 3 − 2 − 1 = 0 and row 0.
        // Results outside the grid are returned unchanged, and GetTileSlot turns them into null.
        var center = new Vector3();
        center.x = m_width * m_tileSize.x;
        center.z = m_height * m_tileSize.z;

        var offset = 0.5f * m_tileSize;
        offset.y = 0;
        var boardPosition = localPosition + 0.5f * center- offset;
       
        boardPosition.x = Mathf.RoundToInt(boardPosition.x / m_tileSize.x);
        boardPosition.y = m_depth - Mathf.RoundToInt(boardPosition.y / m_tileSize.y)-1;
        boardPosition.z = Mathf.RoundToInt(boardPosition.z / m_tileSize.z);

        // Swaps the layer into z and the row into y, so the result uses the same (x, y, z) layout
        // as board positions.
        var temp = boardPosition.z;
        boardPosition.z = boardPosition.y;
        boardPosition.y = temp;

        return boardPosition;
    }

    public void AddTile(TileController tile, BoardTileSlot bp, bool animated = false)
    {
        // Does nothing when the tile is null or the slot is occupied. Unlike the coordinate
        // overload, it leaves the text visibility of the tile below unchanged.
        if (tile != null && bp.GetTile() == null)
        {
            bp.SetTile(tile);

            var transform = tile.GetComponent<Transform>();
            // When animated, the transform stays where it is and only the slot and the tile's own
            // placement change.
            if (!animated)
            {
                transform.parent = m_tileTransformParent;             
                transform.localPosition = BoardToLocalSpace(bp.GetBoardPosition());                
                transform.localRotation = Quaternion.identity;
            }
            
            tile.Place(bp.GetBoardPosition());
        }
    }

    public TileController RemoveTile(TileController tile)
    {
        // The slot comes from the tile's BoardPosition, which must be on the board; the value
        // returned is whatever that slot held, or null if it was empty.
        BoardTileSlot bp = GetTileSlot(tile.BoardPosition);
        TileController t = bp.GetTile();
        if (t != null)
        {
            // The tile leaves the slot and is flagged as out of the board, but its transform and
            // parent are left as they are.
            t.inBoard = false;
            bp.SetTile(null);

            // The tile underneath is uncovered and shows its text again, undoing what AddTile hid.
            TileController tc = GetTileController(tile.PositionX, tile.PositionY, tile.PositionZ + 1);
            if (tc != null)
                tc.SetTextVisible(true);
        }
        return t;
    }

    /// <summary>
    /// Collects the top tile of each non-empty column. Columns whose bottom-layer tile is a glyph
    /// tile are inserted at the front, so they come first in reverse scan order: columns A (glyph),
    /// B and C (glyph), scanned in that order, yield C, A, B.
    /// </summary>
    public List<TileController> GetTopTilesGlyphBias()
    {
        List<TileController> topTiles = new List<TileController>();
        for(int y = 0;y < m_height; y++)
        {
            for(int x = 0; x < m_width; x++)
            {
                bool pushCol = false;
                TileController bottomTile = GetTileController(x, y, m_depth - 1);
                if(bottomTile != null && bottomTile.tileData.Type == TileType.GlyphTile)
                {
                    pushCol = true;
                }
                for (int z = 0; z < m_depth; z++)
                {
                    TileController t = GetTileController(x, y, z);
                    if (t != null)
                    {
                        if (pushCol)
                        {                           
                            topTiles.Insert(0, t);
                        }
                        else
                        {
                            topTiles.Add(t);
                        }
                        break;
                    }
                }
            }
        }
        return topTiles;
    }

    public List<TileController> GetTopTiles()
    {
        // One entry per column at index y·width + x; the null check keeps the first tile met from
        // z = 0, the topmost. Empty columns are filtered out at the end, which leaves the columns
        // in row-major order.
        TileController[] topTiles = new TileController[m_width * m_height];

        for (int y = 0; y < m_height; y++)
        {
            for (int x = 0; x < m_width; x++)
            {
                for (int z = 0; z < m_depth; z++)
                {
                    int index = y * m_width + x;
                    if (topTiles[index] == null)
                    {
                        topTiles[index] = GetTileController(x, y, z);
                    }          
                }
            }
        }
        return topTiles.Where (t=>t != null).ToList();
    }

    /// <summary>
    /// For each column, keeps the tile with the smallest z, the highest layer, whose letter is '-'.
    /// Layers are the outer loop, so the first match in a column wins, and columns with no such
    /// tile are dropped.
    /// </summary>
    public List<TileController> GetLowestUnpopulatedTiles()
    {
        TileController[] unpopulatedTiles = new TileController[m_height * m_width];

        for (int z = 0; z < m_depth; z++)
        {
            for (int y = 0; y < m_height; y++)
            {
                for (int x = 0; x < m_width; x++)
                {
                    int index = y * m_width + x;
                    var tileController = GetTileController(x, y, z);
                    if (unpopulatedTiles[index] == null && tileController != null)
                    {
                        if (tileController.tileData.Letter == '-')
                        {
                            unpopulatedTiles[index] = tileController;
                        }
                    }
                }
            }
        }
        return unpopulatedTiles.Where(t => t != null).ToList();
    }

    public BoardTileSlot RaycastForEmptyTileSlot(Ray ray, out Vector3 intersectPointLocal)
    {
        BoardTileSlot emptySlot = null;
        // The out point stays zero unless an empty slot is returned.
        intersectPointLocal = Vector3.zero;

        // Only the top layer's plane is intersected; the depth is then found by walking down the
        // hit column.
        Plane plane = GetPlaneForDepth(0);

        float enter;
        if (plane.Raycast(ray, out enter))
        {
            Vector3 intersectPoint = ray.GetPoint(enter);
            // Converting into the tile parent's space lets LocalToBoardSpace find the column under
            // the hit point.
            Vector3 localPoint = m_tileTransformParent.transform.InverseTransformPoint(intersectPoint);

            BoardTileSlot bp = GetTileSlotAtLocalPoint(localPoint);

            if (bp != null)
            {
                if (bp.GetTile() == null)
                {
                    emptySlot = bp;
                    intersectPointLocal = localPoint;
                }
                // Moves down from layer 1, replacing the candidate with each empty slot and
                // stopping at the first tile, so the result is the empty slot resting on the
                // stack. With depth 3 and a tile only at z = 2 it returns the z = 1 slot; an empty
                // column returns the bottom slot; a full column returns null.
                for (int zPosition = 1; zPosition < m_depth; ++zPosition)
                {
                    BoardTileSlot lowerSlot = GetTileSlot((int)bp.GetBoardPosition().x, (int)bp.GetBoardPosition().y, zPosition);
                    if (lowerSlot != null)
                    {
                        if (lowerSlot.GetTile() == null)
                        {
                            emptySlot = lowerSlot;
                            intersectPointLocal = localPoint;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }
        return emptySlot;
    }

    public TileController RaycastForTile(Ray ray, out Vector3 intersectPointLocal)
    {
        intersectPointLocal = Vector3.zero;

        // Tries each layer's plane from the highest down, so the first tile found is the top one
        // under the ray.
        for (int zPosition = 0; zPosition < m_depth; zPosition++)
        {
            float enter;
            // A ray parallel to a plane, or one pointing away from it, misses that plane. A hit on
            // an empty cell or off the board falls through to the next layer down.
            if (GetPlaneForDepth(zPosition).Raycast(ray, out enter))
            {
                Vector3 localPoint = m_tileTransformParent.InverseTransformPoint(ray.GetPoint(enter));
                BoardTileSlot bp = GetTileSlotAtLocalPoint(localPoint);

                if (bp != null && bp.GetTile() != null)
                {
                    intersectPointLocal = localPoint;
                    return bp.GetTile();
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Builds a plane along the parent's up axis at the base height of the given layer in world
    /// units, matching BoardToLocalSpace's local y scaled by the parent's lossy y scale. On a
    /// depth-3 board, layer 0 lies 2 · 0.4 = 0.8 local units above the parent's origin.
    /// </summary>
    private Plane GetPlaneForDepth(int depth)
    {
        //create plane of intersection

        Vector3 upScaleOffset = (m_depth-depth - 1) * m_tileSize.y * m_tileTransformParent.lossyScale.y * m_tileTransformParent.up;
        Vector3 pos = m_tileTransformParent.position + upScaleOffset;

        return new Plane(m_tileTransformParent.up, pos); ;
    }

    private BoardTileSlot GetTileSlotAtLocalPoint(Vector3 localPoint)
    {
        Vector3 boardPosition = LocalToBoardSpace(localPoint);

        return GetTileSlot((int)boardPosition.x, (int)boardPosition.y, (int)boardPosition.z);
    }

    /// <summary>
    /// For each of the up to eight columns around the tile, finds the lowest empty slot and accepts
    /// it only if it lies within one layer of the tile, at z from tile z − 1 to tile z + 1. Columns
    /// whose bottom tile is a glyph tile are appended; all others are inserted at the front.
    /// </summary>
    public List<BoardTileSlot> ViablePlacementsAroundTile(TileController tile) 
    {
        Vector3 bp = tile.tileData.GetBoardPosition();
        List<BoardTileSlot> placements = new List<BoardTileSlot>();

        for (int x = (int)bp.x-1; x <= bp.x + 1; x++)
        {
            for (int y = (int)bp.y - 1; y <= bp.y + 1; y++)
            {
                if (x >= 0 && x < m_width && y >= 0 && y < m_height)
                {
                    if (x != bp.x || y != bp.y)
                    {
                        bool pushCol = false;
                        TileController bottomTile = GetTileController(x, y, m_depth - 1);
                        if (bottomTile != null && bottomTile.tileData.Type == TileType.GlyphTile)
                        {
                            pushCol = true;
                        }
                        // The scan stops one layer above the tile, so a column filled that high
                        // gives no placement. For a tile at z = 1 on depth 4, a column with tiles
                        // at z = 3 and 2 yields its z = 1 slot. An empty column finds z = 3 first,
                        // more than one layer below, and is rejected.
                        for (int z = m_depth - 1; z >= Mathf.Max(0, (int)bp.z - 1); z--)
                        {
                            // x and y are bounds-checked and z stays within 0..depth − 1, so a
                            // slot always exists here.
                            BoardTileSlot t = GetTileSlot(new Vector3(x, y, z));
                            if (t.GetTile() == null)
                            {
                                if (z > bp.z + 1)
                                {
                                    break;
                                }                               
                                if (!pushCol)
                                {
                                    placements.Insert(0, t);
                                }
                                else
                                {                                   
                                    placements.Add(t);
                                }
                                break;
                            }
                        }

                    }
                }
            }
        }

        return placements;
    }

    /// <summary>
    /// Takes the top tile of each in-range column in the 3×3 block around the position, including
    /// the centre column only with includeMiddle. With checkHeight the top tile must be within one
    /// layer of position.z; a column whose top tile fails that test adds nothing rather than a
    /// lower tile. Glyph-based columns are inserted at the front.
    /// </summary>
    public List<TileController> GetNeighbouringTilesGlyphBias(Vector3 position, bool includeMiddle = false, bool checkHeight = false)
    {
        List<TileController> tcs = new List<TileController>();

        for (int x = (int)position.x - 1; x <= position.x + 1; x++)
        {
            for (int y = (int)position.y - 1; y <= position.y + 1; y++)
            {
                if (x >= 0 && x < m_width && y >= 0 && y < m_height)
                {
                    if (x != position.x || y != position.y || includeMiddle)
                    {
                        bool pushCol = false;
                        TileController bottomTile = GetTileController(x, y, m_depth - 1);
                        if (bottomTile != null && bottomTile.tileData.Type == TileType.GlyphTile)
                        {
                            pushCol = true;
                        }

                        for (int z = 0; z < m_depth; z++)
                        {
                            TileController t = GetTileController(x, y, z);
                            if (t != null)
                            {
                                if (!checkHeight || (Mathf.Abs(z - (int)position.z) <= 1))
                                {
                                    if (pushCol)
                                    {
                                        tcs.Insert(0, t);
                                    }
                                    else
                                    {
                                        tcs.Add(t);
                                    }
                                }
                                break;
                            }
                        }

                    }
                }
            }
        }

        return tcs;
    }


    /// <summary>
    /// Same selection as GetNeighbouringTilesGlyphBias without the glyph ordering. Results land in
    /// a board-sized array at y·width + x, so the list comes back in row-major order whatever the
    /// loop order.
    /// </summary>
    public List<TileController> GetNeighbouringTiles(Vector3 position, bool includeMiddle = false, bool checkHeight = false)
    {
        TileController[] tcs = new TileController[m_width * m_height];

        for (int x = (int)position.x - 1; x <= position.x + 1; x++)
        {
            for (int y = (int)position.y - 1; y <= position.y + 1; y++)
            {
                if (x >= 0 && x < m_width && y >= 0 && y < m_height)
                {
                    if (x != position.x || y != position.y || includeMiddle)
                    {
                        int index = y * m_width + x;
                        if (tcs[index] == null)
                        {
                            for (int z = 0; z < m_depth; z++)
                            {
                                TileController t = GetTileController(x, y, z);
                                if (t != null)
                                {
                                    if (!checkHeight || (Mathf.Abs(z - (int)position.z) <= 1))
                                    {
                                        tcs[index] = t;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        return tcs.Where(tc => tc != null).ToList();
    }

    /// <summary>
    /// Only layers above the tile (smaller z) are checked, so a tile at z = 0 always counts as top.
    /// </summary>
    public bool IsTopTile (TileController tile)
    {
        for (int z = (int) tile.BoardPosition.z - 1; z >= 0; --z)
        {
            if (GetTileController((int)tile.BoardPosition.x, (int)tile.BoardPosition.y, z) != null)
            {
                return false;
            }
        }

        return true;
    }
}
