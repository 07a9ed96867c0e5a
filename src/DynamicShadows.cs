using UnityEngine;

public class DynamicShadows : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (PlayerPrefs.HasKey("DynamicShadows")) {
			// Hard shadows are set only when the key exists and is nonzero; otherwise the light
			// keeps its scene setting.
			if (PlayerPrefs.GetInt("DynamicShadows") != 0) {
				this.GetComponent<Light>().shadows = LightShadows.Hard;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
