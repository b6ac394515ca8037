/*
 * Shows the letters of the current swipe as a floating word and plays clips for its start and its
 * result. Text changes wait on the Animation component so they don't land while an earlier clip is
 * still showing.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;

public class SwipeWordPreview : MonoBehaviour {

    [SerializeField] private TextMesh m_previewText;
    [SerializeField] private ParticleSystem m_particleSystem;
    [SerializeField] private Animation m_animation;

    public void StartSelection() {
        StartCoroutine(InternalStartSelection());
    }  
    
    public IEnumerator InternalStartSelection()
    {
        // Waits for any clip, including a queued result clip, to finish before clearing the text
        // and playing the start clip.
        while (m_animation.isPlaying) {
            yield return null;
        }
        m_previewText.text = string.Empty;
        m_animation.Play("WordPreviewStart");
    }
    
    public void UpdatedSelection (List<TileController> tiles) {
        var sb = new StringBuilder ();
        foreach(var tile in tiles) {
            sb.Append (tile.tileData.Letter);
        }
        StartCoroutine (InternalUpdateSelection (sb.ToString ()));
    }

    private IEnumerator InternalUpdateSelection(string text) {
        // Waits while some other clip plays, but not while the start clip plays, then one more
        // frame before writing the letters.
        while (m_animation.isPlaying && !m_animation.IsPlaying ("WordPreviewStart")) {
            yield return null;
        }
        yield return null;
        m_previewText.text = text;
    }

    public void CorrectWord () {
        // Queued so it plays after the clip now running instead of cutting it off.
        m_animation.PlayQueued ("WordPreviewCorrect");
    }

    public void IncorrectWord () {
        m_animation.PlayQueued ("WordPreviewIncorrect");
    }
}
