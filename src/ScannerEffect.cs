/*
 * Pressing C restarts a scan distance at zero, which then grows at velocity units per second.
 * Every rendered frame passes it to mat as _ScanDistance during the blit. Start enables the main
 * camera's depth texture.
 */
using UnityEngine;

public class ScannerEffect : MonoBehaviour {

    private bool isScanning = false;
    private float dis = 0;
    public float velocity = 5;

    public Material mat;

    // Use this for initialization
    void Start()
    {
        Camera cam = Camera.main;
        cam.depthTextureMode = DepthTextureMode.Depth;
    }

    // Update is called once per frame
    void Update()
    {
        if (isScanning == true)
        {
            dis += Time.deltaTime * velocity;
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            isScanning = true;
            dis = 0;
        }
    }

    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        mat.SetFloat("_ScanDistance", dis);

        Graphics.Blit(src, dst, mat);
    }
}
