using UnityEngine;

/// <summary>
/// Battery saving on or off: stored under "KEY_SAVE_BATTERY" (GlobalServices reads it at start)
/// and applied at once to the background particles and the title particles of the canvas that
/// hosts the button.
/// </summary>
public class ButtonSaveBattery : ButtonToggle {

    /// <summary>
    /// True means battery saving is on (the particles are hidden).
    /// </summary>
    protected override bool GetSettingsValue()
    {
        return GlobalServices.isSavingBattery;
    }

    protected override void ToggleSettingsValue()
    {
        GlobalServices.isSavingBattery = !GlobalServices.isSavingBattery;
        PlayerPrefs.SetInt("KEY_SAVE_BATTERY", GlobalServices.isSavingBattery ? 1 : 0);
        if (GlobalServices.shareInstance)
        {
            GlobalServices.shareInstance.SetActiveParticle(GlobalServices.isSavingBattery);
        }
        CanvasGame canvas = GetComponentInParent<CanvasGame>();
        if (canvas)
        {
            canvas.SetActiveParticleTitle(GlobalServices.isSavingBattery);
        }
    }
}
