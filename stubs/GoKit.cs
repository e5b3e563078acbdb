// Stand-in for GoKit (global namespace): tweens of a transform's scale and local position and of a
// named colour property, with delay, duration, ease, onComplete and chains, run once per engine
// frame by the UnityEngine stand-in's loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Only five ease types exist in this stub, where GoKit offers many more, such as the InOut
/// variants.
/// </summary>
public enum GoEaseType { Linear, SineIn, SineOut, BackIn, BackOut }

public enum GoTweenState { Running, Paused, Complete, Destroyed }

public class GoTweenConfig
{
	internal readonly List<Action<object, float, bool>> properties = new List<Action<object, float, bool>>();
	internal float delay;
	internal GoEaseType easeType = GoEaseType.Linear;
	internal Action<AbstractGoTween> onCompleteHandler;

	// Each property captures its start value on the tween's first step (start == true), then sets
	// the value for the eased progress t.
	GoTweenConfig Add<T>(Func<object, T> get, Action<object, T> set, Func<T, T, float, T> lerp, T end, bool isRelative)
	{
		T start = default(T);
		T target = end;
		properties.Add((obj, t, first) =>
		{
			if (first)
			{
				start = get(obj);
				if (isRelative) target = Sum(start, end);
			}
			set(obj, lerp(start, target, t));
		});
		return this;
	}

	static T Sum<T>(T a, T b)
	{
		if (a is Vector3 va && b is Vector3 vb) return (T)(object)(va + vb);
		if (a is Color ca && b is Color cb) return (T)(object)new Color(ca.r + cb.r, ca.g + cb.g, ca.b + cb.b, ca.a + cb.a);
		return b;
	}

	static Transform TransformOf(object target) { return target as Transform ?? (target as Component)?.transform; }

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return Add(o => TransformOf(o).localScale, (o, v) => TransformOf(o).localScale = v, Vector3.Lerp, endValue, isRelative);
	}

	public GoTweenConfig scale(float endValue, bool isRelative = false) { return scale(new Vector3(endValue, endValue, endValue), isRelative); }

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return Add(o => TransformOf(o).localPosition, (o, v) => TransformOf(o).localPosition = v, Vector3.Lerp, endValue, isRelative);
	}

	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
	{
		return Add(o => (Color)Property(o, propertyName).GetValue(o), (o, v) => Property(o, propertyName).SetValue(o, v), Color.Lerp, endValue, isRelative);
	}

	static PropertyInfo Property(object target, string name)
	{
		PropertyInfo p = target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (p == null || p.PropertyType != typeof(Color)) throw new ArgumentException("No colour property '" + name + "' on " + target.GetType().Name);
		return p;
	}

	public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
	public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { onCompleteHandler = onComplete; return this; }
	public GoTweenConfig onComplete(Action onComplete) { onCompleteHandler = t => onComplete(); return this; }
}

/// <summary>
/// Tweens in this stub can only be played and destroyed. GoKit's tweens can also be paused,
/// rewound, reversed and completed early.
/// </summary>
public abstract class AbstractGoTween
{
	public GoTweenState state { get; protected set; } = GoTweenState.Paused;

	public void play()
	{
		if (state == GoTweenState.Destroyed || state == GoTweenState.Running) return;
		state = GoTweenState.Running;
		Go.Add(this);
	}

	public void destroy() { state = GoTweenState.Destroyed; }

	/// <summary>Advances by dt seconds; true once finished (or destroyed).</summary>
	internal abstract bool Advance(float dt);
}

public class GoTween : AbstractGoTween
{
	readonly object target;
	readonly float duration;
	readonly GoTweenConfig config;
	float elapsed;
	bool begun;

	public GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		this.config = config;
	}

	internal override bool Advance(float dt)
	{
		if (state == GoTweenState.Destroyed) return true;
		elapsed += dt;
		if (elapsed < config.delay) return false;
		float t = duration <= 0 ? 1f : Math.Min(1f, (elapsed - config.delay) / duration);
		float eased = Ease(config.easeType, t);
		bool first = !begun;
		begun = true;
		try
		{
			foreach (var p in config.properties) p(target, eased, first);
		}
		catch (Exception e) when (!(e is ArgumentException))
		{
			// A target that was destroyed or lost its parts ends its tween, as GoKit drops it.
			Debug.LogWarning("Tween on a lost target: " + e.Message);
			state = GoTweenState.Complete;
			return true;
		}
		if (t < 1f) return false;
		state = GoTweenState.Complete;
		if (config.onCompleteHandler != null) config.onCompleteHandler(this);
		return true;
	}

	static float Ease(GoEaseType type, float t)
	{
		const float s = 1.70158f;
		switch (type)
		{
			case GoEaseType.SineIn: return 1f - (float)Math.Cos(t * Math.PI / 2);
			case GoEaseType.SineOut: return (float)Math.Sin(t * Math.PI / 2);
			case GoEaseType.BackIn: return t * t * ((s + 1) * t - s);
			case GoEaseType.BackOut: t -= 1; return t * t * ((s + 1) * t + s) + 1;
			default: return t;
		}
	}
}

public class GoTweenChain : AbstractGoTween
{
	readonly Queue<AbstractGoTween> items = new Queue<AbstractGoTween>();

	public GoTweenChain append(AbstractGoTween tween) { items.Enqueue(tween); return this; }
	public GoTweenChain appendDelay(float delay) { items.Enqueue(new GoTween(null, delay, new GoTweenConfig())); return this; }

	internal override bool Advance(float dt)
	{
		if (state == GoTweenState.Destroyed) return true;
		while (items.Count > 0)
		{
			if (!items.Peek().Advance(dt)) return false;
			items.Dequeue();
			dt = 0f;
		}
		state = GoTweenState.Complete;
		return true;
	}
}

public class Go : MonoBehaviour
{
	static readonly List<AbstractGoTween> running = new List<AbstractGoTween>();

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		tween.play();
		return tween;
	}

	internal static void Add(AbstractGoTween tween) { if (!running.Contains(tween)) running.Add(tween); }

	/// <summary>True while a tween is under way (for the host's settle).</summary>
	public static bool HasRunningTweens { get { return running.Exists(t => t.state == GoTweenState.Running); } }

	/// <summary>Called by the engine once per frame.</summary>
	public static void UpdateTweens(float dt)
	{
		foreach (AbstractGoTween tween in running.ToArray())
		{
			if (tween.state == GoTweenState.Paused) continue;
			bool done;
			try { done = tween.Advance(dt); }
			catch (Exception e) { Debug.LogException(e); done = true; }
			if (done) running.Remove(tween);
		}
	}
}

public static class GoKitTweenExtensions
{
	public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
	}
}
