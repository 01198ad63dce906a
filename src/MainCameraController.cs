using UnityEngine;

public class MainCameraController : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}

	void Awake() {
	}

	void Update() {
	}
}
