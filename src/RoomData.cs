/*
 * Saved state for one room: one BoardData per level blueprint, the door-word letters that are
 * prefilled, and the remaining door letters handed out as one unlock tile per board. The
 * constructor builds all of this from a RoomBlueprint. SyncWithBlueprint later rebuilds it against
 * a possibly changed blueprint, keeping saved boards and their unlock letters where it can.
 * Finished boards expose their unlock tiles through GetUnlockInventory.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class RoomData
{

    public RoomData()
    {
    }

    /// <summary>
    /// Example: the door word DOOR with only its first letter prefilled gives unlock tiles O, O and
    /// R. With five boards, the first three boards each get one of them at random and the last two
    /// get none.
    /// </summary>
    public RoomData(RoomBlueprint rb)
    {
        this.m_allBoardData = new BoardData[rb.GetNumberOfBlueprints()];
        this.m_roomIdentifier = rb.GetUniqueIdentifier();

        List<TileData> unlockTiles = this.GetUnlockTiles(rb);

        for (int i = 0; i < rb.GetNumberOfBlueprints(); i++)
        {
            TileData unlockTile = null;
            if (unlockTiles.Count > 0)
            {
                unlockTile = unlockTiles[UnityEngine.Random.Range(0, unlockTiles.Count)];
                unlockTiles.Remove(unlockTile);
            }

            LevelBlueprint blueprint = rb.GetBlueprint(i);
            BoardData data= new BoardData(blueprint);
            data.UnlockTile = unlockTile;
            this.m_allBoardData[i] = data;
        }

        this.SetPrefilledTiles(rb);
    }

    public string RoomID { get { return this.m_roomIdentifier; } }
    public int NumberOfBoards { get { return this.m_allBoardData.Length; } }

    /// <summary>
    /// Compares by reference, so only the stored instance is found; otherwise returns -1.
    /// </summary>
    public int GetBoardDataIndex(BoardData bd)
    {
        for (int i = 0; i < this.m_allBoardData.Length; i++)
        {
            if (this.m_allBoardData[i] == bd)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Prefilled tiles are rebuilt from the blueprint first, separately from the board matching
    /// that follows.
    /// </summary>
    public void SyncWithBlueprint(RoomBlueprint rb)
    {
        SetPrefilledTiles(rb);

        BoardData[] syncedData = new BoardData[rb.GetNumberOfBlueprints()];
        for (int i = 0; i < rb.GetNumberOfBlueprints(); i++)
        {
            LevelBlueprint lb = rb.GetBlueprint(i);
            BoardData data = null;

            // Takes the first remaining saved board that matches this blueprint's checksum, or any
            // board that was unlocked or played, and clears its slot so it is used once. Played or
            // unlocked boards are therefore kept even when their checksum differs, filling slots
            // in their saved order.
            for (int j = 0; j < this.m_allBoardData.Length; j++)
            {
                BoardData bd = this.m_allBoardData[j];
                if (bd != null)
                {
                    if (bd.MatchesBlueprint(lb) || bd.Unlocked || bd.Interacted)
                    {
                        this.m_allBoardData[j] = null;
                        data = bd;
                        break;
                    }
                }
            }

            // Slots with no saved board get fresh data; saved boards left unclaimed are dropped.
            if (data == null)
            {
                data = new BoardData(lb);
            }
            syncedData[i] = data;
        }
        this.m_allBoardData = syncedData;

        // Boards are processed in order. Each keeps its unlock tile only while an unclaimed tile
        // with the same letter remains. A board left without one draws a random remaining tile,
        // which can take a letter a later board held before.
        List<TileData> unlockTiles = this.GetUnlockTiles(rb);
        foreach (var data in m_allBoardData)
        {
            if (data.UnlockTile != null)
            {
                bool foundMatch = false;
                foreach (var td in unlockTiles)
                {
                    if (td.Letter == data.UnlockTile.Letter)
                    {
                        foundMatch = true;
                        unlockTiles.Remove(td);
                        break;
                    }
                }

                if (foundMatch == false)
                {
                    data.UnlockTile = null;
                }
            }


            if (data.UnlockTile == null && unlockTiles.Count > 0)
            {
                TileData td = unlockTiles[UnityEngine.Random.Range(0, unlockTiles.Count)];
                unlockTiles.Remove(td);
                data.UnlockTile = td;
            }
        }
    }

    /// <summary>
    /// Returns a new list copied from the array; the tile objects are shared.
    /// </summary>
    public List<TileData> GetPrefilledTiles()
    {
        return new List<TileData>(this.m_prefilledTiles);
    }

    /// <summary>
    /// Collects the unlock tile of each unlocked board that has one, in board order.
    /// </summary>
    public List<TileData> GetUnlockInventory()
    {
        List<TileData> unlockInventory = new List<TileData>();
        for (int i = 0; i < this.m_allBoardData.Length; i++)
        {
            BoardData boardData = this.m_allBoardData[i];
            if (boardData.Unlocked && boardData.UnlockTile != null)
            {
                unlockInventory.Add(boardData.UnlockTile);
            }
        }
        return unlockInventory;
    }

    /// <summary>
    /// Indices at or past the board count give null; a negative index throws.
    /// </summary>
    public BoardData GetBoardData(int boardIndex)
    {
        if (boardIndex < this.m_allBoardData.Length)
        {
            return this.m_allBoardData[boardIndex];
        }
        return null;
    }

    /// <summary>
    /// Each prefilled door letter becomes an unlock tile with x equal to its position in the word,
    /// y and z set to 0, and GlobalID -1.
    /// </summary>
    private void SetPrefilledTiles(RoomBlueprint rb)
    {
        List<TileData> prefilledTiles = new List<TileData>();
        string doorUnlockWord = rb.GetDoorUnlockWord();
        bool[] prefilledLetters = rb.GetPrefilledLetters();
        for (int i = 0; i < doorUnlockWord.Length; i++)
        {
            if (prefilledLetters[i])
            {
                TileData item = new TileData
                {
                    Type = TileType.UnlockTile,
                    Letter = doorUnlockWord[i],
                    GlobalID = -1L,
                    PositionX = i,
                    PositionY = 0,
                    PositionZ = 0
                };
                prefilledTiles.Add(item);
            }
        }
        this.m_prefilledTiles = prefilledTiles.ToArray();
    }

    public int GetNumberOfBoardsComplete()
    {
        int completeCount = 0;
        for (int i = 0; i < this.m_allBoardData.Length; i++)
        {
            if (this.m_allBoardData[i].Unlocked)
            {
                completeCount++;
            }
        }
        return completeCount;
    }

    /// <summary>
    /// Returns the door letters that are not prefilled, in word order and without positions;
    /// repeated letters stay separate tiles.
    /// </summary>
    private List<TileData> GetUnlockTiles(RoomBlueprint rb)
    {
        List<TileData> unlockTiles = new List<TileData>();
        string doorUnlockWord = rb.GetDoorUnlockWord();
        // Both helpers index this array by the door word's positions, so it must be at least as
        // long as the word.
        bool[] prefilledLetters = rb.GetPrefilledLetters();
        for (int i = 0; i < doorUnlockWord.Length; i++)
        {
            if (!prefilledLetters[i])
            {
                char letter = doorUnlockWord[i];
                TileData item = new TileData
                {
                    Type = TileType.UnlockTile,
                    Letter = letter,
                    GlobalID = -1L
                };
                unlockTiles.Add(item);
            }
        }
        return unlockTiles;
    }

    /// <summary>
    /// Set by the blueprint constructor or the deserializer; the parameterless constructor leaves
    /// it null.
    /// </summary>
    [JsonProperty] private BoardData[] m_allBoardData;

    [JsonProperty] private string m_roomIdentifier;

    [JsonProperty] private TileData[] m_prefilledTiles;
}
