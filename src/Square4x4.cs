/*
 * Fades its sprite out over 0.3 seconds, then destroys its game object.
 */
using UnityEngine;
using DG.Tweening;

public class Square4x4 : MonoBehaviour {
	public SpriteRenderer sp;

	public void AnimFadeOut() {
		sp.DOFade(0, 0.3f).OnComplete(()=>{
			Destroy(gameObject);
		});
	}
}
