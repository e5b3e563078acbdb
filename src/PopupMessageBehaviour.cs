/*
 * Shows queued notices one at a time in a banner that slides in from the left, holds, and slides
 * out to the right. Show only appends to ListQueuedMessages and activates the panel. Update builds
 * a tween sequence for the head of the queue whenever none is running. OnCompleteTweenSequence
 * drops that head, clears the sequence and hides the panel once the queue is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupMessageBehaviour : NorvitiaMonoBehaviour 
{
	public Transform transPanel;
	public tk2dTextMesh LabelMessage;
	public tk2dBaseSprite SpriteIcon;
	public Transform TransformIcon;
	public bool rotateIcon = false;
	public List<PopupMessageItem> ListQueuedMessages = new List<PopupMessageItem>();
	public TweenSequence tweenSequence;
	
	private float HidePositionY = 2.0f;
	private float HidePositionLeft = -700;
	private float HidePositionRight= 700;
	
	private float ShowHideSpeed = 0.9f;

	/// <summary>
	/// Ensures a waiting message starts its release coroutine once; reset when its sequence ends.
	/// </summary>
	private bool didResetWaitNextMessage = false;
	
	public void Show(string message, string spriteIcon, bool rotateIcon, bool waitUntilNextMessage)
	{
		transPanel.gameObject.SetActive(true);
		ListQueuedMessages.Add(new PopupMessageItem(message, spriteIcon, rotateIcon, waitUntilNextMessage));
	}
	
	/// <summary>
	/// Half a second after another message arrives, calls TweenComplete so the held banner moves on
	/// to sliding out.
	/// </summary>
	private IEnumerator ThreadCompleteTween ()
	{
		yield return new WaitForSeconds(0.5f);
		tweenSequence.TweenComplete();
	}
	
	void Update()
	{
		if (ListQueuedMessages.Count > 0)
		{
			if (tweenSequence == null)
			{
				PopupMessageItem item = ListQueuedMessages[0];
				LabelMessage.text = item.Message;
				LabelMessage.maxChars = LabelMessage.text.Length;
				LabelMessage.Commit();
				if (!string.IsNullOrEmpty(item.Icon))
				{
					SpriteIcon.SetSprite(item.Icon);
				}
				TransformIcon.localRotation = new Quaternion(0,0,0,0);
				rotateIcon = item.RotateIcon;
				
				// The panel starts at x -700, moves to x 0, and leaves to x 700, all at y 2 and
				// keeping its z.
				Vector3 positionStay = new Vector3(0, 2, transPanel.localPosition.z);
				Vector3 positionOut = new Vector3(HidePositionRight, HidePositionY, transPanel.localPosition.z);
				positionOut.z = transPanel.localPosition.z;
				transPanel.SetY(HidePositionY);
				transPanel.SetX(HidePositionLeft);
				
				tweenSequence = new TweenSequence(transPanel, OnCompleteTweenSequence);
				// move in
				tweenSequence.Add (ShowHideSpeed, new GoTweenConfig()
					.localPosition( new Vector3(0.0f, 2.0f, transPanel.localPosition.z) )
					.setEaseType(GoEaseType.BackOut));
				
				// pause 2 seconds
				if (item.WaitUntilNextMessage)
				{
					// A zero-length WAIT item holds the banner with no timer; only the release
					// branch below ends it.
					TweenItem wait = new TweenItem(0f,null);
					wait.tweenItemType = TweenItem.TWEENITEM_TYPE.WAIT;
					tweenSequence.AddCustom(wait);
				}
				else
				{
					// A 0.1 s move to the spot it already holds, delayed 2 s, works as a
					// two-second pause.
					tweenSequence.Add (0.1f, new GoTweenConfig()
						.localPosition(positionStay)
						.setDelay(2.0f));
				}
				
				
				// move out
				tweenSequence.Add (ShowHideSpeed, new GoTweenConfig()
					.localPosition( positionOut )
					.setEaseType(GoEaseType.BackIn));
				
				tweenSequence.Play();
			} 
			else if (didResetWaitNextMessage == false && tweenSequence != null && tweenSequence.currentTweenItem != null && tweenSequence.currentTweenItem.tweenItemType == TweenItem.TWEENITEM_TYPE.WAIT && ListQueuedMessages.Count != 1)
			{
				// Reached while a waiting banner shows and at least one more message is queued;
				// Count includes the one on screen.
				didResetWaitNextMessage = true;
				StartCoroutine(ThreadCompleteTween());
			}
			
			
			if (rotateIcon == true && TransformIcon != null)
			{
				// Spins the icon at 360 degrees per second, independent of frame rate.
				TransformIcon.Rotate(Vector3.forward * 360 * Time.deltaTime);
			}
		}
	}
	
	private void OnCompleteTweenSequence()
	{
		// The shown message stays at index 0 for its whole sequence, so it is removed only here.
		ListQueuedMessages.RemoveAt(0);
		tweenSequence = null;
		didResetWaitNextMessage = false;
		
		if (ListQueuedMessages.Count == 0)
		{
			transPanel.gameObject.SetActive(false);
		}
	}
}
