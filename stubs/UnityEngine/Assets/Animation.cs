// Stand-in for the Unity engine: Animation, Animator and ParticleSystem; clips are blank art that only take their length in game time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		// Settable here (read-only in the engine) so set-up code can give blank clips a duration.
		public float length { get; set; }

		readonly List<(string path, string property, AnimationCurve curve)> m_curves = new List<(string, string, AnimationCurve)>();

		// Legacy clip curves on a Transform ("localPosition.x", "localScale.y"...); the clip lasts to its last key.
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			m_curves.Add((relativePath, propertyName, curve));
			if (curve.length > 0)
				length = Math.Max(length, curve[curve.length - 1].time);
		}

		internal void Sample(Transform root, float time)
		{
			foreach (var c in m_curves)
			{
				Transform t = string.IsNullOrEmpty(c.path) ? root : root.Find(c.path);
				int axis = "xyz".IndexOf(c.property[c.property.Length - 1]);
				if (t == null || axis < 0)
					continue;
				// Only localPosition and localScale are written: a curve on any other property
				// whose name ends in x, y or z lands on localPosition, and SetCurve ignores its
				// type argument, whereas the engine animates the named property of the given
				// component.
				bool scale = c.property.StartsWith("localScale");
				Vector3 v = scale ? t.localScale : t.localPosition;
				v[axis] = c.curve.Evaluate(time);
				if (scale) t.localScale = v; else t.localPosition = v;
			}
		}
	}

	public class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float speed { get; set; } = 1f;
		public float length { get { return clip != null ? clip.length : 0f; } }
	}

	public class Animation : Behaviour
	{
		[SerializeField] List<AnimationClip> m_animations = new List<AnimationClip>();
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		readonly List<AnimationState> m_queue = new List<AnimationState>();
		AnimationState m_current;
		float m_startTime;

		public AnimationClip clip;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!m_states.TryGetValue(name, out s))
				{
					AnimationClip c = m_animations.Find(a => a != null && a.name == name);
					if (c != null)
						m_states[name] = s = new AnimationState { name = name, clip = c };
				}
				return s;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip.name != newName)
				clip = new AnimationClip { name = newName, length = clip.length };
			m_animations.RemoveAll(a => a != null && a.name == newName);
			m_animations.Add(clip);
			m_states.Remove(newName);
		}

		// A clip not given to this component is blank art of no length.
		AnimationState State(string name)
		{
			AnimationState s = this[name];
			if (s == null)
				m_states[name] = s = new AnimationState { name = name };
			return s;
		}

		// Moves on through finished clips and the queue by game time.
		void Advance()
		{
			while (m_current != null)
			{
				float duration = m_current.speed == 0f ? float.PositiveInfinity : m_current.length / Math.Abs(m_current.speed);
				if (Time.time - m_startTime < duration)
					return;
				m_startTime += duration;
				m_current.clip?.Sample(transform, m_current.length);
				m_current = null;
				if (m_queue.Count > 0)
				{
					m_current = m_queue[0];
					m_queue.RemoveAt(0);
				}
			}
		}

		public bool isPlaying { get { Advance(); return m_current != null; } }

		// Applies the playing clip's curves each frame, after the scripts' Update.
		void LateUpdate()
		{
			if (isPlaying && m_current.clip != null)
				m_current.clip.Sample(transform, (Time.time - m_startTime) * m_current.speed);
		}

		public bool IsPlaying(string name) { Advance(); return m_current != null && m_current.name == name; }

		public bool Play()
		{
			if (clip == null)
				return false;
			if (this[clip.name] == null)
				AddClip(clip, clip.name);
			return Play(clip.name);
		}

		/// <summary>
		/// Returns true even for a name with no clip, which then plays as a state of no length; the
		/// engine's Play returns false when the animation cannot be played.
		/// </summary>
		public bool Play(string animation)
		{
			m_queue.Clear();
			m_current = State(animation);
			m_startTime = Time.time;
			return true;
		}

		/// <summary>
		/// The fade length is ignored and the switch is immediate, whereas the engine blends the
		/// two clips over fadeLength seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength = 0.3f) { Play(animation); }

		public AnimationState PlayQueued(string animation)
		{
			AnimationState s = State(animation);
			if (isPlaying)
				m_queue.Add(s);
			else
				Play(animation);
			return s;
		}

	}

	// Non-engine form of an animator controller: an initial state and transitions
	// "parameter has value (bool/int/float), or trigger is set (value null) -> state", optionally only from one state.
	public class RuntimeAnimatorController : Object
	{
		internal class Transition { public string parameter, from, to; public object value; }

		internal readonly List<Transition> m_transitions = new List<Transition>();
		public string initialState { get; set; }

		public RuntimeAnimatorController(string initialState = "")
		{
			this.initialState = initialState;
		}

		public RuntimeAnimatorController AddTransition(string parameter, object valueOrNullForTrigger, string state, string fromState = null)
		{
			m_transitions.Add(new Transition { parameter = parameter, value = valueOrNullForTrigger, to = state, from = fromState });
			return this;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string m_name;

		public bool IsName(string name) { return name == m_name || name == "Base Layer." + m_name; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
		readonly HashSet<string> m_triggers = new HashSet<string>();
		[SerializeField] RuntimeAnimatorController m_controller;
		string m_current;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_controller; }
			set { m_controller = value; m_current = null; }
		}

		// Until a transition or Play, the controller's initial state.
		string m_state
		{
			get { return m_current ?? (m_controller != null ? m_controller.initialState : ""); }
			set { m_current = value; }
		}

		T Get<T>(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T); }
		/// <summary>
		/// Transitions fire within this call, so the state changes at once; the engine checks
		/// transitions during its own update.
		/// </summary>
		void Set(string name, object value) { m_parameters[name] = value; Evaluate(name); }

		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetBool(string name, bool value) { Set(name, value); }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetFloat(string name, float value) { Set(name, value); }
		public void SetTrigger(string name) { m_triggers.Add(name); Evaluate(name); }
		public void ResetTrigger(string name) { m_triggers.Remove(name); }

		public void Play(string stateName, int layer = -1)
		{
			m_state = stateName;
			Evaluate(null);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_name = m_state }; }

		bool Holds(RuntimeAnimatorController.Transition t)
		{
			if (t.value == null)
				return m_triggers.Contains(t.parameter);
			object v;
			if (!m_parameters.TryGetValue(t.parameter, out v))
				return false;
			if (t.value is bool || v is bool)
				return t.value.Equals(v);
			return Convert.ToSingle(t.value) == Convert.ToSingle(v);
		}

		// On a parameter change its transitions are checked; after a state change those leaving the new state are.
		void Evaluate(string changed)
		{
			if (m_controller == null)
				return;
			for (int step = 0; step < 16; step++)
			{
				RuntimeAnimatorController.Transition fired = null;
				foreach (var t in m_controller.m_transitions)
				{
					bool relevant = changed != null ? t.parameter == changed : t.from != null;
					if (relevant && (t.from == null || t.from == m_state) && Holds(t))
					{
						fired = t;
						break;
					}
				}
				if (fired == null)
					return;
				if (fired.value == null)
					m_triggers.Remove(fired.parameter);
				if (fired.to == m_state && fired.value != null)
					return;
				m_state = fired.to;
				changed = null;
			}
		}
	}

	public class ParticleSystem : Component
	{
		bool m_playing;
		[SerializeField] MinMaxCurve m_rate = 10f;

		public float startLifetime = 5f;

		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct EmissionModule
		{
			internal ParticleSystem m_system;
			public MinMaxCurve rate { get { return m_system.m_rate; } set { m_system.m_rate = value; } }
		}

		public EmissionModule emission { get { return new EmissionModule { m_system = this }; } }
		public bool isPlaying { get { return m_playing; } }

		public void Play() { Play(true); }
		/// <summary>
		/// Only sets a flag: nothing is emitted, the rate is never read, and isPlaying stays true
		/// until Stop, whereas the engine's non-looping systems stop by themselves.
		/// </summary>
		public void Play(bool withChildren) { m_playing = true; ForChildren(withChildren, p => p.m_playing = true); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { m_playing = false; ForChildren(withChildren, p => p.m_playing = false); }

		void ForChildren(bool withChildren, Action<ParticleSystem> action)
		{
			if (withChildren)
				foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
					if (p != this)
						action(p);
		}
	}
}
