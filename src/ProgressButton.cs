/*
 * Shows a progress sprite and spins it at 360 degrees per second in the chosen direction until
 * StopProgress clears the flag. The coroutine then ends on its next frame, optionally resetting
 * the rotation. The sprite stays visible until DisableIndicator hides it.
 */
using System.Collections;
using UnityEngine;

public class ProgressButton : NorvitiaMonoBehaviour {

	public Transform transProgressSprite;
	public pDirection rotateDirection;
	public bool isRotating { get; private set; }
	public enum pDirection { Right, Left }
	
	private bool doSnapOnFinish;

	public void StartProgress(bool snapOnFinish = false) {
	
		// Ignored while already spinning, so only one rotation coroutine runs.
		if (isRotating == false) {
			doSnapOnFinish = snapOnFinish;
			transProgressSprite.gameObject.SetActive(true);
			isRotating = true;
			// A rotation stopped in this frame has not ended yet; it goes before the new one starts.
			StopAllCoroutines();
			StartCoroutine(Rotate());
		}
	}

	public void StopProgress() {
		isRotating = false;
	}
	 
	IEnumerator Rotate() {
		while (isRotating == true) {
			transProgressSprite.Rotate((rotateDirection == pDirection.Right ? Vector3.back : Vector3.forward)  * 360 * Time.deltaTime);
			yield return null;
		}
		if (doSnapOnFinish) {
			transProgressSprite.localRotation = Quaternion.identity;
			doSnapOnFinish = false;
		}
	}
	public void DisableIndicator() {
		transProgressSprite.gameObject.SetActive(false);
	}
}
