/*
 * Swaps the mesh to the one indexed by the tile's Value, clamped into the array, at setup and on
 * each swipe. For example, Value 7 with 4 meshes picks index 3.
 */
using UnityEngine;

[RequireComponent(typeof(TileController))]
public class StoneTileController : MonoBehaviour {

	private TileController tileController;
	public MeshFilter meshFilter;
	public Mesh[] meshes;


	private void Awake() {
		tileController = GetComponent<TileController>();
	}

	public void SetupWithTile(TileData tileData) {
		OnSwipe();
	}

	public void OnSwipe() {
		meshFilter.mesh = meshes[Mathf.Clamp(tileController.tileData.Value, 0, meshes.Length - 1)];
	}
}
