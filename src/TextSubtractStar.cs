/*
 * Sinking label: its text fades in and moves half a unit down over 1.2 s. It fades out from 0.55
 * s, so it is invisible well before the move ends and the object deactivates.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TextSubtractStar : MonoBehaviour {
	public Text txtStarSubtracted;

	public void StartAnim() {
		var pos = transform.position;

		txtStarSubtracted.DOFade(1, 0.15f);
		transform.DOMove(pos + Vector3.down*0.5f, 1.2f).OnComplete(()=>{
			gameObject.SetActive(false);
		});
		txtStarSubtracted.DOFade(0, 0.15f).SetDelay(0.55f);
	}
}
