/*
 * Covers the screen with an overlay image that fades to opaque over fadeTime and runs the callback
 * while fully covered. If isFadeOut is set, it then fades back over another fadeTime and destroys
 * the overlay; otherwise the overlay stays opaque in the scene.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class FadeInOutOverlay
{
    public static void StartTransition(Action callback, float fadeTime = 0.3f, bool isFadeOut = true)
    {
        
        var prefabOverlay = Utilities.LoadPrefab("Prefab/Game Objects/ImageOverlay");
        var imgOverlay = GameObject.Instantiate(prefabOverlay);
        var imgImage = imgOverlay.GetComponent<Image>();
        var sequence = DOTween.Sequence();
        sequence.Append(imgImage.DOFade(1, fadeTime).OnComplete(()=>
        {
            callback();
        }));
        if (isFadeOut)
        {
            sequence.Append(imgImage.DOFade(0, fadeTime));
        }
        
        sequence.AppendCallback(() =>
        {
            if (isFadeOut)
            {
                GameObject.Destroy(imgOverlay);
            }
        });
    }
}
