using System;

/// <summary>
/// The older form of progress.gd, read only by SaveLoadProgress.LoadGame; nothing in it is read.
/// </summary>
[Serializable]
public class ProgressDataOld
{
    public ProgressDataOld()
    {
    }
}
