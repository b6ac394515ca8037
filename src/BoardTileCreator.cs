/*
 * Builds a board's tile objects from BoardData and then fills them with letters. LoadBoard sizes
 * the grid, creates a tile for each filled TileData entry, turning top-layer tiles that share x
 * and y with a glyph into glyph tiles, and only then populates letters. PopulateWithLetters
 * repeatedly takes the last of the lowest unpopulated tiles, grows a random chain from it through
 * GetUnpopulatedChain, and writes random words along the chain, giving leftover single tiles a
 * random letter. A tile whose letter is '-' counts as unpopulated, and '+' marks a tile already
 * taken into a chain.
 */
using System.Collections.Generic;
using UnityEngine;
using Fenlera;

public class BoardTileCreator : MonoBehaviour {
    [SerializeField]
    private BoardTilePlacement m_tilePlacement;
    
    /// <summary>
    /// The grid must exist before AddTile is called, and letters can only be assigned once all
    /// tiles are placed.
    /// </summary>
    public void LoadBoard(BoardData bd) {
        m_tilePlacement.InitialiseTileGrid(bd.Width, bd.Height, bd.Depth);
        SyncWithTileData(bd);
        PopulateWithLetters();
    }

    private void PatchTilesOverGlyphs(BoardData bd) {
        foreach(GlyphData gd in bd.Glyphs) {
            
        }
    }

    /// <summary>
    /// UnfilledTile entries create no object. Only the top layer (Depth-1) is matched against
    /// glyphs, and the match overwrites Type in the passed TileData, so the change stays in bd; if
    /// several glyphs share x and y, the last one supplies glyphData.
    /// </summary>
    private void SyncWithTileData(BoardData bd) {

        List<TileData> tiles = bd.TileData;

        foreach(TileData td in tiles) {
            if(td.Type != TileType.UnfilledTile) {
                GlyphData glyphData = null;

				if (td.PositionZ == m_tilePlacement.Depth-1) {
                    foreach(GlyphData gd in bd.Glyphs) {
                        if(gd.x == td.PositionX && gd.y == td.PositionY) {
                            td.Type = TileType.GlyphTile;
                            glyphData = gd;
                        }
                    }
                }

                GameObject tileGO = Singleton<TileFactory>.Instance.CreateTileWithType(td.Type);
                TileController tileController = tileGO.GetComponent<TileController>();
                tileController.Setup(td);
                m_tilePlacement.AddTile(tileController, td.PositionX, td.PositionY, td.PositionZ);
                tileController.transform.localScale = Vector3.one;
                
                if(td.Type == TileType.GlyphTile) {
                    if(glyphData != null) {
                        tileController.GetComponent<GlyphController>().Setup(glyphData);
                    }
                }
            }
        }

        // Called once after every tile is added, so visibility is judged on the full stack.
        m_tilePlacement.UpdateTileTextVisibility();
    }

    /// <summary>
    /// The outer loop rescans after each chain and ends only when no lowest unpopulated tile
    /// remains, so it relies on SetLetter taking each written tile out of that set.
    /// </summary>
    public List<TileController> PopulateWithLetters() {
        List<TileController> lowestUnpopulatedTiles = m_tilePlacement.GetLowestUnpopulatedTiles();
        List<TileController> populatedTiles = new List<TileController>();
        while (lowestUnpopulatedTiles.Count > 0) {
            TileController tileController = lowestUnpopulatedTiles[lowestUnpopulatedTiles.Count-1];

            List<TileController> tilesInSequence = new List<TileController>();
            GetUnpopulatedChain(tileController, tilesInSequence);
            
            while(tilesInSequence.Count > 1) {
                // The integer Range excludes its maximum: a chain of 7 gets a word of 3 to 5
                // letters. Chains shorter than 5 use their full length, e.g. 4 gives a 4-letter
                // word and 2 a 2-letter word; a single tile leaves the loop and gets a random
                // letter below.
                int wordLength = UnityEngine.Random.Range(3, Mathf.Min(6, tilesInSequence.Count));

                if(tilesInSequence.Count < 5) {
                    wordLength = tilesInSequence.Count;
                }
                
                string word = Singleton<Board>.Instance.GetRandomWord(wordLength);

                for(int i = 0; i < word.Length; i++) {
                    tilesInSequence[i].SetLetter(word[i]);
                    populatedTiles.Add(tilesInSequence[i]);
                }

                // Removing word.Length tiles makes the next word start right after the letters
                // just written.
                tilesInSequence.RemoveRange(0, word.Length);
            }

            foreach(TileController tc in tilesInSequence) {
                tc.SetLetter(Singleton<Board>.Instance.GetRandomLetter());
                populatedTiles.Add(tc);
            }

            lowestUnpopulatedTiles = m_tilePlacement.GetLowestUnpopulatedTiles();
        }

        return populatedTiles;
    }

    /// <summary>
    /// Recursive walk: adds the tile, collects unpopulated candidates around it, picks one at
    /// random, marks the current tile '+' so it is not picked again, and continues from the pick;
    /// it stops when no candidate remains, and that last tile stays '-' but is already in the
    /// result.
    /// </summary>
    private void GetUnpopulatedChain(TileController tile, List<TileController> result) {
        result.Add(tile);

        List<TileController> unpopulatedSurroundingTiles = new List<TileController>();

        for(int x = (int)tile.BoardPosition.x-1; x < (int)tile.BoardPosition.x+2; x++) {
            for(int y = (int)tile.BoardPosition.y-1; y < (int)tile.BoardPosition.y+2; y++) {
                for(int z = (int)Mathf.Max(0, tile.BoardPosition.z-0); z < (int)tile.BoardPosition.z+2; z++) {
                    // A column whose tile just below the checked layer is unpopulated is skipped
                    // from that layer up, so the chain never steps onto a tile resting on an
                    // unpopulated one.
                    if (z > 0) {
                        TileController t = m_tilePlacement.GetTileController(x, y, z - 1);
                        if (t != null && t.tileData.Letter == '-') {
                            break;
                        }
                    }

                    // Only the four diagonal columns are candidates, and at most the first
                    // unpopulated tile in each column; from (2,2) the chain can only move to
                    // (1,1), (1,3), (3,1) or (3,3).
                    if (x != tile.BoardPosition.x) {
                        if(y != tile.BoardPosition.y) {
                            TileController t = m_tilePlacement.GetTileController(x, y, z);
                            if (t != null && t.tileData.Letter == '-') {
                                unpopulatedSurroundingTiles.Add(t);
                                break;
                            }
                        }
                    }
                }
            }
        }

        if(unpopulatedSurroundingTiles.Count > 0) {
            TileController tileSelected = unpopulatedSurroundingTiles[UnityEngine.Random.Range(0, unpopulatedSurroundingTiles.Count)];
            tile.tileData.Letter = '+'; // Make it populated so we don't go back to it later

            GetUnpopulatedChain(tileSelected, result);
        }
    }
}
