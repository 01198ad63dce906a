/*
 * Gives a Button a press animation. It grows 5% over 0.1 s on click or hover and shrinks back on
 * release or exit, with isClicked marking the grown state so tweens don't repeat. A click also
 * locks the button for 0.3 s.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomEventTrigger : EventTrigger {
    private Button button;
    private bool isClicked;
    public Vector3 localScale;
    public bool canPlaySound = false;

    private static float ratioScale = 1.05f;
    private static float duration = 0.1f;

    private void Awake()
    {
        button = this.GetComponent<Button>();
        if (!button)
        {
            // Without a Button the component removes itself; Unity defers the destroy to the end
            // of the frame, so the next line still runs.
            Destroy(this);
        }
        localScale = this.gameObject.transform.localScale;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (button.interactable)
        {
            isClicked = true;
            // For a local scale of 1 the target is 1.05 on each axis.
            this.gameObject.transform.DOScale(localScale * ratioScale, duration);
            StartCoroutine(BlockRepeatedClicks());
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (button.interactable && !isClicked)
        {
            isClicked = true;
            this.gameObject.transform.DOScale(localScale * ratioScale, duration);
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        // Ignored during the 0.3 s click lock, since interactable is false then.
        if (button.interactable && isClicked)
        {
            isClicked = false;
            this.gameObject.transform.DOScale(localScale, duration);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (button.interactable && isClicked)
        {
            isClicked = false;
            this.gameObject.transform.DOScale(localScale, duration);
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        // The click sound plays on press, not on release, and only when canPlaySound is set.
        if (button.interactable && canPlaySound)
        {
            AudioManager.PlaySound(AudioManager.Instance().buttonClicked, 0.7f);
        }
    }

    private IEnumerator BlockRepeatedClicks()
    {
        button.interactable = false;
        yield return new WaitForSeconds(0.3f);
        button.interactable = true;
        // A touch's exit comes right after its click, while blocked: the button shrinks back here.
        OnPointerExit(null);
    }
}
