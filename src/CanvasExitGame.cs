/*
 * A quit-confirmation popup: Yes quits the app after the current frame ends and No destroys the
 * popup. Both clear the static reference set in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CanvasExitGame : CanvasGame
{
    public static CanvasExitGame shareInstance = null;

    /// <summary>
    /// base.Start is not called, so the base class's centre position and slide-in animation are not
    /// set up here.
    /// </summary>
    public override void Start()
    {
        shareInstance = this;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ButtonYes()
    {
        StartCoroutine(Quit());
        shareInstance = null;
    }

    public void ButtonNo()
    {
        Destroy(this.gameObject);
        shareInstance = null;
    }

    static public IEnumerator Quit()
    {
        yield return new WaitForEndOfFrame(); 
        
        Application.Quit();
    }


}
