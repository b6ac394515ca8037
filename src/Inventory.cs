/*
 * Keeps the player's tiles in two lists: usable tiles, each given a new sequential ID, and growing
 * tiles tied to slot IDs that come due over time. A growing tile is created on the first request
 * for its slot and scheduled NEXT_REWARD_HOURS after the latest pending due time. FinishGrowing
 * gives it a letter, and PickGrownTile moves it to the usable list. Reward timing, tile creation
 * and letters come from the AppConfiguration, TileGiftManager and Board singletons, which must
 * exist when these methods run.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class Inventory
{
    public Inventory()
    {
        this.NextTileId = 0;
        this.UsableTiles = new List<TileData>();
        this.GrowingTiles = new List<TileData>();
    }

    /// <summary>
    /// Overwrites any earlier GlobalID. IDs come from a counter that is saved with the inventory,
    /// so they keep increasing across sessions.
    /// </summary>
    public long AddToInventory(TileData tileData)
    {
        long nextTileId = this.NextTileId;
        this.NextTileId += 1;
        tileData.GlobalID = nextTileId;
        this.UsableTiles.Add(tileData);
        return nextTileId;
    }

    public void RemoveFromInventory(long globalId)
    {
        // Only the first tile with this ID is removed; an unknown ID does nothing.
        TileData tileData = this.UsableTiles.Find((TileData item) => item.GlobalID == globalId);
        if (tileData != null)
        {
            this.UsableTiles.Remove(tileData);
        }
    }

    public TileData GetGrowingTile(int tileSlotId)
    {
        TileData result = null;
        // If several growing tiles share the slot ID, the last one in the list is returned.
        foreach (TileData tileData in this.GrowingTiles)
        {
            if (tileData.SlotID == tileSlotId)
            {
                result = tileData;
            }
        }
        if (result == null)
        {
            // Growing tiles are queued: each new one is due NEXT_REWARD_HOURS after the latest due
            // time among existing tiles, or after now if none is later. With the setting at 4
            // hours and a tile already due in 3 hours, the new tile is due in 7.
            result = Fenlera.Singleton<TileGiftManager>.Instance.RewardTile(0, false, false);
            float nextRewardHours = Fenlera.Singleton<AppConfiguration>.Instance.GetConfigurationFloat("NEXT_REWARD_HOURS").Value;
            result.Timestamp = this.GetLatestGrowingTileTimestamp() + TimeSpan.FromHours(nextRewardHours).Ticks;
            result.CreatedTimestamp = DateTime.UtcNow.Ticks;
            result.SlotID = tileSlotId;
            this.GrowingTiles.Add(result);
        }
        return result;
    }

    public DateTime GetLatestGrowingTileTime()
    {
        // The ticks carry no kind, so FromBinary yields an unspecified time, which ToLocalTime
        // treats as UTC.
        return DateTime.FromBinary(this.GetLatestGrowingTileTimestamp()).ToLocalTime();
    }

    /// <summary>
    /// A tile's due time is its Timestamp minus its DetractedTime. The result is the latest of
    /// those times and the current UTC ticks, so it is never in the past.
    /// </summary>
    public long GetLatestGrowingTileTimestamp()
    {
        long ticks = DateTime.UtcNow.Ticks;
        foreach (TileData tileData in this.GrowingTiles)
        {
            if (tileData.Timestamp - tileData.DetractedTime > ticks)
            {
                ticks = tileData.Timestamp - tileData.DetractedTime;
            }
        }
        return ticks;
    }

    public void FinishGrowing(long slotId)
    {
        for (int i = 0; i < this.GrowingTiles.Count; i++)
        {
            TileData tileData = this.GrowingTiles[i];
            // Every growing tile in the slot gets a new letter, and the tile stays in the growing
            // list until PickGrownTile.
            if (tileData.SlotID == slotId)
            {
                int vowelCount = 0;
                foreach (TileData usableTile in this.UsableTiles)
                {
                    if (Board.IsVowel(usableTile.Letter))
                    {
                        vowelCount++;
                    }
                }
                // With 2 vowels in 10 tiles the modifier is 1 - 4/10 = 0.6; an empty inventory
                // holds no vowels and gives 1.
                float rateModifier = (this.UsableTiles.Count > 0) ? (1f - (float)(vowelCount * 2) / this.UsableTiles.Count) : 1f;
                tileData.Letter = Fenlera.Singleton<Board>.Instance.GetRandomLetter(rateModifier);
            }
        }
    }

    /// <summary>
    /// Removes only the first tile in the slot and gives it a fresh GlobalID through
    /// AddToInventory.
    /// </summary>
    public void PickGrownTile(long slotId)
    {
        for (int i = 0; i < this.GrowingTiles.Count; i++)
        {
            TileData tileData = this.GrowingTiles[i];
            if (tileData.SlotID == slotId)
            {
                this.GrowingTiles.RemoveAt(i);
                this.AddToInventory(tileData);
                return;
            }
        }
    }

    /// <summary>
    /// A negative colorId picks a random color; otherwise that color is used. The tile becomes a
    /// shuffle tile when a uniform roll falls below CHANCE_FOR_SHUFFLE_TILE.
    /// </summary>
    private TileData CreateNewUsableTile(int colorId = -1)
    {
        TileType tileType = TileType.None;
        float shuffleTileChance = Fenlera.Singleton<AppConfiguration>.Instance.GetConfigurationFloat("CHANCE_FOR_SHUFFLE_TILE").Value;
        if (UnityEngine.Random.Range(0f, 1f) < shuffleTileChance)
        {
            tileType = TileType.ShuffleTile;
        }
        return new TileData
        {
            Letter = Fenlera.Singleton<Board>.Instance.GetRandomLetter(),
            DetractedTime = 0L,
            ColorID = ((colorId >= 0) ? colorId : Fenlera.Singleton<BoardColorDatasource>.Instance.GetRandom().id),
            Type = tileType
        };
    }

    public DateTime GetDateForLastReward()
    {
        return DateTime.FromBinary(this.LastRewardTimestamp);
    }

    /// <summary>
    /// A LastRewardTimestamp of 0 reads as DateTime.MinValue, so with no timestamp stored the
    /// reward has already passed.
    /// </summary>
    public bool HasPassedNextReward()
    {
        float nextRewardHours = Fenlera.Singleton<AppConfiguration>.Instance.GetConfigurationFloat("NEXT_REWARD_HOURS").Value;
        long ticks = TimeSpan.FromHours(nextRewardHours).Ticks;
        return DateTime.UtcNow.Subtract(this.GetDateForLastReward()).Ticks > ticks;
    }

    /// <summary>
    /// Negative once the reward time has passed.
    /// </summary>
    public TimeSpan GetTimeLeftUntilReward()
    {
        float nextRewardHours = Fenlera.Singleton<AppConfiguration>.Instance.GetConfigurationFloat("NEXT_REWARD_HOURS").Value;
        return this.GetDateForLastReward().AddHours(nextRewardHours).Subtract(DateTime.UtcNow);
    }

    /// <summary>
    /// The returned list is new but holds the stored tile objects.
    /// </summary>
    public List<TileData> GetTilesWithColor(int colorId)
    {
        List<TileData> tiles = new List<TileData>();
        foreach (TileData tileData in this.UsableTiles)
        {
            if (tileData.ColorID == colorId)
            {
                tiles.Add(tileData);
            }
        }
        this.SortTilesAlphabetically(tiles);
        return this.SortTilesAlphabetically(tiles);
    }

    public List<TileData> GetTilesWithType(TileType tileType)
    {
        List<TileData> tiles = new List<TileData>();
        foreach (TileData tileData in this.UsableTiles)
        {
            if (tileData.Type == tileType)
            {
                tiles.Add(tileData);
            }
        }
        return this.SortTilesAlphabetically(tiles);
    }

    /// <summary>
    /// Sorts the given list in place by tile type, then by letter, and returns the same list.
    /// </summary>
    private List<TileData> SortTilesAlphabetically(List<TileData> result)
    {
        result.Sort(delegate(TileData t1, TileData t2)
        {
            int typeCompare = t1.Type.CompareTo(t2.Type);
            if (typeCompare == 0)
            {
                return t1.Letter.CompareTo(t2.Letter);
            }
            return typeCompare;
        });
        return result;
    }

    /// <summary>
    /// Counts growing tiles whose due time InventoryDatasource reports as not yet passed.
    /// </summary>
    public int GrowingTileCount()
    {
        int count = 0;
        for (int i = 0; i < this.GrowingTiles.Count; i++)
        {
            if (!Fenlera.Singleton<InventoryDatasource>.Instance.HasPassedTimestamp(this.GrowingTiles[i]))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Private but marked, so the serializer still writes and restores it.
    /// </summary>
    [JsonProperty]
    private List<TileData> UsableTiles { get; set; }

    [JsonProperty]
    private List<TileData> GrowingTiles { get; set; }

    [JsonProperty]
    private int NextTileId { get; set; }

    /// <summary>
    /// Read with DateTime.FromBinary, so it holds a DateTime's binary form or plain ticks.
    /// </summary>
    [JsonProperty]
    public long LastRewardTimestamp { get; set; }
}
