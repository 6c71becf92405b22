/// <summary>
/// Quadratic easing in double precision, with t elapsed time, b start, c total change and d
/// duration; each function returns b at t=0 and b+c at t=d.
/// </summary>
public static class GoEaseQuadraticDouble
{
	public static double EaseIn( double t, double b, double c, double d ) 
	{
		t = t / d;
		return c * t * t + b;
	}
	
	
	public static double EaseOut( double t, double b, double c, double d ) 
	{
		t = t / d;
		return -c * t * (t - 2) + b;
	}
	
	
	public static double EaseInOut( double t, double b, double c, double d ) 
	{
		if ( ( t /= d / 2 ) < 1 )
			return c / 2 * t * t + b;
		
		return -c / 2 * ( ( --t ) * ( t - 2 ) - 1 ) + b;
	}
}
