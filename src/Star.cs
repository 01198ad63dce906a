/*
 * Pooled star visual made of a sprite, a trail and a particle effect. ShowEffect sets the star
 * sprite and starts the particles, optionally fading the sprite in. The hiding coroutines stop
 * emission, fade the sprite, and wait for the last particles to die. They then restore white and
 * either deactivate the object for reuse or destroy it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Star : MonoBehaviour, IPooledObject  {
	public SpriteRenderer sp;
	public TrailRenderer trail;
	public ParticleSystem particleStar;
	public Sprite spriteStar;

	public void OnObjectSpawn(){
	}

	public void UpdateSortingOrder(int order) {
		sp.sortingOrder = order;
		particleStar.GetComponent<Renderer>().sortingOrder = order;
	}

	public void UpdateSortingLayerName(string layerName) {
		sp.sortingLayerName = layerName;
		particleStar.GetComponent<Renderer>().sortingLayerName = layerName;
	}
	
	public void RotateToDefault() {
		// Adds 90 degrees about z to the current rotation on each call, so repeated calls keep
		// turning it rather than resetting it.
		transform.eulerAngles = transform.rotation.eulerAngles + new Vector3(0,0,90);
	}

	public void ShowEffect(bool hasAnim = false) {
		if (hasAnim) {
			sp.sprite = spriteStar;
			particleStar.gameObject.SetActive(true);
			// Starts fully transparent so the 0.2 second fade brings it in from nothing.
			sp.color = new Color(1,1,1,0);
			sp.DOFade(1, 0.2f);
			particleStar.Play();
		}else {
			sp.sprite = spriteStar;
			particleStar.gameObject.SetActive(true);
			particleStar.Play();
		}
	}

	public void HideEffect() {
		particleStar.Stop();
	}

	public IEnumerator HidingStar() {
		HideEffect();
		sp.DOFade(0, 0.2f);
		// Stop only ends emission; waiting until IsAlive is false lets live particles finish
		// before the object is hidden.
		yield return new WaitUntil(() => !particleStar.IsAlive());
		particleStar.gameObject.SetActive(false);
		// Clears the zero alpha left by the fade so a reused star is visible when shown again.
		sp.color = Color.white;
		gameObject.SetActive(false);
	}
	
	public IEnumerator HidingStarWithDestroy() {
		HideEffect();
		sp.DOFade(0, 0.2f);
		yield return new WaitUntil(() => !particleStar.IsAlive());
		particleStar.gameObject.SetActive(false);
		sp.color = Color.white;
		Destroy(gameObject);
	}
}
