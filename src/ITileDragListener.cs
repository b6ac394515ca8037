public interface ITileDragListener {
	bool AcceptsTile(TileController tile);
	bool CanPlaceTile(BoardTileSlot slot);
	void TileAdded(TileController tile);
	void TileRemoved(TileController tile);
}
