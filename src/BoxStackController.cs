/*
 * Shows the saved count of unopened boxes as a stack of at most three box models with a number
 * label, and opens the top box on click. UpdateState brings the scene in line with two saved
 * counters: PrevShownBoxes, the count the label has already reached, and BoxesToOpen, the current
 * count. It animates new boxes and count steps up to BoxesToOpen and then sets the two counters
 * equal. OpenBox rewards and saves tiles, lowers both counters, plays the opening and then runs
 * UpdateState again. Both coroutines share m_animating, so while one runs the other does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BoxStackController : MonoBehaviour {
	

	/// <summary>
	/// Caps the box models on screen; the label carries the full count.
	/// </summary>
	private const int m_maxStackedBoxes = 3;
	[SerializeField]
	private GameObject m_boxPrefab;

	[SerializeField]
	private Transform m_countTextTransform;
	[SerializeField]
	private TextMesh m_boxCountTextMesh;

	[SerializeField]
	private ParticleSystem m_boxCountParticles;
	[SerializeField]
	private Vector3 m_boxOffset;

	/// <summary>
	/// Set by both coroutines while they run; a call made while it is set returns without doing
	/// anything.
	/// </summary>
	private bool m_animating;
	/// <summary>
	/// Lets the first UpdateState call build the already counted boxes without animation.
	/// </summary>
	private bool m_initiated;
	/// <summary>
	/// Whether the count label is showing; when false, UpdateState grows the label in from zero
	/// scale.
	/// </summary>
	private bool m_visible;
	private int m_tilesPerBox = 6;
	private int m_minimumBoosters = 1;
	private int m_addedWater = 50;
	/// <summary>
	/// Box models from bottom to top; OpenBox takes the last entry.
	/// </summary>
	private List<OpenBoxController> m_boxes = new List<OpenBoxController> ();


	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public System.Collections.IEnumerator UpdateState() {
		if (!m_animating) {
			m_animating = true;
			if (!m_initiated) {
				if (Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().PrevShownBoxes > 0) {
					m_visible = true;
					m_boxCountTextMesh.text = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().PrevShownBoxes.ToString ();
				} else {
					m_visible = false;
					m_countTextTransform.gameObject.SetActive (false);
				}

				// Example: PrevShownBoxes 2 and BoxesToOpen 5 give min(3, min(2, 5)) = 2 boxes,
				// placed at once at 0 and 1 times m_boxOffset with a random yaw within ±40°.
				for (int i = 0; i < Mathf.Min (m_maxStackedBoxes, Mathf.Min (Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().PrevShownBoxes, Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().BoxesToOpen)); i++) {
					GameObject boxGO = GameObject.Instantiate (m_boxPrefab);
					boxGO.transform.parent = this.transform;
					boxGO.transform.localScale = Vector3.one;
					boxGO.transform.localRotation = Quaternion.Euler (0f, Random.Range (-40f, 40f), 0f);
					boxGO.transform.localPosition = m_boxOffset * i;
					OpenBoxController boxController = boxGO.GetComponent<OpenBoxController> ();
					m_boxes.Add (boxController);
				}
				m_initiated = true;
			}
			if (!m_visible) {
				// Grows the label from zero to full scale over 0.3 s when some boxes are not yet
				// counted.
				if (Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().PrevShownBoxes < Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().BoxesToOpen) {
					float t = 0f;
					m_countTextTransform.gameObject.SetActive (true);
					m_countTextTransform.localScale = Vector3.zero;
					while (t < 1f) {
						yield return null;
						t += Time.deltaTime / 0.3f;
						m_countTextTransform.localScale = Vector3.one * t;
					}
					m_countTextTransform.localScale = Vector3.one;
				}
			}
			// Fills the stack up to min(3, BoxesToOpen); each new box starts four offsets up and
			// animates down to its place. The label and PrevShownBoxes advance only for boxes past
			// those already counted. Example: PrevShownBoxes 1 and BoxesToOpen 5 add boxes 1 and
			// 2, the label goes to 2 and then 3, and PrevShownBoxes ends at 3.
			for (int i = m_boxes.Count; i < Mathf.Min (m_maxStackedBoxes, Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().BoxesToOpen); i++) {
				GameObject boxGO = GameObject.Instantiate (m_boxPrefab);
				boxGO.transform.parent = this.transform;
				boxGO.transform.localScale = Vector3.one;
				boxGO.transform.localPosition = m_boxOffset * 4;
				OpenBoxController boxController = boxGO.GetComponent<OpenBoxController> ();
				m_boxes.Add (boxController);
				yield return boxController.AnimateIn (boxGO.transform.localPosition, m_boxOffset * i);
				if (Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().PrevShownBoxes <= i) {
					m_boxCountTextMesh.text = m_boxes.Count.ToString ();
					Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().PrevShownBoxes++;
					m_boxCountParticles.Play ();
				}
			}
			// Counts the remaining boxes, which get no model, one step per 0.1 s; in the example
			// the label then shows 4 and 5.
			for (int i = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().PrevShownBoxes; i < Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().BoxesToOpen; i++) {
				m_boxCountTextMesh.text = (i + 1).ToString ();
				m_boxCountParticles.Play ();
				Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().PrevShownBoxes++;
				yield return new WaitForSeconds (0.1f);
			}
			// Leaves the counters equal, so the next call does not animate boxes already shown.
			Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().PrevShownBoxes = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().BoxesToOpen;
			m_animating = false;
		}
	}

	/// <summary>
	/// Unity calls this on a click on this object's collider; OpenBox ignores the click while
	/// anything animates or the stack is empty.
	/// </summary>
	void OnMouseDown() {
		StartCoroutine (OpenBox ());
	}

	/// <summary>
	/// Opens the top box. Tiles are added to the saved inventory and the box is taken off the count
	/// before any animation, so a cut-short animation neither loses the tiles nor leaves the box to
	/// open again.
	/// </summary>
	private System.Collections.IEnumerator OpenBox() {
		if (m_boxes.Count > 0 && !m_animating) {
			m_animating = true;
			// The top box is the one opened.
			OpenBoxController boxController = m_boxes [m_boxes.Count - 1];
			List<TileData> tiles = Fenlera.Singleton<TileGiftManager>.Instance.RewardBoxTiles (m_tilesPerBox, m_minimumBoosters);
			List<TileController> tileControllers = new List<TileController> ();
			foreach (TileData tileData in tiles) {
				GameObject go = Fenlera.Singleton<TileFactory>.Instance.CreateTileWithType (tileData.Type);
				TileController newTile = go.GetComponent<TileController> ();

				newTile.Setup(tileData);
				newTile.gameObject.SetActive (true);
				tileControllers.Add (newTile);
				Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().LocalInventory.AddToInventory(tileData);
			}
			boxController.SetupWithTiles (tileControllers, m_addedWater);
			// Clamped at zero; PrevShownBoxes follows so that UpdateState does not count the
			// opened box back up.
			Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().BoxesToOpen = Mathf.Max(0, Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().BoxesToOpen - 1);
			Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().PrevShownBoxes = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().BoxesToOpen;
			// Keeps the world pose, so the move below starts from where the box sat in the stack.
			boxController.transform.SetParent (Fenlera.Singleton<InventoryDatasource>.Instance.addedTilesTransform, true);

			float t = 0f;
			float duration = 0.5f;
			Vector3 fromPosition = boxController.transform.localPosition;
			Vector3 fromScale = boxController.transform.localScale;
			Quaternion fromRotation = boxController.transform.localRotation;
			// Over 0.5 s moves the box to the new parent's origin, tilts it -70° about x and
			// triples its scale; Lerp and Slerp clamp t, so an overshooting last frame lands
			// exactly on the target.
			while (t < 1f) {
				t += Time.deltaTime / duration;
				boxController.transform.localPosition = Vector3.Lerp (fromPosition, Vector3.zero, t);
				boxController.transform.localRotation = Quaternion.Slerp (fromRotation, Quaternion.Euler (-70f, 0f, 0f), t);
				boxController.transform.localScale = Vector3.Lerp (fromScale, Vector3.one * 3f, t);
				yield return null;
			}
			m_boxCountTextMesh.text = Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().BoxesToOpen.ToString ();
			// After the last box the label shrinks to zero over 0.3 s and is hidden, and m_visible
			// is cleared so a later UpdateState grows it in again.
			if (Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData ().BoxesToOpen == 0) {
				t = 0f;
				m_countTextTransform.gameObject.SetActive (true);
				m_countTextTransform.localScale = Vector3.zero;
				while (t < 1f) {
					t += Time.deltaTime / 0.3f;
					m_countTextTransform.localScale = Vector3.Lerp (Vector3.one, Vector3.zero, t);
					yield return null;
				}
				m_countTextTransform.gameObject.SetActive (false);
				m_visible = false;
			}
			// Waits for the box's own opening before it leaves the stack.
			yield return boxController.OpenBox ();
			m_boxes.Remove (boxController);
			Destroy (boxController.gameObject);
			// Cleared before the nested UpdateState, which would otherwise find it set and return
			// at once; that call tops the stack up from the remaining count.
			m_animating = false;
			yield return UpdateState ();
		}
	}

	public bool IsAnimating() {
		return m_animating;
	}
}
