/*
 * Swaps a sprite between two smile images every 0.3 seconds while animating. Stopping cancels the
 * repeat and resets the flag, so the next start shows smile1 first.
 */
using UnityEngine;

public class SmileFace : MonoBehaviour {
	public SpriteRenderer sp;
	public Sprite smile1;
	public Sprite smile2;

	private bool isSmile1 = true;

	public void StopAnimate() {
		if (IsInvoking()) {
			CancelInvoke();
			isSmile1 = true;
		}
	}

	public void StartAnimate() {
		if (!IsInvoking()) {
			InvokeRepeating("ToggleSmileFace", 0.3f, 0.3f);
		}
	}

	public void ToggleSmileFace() {
		sp.sprite = isSmile1 ? smile1 : smile2;

		isSmile1 = !isSmile1;
	}
}
