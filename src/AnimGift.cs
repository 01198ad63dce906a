/*
 * Loops an attention animation on this object's transform. It grows, wobbles after a short delay,
 * shrinks back, pauses, then starts over. The static instance points to the last copy that woke.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnimGift : MonoBehaviour
{

    public static AnimGift instance;

    private Image image;

    // Use this for initialization
    void Awake()
    {
        instance = this;
        image = GetComponent<Image>();
    }

    void Start()
    {

    }

    public void AnimatedGift()
    {
        Utilities.Log("AnimatedGift");
        Sequence seq = DOTween.Sequence();
        // The wobble starts 0.4 s into the 0.7 s grow and lasts 1 s, so it runs on into the 0.5 s
        // hold and the start of the shrink.
        Tweener scaleTween = transform.DOScale(1.3f, 0.7f).OnStart(() => transform.DOPunchRotation(Vector3.forward * 14f, 1f, 7, 1).SetDelay(0.4f));
        seq.Append(scaleTween);
        seq.AppendInterval(0.5f);
        Tweener scaleBackTween = transform.DOScale(1f, 0.5f);
        seq.Append(scaleBackTween);
        seq.AppendInterval(2f);
        // Calling itself rebuilds the same sequence, so one call loops forever, about 3.7 s per
        // round.
        seq.AppendCallback(AnimatedGift);
        seq.Play();
    }

    public void DoScale(float scale)
    {
        transform.DOScale(scale, .3f);
    }
}
