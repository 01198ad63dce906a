/*
 * Base for two-state settings buttons: subclasses supply the stored value and how to flip it, and
 * the button swaps its normal and pressed sprites to match. Start draws the first state after
 * Awake has cached the Button. OnClick logs, flips the value, then redraws.
 */
using UnityEngine;
using UnityEngine.UI;
using Stores;
using TheNextFlow.UnityPlugins;

public class ButtonToggle : ButtonFunction {
    public Sprite spriteOn;
    public Sprite spriteOnHover;
    public Sprite spriteOff;
    public Sprite spriteOffHover;

    protected override void Start()
    {
        base.Start();
        UpdateUI();
    }

    private void UpdateUI()
    {
        bool isOn = GetSettingsValue();
        SpriteState ss;
        // A false value shows the "on" sprites and a true value the "off" sprites, which matches
        // settings stored as "is off" flags.
        if (!isOn)
        {
            this.button.image.sprite = spriteOn;
            // SpriteState is a struct, so it is copied, changed and assigned back; changing the
            // copy alone would not reach the button.
            ss = this.button.spriteState;
            ss.pressedSprite = spriteOnHover;
            this.button.spriteState = ss;
        }
        else
        {
            this.button.image.sprite = spriteOff;
            ss = this.button.spriteState;
            ss.pressedSprite = spriteOffHover;
            this.button.spriteState = ss;
        }
    }

    public override void OnClick()
    {
        base.OnClick();
        ToggleSettingsValue();
        UpdateUI();
    }

    protected virtual bool GetSettingsValue()
    {
        return false;
    }

    protected virtual void ToggleSettingsValue()
    {

    }
}
