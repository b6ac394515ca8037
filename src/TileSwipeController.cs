/*
 * Turns a mouse swipe over board tiles into a chain of adjacent selected tiles and hands that
 * chain to the board logic on release. A press starts the word preview and selects the first tile
 * under the cursor. While the button is held, each frame extends the chain with a neighbouring
 * tile, or retracts it when the cursor moves back to the previous tile, updating hover state,
 * sounds, tints and preview. Releasing passes a copy of the selection to BoardLogic and clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using WingroveAudio;

[RequireComponent (typeof(BoardTilePlacement))]
public class TileSwipeController : MonoBehaviour {
	
	[SerializeField]
	BoardLogic m_boardLogic;

	[SerializeField]
	TileTintController m_tileTinter;

	[SerializeField]
	BoardTilePlacement m_tilePlacement;

	[SerializeField]
	SwipeWordPreview m_wordPreview;

	List<TileController> m_selection = new List<TileController>(16);
	BoardSoundController m_soundController;

	/// <summary>
	/// −1 means no swipe is running; a press sets it to 1 only if that press hovered or selected a
	/// tile.
	/// </summary>
	int touchId = -1;

	TileController m_currentlyHoveringTile;
	
	void Awake() {
		m_soundController = GameObject.FindObjectOfType<BoardSoundController>();
	}

	void Update() {
		if (Input.GetMouseButtonDown (0)) {
			m_wordPreview.StartSelection ();

			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

			InputDrag(ray);
		
			if (m_selection.Count > 0 || m_currentlyHoveringTile) {
				touchId = 1;
			}
		}

		if (touchId >= 0) {
			if (Input.GetMouseButton(0)) {
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				InputDrag(ray);
			}

			if (Input.GetMouseButtonUp(0)) {
				touchId = -1;
				// A copy is passed because Unselect clears the list right after.
				m_boardLogic.SetSelection (m_selection.GetRange(0, m_selection.Count));
				Unselect ();

				if(m_currentlyHoveringTile != null) {
					m_currentlyHoveringTile.SetNotHovering();	
					m_currentlyHoveringTile = null;
				}
			}
		}
	}

	public void InputDrag(Ray ray) {
		Vector3 projectedPoint;
		TileController tileController = m_tilePlacement.RaycastForTile(ray, out projectedPoint);

		if (tileController != null) {
			if(m_currentlyHoveringTile != null && m_currentlyHoveringTile != tileController) {
				m_currentlyHoveringTile.SetNotHovering();	
			}

			tileController.SetHovering(projectedPoint);

			m_currentlyHoveringTile = tileController;

			if (CanTileBeSelected (tileController)) {
				// A tile joins only when the cursor is near its centre, except the first tile,
				// which joins from anywhere on it.
				if (IsInDragRadius (tileController, projectedPoint) || m_selection.Count ==0) {
					if (m_boardLogic.CanTileBeSelected (tileController)) {
						if (m_selection.Contains (tileController)) {
							int idx = m_selection.IndexOf (tileController);
							// Moving back onto the second-to-last tile drops the last one: with A,
							// B, C selected, hovering B removes C. Other tiles already in the
							// selection are ignored.
							if (idx == m_selection.Count - 2) {
								TileController last = m_selection[m_selection.Count - 1];
								m_selection.Remove (last);
								WingroveRoot.Instance.PostEvent("TILESELECT");
								last.SetUnselected ();
								if(m_soundController != null) {
									m_soundController.SelectionRetract(m_selection);
								}
								m_tileTinter.OnSelectionRetract(m_selection);
								m_wordPreview.UpdatedSelection(m_selection);
							}
						} else {
							tileController.SetSelected ();
							m_selection.Add (tileController);
							WingroveRoot.Instance.PostEvent("TILESELECT");
							if(m_soundController != null) {
								m_soundController.SelectionAdd(m_selection);
							}

							m_tileTinter.OnSelectionAdd(m_selection);

							m_boardLogic.OnSelectionAdd(m_selection);
							m_wordPreview.UpdatedSelection(m_selection);
						}
					}
				}
			}
		}
		else {
			if(m_currentlyHoveringTile != null) {
				m_currentlyHoveringTile.SetNotHovering();	
				m_currentlyHoveringTile = null;
			}
		}
	}
	public void CancelSwipe() {
		touchId = -1;
		if (m_selection.Count > 0) {
			// The preview shows a wrong word only if tiles were selected.
			m_wordPreview.IncorrectWord();
		}

		Unselect();
	}
	public bool CanTileBeSelected(TileController tileController) {
		bool result = false;
		// Any tile may start a chain. After that, a tile must differ from the last one and be
		// within one step on every board axis, diagonals included, so (2,3,0) may follow (3,4,0)
		// but not (4,3,0).
		if (m_selection.Count == 0) {
			result = true;
		}
		else {
			TileController lastTile =m_selection[m_selection.Count - 1];
			if(lastTile == tileController) {
				result = false;
			}
			else if (Mathf.Abs(lastTile.BoardPosition.x - tileController.BoardPosition.x) <= 1 && Mathf.Abs(lastTile.BoardPosition.y - tileController.BoardPosition.y) <= 1 && Mathf.Abs(lastTile.BoardPosition.z - tileController.BoardPosition.z) <= 1) {
				result = true;
			}
		}
		return result;
	}
	bool IsInDragRadius(TileController tile, Vector3 selectionPoint) {
		Vector3 difference = selectionPoint - tile.gameObject.transform.localPosition;
		// Squared distance in the x–z plane under 0.2, a radius of about 0.45 around the tile's
		// local position.
		return (difference.x * difference.x + difference.z * difference.z) < 0.2f;
	}
	void Unselect() {
		foreach(TileController tilController in m_selection) {
			tilController.SetUnselected ();
		}
		m_selection.Clear ();
	}
	
}
