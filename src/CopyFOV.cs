using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CopyFOV : MonoBehaviour {

    public Camera targetCam;
    Camera cam;

    // Use this for initialization
    void Start () {
        cam = GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update () {
        // Copied every frame so this camera follows any change to targetCam's field of view.
        cam.fieldOfView = targetCam.fieldOfView;
	}
}
