/*
 * Floating notice: its text fades in over 0.15 s and rises one unit over 0.7 s. It fades out from
 * 0.55 s, and the object deactivates when the move ends.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TextNotEnoughAnim : MonoBehaviour {
	public Text txtNotEnough;

	public void StartAnim() {
		var pos = transform.position;
		txtNotEnough.DOFade(1, 0.15f);
		transform.DOMove(pos + Vector3.up, 0.7f).OnComplete(()=>{
			gameObject.SetActive(false);
		});
		txtNotEnough.DOFade(0, 0.15f).SetDelay(0.55f);
	}
}
