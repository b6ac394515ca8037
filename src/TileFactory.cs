/*
 * Instantiates tile and board prefabs as a singleton. CreateTileWithType maps each TileType to its
 * prefab, with glyph tiles using unlockButtonPrefab, and CreateTileFromTileData adds
 * TileController setup on top of it.
 */
using UnityEngine;
using Fenlera;

public class TileFactory : Singleton<TileFactory> {
    public GameObject normalTilePrefab;
    public GameObject chestTilePrefab;
    public GameObject unlockTilePrefab;
	public GameObject shuffleTilePrefab;
	public GameObject stoneTilePrefab;
    public GameObject unlockButtonPrefab;
    public GameObject growingTilePrefab;
    public GameObject boardControllerPrefab;
    public GameObject doorBoardControllerPrefab;

    /// <summary>
    /// The prefab for the type must carry a TileController, since Setup is called on it straight
    /// away.
    /// </summary>
    public GameObject CreateTileFromTileData(TileData tileData) {
        GameObject go = CreateTileWithType(tileData.Type);
        TileController tc = go.GetComponent<TileController>();
        tc.Setup(tileData);

        return go;
    }

    public GameObject CreateTileWithType(TileType type) {
        switch (type) {
        case TileType.DefaultTile:
            return Instantiate<GameObject>(normalTilePrefab);
        case TileType.ChestTile:
            return Instantiate<GameObject>(chestTilePrefab);
        case TileType.UnlockTile:
            return Instantiate<GameObject>(unlockTilePrefab);
        case TileType.ShuffleTile:
            return Instantiate<GameObject>(shuffleTilePrefab);
		case TileType.StoneTile:
			return Instantiate<GameObject>(stoneTilePrefab);
        case TileType.GlyphTile:
            return Instantiate<GameObject>(unlockButtonPrefab);
        }
        // Any type not handled above, such as UnfilledTile, gets a normal tile.
        return Instantiate<GameObject>(normalTilePrefab);
    }

    public GameObject CreateGrowingTile() {
        return Instantiate<GameObject>(growingTilePrefab);
    }

    public GameObject CreateBoardController() {
        return Instantiate<GameObject>(boardControllerPrefab);
    }

    public GameObject CreateDoorBoardController() {
        return Instantiate<GameObject>(doorBoardControllerPrefab);
    }
}
