using System;
using System.Collections;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// Plays the show clip whenever the object is activated and the hide clip before it is
    /// deactivated. Without an Animation or a clip name the change is immediate.
    /// </summary>
    public class AnimationActivator : CustomActivator
    {
        [SerializeField]
        private Animation m_animation;
        [SerializeField]
        private string m_showAnimation = "Show";
        [SerializeField]
        private string m_hideAnimation = "Hide";

        private void Awake()
        {
            if (m_animation == null)
            {
                m_animation = GetComponent<Animation>();
            }
        }

        private void OnEnable()
        {
            Show(null, null);
        }

        public override void Show(float? delay, Action callback)
        {
            StopAllCoroutines();
            StartCoroutine(PlayClip(delay, m_showAnimation, () => {
                isActive = true;
                if (callback != null) callback();
            }));
        }

        public override void Hide(float? delay, Action callback = null)
        {
            // Hiding an object that is already inactive only runs the callback.
            if (!gameObject.activeInHierarchy)
            {
                if (callback != null) callback();
                return;
            }

            StopAllCoroutines();
            isActive = false;
            StartCoroutine(PlayClip(delay, m_hideAnimation, () => {
                gameObject.SetActive(false);
                if (callback != null) callback();
            }));
        }

        private IEnumerator PlayClip(float? delay, string clip, Action onDone)
        {
            if (delay.HasValue && delay.Value > 0f)
            {
                yield return new WaitForSeconds(delay.Value);
            }

            if (m_animation != null && !string.IsNullOrEmpty(clip))
            {
                m_animation.Play(clip);
                while (m_animation.IsPlaying(clip))
                {
                    yield return null;
                }
            }

            onDone();
        }
    }
}
