using UnityEngine;

namespace Misaria
{
/// <summary>
/// Robert Penner's easing equations. A value runs from 'from' at t = 0 to 'to' at t = duration;
/// t outside 0..duration is clamped, and a duration of 0 or less gives 'to' at once.
/// </summary>
public static class RyTweening
{
	/// <summary>
	/// Linear, then In, Out and InOut for each curve family, in that order.
	/// </summary>
	public enum Ease
	{
		Linear,
		EaseInQuad,		EaseOutQuad,	EaseInOutQuad,
		EaseInCubic,	EaseOutCubic,	EaseInOutCubic,
		EaseInQuart,	EaseOutQuart,	EaseInOutQuart,
		EaseInQuint,	EaseOutQuint,	EaseInOutQuint,
		EaseInSine,		EaseOutSine,	EaseInOutSine,
		EaseInExpo,		EaseOutExpo,	EaseInOutExpo,
		EaseInCirc,		EaseOutCirc,	EaseInOutCirc,
	}

	public static float		TweenFloat( float t, float from, float to, float duration, Ease eEase )
	{
		return from + ( to - from ) * Factor( t, duration, eEase );
	}

	public static Vector2	TweenVector2( float t, Vector2 from, Vector2 to, float duration, Ease eEase )
	{
		return from + ( to - from ) * Factor( t, duration, eEase );
	}

	/// <summary>
	/// Eased progress 0..1. Out mirrors the In curve (1 - in(1 - p)); InOut runs In over the first
	/// half and Out over the second, each on half the change.
	/// </summary>
	static float	Factor( float t, float duration, Ease eEase )
	{
		float	p = duration > 0f ? Mathf.Clamp( t / duration, 0f, 1f ) : 1f;
		if( eEase == Ease.Linear )
			return p;

		int		iFamily = ( (int)eEase - 1 ) / 3;
		switch( ( (int)eEase - 1 ) % 3 )
		{
		case 0:		return In( iFamily, p );
		case 1:		return 1f - In( iFamily, 1f - p );
		default:	return p < 0.5f ? In( iFamily, 2f * p ) * 0.5f : 1f - In( iFamily, 2f - 2f * p ) * 0.5f;
		}
	}

	// The In curve of a family, in the order of Ease: quad, cubic, quart, quint, sine, expo, circ.
	static float	In( int iFamily, float p )
	{
		switch( iFamily )
		{
		case 0:		return p * p;
		case 1:		return p * p * p;
		case 2:		return p * p * p * p;
		case 3:		return p * p * p * p * p;
		case 4:		return 1f - Mathf.Cos( p * Mathf.PI * 0.5f );
		case 5:		return p <= 0f ? 0f : Mathf.Pow( 2f, 10f * ( p - 1f ) );
		default:	return 1f - Mathf.Sqrt( 1f - p * p );
		}
	}
}
}
