using UnityEngine;

public class SmoothFollowObject : MonoBehaviour {
    public Transform target;
    public float damp;

	// Use this for initialization
	void Start () {
        // Detached so the parent's motion no longer carries it. It follows only through the lerp
        // below.
        transform.parent = null;
	}
	
	// Update is called once per frame
	void Update () {
        if(target==null)
        {
            Start();
            return;
        }
        // Closes damp·dt of the remaining gap each frame.
        transform.position = Vector3.Lerp(transform.position, target.position, damp * Time.deltaTime);
	}
}
