/*
 * Describes one step of a TweenSequence: a timed tween config by default, or, through
 * tweenItemType, an instant position jump or a wait; positionTarget applies only to the two
 * position types.
 */
using UnityEngine;

public class TweenItem {
	
	public enum TWEENITEM_TYPE {
		NORMAL 			= 1,
		POSITION 		= 2,
		LOCALPOSITION 	= 3,
		WAIT			= 4,
	};

	public TWEENITEM_TYPE	tweenItemType	= TWEENITEM_TYPE.NORMAL;
	public float 			duration;
	public GoTweenConfig	tweenConfig;
	public Vector3			positionTarget	= Vector3.zero;

	public TweenItem(float theDuration, GoTweenConfig theTweenConfig) {
		duration 		= theDuration;
		tweenConfig 	= theTweenConfig;
	}
}
