/*
 * Stores one board's saved state, built from a level blueprint and written to JSON with only the
 * marked members. The blueprint constructor copies the board's size, a checksum, each non-null
 * tile and each glyph. Later play updates the tile layout, counters and flags.
 * RoomData.SyncWithBlueprint reads MatchesBlueprint, Interacted and Unlocked to decide whether
 * this saved progress is kept after the blueprint changes.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject( MemberSerialization.OptIn )]
public class BoardData
{
    /// <summary>
    /// Used by the JSON deserializer, which then fills the marked members.
    /// </summary>
    public BoardData()
    {
    }

    public BoardData( LevelBlueprint fromBlueprint )
    {
        ColorID = 0;

        LevelID = fromBlueprint.GetIdentifer();
        Width = fromBlueprint.GetWidth();
        Height = fromBlueprint.GetHeight();
        Depth = fromBlueprint.GetDepth();
        TileData = new List<TileData>();

        // The loops run over depth, then height, then width, so TileData is ordered by z, then y,
        // then x. Empty blueprint cells are skipped rather than stored.
        for( int depth = 0; depth < fromBlueprint.GetDepth(); depth++ )
        {
            for( int height = 0; height < fromBlueprint.GetHeight(); height++ )
            {
                for( int w = 0; w < fromBlueprint.GetWidth(); w++ )
                {
                    BoardTileBlueprint blueprint = fromBlueprint.GetTileAt( w , height , depth );
                    if( blueprint != null )
                    {
                        TileData.Add( new global::TileData( blueprint , ColorID , w , height , depth ) );
                    }
                }
            }
        }
        // A saved board counts as matching a blueprint only while the two checksums are equal; see
        // MatchesBlueprint.
        m_checksum = fromBlueprint.GetChecksum();
        m_glyphData = new GlyphData[ fromBlueprint.AllGlyphs.Length ];
        for( int i = 0; i < m_glyphData.Length; i++ )
        {
            m_glyphData[ i ] = new GlyphData( fromBlueprint.AllGlyphs[ i ] );
        }
    }

    public bool MatchesBlueprint( LevelBlueprint lb )
    {
        return lb.GetChecksum() == m_checksum;
    }

    [JsonProperty] public int ColorID { get; private set; }
    [JsonProperty] public string LevelID { get; private set; }
    [JsonProperty] public List<TileData> TileData { get; private set; }
    [JsonProperty] private string m_checksum;
    [JsonProperty] public TileData UnlockTile { get; set; }

    [JsonProperty] public int GivenTileCount { get; set; }
    [JsonProperty] public int GivenShuffleTileCount { get; set; }

    [JsonProperty] private GlyphData[] m_glyphData;

    [JsonProperty] public bool Interacted { get; private set; }

    public GlyphData[] Glyphs { get { return m_glyphData; } }

    [JsonProperty] public bool Unlocked { get; set; }

    public void IncrementInventoryTilesUsed( int tilesUsed )
    {
        NumberOfInventoryTilesUsed += tilesUsed;
    }

    public void AddTimeSpentInBoard( float timeInSeconds )
    {
        TotalTimeSpentInBoard += timeInSeconds;
    }

    public void OnWordSwiped()
    {
        WordsSwiped++;
    }

    /// <summary>
    /// Replaces the list by reference and marks the board as played. A played board is kept through
    /// a blueprint sync even if its checksum no longer matches.
    /// </summary>
    public void UpdateTileLayout( List<global::TileData> updatedLayout )
    {
        Interacted = true;
        TileData = updatedLayout;
    }

    [JsonProperty] public int Width { get; private set; }

    [JsonProperty] public int Height { get; private set; }

    [JsonProperty] public int Depth { get; private set; }

    [JsonProperty] public int TutorialStep { get; set; }

    [JsonProperty] public int WordsSwiped { get; private set; }

    [JsonProperty] public int NumberOfInventoryTilesUsed { get; private set; }

    [JsonProperty] public float TotalTimeSpentInBoard { get; private set; }
}
