/*
 * Makes the object wiggle in a loop. At Start, a DOTween sequence rotates it around Z to -10, 10,
 * -10 and 10 degrees, then back to 0, over 0.8 seconds in total. It then waits 5 seconds, and a
 * loop count of -1 repeats the sequence without end.
 */
using UnityEngine;
using DG.Tweening;

public class GiftAnimation : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // animation
        Sequence swingSequence = DOTween.Sequence();
        swingSequence.Append(transform.DORotate(new Vector3(0, 0, -10f), 0.1f).SetEase(Ease.Linear));
        swingSequence.Append(transform.DORotate(new Vector3(0, 0, 10f), 0.2f).SetEase(Ease.Linear));
        swingSequence.Append(transform.DORotate(new Vector3(0, 0, -10f), 0.2f).SetEase(Ease.Linear));
        swingSequence.Append(transform.DORotate(new Vector3(0, 0, 10f), 0.2f).SetEase(Ease.Linear));
        swingSequence.Append(transform.DORotate(new Vector3(0, 0, 0f), 0.1f).SetEase(Ease.Linear));
        swingSequence.AppendInterval(5);
        swingSequence.SetLoops(-1);
        swingSequence.Play();
        // end animation
    }

    // Update is called once per frame
    void Update () {
	
	}
}
