/*
 * Plays the magic-hat reward animation and reports its end. AnimImageMain pops the main and bonus
 * sprites with an overshooting scale. DidRunAnimation tells the hex or the square game controller,
 * whichever the shared game data selects.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MagicHatAdd : MonoBehaviour {
	public Text textMessage;
	public Text textNumHat;
	public SpriteRenderer imgBonus;
	public SpriteRenderer imgMain;
	public Transform[] transformStars;

	// Use this for initialization
	void Start () {
	}

	public void AnimImageMain() {
		// Both tweens take 0.3 seconds, and the main image settles slightly larger (1.1) than the
		// bonus image (1.0).
		imgMain.transform.DOScale(1.1f, 0.3f).SetEase(Ease.OutBack);
		imgBonus.transform.DOScale(1.0f, 0.3f).SetEase(Ease.OutBack);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void DoFadeImgMain(float duration, float delay) {
	}



	public void DidRunAnimation() {
		if(GameData.GetSharedGamedata().isHex) {
			GameControllerHex.instance.DidRunAnimationAddMagicHat();
		}else {
			GameController.instance.DidRunAnimationAddMagicHat();
		}
	}
}
