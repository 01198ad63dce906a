using System;

/// <summary>
/// The games in progress, one slot per mode (null = no saved game). SaveLoadProgress.SaveGame writes
/// the whole object to progress.gd and LoadGame2 reads it back.
/// </summary>
[Serializable]
public class ProgressData
{
    private static ProgressData sharedProgressData;

    // Square board (GameController).
    public GameProgress1010 progressClassic;
    public GameProgress1010 progressBomb;
    public GameProgress1010 progressHard;
    public GameProgress1010 progressRotate;
    public GameProgress1010 progressDoubleCross;
    public GameProgress1010 progressDailyMode;

    // Hex board (GameControllerHex).
    public GameProgressHex progressClassicHex;
    public GameProgressHex progressBombHex;
    public GameProgressHex progressHardHex;
    public GameProgressHex progressRotateHex;

    public ProgressData()
    {
    }

    /// <summary>
    /// Loaded from progress.gd the first time it is asked for. It must not save, since
    /// SaveLoadProgress.SaveGame asks for it.
    /// </summary>
    public static ProgressData GetSharedProgressData()
    {
        if (sharedProgressData == null)
        {
            sharedProgressData = SaveLoadProgress.LoadGame2();
        }
        return sharedProgressData;
    }

    /// <summary>
    /// The square game's slot of a mode. Modes without a slot of their own (None) share the
    /// Classic slot.
    /// </summary>
    public ref GameProgress1010 Slot1010(GameController.GameMode mode)
    {
        switch (mode)
        {
            case GameController.GameMode.Bomb:
                return ref progressBomb;
            case GameController.GameMode.Hard:
                return ref progressHard;
            case GameController.GameMode.Rotate:
                return ref progressRotate;
            case GameController.GameMode.DoubleCross:
                return ref progressDoubleCross;
            case GameController.GameMode.DailyMode:
                return ref progressDailyMode;
            default:
                return ref progressClassic;
        }
    }

    /// <summary>
    /// Keeps the square game's progress in the slot of GameController.gameMode (null clears it) and
    /// writes progress.gd.
    /// </summary>
    public static void SaveGameProgress1010(GameProgress1010 gameProgress)
    {
        GetSharedProgressData().Slot1010(GameController.gameMode) = gameProgress;
        SaveLoadProgress.SaveGame();
    }
}
