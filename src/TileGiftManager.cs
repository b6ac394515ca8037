using UnityEngine;
using Fenlera;
using System.Collections.Generic;

public class TileGiftManager : Singleton<TileGiftManager> {
	
	private List<BoardTileBlueprint> m_askForTiles = new List<BoardTileBlueprint>();
	
	public void AskForTile(BoardTileBlueprint btb) {
		m_askForTiles.Add(btb);
	}

    public List<TileData> RewardBoxTiles(int count, int minimumAmountOfBoosters) {
        int boosterCount = 0;
        List<TileData> tds = new List<TileData>();
        for (int i = 0; i < count; ++i) {
            // Boosters go in the last minimumAmountOfBoosters positions: count 5, minimum 2 gives
            // boosters at indices 3 and 4.
            if (i >= count - minimumAmountOfBoosters && boosterCount < minimumAmountOfBoosters) {
                tds.Add(RewardTile(0, true, true));
            }
            else {
                tds.Add(RewardTile(0, true, false));
            }
        }

        return tds;
    }
	
	/// <summary>
	/// Pending board requests are served first in order; otherwise a shuffle tile by configured
	/// chance, else a random letter.
	/// </summary>
	public TileData RewardTile(int colorId, bool getBonusTiles = true, bool onlyBonusTiles = false) {
        TileData td = new TileData();
		
		// by default, tiles have letters!. If that is not the case, there should be a separate function.
		// This is the only place where a tile is generated randomly right now.
		if (m_askForTiles.Count > 0) {
            BoardTileBlueprint btb = m_askForTiles[0];
			
			char randomChar = Singleton<Board>.Instance.GetRandomLetter();
			
			// We obey whatever character the board uses
			if (btb.GetPrefilledCharacter() != null) {
				randomChar = btb.GetPrefilledCharacter().Value;
			}
			
			td.Type = btb.GetTileType();
			
			td.Letter = randomChar;
			m_askForTiles.Remove(btb);
			
		} else {
			// Check if we should give a bonus tile
			float? chanceToGetBonusTile = Singleton<AppConfiguration>.Instance.GetConfigurationFloat("CHANCE_FOR_SHUFFLE_TILE");
            // A missing configuration value means no random shuffle tiles, but onlyBonusTiles
            // still forces one.
            if (onlyBonusTiles || (chanceToGetBonusTile != null && getBonusTiles && Random.Range(0.0f, 1.0f) < chanceToGetBonusTile.Value)) {

                td.Type = TileType.ShuffleTile;

            }
            else { 
                td.Type = TileType.DefaultTile;

                td.Letter = Singleton<Board>.Instance.GetRandomLetter();
            }
		}
		
		// Choose a color
		if (colorId < 0) {
            td.ColorID = Singleton<BoardColorDatasource>.Instance.GetRandom().id;
		} else {
            td.ColorID = colorId;
		}

        return td;
	}
	
	public void RewardTiles(int tileCount, int colorId) {
		
		// All the new tiles we have for player
		List<TileController> tiles = new List<TileController>();
		
		for (int i = 0; i < tileCount; i ++) {
            var td = RewardTile(colorId, true, false);
			
            var go = Singleton<TileFactory>.Instance.CreateTileWithType(td.Type);
			TileController c = go.GetComponent<TileController>();
			c.Setup(td);
			
			// Tiles start inactive; the inventory decides when to show them.
			c.gameObject.SetActive(false);
			
			// Store it!
			tiles.Add(c);
		}
		
		int slotCounter = 0;
		foreach (TileController c in tiles) {
			// Each tile gets its position within the batch and the batch size.
			Singleton<InventoryDatasource>.Instance.AddTileToInventory(c, tileCount, slotCounter);
			
			slotCounter ++;
		}
		
		// Save inventory
		Singleton<SaveDataManager>.Instance.Save();
	}
}
