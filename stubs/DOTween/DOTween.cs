// Stand-in for the DOTween tweening library (DG.Tweening): tweens advanced each frame by a hidden driver object.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// Only two eases in this stub, while DOTween has many; OutQuad is the default in both.
	/// </summary>
	public enum Ease { Linear, OutQuad }

	public abstract class Tween
	{
		internal Action m_begin;
		internal Action<float> m_apply;
		internal object m_target;
		internal float m_duration, m_delay, m_time;
		internal Ease m_ease = Ease.OutQuad;
		internal bool m_active = true, m_started;
		internal TweenCallback m_onComplete;

		internal void Step(float dt)
		{
			if (m_target is Object o && !o) { m_active = false; return; }
			m_time += dt;
			if (m_time < m_delay) return;
			Begin();
			float p = m_duration <= 0 ? 1 : Math.Min(1, (m_time - m_delay) / m_duration);
			m_apply(Eval(p));
			if (p >= 1) Finish();
		}

		void Begin()
		{
			if (m_started) return;
			m_started = true;
			if (m_begin != null) m_begin();
		}

		void Finish()
		{
			m_active = false;
			if (m_onComplete != null) m_onComplete();
		}

		float Eval(float p)
		{
			switch (m_ease)
			{
				case Ease.OutQuad: return -p * (p - 2);
				default: return p;
			}
		}

		public void Kill(bool complete = false)
		{
			if (!m_active) return;
			if (!complete) { m_active = false; return; }
			Begin();
			m_apply(1);
			Finish();
		}
	}

	public class Tweener : Tween
	{
		internal Tweener(object target, float duration, Action begin, Action<float> apply)
		{
			m_target = target; m_duration = duration; m_begin = begin; m_apply = apply;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_delay = delay; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_onComplete = action; return t; }
	}

	public static class DOTween
	{
		static readonly List<Tween> s_tweens = new List<Tween>();
		static DOTweenComponent s_driver;

		public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			return Make(null, getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p);
		}

		internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
		{
			T from = default(T);
			return Add(new Tweener(target, duration, () => from = get(), p => set(lerp(from, end, p))));
		}

		internal static Tweener Add(Tweener t)
		{
			if (s_driver == null)
			{
				// A driver that existed but is gone means the world was torn down: its tweens go with it.
				if ((object)s_driver != null) s_tweens.Clear();
				GameObject go = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(go);
				s_driver = go.AddComponent<DOTweenComponent>();
			}
			s_tweens.Add(t);
			return t;
		}

		internal static void Update(float dt)
		{
			foreach (Tween t in s_tweens.ToArray())
				if (t.m_active) t.Step(dt);
			s_tweens.RemoveAll(t => !t.m_active);
		}
	}
}

namespace DG.Tweening.Core
{
	public class DOTweenComponent : MonoBehaviour
	{
		void Update() { DOTween.Update(Time.deltaTime); }
	}
}
