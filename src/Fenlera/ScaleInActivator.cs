/*
 * Scales the object from zero to full size on show and back to zero on hide with DOTween,
 * honouring the delay in both directions.
 */
using Fenlera;
using System;
using DG.Tweening;
using UnityEngine;

namespace Fenlera
{
    public class ScaleInActivator : CustomActivator
    {
        [Tooltip("How long should the scale anim take?")]
        [SerializeField]
        private float scaleDuration = 0.3f;

        void Awake()
        {
            // Starting at zero scale lets the first Show grow the object from nothing.
            transform.localScale = Vector3.zero;
        }

        public override void Hide(float? delay, Action callback)
        {
            transform.DOScale(0f, scaleDuration).SetDelay(delay ?? 0f).OnComplete(() => {
                // The object is deactivated only after shrinking finishes, and the callback runs
                // after that.
                gameObject.SetActive(false);
                if (callback != null) {
                    callback();
                }
            });
        }

        public override void Show(float? delay, Action callback)
        {
            transform.DOScale(1f, scaleDuration).SetDelay(delay ?? 0f).OnComplete(() => {
                isActive = true;
                if (callback != null) {
                    callback();
                }
            });
        }
    }
}
