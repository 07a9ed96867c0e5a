/*
 * Poses a head camera relative to the player. While enabled it serves as the PlayerGun weapon
 * camera and blur source and switches off the third-person camera and its listener; on disable it
 * hands them back. Each frame it eases its local pose and near clip plane toward a target chosen
 * by aiming with weapon 0 or 2, by hands on a handle, or by the start pose. It deactivates itself
 * when the player dies or rides a car.
 */
using UnityEngine;

public class FollowPlayerHead : MonoBehaviour {

    Vector3 defaultPos;
    Vector3 defualtRot;
    public Vector3 bikePos;
    public Vector3 bikeRot;
    public Vector3 pistolPos;
    public Vector3 pistolRot;
    public Vector3 akPos;
    public Vector3 akRot;
    public PlayerControl player;
    public Camera tpsCam;
    public AudioListener tpsAudioListener;
    public float smoothPos = 2f;
    public Camera thisCam;

    void OnEnable()
    {
        // With no player assigned, nothing is swapped and the third-person camera stays on.
        if (player != null)
        {
            player.GetComponent<PlayerGun>().weaponCam = GetComponent<Camera>();
            tpsCam.enabled = false;
            tpsAudioListener.enabled = false;
            player.GetComponent<PlayerGun>().blur = GetComponent<BoxBlur>();
            // Bloom stays on only when the BloomFX key exists and equals 1. A missing key or any
            // other value turns it off.
            if (PlayerPrefs.HasKey("BloomFX"))
            {
                if (PlayerPrefs.GetInt("BloomFX") != 1)
                {
                    GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>().enabled = false;
                }

            }
            else
            {
                GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>().enabled = false;
            }
        }
    }

    void OnDisable()
    {
        if (player != null)
        {
            player.GetComponent<PlayerGun>().weaponCam = tpsCam;
        }
        if (tpsCam != null)
        {
            tpsCam.enabled = true;
            tpsAudioListener.enabled = true;
            if (player != null)
                player.GetComponent<PlayerGun>().blur = tpsCam.GetComponent<BoxBlur>();
        }

    }

	// Use this for initialization
	void Start () {
        // The local pose at Start becomes the default that the camera returns to when it isn't
        // aiming or on a handle.
        defaultPos = transform.localPosition;
        defualtRot = transform.localEulerAngles;
	}
	
	// Update is called once per frame
	void Update () {
        if (player.died == true)
        {
            gameObject.SetActive(false);
        }
	    if(player.isAiming == true)
        {
            if (player.GetComponent<PlayerGun>().weapon == 0)
            {
                // The lerp factor smoothPos times deltaTime closes a fixed share of the gap each
                // frame. At 2 and 60 fps that is about 3.3%, so the pose is approached but not hit
                // exactly.
                transform.localPosition = Vector3.Lerp(transform.localPosition, pistolPos, smoothPos * Time.deltaTime);
                transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(pistolRot), smoothPos * Time.deltaTime);
                thisCam.nearClipPlane = Mathf.MoveTowards(thisCam.nearClipPlane, .2f, 5 * Time.deltaTime);             
            }

            // While aiming, weapon values other than 0 and 2 leave the camera where it is.
            if (player.GetComponent<PlayerGun>().weapon == 2)
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, akPos, smoothPos * Time.deltaTime);
                transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(akRot), smoothPos * Time.deltaTime);
                thisCam.nearClipPlane = Mathf.MoveTowards(thisCam.nearClipPlane, .1f, 5 * Time.deltaTime);             
            }
        }
        else
        {
            if(player.handsOnHandle)
            {
                if (player.ridingCar == true)
                {
                    // SetActive(false) triggers OnDisable, which restores the third-person camera.
                    // The rest of this Update still runs.
                    gameObject.SetActive(false);
                }
                transform.localPosition = Vector3.Lerp(transform.localPosition, bikePos, smoothPos * Time.deltaTime);
                transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(bikeRot), smoothPos * Time.deltaTime);

                thisCam.nearClipPlane = Mathf.MoveTowards(thisCam.nearClipPlane, .45f, 5 * Time.deltaTime);

            }
            else
            {

                transform.localPosition = Vector3.Lerp(transform.localPosition, defaultPos, smoothPos * Time.deltaTime);
                transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(defualtRot), smoothPos * Time.deltaTime);
                thisCam.nearClipPlane = Mathf.MoveTowards(thisCam.nearClipPlane, .3f, 5 * Time.deltaTime);

            }
        }
	}
}
