/*
 * A click spawns the share prefab, then runs the base click behavior.
 */
using UnityEngine;

public class ButtonShareScreenshot : ButtonFunction
{
    public GameObject shareSocialPrefab;

    public override void OnClick() {
        Instantiate(shareSocialPrefab);
        base.OnClick();
    }
}
