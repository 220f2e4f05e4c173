using UnityEngine;

public class Bounce : MonoBehaviour {

	Vector3 basePos;
	public float bobHeight;
	public float bobSpeed;
	
	// Use this for initialization
	void Start () {
		// Bobs vertically around the start position by ±bobHeight, with a period of 2π/bobSpeed
		// seconds.
		basePos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		transform.position = Vector3.up * Mathf.Sin(bobSpeed * Time.timeSinceLevelLoad) * bobHeight + basePos;
	}
}
