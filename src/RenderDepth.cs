using UnityEngine;

[ExecuteInEditMode]
public class RenderDepth : MonoBehaviour {

	// Use this for initialization
	void OnEnable () {
        // DepthNormals makes this camera render a combined depth and normals texture for shaders.
        GetComponent<Camera>().depthTextureMode = DepthTextureMode.DepthNormals;
	}
}
