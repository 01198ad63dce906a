using UnityEngine;

public class ButtonRate : ButtonFunction {

    // Use this for initialization
    protected override void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

    public override void OnClick()
    {
        // The store opens and the click is logged only when a connection is reported.
        if(Utilities.IsConnected())
        {
            Application.OpenURL(RateManager.GetCurrentPlatformStoreURL());
            base.OnClick();
        }
        else
        {
            Utilities.ShowAlertNoInternetConnection();
        }
    }
}
