using UnityEngine;

/// <summary>
/// Marks a score label of the game HUD (CanvasMainGame.labelScore and labelBestScore).
/// </summary>
public class ScoreLabel : MonoBehaviour
{
}
