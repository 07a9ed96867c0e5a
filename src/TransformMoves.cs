using UnityEngine;

public class TransformMoves : MonoBehaviour {
    public Vector3 rotAxis;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // rotAxis is in degrees per second on each axis, independent of frame rate.
        transform.Rotate(rotAxis * Time.deltaTime);
	}
}
