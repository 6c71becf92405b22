using UnityEngine;
using System;

/// <summary>
/// Tweens a long property in GoKit with quadratic ease-out, rounding each step to the nearest whole
/// value.
/// </summary>
public class LongTweenProperty : AbstractTweenProperty, IGenericProperty {
	#region IGenericProperty Property
	private string _propertyName;
	public string propertyName {
		get { return this._propertyName; }
		private set { this._propertyName = value; }
	}
	#endregion
	
	#region Private Variables
	private Action<long> _setter;
	#endregion
	
	#region Variables
	protected long _originalEndValue;
	protected long _startValue, _endValue;
	protected long _diffValue;
	#endregion
	
	public LongTweenProperty (string propertyName, long endValue, bool isRelative = false) 
		: base( isRelative )
	{
		this.propertyName = propertyName;
		_originalEndValue = endValue;
	}
    
    #region AbstractTweenProperty Lifecycle
    // This is handy for validating that your property is compatible with the target. If you find an issue return
    // false and the property will not be used.
    public override bool validateTarget( object target )
    {
		// The setter is cached here, so validateTarget has to run before tick.
		this._setter = GoTweenUtils.setterForProperty<Action<long>>( target, this.propertyName );
        return this._setter != null;
    }
    
    
    // This is called when the tween starts. At that point the ownerTween will be valid, 
    // the isFrom flag will have been applied and all other properties will have been validated.
    // So this is the chance to do any setup that you need to do before ticking the property.
    public override void prepareForUse()
    {
		var getter = GoTweenUtils.getterForProperty<Func<long>>( _ownerTween.target, this.propertyName );

		// handle from
		_endValue = _originalEndValue;

		if ( _ownerTween.isFrom ) 
		{
			// A from-tween swaps the ends: it starts at the given value and finishes at the
			// current one.
			_startValue = _endValue;
			_endValue = getter();
		}
		else 
		{
			_startValue = getter();
		}

		// handle relative
		if( this._isRelative && !_ownerTween.isFrom ) 
		{
			// A relative tween treats the given value as a delta, e.g. start 100 and value 50 run
			// from 100 to 150.
			_diffValue = _endValue;
		} else 
		{
			_diffValue = _endValue - _startValue;
		}
	}
    
    // This is the money method! This is where you do your interpolation on the property.
    // You are passed the total running time and you have to do the calculations to figure out the value of your tweened property.
    // By the time you're here GO has done some work for you:
    //		- isFrom has been acknowledged and handled before prepareForUse was called
    //		- delay or delayBy preferences have already been calculated and the totalElapsedTime here has already been recalculated
    //		- totalElapsedTime has taken iterations/loops into account and will be between 0 and duration for each iteration
    public override void tick( float totalElapsedTime )
    {
		double currValue = GoEaseQuadraticDouble.EaseOut(totalElapsedTime, _startValue, _diffValue, this._ownerTween.duration);
        // Rounding instead of truncating lets the final tick land exactly on the end value.
        this._setter( (long)Math.Round(currValue) );
    }
    #endregion
}
