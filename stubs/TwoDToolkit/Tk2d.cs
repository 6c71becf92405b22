// Stand-in for 2D Toolkit (tk2d): UI buttons, toggles, progress bars, scroll areas, sprites, text meshes, sprite animation.
using System;
using System.Collections.Generic;
using UnityEngine;

// A touchable UI item. Input comes from the host through the Simulate* calls; like a real touch it
// reaches the item only while the component is enabled and its object active.
public class tk2dUIItem : MonoBehaviour {
	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;

	private bool pressCancelled = false;

	// Cancels the current press: its release raises OnUp but no OnClick.
	public void Exit () {
		pressCancelled = true;
	}

	public void SimulateDown () {
		if (!acceptsInput()) { return; }
		pressCancelled = false;
		if (OnDown != null) { OnDown(); }
	}

	// A release on the item: OnUp, then OnClick unless Exit() cancelled the press.
	public void SimulateUp () {
		if (!acceptsInput()) { return; }
		bool click = !pressCancelled;
		pressCancelled = false;
		if (OnUp != null) { OnUp(); }
		if (click && OnClick != null) { OnClick(); }
	}

	public void SimulateClick () {
		SimulateDown();
		SimulateUp();
	}

	private bool acceptsInput () {
		return enabled && gameObject.activeInHierarchy;
	}
}

public class tk2dUIToggleButton : MonoBehaviour {
	public event Action<tk2dUIToggleButton> OnToggle;

	private bool _isOn;

	// Setting it (a tap on the toggle, or the host) raises OnToggle when the state changes.
	public bool IsOn {
		get { return _isOn; }
		set {
			if (_isOn == value) { return; }
			_isOn = value;
			if (OnToggle != null) { OnToggle(this); }
		}
	}
}

public class tk2dUIProgressBar : MonoBehaviour {
	// Fill from 0 to 1.
	public float Value;
}

// A scroll area; contentContainer moves with the scroll value, by ContentLength world units from
// Value 0 to Value 1 (leftwards, or upwards when vertical).
public class tk2dUIScrollableArea : MonoBehaviour {
	public event Action<tk2dUIScrollableArea> OnScroll;
	public event Action<tk2dUIScrollableArea> OnSwipeScrollStart;
	public event Action<tk2dUIScrollableArea> OnSwipeScrollEnd;

	public GameObject contentContainer;
	public bool vertical;
	public float contentLength;
	private float _value;

	public float ContentLength {
		get { return contentLength; }
	}

	// Setting it scrolls as a drag does: OnScroll is raised when the value changes.
	public float Value {
		get { return _value; }
		set {
			float oldValue = _value;
			SetScrollPercentWithoutEvent(value);
			if (_value != oldValue && OnScroll != null) { OnScroll(this); }
		}
	}

	public void SetScrollPercentWithoutEvent (float newScrollPercent) {
		_value = Math.Clamp(newScrollPercent, 0f, 1f);
		if (contentContainer != null) {
			Vector3 position = contentContainer.transform.localPosition;
			if (vertical) {
				position.y = _value * contentLength;
			} else {
				position.x = -_value * contentLength;
			}
			contentContainer.transform.localPosition = position;
		}
	}

	// The stand-in's swipes have no momentum, so there is nothing to stop.
	public void StopSwipeScrolling () {
	}

	// A finger swipe to the given value: swipe start, scroll, swipe end (only while enabled and active).
	public void SimulateSwipe (float newValue) {
		if (!enabled || !gameObject.activeInHierarchy) { return; }
		if (OnSwipeScrollStart != null) { OnSwipeScrollStart(this); }
		Value = newValue;
		if (OnSwipeScrollEnd != null) { OnSwipeScrollEnd(this); }
	}
}

public class tk2dSpriteDefinition {
	public string name;
}

// A sprite shows one sprite of its collection by name. The stand-in's collection holds every name:
// ids are given out in the order names are first asked for.
public class tk2dSprite : MonoBehaviour {
	private static readonly List<string> collectionNames = new List<string>();

	public string spriteName;
	// Size of the sprite before trimming, in local units.
	public Vector3 untrimmedSize = new Vector3(1, 1, 0);
	private Color _color = Color.white;

	public Color color {
		get { return _color; }
		set { _color = value; }
	}

	public int GetSpriteIdByName (string name) {
		int id = collectionNames.IndexOf(name);
		if (id < 0) {
			collectionNames.Add(name);
			id = collectionNames.Count - 1;
		}
		return id;
	}

	public void SetSprite (int newSpriteId) {
		spriteName = collectionNames[newSpriteId];
	}

	public bool SetSprite (string spriteName) {
		this.spriteName = spriteName;
		return true;
	}

	public Bounds GetUntrimmedBounds () {
		return new Bounds(Vector3.zero, untrimmedSize);
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef () {
		tk2dSpriteDefinition definition = new tk2dSpriteDefinition();
		definition.name = spriteName;
		return definition;
	}
}

public class tk2dClippedSprite : MonoBehaviour {
	// Visible part of the sprite, in 0..1 of its size.
	private Rect _clipRect = new Rect(0, 0, 1, 1);

	public Rect ClipRect {
		get { return _clipRect; }
		set { _clipRect = value; }
	}
}

public class tk2dTextMesh : MonoBehaviour {
	private string _text = "";
	private Color _color = Color.white;
	private Vector3 _scale = Vector3.one;

	public string text {
		get { return _text; }
		set { _text = value; }
	}

	public Color color {
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale {
		get { return _scale; }
		set { _scale = value; }
	}

	// Every character is taken as one unit wide and one line as one unit high, times the scale.
	public Bounds GetEstimatedMeshBoundsForString (string str) {
		string[] lines = str.Split('\n');
		int longest = 0;
		foreach (string line in lines) {
			longest = Math.Max(longest, line.Length);
		}
		return new Bounds(Vector3.zero, new Vector3(longest * _scale.x, lines.Length * _scale.y, 0));
	}
}

public class tk2dSpriteAnimationClip {
	public enum WrapMode { Loop, Once = 2 }

	public WrapMode wrapMode;
}

// Plays its clip; no clip ends here.
public class tk2dSpriteAnimator : MonoBehaviour {
	public bool playAutomatically = true;

	public tk2dSpriteAnimationClip CurrentClip { get; private set; }
	public bool IsPlaying { get; private set; }

	void Start () {
		if (playAutomatically) {
			Play();
		}
	}

	public void Play () {
		if (CurrentClip == null) {
			CurrentClip = new tk2dSpriteAnimationClip();
		}
		IsPlaying = true;
	}
}
