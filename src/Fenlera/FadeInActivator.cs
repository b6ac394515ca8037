/*
 * Fades a CanvasGroup in and out with DOTween, starting fully transparent from Awake.
 */
using UnityEngine;
using System;
using DG.Tweening;

namespace Fenlera
{
    [RequireComponent(typeof(CanvasGroup))]
    public class FadeInActivator : CustomActivator
    {
        private CanvasGroup canvasGroup;

        [SerializeField]
        private float fadeDuration = 0.3f;

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;
        }

        public override void Hide(float? delay, Action callback)
        {
            // Hide ignores delay and deactivates the object only once the fade ends, before
            // running the callback.
            canvasGroup.DOFade(0f, fadeDuration).OnComplete(() =>
            {
                gameObject.SetActive(false);
                if (callback != null)
                {
                    callback();
                }
            });

        }

        public override void Show(float? delay, Action callback)
        {
            var tween = canvasGroup.DOFade(1f, fadeDuration);
            // Null, zero and negative delays all start the fade at once.
            if (delay != null && delay.Value > 0)
            {
                tween.SetDelay(delay.Value);
            }
            tween.OnComplete(() =>
            {
                // isActive flips only when the fade finishes, so IsActivated stays false during
                // the fade-in.
                isActive = true;
                if (callback != null)
                {
                    callback();
                }
            });
        }

    }
}
