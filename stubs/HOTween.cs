// Stand-in for the HOTween tweening library, written from the calls the game makes. It tweens for real:
// a hidden "HOTween" object's updater advances every playing tween each frame by Time.deltaTime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	/// <summary>
	/// Only four of HOTween's ease types exist here; the library's quadratic, cubic, elastic,
	/// bounce and other curves are missing.
	/// </summary>
	public enum EaseType { Linear, EaseInSine, EaseOutSine, EaseInOutSine }

	public static class HOTween
	{
		static GameObject host;
		static HOTweenUpdater updater;
		internal static bool overwriteManager;

		/// <summary>
		/// All three arguments are ignored. The updater object is always kept across level loads,
		/// which HOTween does only when permanentInstance is true, and it is never renamed.
		/// </summary>
		public static void Init(bool permanentInstance, bool renameInstance, bool allowEditorUpdate) { Updater(); }
		/// <summary>
		/// Only the flag is stored, and no tween here reads it. A new tween therefore does not stop
		/// older tweens of the same property on the same target, as HOTween's overwrite manager
		/// does.
		/// </summary>
		public static void EnableOverwriteManager(bool enable) { overwriteManager = enable; }

		public static Tweener To(object target, float duration, string property, object endValue) { return To(target, duration, property, endValue, false); }
		public static Tweener To(object target, float duration, string property, object endValue, bool isRelative)
		{
			return To(target, duration, new TweenParms().Prop(property, endValue, isRelative));
		}
		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener t = new Tweener(target, duration, parms);
			t.Play();
			return t;
		}

		// A new updater when there is none or the player was reset; the old one's tweens are forgotten with it.
		internal static HOTweenUpdater Updater()
		{
			if (host == null || updater == null || updater.gone)
			{
				host = new GameObject("HOTween", typeof(HOTweenUpdater));
				updater = host.GetComponent<HOTweenUpdater>();
				UnityEngine.Object.DontDestroyOnLoad(host);
			}
			return updater;
		}

		internal static float Ease(EaseType ease, float t)
		{
			switch (ease)
			{
				case EaseType.EaseInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
				case EaseType.EaseOutSine: return Mathf.Sin(t * Mathf.PI / 2);
				case EaseType.EaseInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1);
				default: return t;
			}
		}
	}

	public class HOTweenUpdater : MonoBehaviour
	{
		internal readonly List<Tween> tweens = new List<Tween>();

		internal bool gone { get { return this == null || gameObject == null; } }

		void Update()
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (t.dead || t.complete) { tweens.Remove(t); continue; }
				if (t.paused) continue;
				t.elapsed += Time.deltaTime;
				t.Goto(t.elapsed);
				if (t.dead || t.complete) tweens.Remove(t);
			}
		}
	}

	public abstract class Tween
	{
		internal float elapsed;
		internal bool killed, complete, paused;
		internal Sequence parent;
		internal HOTweenUpdater owner;

		internal abstract float duration { get; }
		internal abstract void Goto(float time);

		internal Tween root { get { return parent == null ? this : parent.root; } }
		internal bool dead { get { return killed || root.owner != null && root.owner.gone; } }

		public bool isComplete { get { return complete; } }

		public virtual void Kill() { killed = true; }
		public void Pause() { paused = true; }
		public void Play()
		{
			if (dead || complete) return;
			paused = false;
			if (parent != null) return;
			HOTweenUpdater u = HOTween.Updater();
			if (owner != u) { owner = u; u.tweens.Add(this); }
		}

		public IEnumerator WaitForCompletion()
		{
			while (!complete && !dead) yield return null;
		}

		protected void Finish(Action onComplete)
		{
			complete = true;
			if (onComplete != null) onComplete();
		}
	}

	public class TweenParms
	{
		internal class PropData { public string name; public object end; public bool relative; }

		internal readonly List<PropData> props = new List<PropData>();
		internal EaseType ease = EaseType.EaseOutSine;
		internal Action onComplete, onUpdate;

		public TweenParms Prop(string property, object endValue) { return Prop(property, endValue, false); }
		public TweenParms Prop(string property, object endValue, bool isRelative)
		{
			PropData p = new PropData();
			p.name = property; p.end = endValue; p.relative = isRelative;
			props.Add(p);
			return this;
		}
		public TweenParms NewProp(string property, object endValue, bool isRelative) { props.Clear(); return Prop(property, endValue, isRelative); }
		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
		public TweenParms OnComplete(Action function) { onComplete = function; return this; }
		public TweenParms OnUpdate(Action function) { onUpdate = function; return this; }
	}

	public class Tweener : Tween
	{
		// One tweened member; floats and ints travel in x of a Vector3.
		class Plug
		{
			public PropertyInfo prop;
			public FieldInfo field;
			public Type type;
			public Vector3 start, end;

			public object Get(object target) { return prop != null ? prop.GetValue(target, null) : field.GetValue(target); }
			public void Set(object target, object v) { if (prop != null) prop.SetValue(target, v, null); else field.SetValue(target, v); }

			public static Vector3 ToVector(object v, Type type)
			{
				if (type == typeof(Vector3)) return v is Vector2 ? (Vector3)(Vector2)v : (Vector3)v;
				return new Vector3(Convert.ToSingle(v), 0, 0);
			}

			public void Apply(object target, Vector3 v)
			{
				if (type == typeof(Vector3)) Set(target, v);
				else if (type == typeof(int)) Set(target, Mathf.RoundToInt(v.x));
				else Set(target, v.x);
			}
		}

		readonly object target;
		readonly float length;
		readonly TweenParms parms;
		List<Plug> plugs;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			length = duration;
			this.parms = parms;
		}

		internal override float duration { get { return length; } }

		bool TargetGone()
		{
			UnityEngine.Object o = target as UnityEngine.Object;
			return target == null || !ReferenceEquals(o, null) && o == null;
		}

		// Reads the start values: the first time the tween plays, or when its sequence reaches it.
		void Begin()
		{
			plugs = new List<Plug>();
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
			foreach (TweenParms.PropData p in parms.props)
			{
				Plug plug = new Plug();
				plug.prop = target.GetType().GetProperty(p.name, flags);
				if (plug.prop == null) plug.field = target.GetType().GetField(p.name, flags);
				plug.type = plug.prop != null ? plug.prop.PropertyType : plug.field != null ? plug.field.FieldType : null;
				// Only Vector3, float and int members tween in this stub. Members of other types,
				// such as Color or Quaternion, which HOTween handles through its plugins, are
				// skipped with a warning.
				if (plug.type != typeof(Vector3) && plug.type != typeof(float) && plug.type != typeof(int))
				{
					Debug.LogWarning("HOTween: " + target.GetType().Name + " has no tweenable property \"" + p.name + "\"");
					continue;
				}
				plug.start = Plug.ToVector(plug.Get(target), plug.type);
				plug.end = Plug.ToVector(p.end, plug.type);
				if (p.relative) plug.end += plug.start;
				plugs.Add(plug);
			}
		}

		internal override void Goto(float time)
		{
			if (dead || complete) return;
			if (TargetGone()) { killed = true; return; }
			if (plugs == null) Begin();
			float t = length <= 0 ? 1 : Mathf.Clamp01(time / length);
			float e = t >= 1 ? 1 : HOTween.Ease(parms.ease, t);
			foreach (Plug p in plugs) p.Apply(target, t >= 1 ? p.end : p.start + (p.end - p.start) * e);
			if (parms.onUpdate != null) parms.onUpdate();
			if (t >= 1 && !killed) Finish(parms.onComplete);
		}
	}

	public class Sequence : Tween
	{
		class Entry { public float at; public Tween tween; }

		readonly List<Entry> entries = new List<Entry>();

		public Sequence() { paused = true; }

		internal override float duration
		{
			get
			{
				float end = 0;
				foreach (Entry e in entries) end = Mathf.Max(end, e.at + e.tween.duration);
				return end;
			}
		}

		public void Append(Tween t) { Insert(duration, t); }

		public void Insert(float time, Tween t)
		{
			if (t.parent == null && t.owner != null) t.owner.tweens.Remove(t);
			t.parent = this;
			t.owner = null;
			t.elapsed = 0;
			Entry e = new Entry();
			e.at = time; e.tween = t;
			int i = entries.Count;
			while (i > 0 && entries[i - 1].at > time) i--;
			entries.Insert(i, e);
		}

		public override void Kill()
		{
			base.Kill();
			foreach (Entry e in entries) e.tween.Kill();
		}

		internal override void Goto(float time)
		{
			if (dead || complete) return;
			elapsed = time;
			bool done = true;
			foreach (Entry e in entries.ToArray())
			{
				if (time >= e.at) e.tween.Goto(time - e.at);
				if (!e.tween.complete && !e.tween.killed) done = false;
			}
			if (done && time >= duration) Finish(null);
		}
	}
}
