/*
 * Static helpers for sticky-wild effects on a symbol object: a half-second, bounce-eased full turn
 * about y, a half-second positional shake, and a light-effect prefab parented and centred on the
 * symbol. Each tween helper first kills the object's transform tweens, so effects replace each
 * other rather than stack. StopEffects does only that kill.
 */
using UnityEngine;

public class SymbolAnimator : MonoBehaviour {
	private const float SHAKE_DISTANCE = 2f;
	private const float SPIN_DEGREES = 360f;
	private const float EFFECT_DURATION = 0.5f;

	public static void StickyWildEffect( GameObject sym ) {
		Go.killAllTweensWithTarget(sym.transform);
		GoTweenConfig config = new GoTweenConfig().setEaseType(GoEaseType.BounceInOut).addTweenProperty( new EulerAnglesTweenProperty(new Vector3(0,SPIN_DEGREES,0)) );
		GoTween tween = new GoTween(sym.transform, EFFECT_DURATION, config, completedTween => {
		});
		Go.addTween(tween);
	}

	public static void StickyWildSpinEffect( GameObject sym ) {
		Go.killAllTweensWithTarget(sym.transform);
		GoTweenConfig config = new GoTweenConfig().setEaseType(GoEaseType.BounceInOut).addTweenProperty( new ShakeTweenProperty( new Vector3(SHAKE_DISTANCE, SHAKE_DISTANCE, 0f), GoShakeType.Position) );
		GoTween tween = new GoTween(sym.transform, EFFECT_DURATION, config, completedTween => {
		});
		Go.addTween(tween);
	}

	public static GameObject AddStickyWildLightEffect( GameObject sym, string resourceRequestTag ) {
		GameObject goEffectPrefab = ResourceManager.sharedManager.LoadPrefab("StickyWildEffect", resourceRequestTag);
		// The light effect is a child GameObject, not a tween, so StopEffects leaves it in place.
		GameObject effect = (GameObject)Instantiate(goEffectPrefab);
		effect.transform.parent = sym.transform;
		effect.transform.position = sym.transform.position;
		
		return effect;
	}

	public static void StopEffects( GameObject sym ) {
		Go.killAllTweensWithTarget(sym.transform);
	}
}
