using UnityEngine;

public class FollowTransform : MonoBehaviour {

public Transform target;

public bool position;
public Vector3 posOffset;

public bool rotation;
public Vector3 rotOffset;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if (position) {
		
		// The offset is subtracted: a posOffset of (0,1,0) places the object one unit below the
		// target.
		transform.position = target.position - posOffset;
			
		}
	
		if (rotation) {

			Quaternion temp = transform.rotation;
			// The Euler angles are added and then converted back, so the offset is applied in
			// world axes.
			temp.eulerAngles = target.eulerAngles + rotOffset;
			transform.rotation = temp;
						
		}		
		
	}
}
