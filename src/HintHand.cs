/*
 * Shows and hides an animated swipe-hint hand through an Animator's Activate and Deactivate
 * triggers and its swipeX/swipeY floats. Show moves the hand under a given parent. Hide starts a
 * coroutine that waits for the hidden state, then deactivates and unparents the hand.
 * ResetAnimation cancels that coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Fenlera;
using UnityEngine;

public class HintHand : Singleton<HintHand>
{

    #region Inspector Variables
    [SerializeField] Animator m_ghostModelAnimation;
    [SerializeField] private ParticleSystem m_particleSystem;
    #endregion

    private Coroutine m_hideCoroutine;

    /// <summary>
    /// Cancels a pending hide that would otherwise deactivate the model later, clears any queued
    /// Deactivate trigger and jumps straight to the hidden state.
    /// </summary>
    public void ResetAnimation() {
        if (m_hideCoroutine != null) {
            StopCoroutine(m_hideCoroutine);
            m_hideCoroutine = null;
        }
        m_ghostModelAnimation.gameObject.SetActive(true);
        m_ghostModelAnimation.ResetTrigger("Deactivate");
        m_ghostModelAnimation.Play("SwipeHidden");
    }

    public void Show(Transform parent, Vector3 position)
    {
        m_ghostModelAnimation.SetTrigger("Activate");
        m_particleSystem.Play();
        m_ghostModelAnimation.SetFloat("swipeX", 0);
        m_ghostModelAnimation.SetFloat("swipeY", 0);
        transform.parent = parent;
        transform.localPosition = position;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// When called every frame, each value moves about 8% toward its target at 60 fps (0.016 × 5),
    /// which smooths the swipe.
    /// </summary>
    public void SetSwipeDelta(Vector2 delta)
    {
        m_ghostModelAnimation.SetFloat("swipeX", Mathf.Lerp(m_ghostModelAnimation.GetFloat("swipeX"), delta.x, Time.deltaTime * 5f));
        m_ghostModelAnimation.SetFloat("swipeY", Mathf.Lerp(m_ghostModelAnimation.GetFloat("swipeY"), delta.y, Time.deltaTime * 5f));
    }

    public void Hide()
    {
        m_ghostModelAnimation.SetTrigger("Deactivate");
        m_particleSystem.Stop();
        m_hideCoroutine = StartCoroutine(HideCoroutine());
    }

    private IEnumerator HideCoroutine()
    {
        // Waits 0.4 s, then checks layer 0 each frame until SwipeHidden is the current state.
        yield return new WaitForSeconds(0.4f);

        while (!m_ghostModelAnimation.GetCurrentAnimatorStateInfo(0).IsName("SwipeHidden")) {
            yield return null;
        }

        m_ghostModelAnimation.gameObject.SetActive(false);
        transform.SetParent(null);
    }

    /// <summary>
    /// Stays true until the hide coroutine finishes, not just until Hide is called.
    /// </summary>
    public bool IsShowing()
    {
        return m_ghostModelAnimation.gameObject.activeSelf;
    }
}
