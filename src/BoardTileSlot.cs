using UnityEngine;

/// <summary>
/// One cell of a board grid and the tile it holds, if any.
/// </summary>
public class BoardTileSlot {
	private int m_x;
	private int m_y;
	private int m_z;
	private TileController m_tile;

	public BoardTileSlot(int x, int y, int z) {
		m_x = x;
		m_y = y;
		m_z = z;
	}

	public TileController GetTile() {
		return m_tile;
	}

	public void SetTile(TileController tile) {
		m_tile = tile;
	}

	public Vector3 GetBoardPosition() {
		return new Vector3(m_x, m_y, m_z);
	}

	public bool MatchesXY(int x, int y) {
		return m_x == x && m_y == y;
	}
}
