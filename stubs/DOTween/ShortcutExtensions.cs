// Stand-in for DOTween's shortcut extension methods on engine objects (DG.Tweening).
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static float F(float a, float b, float p) { return a + (b - a) * p; }

		public static Tweener DOColor(this Material m, Color end, float duration)
		{
			return DOTween.Make(m, () => m.color, c => m.color = c, end, duration, Color.Lerp);
		}

		public static Tweener DOFade(this Material m, float end, float duration)
		{
			return DOTween.Make(m, () => m.color.a, a => { Color c = m.color; c.a = a; m.color = c; }, end, duration, F);
		}

		public static Tweener DOColor(this SpriteRenderer r, Color end, float duration)
		{
			return DOTween.Make(r, () => r.color, c => r.color = c, end, duration, Color.Lerp);
		}

		public static Tweener DOFade(this CanvasGroup g, float end, float duration)
		{
			return DOTween.Make(g, () => g.alpha, a => g.alpha = a, end, duration, F);
		}

		public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration)
		{
			return DOTween.Make(t, () => t.localPosition, v => t.localPosition = v, end, duration, Vector3.Lerp);
		}

		public static Tweener DOLocalMoveY(this Transform t, float end, float duration)
		{
			return DOTween.Make(t, () => t.localPosition.y, y => { Vector3 v = t.localPosition; v.y = y; t.localPosition = v; }, end, duration, F);
		}

		public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration)
		{
			return DOTween.Make(t, () => t.localRotation, q => t.localRotation = q, Quaternion.Euler(end), duration, Quaternion.Slerp);
		}

		public static Tweener DOScale(this Transform t, Vector3 end, float duration)
		{
			return DOTween.Make(t, () => t.localScale, v => t.localScale = v, end, duration, Vector3.Lerp);
		}

		public static Tweener DOScale(this Transform t, float end, float duration)
		{
			return t.DOScale(new Vector3(end, end, end), duration);
		}

		// Blendable: adds its own share of the move each frame, so other tweens on the same transform combine with it.
		public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 by, float duration)
		{
			Vector3 done = Vector3.zero;
			return DOTween.Add(new Tweener(t, duration, null, p => { Vector3 v = by * p; t.localPosition += v - done; done = v; }));
		}

		// Swings the scale towards start+punch and back (the back swing scaled by elasticity), dying out to the start value.
		public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
		{
			Vector3 from = Vector3.zero;
			int swings = Mathf.Max(2, (int)(vibrato * duration));
			return DOTween.Add(new Tweener(t, duration, () => from = t.localScale, p => {
				float s = Mathf.Sin(p * swings * Mathf.PI) * (1 - p);
				t.localScale = from + punch * (s < 0 ? s * elasticity : s);
			}) { m_ease = Ease.Linear });
		}
	}
}
