/*
 * Plays a looping hint that walks a hand marker across a given run of board tiles. HighlightTiles
 * stores the run and starts a single coroutine, while Hide only clears the playing flag that the
 * loop and the hand movement both poll. Each pass shows the hand at the first tile, raises each
 * tile in turn while gliding the hand onto it, then hides the hand and lowers every tile before
 * pausing.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using Fenlera;

public class SequenceHighlightController : MonoBehaviour {

    [SerializeField]
    private BoardTilePlacement m_tilePlacement;
    [SerializeField]
    private Animator           m_ghostModelAnimation;
    [SerializeField]
    private Transform          m_ghostModelTransform;
    [SerializeField]
    private BoardTilePlacement m_targetBoardTilePlacement;

    /// <summary>
    /// Seconds all tiles stay raised after the hand reaches the last one, before the hand is
    /// hidden.
    /// </summary>
    public float hoverDuration = 0.3f;
    /// <summary>
    /// Seconds the hand takes to glide onto each tile.
    /// </summary>
    public float offsetDuration = 0.2f;
    /// <summary>
    /// Seconds of rest between the end of one pass and the start of the next.
    /// </summary>
    public float pauseTime = 0.5f;

    private bool playing = false;
    /// <summary>
    /// Set while LoopHighlight runs, so repeated HighlightTiles calls reuse the running loop
    /// instead of starting a second one.
    /// </summary>
    private bool coroutineActive = false;
    private List<TileController> sequence;

    public void HighlightTiles(List<TileController> tiles) {
        sequence = tiles;
        playing = true;

        // If the loop is already running, the new list is only stored and is picked up when the
        // next pass begins.
        if(!coroutineActive) {
            StartCoroutine(LoopHighlight());
        }
    }

    public void Hide() {
        // Only clears the flag; the loop notices it after its current wait, so the hand and raised
        // tiles are cleared a little later, not at once.
        playing = false;
    }

    private System.Collections.IEnumerator LoopHighlight() {
        coroutineActive = true;
        yield return new WaitForSeconds(0.4f);
        while(playing) {
            Singleton<HintHand>.Instance.ResetAnimation();
            yield return null;
            // Reads the first tile, so each pass needs a non-empty sequence.
            var targetPosition = m_targetBoardTilePlacement.BoardToLocalSpace(sequence[0].BoardPosition);
            Singleton<HintHand>.Instance.Show(m_tilePlacement.GetTileTransformParent(), targetPosition);
            yield return new WaitForSeconds(0.8f);

            // The pass keeps its own list, so a sequence swapped in meanwhile starts with the next pass.
            List<TileController> passTiles = sequence;
            for(int i=0;i<passTiles.Count && playing;i++) {
                var tile = passTiles [i];
                tile.SetHovering (tile.transform.localPosition);                
                yield return MoveGhostModelToTile(tile, this.offsetDuration);
            }

            yield return new WaitForSeconds(this.hoverDuration);

            Singleton<HintHand>.Instance.Hide();
            // Lowers every tile of the pass even when playing was cleared mid-pass, so no tile
            // raised earlier is left hovering.
            for(int i=0;i<passTiles.Count;i++) {
                var tile = passTiles [i];
                tile.SetNotHovering ();                
            }
            yield return new WaitForSeconds(this.pauseTime);
        }
        // Clearing these lets a later HighlightTiles call start a fresh loop.
        sequence = null;
        coroutineActive = false;
    }

    private System.Collections.IEnumerator HighlightTile(TileController tile, float duration) {
        tile.SetHovering (tile.transform.localPosition);
        yield return new WaitForSeconds (duration);
        tile.SetNotHovering ();
    }

    private System.Collections.IEnumerator MoveGhostModelToTile(TileController tile, float duration) {
        var t = 0.0f;        
        // Aims one board step back from the tile (Vector3.back) and converts that into local
        // space.
        var targetPosition = m_targetBoardTilePlacement.BoardToLocalSpace(tile.BoardPosition + Vector3.back);
        var fromPosition = Singleton<HintHand>.Instance.transform.localPosition;
        var fromRotation = Singleton<HintHand>.Instance.transform.localRotation;
        var delta = targetPosition - fromPosition;
        // Capping the length at 1 keeps the direction but limits the swipe strength, e.g. a delta
        // of (3, 0, 4) becomes (0.6, 0, 0.8) and is sent as swipe (0.6, -0.8).
        delta = Vector3.ClampMagnitude (delta, 1.0f);
        while (t < 1.0f && playing) {
            // t grows by this frame's share of the duration, e.g. 0.2 s at about 60 frames per
            // second takes about 12 frames; any overshoot past 1 is clamped by Lerp and Slerp.
            t += Time.deltaTime / duration;
            Singleton<HintHand>.Instance.SetSwipeDelta (new Vector2 (delta.x, -delta.z));
            Singleton<HintHand>.Instance.transform.localPosition = Vector3.Lerp (fromPosition, targetPosition, t);
            Singleton<HintHand>.Instance.transform.localRotation = Quaternion.Slerp (fromRotation, Quaternion.identity, t);
            yield return null;
        }
    }    

}
