// The numbers are saved and go into checksums: never reorder.
public enum TileType {
	None = 0,
	DefaultTile = 1,
	ChestTile = 2,
	UnlockTile = 3,
	ShuffleTile = 4,
	StoneTile = 5,
	GlyphTile = 6,
	UnfilledTile = 7
}
