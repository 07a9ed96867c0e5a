using UnityEngine;

public class FocusPoint : MonoBehaviour {

public float speed = 3;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Camera.main) {
			
			RaycastHit hit;
			Transform _cam = Camera.main.transform;
			// With no hit within 20 units, the point stays where it is.
			if (Physics.Raycast (_cam.position, _cam.forward, out hit, 20.0f)) {
				
				transform.position = Vector3.Lerp (transform.position, hit.point, speed * Time.deltaTime);
				
			}		
						
		}
				
	}
}
