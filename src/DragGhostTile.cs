/*
 * Shows a looping hint for a drag: a ghost copy of a tile, labelled with its letter, travels again
 * and again from that tile to a board slot. Setup stores the source tile and target slot and must
 * come before ShowGhostTile, which starts the loop. HideGhostTile only clears the shared playing
 * flag; the loop then finishes its pass and deactivates the object. The loop and MoveGhostTile
 * also stop once the source tile is destroyed.
 */
using UnityEngine;
using System.Collections;

public class DragGhostTile : MonoBehaviour {

	private TileController fromTileController;
	private BoardTileSlot targetBoardTileSlot;
	[SerializeField]
	private BoardTilePlacement m_targetBoardTilePlacement;
	[SerializeField]
	private Transform m_transform;
	[SerializeField]
	private Animation m_animation;
	[SerializeField]
	private TextMesh m_textMesh;
	public Vector3 startOffset;

	private bool playing;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public bool IsPlaying() {
		return playing;
	}

	public void Setup(TileController tile, BoardTileSlot tileSlot) {
		fromTileController = tile;
		targetBoardTileSlot = tileSlot;
		m_textMesh.text = tile.tileData.Letter.ToString();
	}

	public void ShowGhostTile() {
		this.gameObject.SetActive(true);
		playing = true;
		// Stops a loop left from an earlier show so that only one coroutine moves the ghost.
		StopAllCoroutines ();
		StartCoroutine (LoopGhostTile ());
	}

	public void HideGhostTile() {
		playing = false;
	}

	IEnumerator LoopGhostTile() {
		yield return new WaitForSeconds(0.4f);
		while (playing && fromTileController != null) {
			// Copies the tile's local pose under the tile's own parent, then reparents; the parent
			// setter keeps the world pose, so the ghost starts right over the tile but moves in
			// board space.
			m_transform.parent = fromTileController.transform.parent;
			m_transform.localPosition = fromTileController.transform.localPosition + startOffset;
			m_transform.rotation = fromTileController.transform.rotation;
			m_transform.localScale = fromTileController.transform.localScale;
			m_transform.parent = m_targetBoardTilePlacement.GetTileTransformParent();
			m_animation.Play("GhostTileShow");
			yield return MoveGhostTile(1f);
			if (fromTileController != null) {
				m_animation.Play ("GhostTileHide");
				while (m_animation.isPlaying) {
					yield return null;
				}
			}
		}
		// HideGhostTile only clears the flag, and the loop ends after the pass in progress. A new
		// ShowGhostTile made before then stops this loop and starts its own.
		this.gameObject.SetActive(false);
	}

	IEnumerator MoveGhostTile(float duration) {
		float t = 0f;
		Transform boardTransform = m_targetBoardTilePlacement.GetTileTransformParent();
		// The target is the slot's board position moved 0.05 down, turned into world space once
		// per pass.
		Vector3 targetPosition = m_targetBoardTilePlacement.BoardToLocalSpace(targetBoardTileSlot.GetBoardPosition()) + Vector3.down*0.05f;
		targetPosition = boardTransform.TransformPoint(targetPosition);
		Vector3 fromScale = m_transform.localScale;
		// The start is read from the source tile every frame, so the ghost follows a moving tile;
		// a cleared flag or a destroyed tile ends the move.
		while (t < 1f && playing) {
			if (fromTileController != null) {
				t += Time.deltaTime/duration;
				Vector3 fromPosition = fromTileController.transform.position;
				Quaternion fromRotation = fromTileController.transform.rotation;
				m_transform.position = Vector3.Lerp (fromPosition, targetPosition, t);
				m_transform.localScale = Vector3.Lerp (fromScale, Vector3.one, t);
				m_transform.rotation = Quaternion.Slerp (fromRotation, boardTransform.rotation, t);
				yield return null;
			} else {
				break;
			}
		}
	}
}
