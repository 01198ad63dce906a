using UnityEngine;

public class AutoDestroy : MonoBehaviour {

	public float time = 3;

	// Use this for initialization
	void Awake () {
		// time is read once here, so changing it after the object spawns has no effect; it
		// defaults to 3 seconds.
		Destroy(this.gameObject, time);
	}
}
