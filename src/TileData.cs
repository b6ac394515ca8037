/*
 * One tile's saved state: board position, color, letter, type and value, plus the inventory ID,
 * slot and timing fields used by growing tiles. SetPosition clamps positions to zero or above.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class TileData
{
    public TileData()
    {
    }

    /// <summary>
    /// Stone tiles start with a Value of 2 and other types with 0. A cell with no prefilled
    /// character gets the letter '-'.
    /// </summary>
    public TileData(BoardTileBlueprint btb, int colorId, int x, int y, int z)
    {
        this.PositionX = x;
        this.PositionY = y;
        this.PositionZ = z;
        this.Type = btb.GetTileType();
        this.Value = 0;

        if (this.Type == TileType.StoneTile)
        {
            this.Value = 2;
        }

        this.Letter = (btb.GetPrefilledCharacter().HasValue ? btb.GetPrefilledCharacter().Value : '-');
        this.ColorID = colorId;
    }

    [JsonProperty] public int PositionX { get; set; }

    [JsonProperty] public int PositionY { get; set; }

    [JsonProperty] public int PositionZ { get; set; }

    [JsonProperty] public int ColorID { get; set; }

    [JsonProperty] public char Letter { get; set; }

    [JsonProperty] public TileType Type { get; set; }

    [JsonProperty] public long GlobalID { get; set; }

    [JsonProperty] public int SlotID { get; set; }

    [JsonProperty]
    public long CreatedTimestamp { get; set; }

    /// <summary>
    /// Due time in UTC ticks; the inventory subtracts DetractedTime from it to get the effective
    /// due time.
    /// </summary>
    [JsonProperty]
    public long Timestamp { get; set; }

    [JsonProperty]
    public long DetractedTime { get; set; }

    [JsonProperty]
    public int Value { get; set; }

    public Vector3 GetBoardPosition()
    {
        return new Vector3(this.PositionX, this.PositionY, this.PositionZ);
    }

    /// <summary>
    /// Negative coordinates are logged and clamped to 0, so (-1, 3, 0) is stored as (0, 3, 0).
    /// </summary>
    public void SetPosition(int xPosition, int yPosition, int zPosition)
    {

        if( xPosition < 0 || yPosition < 0 || zPosition < 0 )
        {
            DebugLog.LogWarning( "[TileData] SetPosition was passed dangerous invalid position" );
        }
        this.PositionX = Mathf.Max( xPosition, 0 );
        this.PositionY = Mathf.Max( yPosition, 0 );
        this.PositionZ = Mathf.Max( zPosition, 0 );
    }
}
