using UnityEngine;

public class KillColliders : MonoBehaviour {

public Collider[] colliders;

public bool enable = true;

	// Use this for initialization
	void Start () {
	
	colliders = GetComponentsInChildren <Collider> ();
	foreach (Collider c in colliders) {
		
		c.enabled = enable;
		
		// CharacterController is a Collider, so it always stays on whatever enable is set to.
		if (c.GetComponent <CharacterController> ()) {
		
			c.enabled = true;
			
		}
		
	}
	
	}
	
	// Update is called once per frame
	void Update () {
		
		
		
	}
}
