/*
 * Base for button scripts: Awake caches the Button on the same object, and OnClick logs an
 * analytics event named by the version prefix plus firebaseEventKey when the key is not null.
 */
using UnityEngine;
using UnityEngine.UI;

using Firebase.Analytics;

public class ButtonFunction : MonoBehaviour {
    protected Button button;
    public string firebaseEventKey;

	// Use this for initialization
	protected virtual void Awake () {
        button = GetComponent<Button>();
	}
    protected virtual void Start()
    {
        
    }

    public virtual void OnClick()
    {
        if(firebaseEventKey!=null)
        {
            FirebaseAnalytics.LogEvent(VersionConfig.PREFIX+firebaseEventKey);
        }
    }
}
