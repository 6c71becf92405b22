// Stand-in for the GoKit tween library: the Go runner, tweens, chains, flows, configs and eases.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;

public enum GoEaseType
{
	Linear = 0, SineIn = 1, SineInOut = 3, ExpoIn = 16, ExpoOut = 17, ExpoInOut = 18, BackInOut = 28, BounceInOut = 31
}

// Runs every live tween once a frame from a component on a hidden object, made on first use and
// made again (dropping the old tweens) once the engine has destroyed it.
public sealed class Go : MonoBehaviour
{
	private static Go _instance;
	private static readonly List<AbstractGoTween> _tweens = new List<AbstractGoTween>();

	public static void addTween(AbstractGoTween tween)
	{
		if (_instance == null)
		{
			_tweens.Clear();
			_instance = new GameObject("GoKit").AddComponent<Go>();
		}
		if (!_tweens.Contains(tween))
			_tweens.Add(tween);
	}

	public static void killAllTweensWithTarget(object target)
	{
		foreach (var tween in _tweens.ToArray())
		{
			var goTween = tween as GoTween;
			if (goTween != null && goTween.target == target)
				tween.destroy();
		}
	}

	internal static void removeTween(AbstractGoTween tween)
	{
		_tweens.Remove(tween);
	}

	private void Update()
	{
		foreach (var tween in _tweens.ToArray())
		{
			// A handler run earlier in this frame may have removed it.
			if (!tween.isPlaying || !_tweens.Contains(tween))
				continue;
			// The object a tween moves has been destroyed: the tween goes with it.
			var target = (tween as GoTween)?.target as UnityEngine.Object;
			if (target is not null && !target)
			{
				_tweens.Remove(tween);
				continue;
			}
			tween.advanceTo(tween.elapsed + Time.deltaTime);
			if (tween.isFinished && tween.autoRemoveOnComplete)
				_tweens.Remove(tween);
		}
	}
}

public abstract class AbstractGoTween
{
	private Action<AbstractGoTween> _onComplete;
	private bool _started;
	private int _iteration;
	// Children of a chain or flow with their start times.
	private readonly List<KeyValuePair<float, AbstractGoTween>> _items = new List<KeyValuePair<float, AbstractGoTween>>();

	internal int iterations = 1;
	internal float elapsed;
	internal bool isPlaying, isFinished;

	public float duration { get; protected set; }
	public bool autoRemoveOnComplete { get; set; } = true;

	public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		_onComplete = onComplete;
	}

	public virtual void play()
	{
		isPlaying = true;
	}

	public virtual void destroy()
	{
		isPlaying = false;
		Go.removeTween(this);
	}

	// Jumps to the end; the complete handler runs on the next frame, as the tween finishes.
	public virtual void complete()
	{
		if (iterations < 0 || isFinished)
			return;
		if (!_started)
			advanceTo(0);
		elapsed = duration * iterations;
		goTo(duration);
	}

	// Brings the tween to the given time since its start, running whole iterations it passes.
	internal void advanceTo(float time)
	{
		if (isFinished)
			return;
		if (!_started)
		{
			_started = true;
			onStart();
		}
		if (iterations >= 0)
			time = Math.Min(time, duration * iterations);
		elapsed = time;
		while (time >= (_iteration + 1) * duration)
		{
			goTo(duration);
			if (iterations >= 0 && _iteration + 1 >= iterations)
			{
				isFinished = true;
				if (_onComplete != null)
					_onComplete(this);
				return;
			}
			_iteration++;
			resetItems();
		}
		goTo(time - _iteration * duration);
	}

	internal virtual void onStart() { }

	internal virtual void goTo(float time)
	{
		foreach (var item in _items)
			if (time >= item.Key)
				item.Value.advanceTo(time - item.Key);
	}

	internal void addItem(float startTime, AbstractGoTween tween)
	{
		Go.removeTween(tween);
		_items.Add(new KeyValuePair<float, AbstractGoTween>(startTime, tween));
		duration = Math.Max(duration, startTime + tween.duration * tween.iterations);
	}

	private void resetItems()
	{
		foreach (var item in _items)
		{
			var tween = item.Value;
			tween._started = tween.isFinished = false;
			tween._iteration = 0;
			tween.elapsed = 0;
			tween.resetItems();
		}
	}
}

public sealed class GoTween : AbstractGoTween
{
	private readonly List<AbstractTweenProperty> _properties = new List<AbstractTweenProperty>();

	public object target { get; private set; }
	// No caller makes a from-tween.
	public bool isFrom { get { return false; } }
	public GoEaseType easeType { get; set; }

	public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
	{
		this.target = target;
		this.duration = duration;
		easeType = config.easeType;
		setOnCompleteHandler(onComplete);
		foreach (var property in config.properties)
		{
			property.init(this);
			if (property.validateTarget(target))
				_properties.Add(property);
			else
				Debug.Log("GoTween: " + property.GetType().Name + " does not fit " + target);
		}
		isPlaying = true;
	}

	internal override void onStart()
	{
		foreach (var property in _properties)
			property.prepareForUse();
	}

	internal override void goTo(float time)
	{
		foreach (var property in _properties)
			property.tick(time);
	}
}

// Runs its tweens one after the other.
public sealed class GoTweenChain : AbstractGoTween
{
	public GoTweenChain() : this(new GoTweenCollectionConfig()) { }

	public GoTweenChain(GoTweenCollectionConfig config)
	{
		iterations = config.iterations;
		Go.addTween(this);
	}

	public GoTweenChain append(AbstractGoTween tween)
	{
		addItem(duration, tween);
		return this;
	}

	public GoTweenChain appendDelay(float delay)
	{
		duration += delay;
		return this;
	}
}

// Runs its tweens side by side, each from its own start time.
public sealed class GoTweenFlow : AbstractGoTween
{
	public GoTweenFlow()
	{
		Go.addTween(this);
	}

	public GoTweenFlow insert(float startTime, AbstractGoTween tween)
	{
		addItem(startTime, tween);
		return this;
	}
}

public class GoTweenCollectionConfig
{
	internal int iterations = 1;

	// -1 repeats for ever.
	public GoTweenCollectionConfig setIterations(int iterations)
	{
		this.iterations = iterations;
		return this;
	}
}

public class GoTweenConfig
{
	internal readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();
	internal GoEaseType easeType = GoEaseType.Linear;

	public GoTweenConfig addTweenProperty(AbstractTweenProperty tweenProp)
	{
		properties.Add(tweenProp);
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		return addTweenProperty(new FloatTweenProperty(propertyName, endValue, isRelative));
	}

	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative)
	{
		return addTweenProperty(new ColorTweenProperty(propertyName, endValue, isRelative));
	}
}

public static class GoTweenUtils
{
	// T is a delegate type: Action<V> for a setter, Func<V> for a getter of the public property or
	// field named; default when the target has none.
	public static T setterForProperty<T>(object targetObject, string propertyName)
	{
		var member = memberOf(targetObject, propertyName);
		if (member == null)
			return default(T);
		var value = Expression.Parameter(member.Type);
		return Expression.Lambda<T>(Expression.Assign(member, value), value).Compile();
	}

	public static T getterForProperty<T>(object targetObject, string propertyName)
	{
		var member = memberOf(targetObject, propertyName);
		return member == null ? default(T) : Expression.Lambda<T>(member).Compile();
	}

	private static Expression memberOf(object target, string name)
	{
		var type = target.GetType();
		if (type.GetProperty(name) == null && type.GetField(name) == null)
			return null;
		return Expression.PropertyOrField(Expression.Constant(target), name);
	}

	// Eased share (0 to 1, overshooting for back) of the change at share t of the time.
	internal static float ease(GoEaseType type, float t)
	{
		const float back = 1.70158f * 1.525f;
		switch (type)
		{
			case GoEaseType.SineIn: return 1f - (float)Math.Cos(t * Math.PI / 2);
			case GoEaseType.SineInOut: return (1f - (float)Math.Cos(t * Math.PI)) / 2;
			case GoEaseType.ExpoIn: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
			case GoEaseType.ExpoOut: return t >= 1 ? 1 : 1f - (float)Math.Pow(2, -10 * t);
			case GoEaseType.ExpoInOut:
				if (t <= 0 || t >= 1)
					return t <= 0 ? 0 : 1;
				return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2f - (float)Math.Pow(2, 10 - 20 * t)) / 2;
			case GoEaseType.BackInOut:
				if (t < 0.5f)
					return (2 * t) * (2 * t) * ((back + 1) * 2 * t - back) / 2;
				float u = 2 * t - 2;
				return (u * u * ((back + 1) * u + back) + 2) / 2;
			case GoEaseType.BounceInOut:
				return t < 0.5f ? (1f - bounceOut(1 - 2 * t)) / 2 : (1f + bounceOut(2 * t - 1)) / 2;
			default: return t;
		}
	}

	private static float bounceOut(float t)
	{
		const float n = 7.5625f, d = 2.75f;
		if (t < 1 / d)
			return n * t * t;
		if (t < 2 / d)
			return n * (t -= 1.5f / d) * t + 0.75f;
		if (t < 2.5f / d)
			return n * (t -= 2.25f / d) * t + 0.9375f;
		return n * (t -= 2.625f / d) * t + 0.984375f;
	}
}

// Transform shortcuts: each makes a tween and starts it at once.
public static class GoKitTweenExtensions
{
	public static GoTween scaleTo(this Transform self, float duration, float endValue)
	{
		return scaleTo(self, duration, new Vector3(endValue, endValue, endValue));
	}

	public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue)
	{
		return to(self, duration, new ScaleTweenProperty(endValue, false));
	}

	public static GoTween positionTo(this Transform self, float duration, Vector3 endValue)
	{
		return to(self, duration, new PositionTweenProperty(endValue, false, false));
	}

	public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative)
	{
		return to(self, duration, new PositionTweenProperty(endValue, isRelative, true));
	}

	private static GoTween to(Transform self, float duration, AbstractTweenProperty property)
	{
		var tween = new GoTween(self, duration, new GoTweenConfig().addTweenProperty(property));
		Go.addTween(tween);
		return tween;
	}
}
