using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fogs the board's tiles that a tutorial move does not use, and while a tutorial swipe is being
/// made marks the tile at its next position as the suggestion.
/// </summary>
public class TileTintController : MonoBehaviour {
	[SerializeField]
	private BoardTilePlacement m_tilePlacement;

	public Color fogColor = Color.white;
	public float fogClamp = 0.5f;

	private TutorialMove m_tutorialMove;
	private TileController m_suggestion;

	public void SetTutorialMove(TutorialMove move) {
		m_tutorialMove = move;
		UpdateFog();
	}

	public void OnTileAdded(TileController tile) {
		UpdateFog();
	}

	public void OnTileRemoved(TileController tile) {
		tile.ResetFog();
		UpdateFog();
	}

	public void OnSelectionAdd(List<TileController> selection) {
		UpdateSuggestion(selection);
	}

	public void OnSelectionRetract(List<TileController> selection) {
		UpdateSuggestion(selection);
	}

	public void OnSelectionDone(List<TileController> selection) {
		ClearSuggestion(selection);
	}

	public void OnSelectionFailed(List<TileController> selection) {
		ClearSuggestion(selection);
	}

	/// <summary>
	/// A tile is in the move when it is the top tile at one of the move's positions.
	/// </summary>
	private void UpdateFog() {
		foreach(TileController tile in m_tilePlacement.GetAllTileControllers()) {
			if(m_tutorialMove != null && !IsInMove(tile)) {
				tile.AnimateToFog(fogColor, fogClamp, 0.3f);
			}
			else {
				tile.ResetFog();
			}
		}
	}

	private bool IsInMove(TileController tile) {
		foreach(TutorialPosition p in m_tutorialMove.m_positions) {
			if(m_tilePlacement.GetTopTileController(p.posX, p.posZ) == tile) {
				return true;
			}
		}
		return false;
	}

	private void UpdateSuggestion(List<TileController> selection) {
		ClearSuggestion(selection);
		if(m_tutorialMove != null && m_tutorialMove.m_moveType == TutorialMoveType.Swipe && selection.Count < m_tutorialMove.m_positions.Count) {
			TutorialPosition next = m_tutorialMove.m_positions[selection.Count];
			m_suggestion = m_tilePlacement.GetTopTileController(next.posX, next.posZ);
			if(m_suggestion != null && !selection.Contains(m_suggestion)) {
				m_suggestion.SetSelectedSuggestion();
			}
		}
	}

	// Selected tiles are unselected by the swipe itself; only a suggestion outside the selection
	// is cleared here.
	private void ClearSuggestion(List<TileController> selection) {
		if(m_suggestion != null && !selection.Contains(m_suggestion)) {
			m_suggestion.SetUnselected();
		}
		m_suggestion = null;
	}
}
