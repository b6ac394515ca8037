/*
 * Inventory logic for levels that start fresh. SetupForLevel adds GivenTileCount default tiles
 * with random letters, then GivenShuffleTileCount blank shuffle tiles, all in the board's color.
 * Removed tiles are either returned to their inventory slots or discarded.
 */
using UnityEngine;

[RequireComponent(typeof(InventoryController))]
public class ResettingInventoryLogic : BaseInventoryLogics {
	
	public override void SetupForLevel(BoardData boardData) {
		for(int index = 0; index < boardData.GivenTileCount; index++) {
			AddTile(new TileData {
				PositionX = 0,
				PositionY = 0,
				PositionZ = 0,
				Letter = Fenlera.Singleton<Board>.Instance.GetRandomLetter(),
				ColorID = boardData.ColorID,
				Type = TileType.DefaultTile
			});
		}

		for(int index = 0; index < boardData.GivenShuffleTileCount; index++) {
			AddTile(new TileData {
				PositionX = 0,
				PositionY = 0,
				PositionZ = 0,
				Letter = ' ',
				ColorID = boardData.ColorID,
				Type = TileType.ShuffleTile
			});
		}
	}

	public override void ReturnRemovedTiles() {
		foreach(TileController tile in removedTiles) {
			inventoryController.AddItem(tile.GetComponent<InventoryItem>(), GetIndexForTile(tile.tileData), true);
		}
		// The list is cleared after the loop, because changing it inside the foreach would throw.
		removedTiles.Clear();
	}

	public override void FlushRemovedTiles() {
		removedTiles.Clear();
	}
}
