/*
 * Each press of V flips which of two camera objects is active. If cam is active it is replaced by
 * cam2; otherwise cam is shown and cam2 hidden.
 */
using UnityEngine;

public class SwitchCam : MonoBehaviour {
    public GameObject cam;
    public GameObject cam2;

    // Use this for initialization
    void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	    if(CnControls.CnInputManager.GetButtonDown("V"))
        {
       
            if (cam.activeSelf == true)
            {
                cam.SetActive(false);
                cam2.SetActive(true);
            }
            else
            {
                cam.SetActive(true);
                cam2.SetActive(false);
            }
        }
	}
}
