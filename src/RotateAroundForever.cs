using UnityEngine;

public class RotateAroundForever : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// iTween's RotateBy counts in whole turns, so -1 on z is one full turn every 5 seconds,
		// repeated linearly forever.
		iTween.RotateBy(gameObject, iTween.Hash("z", -1f, "time", 5f, "easetype", "linear", "looptype", iTween.LoopType.loop));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
