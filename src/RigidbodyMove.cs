using UnityEngine;

public class RigidbodyMove : MonoBehaviour {
    public Rigidbody rig;
    public float force;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Force is added once per rendered frame, so the total push depends on frame rate.
        rig.AddForce(transform.forward * force);
	}
}
