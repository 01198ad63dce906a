/*
 * An on-screen log that persists across scene loads: LogMessage appends a line to the text of a
 * scene object named CanvasDebug, looked up lazily. Closing destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasDebug : MonoBehaviour
{
    private static CanvasDebug sharedInstance = null;

    public Text textDebug;
    static bool didFind = false;

    public static CanvasDebug GetSharedInstance()
    {
        // didFind limits the name lookup to one attempt. If no object exists then, or if it is
        // destroyed later, every later LogMessage does nothing.
        if (sharedInstance == null && didFind == false)
        {
            GameObject canvasDebugObject = GameObject.Find("CanvasDebug");
            if (canvasDebugObject != null)
            {
                sharedInstance = canvasDebugObject.GetComponent<CanvasDebug>();
            }
            didFind = true;
        }

        return sharedInstance;
    }

    public static void LogMessage(string message)
    {
        var sharedInstance = GetSharedInstance();
        if (sharedInstance != null)
        {
            sharedInstance.textDebug.text += message + "\r\n";
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void CloseCanvas()
    {
        Destroy(this.gameObject);
    }
}
