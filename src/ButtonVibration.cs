/*
 * Toggle button for vibration. It reads and flips the isVibrationOff flag in the shared game data,
 * so ButtonToggle shows the "off" sprites while vibration is disabled.
 */
using UnityEngine;

public class ButtonVibration : ButtonToggle {

    public override void OnClick()
    {
        base.OnClick();
    }

    protected override bool GetSettingsValue()
    {
        GameData gameData = GameData.GetSharedGamedata();
        return gameData.isVibrationOff;
    }

    protected override void ToggleSettingsValue()
    {
        GameData gameData = GameData.GetSharedGamedata();
        gameData.isVibrationOff = !gameData.isVibrationOff;
    }
}
