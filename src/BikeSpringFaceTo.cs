using UnityEngine;

public class BikeSpringFaceTo : MonoBehaviour {
	public Transform target;
	public Vector3 offset;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Both localPositions must share a parent. The offset is subtracted from each Euler angle.
		Vector3 relativePos = target.localPosition - transform.localPosition;
		Quaternion rotation = Quaternion.LookRotation(relativePos);
		transform.localRotation = Quaternion.Euler (rotation.eulerAngles.x-offset.x, rotation.eulerAngles.y-offset.y, rotation.eulerAngles.z-offset.z);
	}
}
