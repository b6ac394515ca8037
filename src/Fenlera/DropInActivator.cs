/*
 * Slides a RectTransform down into place from one height above on show, and back up on hide, using
 * DOTween.
 */
using UnityEngine;
using System;
using DG.Tweening;

namespace Fenlera
{
    public class DropInActivator : CustomActivator
    {
        private RectTransform rectTransform;

        [SerializeField]
        private float duration = 0.5f;

        private void Awake()
        {
            rectTransform = transform as RectTransform;
        }

        public override void Hide(float? delay, Action callback)
        {
            // Hide ignores delay. The object is deactivated only after the tween completes, and
            // then the callback runs.
            rectTransform.DOLocalMoveY(rectTransform.sizeDelta.y, duration).OnComplete(() =>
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
            // A 0.05 s lead is always added: no delay gives 0.05 s, and a delay of 1 gives 1.05 s.
            float finalDelay = !delay.HasValue ? 0.05f : 0.05f + delay.Value;
            rectTransform.localPosition = new Vector2(0f, rectTransform.sizeDelta.y);
            rectTransform.DOLocalMoveY(0f, duration).SetDelay(finalDelay).OnComplete(() =>
            {
                isActive = true;
                if (callback != null)
                {
                    callback();
                }
            });
        }
    }
}
