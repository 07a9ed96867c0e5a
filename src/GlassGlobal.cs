/*
 * Swaps in a replacement glass mesh on request and disables the object's BoxCollider.
 */
using UnityEngine;

public class GlassGlobal : MonoBehaviour {


public MeshFilter meshFilter;
public Mesh replacedGlass;



	// Use this for initialization
	void Start () {
	
	}
	

public void BreakGlass () {
	
	meshFilter.mesh = replacedGlass;
	GetComponent <BoxCollider> ().enabled = false;
	
}

}
