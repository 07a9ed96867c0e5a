/*
 * Loads the named scene on Escape. ToggleRes switches full screen between the resolution read at
 * Start and 80% of it; integer division truncates, so 1920×1080 becomes 1536×864.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Tilty : MonoBehaviour {
    public string scene;
    int resH;
    int resW;
    public bool togg;

	// Use this for initialization
	void Start () {
        resH = Screen.currentResolution.height;
        resW = Screen.currentResolution.width;

	}
	
	// Update is called once per frame
	void Update () {
	if(Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene(scene);
        }
	}

    public void ToggleRes()
    {
        togg = !togg;
        if(togg)
        Screen.SetResolution(resW * 80 / 100, resH * 80 / 100, true);
        else
        Screen.SetResolution(resW, resH, true);
    }
}
