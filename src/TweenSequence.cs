/*
 * Runs a list of TweenItems one after another on a single target. Play handles the item at index,
 * and TweenComplete advances index and calls Play again, so steps chain until index passes the
 * list end. There Complete destroys any live tween, rewinds index to 0 and fires onComplete.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TweenSequence {
	
	public object							target;
	public System.Action					onComplete;
	public bool								isComplete;
	
	public List<TweenItem>					listTweenItems 		= new List<TweenItem>();
	public TweenItem	 					currentTweenItem;
	public GoTween							currentTween;
	public int								index;

	public TweenSequence(object theTarget, System.Action onCompleteHandler) {
		target 			= theTarget;
		onComplete 		= onCompleteHandler;
	}
	
	public void Add(float duration, GoTweenConfig tweenConfig) {
		listTweenItems.Add(new TweenItem(duration, tweenConfig));
	}
	
	public void AddCustom(TweenItem ti) {
		listTweenItems.Add(ti);
	}
	
	/// <summary>
	/// Stops the running tween and marks the sequence complete without firing onComplete or
	/// rewinding index.
	/// </summary>
	public void Destroy() {
		if (currentTween != null) {
			currentTween.destroy();
			currentTween = null;
		}
		
		isComplete = true;
	}
	
	public void Complete() {
		Destroy();
		
		index = 0;
	
		if (onComplete != null)
			onComplete();
	}
		
		
	public void Play() {
		Transform tempTransform = null;
		
		if (index < listTweenItems.Count) {
			currentTweenItem = listTweenItems[index];
			
			switch(currentTweenItem.tweenItemType) {
			case TweenItem.TWEENITEM_TYPE.NORMAL:
				// TweenComplete is set as the config's completion callback, so the next step
				// starts when this tween ends.
				currentTween = Go.to(target, currentTweenItem.duration, currentTweenItem.tweenConfig.onComplete(TweenComplete));
				break;
			case TweenItem.TWEENITEM_TYPE.POSITION:
				tempTransform = target as Transform;
				
				if (tempTransform != null)
					tempTransform.position = currentTweenItem.positionTarget;
				
				// Position steps are instant and advance synchronously by recursing into Play;
				// e.g. [NORMAL, POSITION] finishes the tween, jumps at index 1, then reaches index
				// 2 and completes.
				TweenComplete(null);
				break;
			case TweenItem.TWEENITEM_TYPE.LOCALPOSITION:
				tempTransform = target as Transform;
				
				if (tempTransform != null)
					tempTransform.localPosition = currentTweenItem.positionTarget;
				
				TweenComplete(null);
				break;
			// A WAIT step starts nothing and leaves index unchanged, so the sequence stays here
			// until TweenComplete is called from elsewhere.
			case TweenItem.TWEENITEM_TYPE.WAIT:
				//NOP
				break;
			}
		} else {
			Complete();
		}
	}
	
	public void TweenComplete(AbstractGoTween at = null) {
		GoTween tempTween = at as GoTween;
		
		// The state check avoids destroying a tween that is already destroyed.
		if (tempTween != null && tempTween.state != GoTweenState.Destroyed)
			tempTween.destroy();
		
		index++;
		Play();
	}
}
