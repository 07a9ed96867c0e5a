using UnityEngine;

public class RandomLocalRot : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Only the roll is randomized; the int overload excludes the maximum, so 0 to 359 degrees.
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, Random.Range(0,360));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
