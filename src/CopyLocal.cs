using UnityEngine;

public class CopyLocal : MonoBehaviour {

    public Transform target;

    public Vector3 offset;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        // Local positions, so the offset is in this object's parent space.
        transform.localPosition = target.localPosition + offset;

    }
}
