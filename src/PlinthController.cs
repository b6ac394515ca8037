/*
 * Drives the plinth under a board: the slot holding the unlock tile and a hinged plate. Start
 * wires the drag session so dropping the picked unlock tile moves focus to the next focusable.
 * Setup shows the tile slot for a locked board, or sets the plate straight to its open angle for
 * an unlocked one. On unlock it waits 0.4 seconds, wraps every board tile in an instance of the
 * physics prefab and swings the plate over 4 seconds along rotationCurve.
 */
using UnityEngine;
using System.Collections;
using WingroveAudio;
using Fenlera;

public class PlinthController : MonoBehaviour {
    [SerializeField]
    private LoadedBoard board;

    [SerializeField]
    private GameObject m_hingedPlate;

    [SerializeField]
    private AnimationCurve rotationCurve;

    [SerializeField]
    private TileSlotDragSession tileSlotDragSession;

    [SerializeField]
    private GameObject m_tilePhysicsPrefab;

    [SerializeField]
    private BoardTilePlacement m_tilePlacement;

    [SerializeField]
    private Transform m_clipObjects;

    private float addPhysicsTime = 0.5f;

    private void Start() {
        tileSlotDragSession.OnTilePicked = UnlockTileWasPicked;
        tileSlotDragSession.OnPickedTileDrop = PickedTileWasDropped;
    }

    public void UnlockTileWasPicked(long tileId) {
    }

    public void PickedTileWasDropped(long tileId) {

        StartCoroutine(FocusableManager.Instance.TransitionToNextFocusable());
    }

    public void Setup(TileData unlockTile) {
        if (!board.IsUnlocked()) {
            tileSlotDragSession.SetupWithTileData(unlockTile);
        } else {
            // 225 degrees is the end angle of RotateHingedPlate, 1 × 180 + 45, when the curve
            // reaches 1 at t = 1.
            m_hingedPlate.transform.localRotation = Quaternion.Euler(225f, 0f, 0f);
        }
    }

    public void OnBeforeBoardUnlocked() {
        // Back stays disabled through the unlock sequence; unlock tiles are set up only when a
        // current room exists.
        BoardButtonController.Instance.SetBackButtonEnabled(false);

        RoomLoader loader = WorldLoader.Instance.GetCurrentRoom();
        if(loader != null) {
            BaseInventoryLogics.Instance.SetupWithUnlockTiles();
        }
    }

    public IEnumerator OnBoardUnlocked() {
        yield return new WaitForSeconds(0.4f);
        yield return StartCoroutine(RotateHingedPlate(4f));
    }

    private IEnumerator RotateHingedPlate(float duration) {
        WingroveRoot.Instance.PostEvent("STONESECRET");

        m_clipObjects.gameObject.SetActive(true);

        // Each tile is reparented under its own physics instance, keeping its world pose, and the
        // instance takes the tile's world scale as its local scale under the plinth.
        foreach(TileController tile in m_tilePlacement.GetAllTileControllers()) {

            GameObject physicsGO = Instantiate(m_tilePhysicsPrefab, transform);

            physicsGO.transform.position = tile.transform.position;
            physicsGO.transform.rotation = tile.transform.rotation;
            physicsGO.transform.localScale = tile.transform.lossyScale;

            tile.transform.SetParent(physicsGO.transform, true);
        }

        float t = 0f;
        // t rises by deltaTime/duration, so with 4 seconds it reaches 1 after about 4 seconds and
        // may pass 1 on the last frame; a curve value of 0.5 gives 0.5 × 180 + 45 = 135 degrees.
        while(t < 1f) {
            t += Time.deltaTime / duration;

            m_hingedPlate.transform.localRotation = Quaternion.Euler(rotationCurve.Evaluate(t) * 180f + 45f, 0f, 0f);

            yield return null;
        }

        // The clip objects are active only while the plate rotates.
        m_clipObjects.gameObject.SetActive(false);
    }

}
