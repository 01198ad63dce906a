using JALBEVIK;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Test component that requests a 576 by 576 capture at startup.
/// </summary>
public class DemoScreenShot : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        ScreenShot.CaptureGame(576, 576);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
