using UnityEngine;

public class RandomBikeColor : MonoBehaviour {
    public Color[] colors;
    public Material[] mat;
    public string targetKey = "_SpecColor";

	// Use this for initialization
	void Start () {
	    // Each material gets its own random pick. colors must not be empty.
	    foreach(Material mat in mat)
        mat.SetColor(targetKey, colors[Random.Range(0, colors.Length)]);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
