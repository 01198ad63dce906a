using UnityEngine;

public class ScaleForever : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// The duration is random between 1 and 1.2 seconds, so copies of this script do not pulse
		// in step. Ping-pong scales back to the start size each cycle.
		iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1.1f, 1.1f, 1), "time", Random.Range(1, 1.2f), "loopType" , iTween.LoopType.pingPong));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
