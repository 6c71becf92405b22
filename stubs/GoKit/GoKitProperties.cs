// Stand-in for the GoKit tween library: the tween properties (what a tween changes on its target).
using System;
using UnityEngine;

public enum GoShakeType
{
	Position = 1
}

public interface IGenericProperty
{
	string propertyName { get; }
}

public abstract class AbstractTweenProperty
{
	protected bool _isRelative;
	protected GoTween _ownerTween;

	public AbstractTweenProperty(bool isRelative)
	{
		_isRelative = isRelative;
	}

	internal void init(GoTween owner)
	{
		_ownerTween = owner;
	}

	public virtual bool validateTarget(object target)
	{
		return target is Transform;
	}

	public abstract void prepareForUse();

	// totalElapsedTime runs from 0 to the tween's duration within each iteration.
	public abstract void tick(float totalElapsedTime);

	internal float eased(float time)
	{
		float duration = _ownerTween.duration;
		return GoTweenUtils.ease(_ownerTween.easeType, duration > 0 ? time / duration : 1);
	}

	internal Vector3 change(Vector3 start, Vector3 end)
	{
		return _isRelative ? end : new Vector3(end.x - start.x, end.y - start.y, end.z - start.z);
	}

	internal static Vector3 along(Vector3 start, Vector3 change, float share)
	{
		return new Vector3(start.x + change.x * share, start.y + change.y * share, start.z + change.z * share);
	}
}

public sealed class PositionTweenProperty : AbstractTweenProperty
{
	private readonly Vector3 _endValue;
	private readonly bool _useLocalPosition;
	private Vector3 _startValue, _change;

	public PositionTweenProperty(Vector3 endValue, bool isRelative, bool useLocalPosition) : base(isRelative)
	{
		_endValue = endValue;
		_useLocalPosition = useLocalPosition;
	}

	public override void prepareForUse()
	{
		var transform = (Transform)_ownerTween.target;
		_startValue = _useLocalPosition ? transform.localPosition : transform.position;
		_change = change(_startValue, _endValue);
	}

	public override void tick(float totalElapsedTime)
	{
		var transform = (Transform)_ownerTween.target;
		var value = along(_startValue, _change, eased(totalElapsedTime));
		if (_useLocalPosition)
			transform.localPosition = value;
		else
			transform.position = value;
	}
}

public sealed class ScaleTweenProperty : AbstractTweenProperty
{
	private readonly Vector3 _endValue;
	private Vector3 _startValue, _change;

	public ScaleTweenProperty(Vector3 endValue, bool isRelative) : base(isRelative)
	{
		_endValue = endValue;
	}

	public override void prepareForUse()
	{
		_startValue = ((Transform)_ownerTween.target).localScale;
		_change = change(_startValue, _endValue);
	}

	public override void tick(float totalElapsedTime)
	{
		((Transform)_ownerTween.target).localScale = along(_startValue, _change, eased(totalElapsedTime));
	}
}

// Turns the transform's world or local Euler angles (degrees); to an absolute angle it turns the
// shorter way.
public sealed class RotationTweenProperty : AbstractTweenProperty
{
	private readonly Vector3 _endValue;
	private readonly bool _useLocalRotation;
	private Vector3 _startValue, _change;

	public RotationTweenProperty(Vector3 endValue, bool isRelative, bool useLocalRotation) : base(isRelative)
	{
		_endValue = endValue;
		_useLocalRotation = useLocalRotation;
	}

	public override void prepareForUse()
	{
		var transform = (Transform)_ownerTween.target;
		_startValue = _useLocalRotation ? transform.localEulerAngles : transform.eulerAngles;
		_change = change(_startValue, _endValue);
		if (!_isRelative)
			_change = new Vector3(shorter(_change.x), shorter(_change.y), shorter(_change.z));
	}

	private static float shorter(float angle)
	{
		angle %= 360;
		return angle > 180 ? angle - 360 : angle < -180 ? angle + 360 : angle;
	}

	public override void tick(float totalElapsedTime)
	{
		var transform = (Transform)_ownerTween.target;
		var value = along(_startValue, _change, eased(totalElapsedTime));
		if (_useLocalRotation)
			transform.localEulerAngles = value;
		else
			transform.eulerAngles = value;
	}
}

// Turns the transform's world Euler angles to the given ones, starting from the current ones read
// within 0 to 360 as Unity reads them back, so 360 on an axis is a full turn each time.
public sealed class EulerAnglesTweenProperty : AbstractTweenProperty
{
	private readonly Vector3 _endValue;
	private Vector3 _startValue, _change;

	public EulerAnglesTweenProperty(Vector3 endValue) : base(false)
	{
		_endValue = endValue;
	}

	public override void prepareForUse()
	{
		var start = ((Transform)_ownerTween.target).eulerAngles;
		_startValue = new Vector3(within360(start.x), within360(start.y), within360(start.z));
		_change = change(_startValue, _endValue);
	}

	public override void tick(float totalElapsedTime)
	{
		((Transform)_ownerTween.target).eulerAngles = along(_startValue, _change, eased(totalElapsedTime));
	}

	private static float within360(float angle)
	{
		angle %= 360;
		return angle < 0 ? angle + 360 : angle;
	}
}

// Jolts the local position by random offsets up to the magnitude, fading out with the eased time,
// and puts it back where it was at the end.
public sealed class ShakeTweenProperty : AbstractTweenProperty
{
	private static readonly System.Random _random = new System.Random();
	private readonly Vector3 _magnitude;
	private Vector3 _startValue;

	public ShakeTweenProperty(Vector3 shakeMagnitude, GoShakeType shakeType) : base(false)
	{
		_magnitude = shakeMagnitude;
	}

	public override void prepareForUse()
	{
		_startValue = ((Transform)_ownerTween.target).localPosition;
	}

	public override void tick(float totalElapsedTime)
	{
		float strength = totalElapsedTime >= _ownerTween.duration ? 0 : 1 - eased(totalElapsedTime);
		var offset = new Vector3(shake(_magnitude.x), shake(_magnitude.y), shake(_magnitude.z));
		((Transform)_ownerTween.target).localPosition = along(_startValue, offset, strength);
	}

	private static float shake(float magnitude)
	{
		return (float)(_random.NextDouble() * 2 - 1) * magnitude;
	}
}

// Tweens a public Color property or field by name (tk2dSprite, SpriteRenderer, Material "color").
public sealed class ColorTweenProperty : AbstractTweenProperty, IGenericProperty
{
	private readonly Color _endValue;
	private Action<Color> _setter;
	private Color _startValue, _change;

	public string propertyName { get; private set; }

	public ColorTweenProperty(string propertyName, Color endValue, bool isRelative) : base(isRelative)
	{
		this.propertyName = propertyName;
		_endValue = endValue;
	}

	public override bool validateTarget(object target)
	{
		_setter = GoTweenUtils.setterForProperty<Action<Color>>(target, propertyName);
		return _setter != null;
	}

	public override void prepareForUse()
	{
		_startValue = GoTweenUtils.getterForProperty<Func<Color>>(_ownerTween.target, propertyName)();
		var end = _endValue;
		_change = _isRelative ? end : new Color(end.r - _startValue.r, end.g - _startValue.g, end.b - _startValue.b, end.a - _startValue.a);
	}

	public override void tick(float totalElapsedTime)
	{
		float k = eased(totalElapsedTime);
		_setter(new Color(_startValue.r + _change.r * k, _startValue.g + _change.g * k, _startValue.b + _change.b * k, _startValue.a + _change.a * k));
	}
}

// Tweens a public int property or field by name, rounding each step.
public sealed class IntTweenProperty : AbstractTweenProperty, IGenericProperty
{
	private readonly int _endValue;
	private Action<int> _setter;
	private int _startValue;

	public string propertyName { get; private set; }

	public IntTweenProperty(string propertyName, int endValue) : base(false)
	{
		this.propertyName = propertyName;
		_endValue = endValue;
	}

	public override bool validateTarget(object target)
	{
		_setter = GoTweenUtils.setterForProperty<Action<int>>(target, propertyName);
		return _setter != null;
	}

	public override void prepareForUse()
	{
		_startValue = GoTweenUtils.getterForProperty<Func<int>>(_ownerTween.target, propertyName)();
	}

	public override void tick(float totalElapsedTime)
	{
		_setter((int)Math.Round(_startValue + (double)(_endValue - _startValue) * eased(totalElapsedTime)));
	}
}

// Tweens a public float property or field by name.
public sealed class FloatTweenProperty : AbstractTweenProperty, IGenericProperty
{
	private readonly float _endValue;
	private Action<float> _setter;
	private float _startValue, _change;

	public string propertyName { get; private set; }

	public FloatTweenProperty(string propertyName, float endValue, bool isRelative = false) : base(isRelative)
	{
		this.propertyName = propertyName;
		_endValue = endValue;
	}

	public override bool validateTarget(object target)
	{
		_setter = GoTweenUtils.setterForProperty<Action<float>>(target, propertyName);
		return _setter != null;
	}

	public override void prepareForUse()
	{
		_startValue = GoTweenUtils.getterForProperty<Func<float>>(_ownerTween.target, propertyName)();
		_change = _isRelative ? _endValue : _endValue - _startValue;
	}

	public override void tick(float totalElapsedTime)
	{
		_setter(_startValue + _change * eased(totalElapsedTime));
	}
}
