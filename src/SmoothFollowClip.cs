using UnityEngine;
using System.Collections;

public class SmoothFollowClip : MonoBehaviour
{
    [HeaderAttribute( "Camera Properties" )]
    public float DistanceAway;
    public float distAway;
    public float DistanceUp;
    public float smooth;
    public float offsetAngle = 45;
    private float speed;
    private float rotateAround = 70f;
    private float cameraHeight = 55;

    [HeaderAttribute( "Player to follow" )]
    public Transform target;
    public Transform faceTo;

    [HeaderAttribute("Layer(s) to include")]
    public LayerMask CamOcclusion;

    [HeaderAttribute("Map coordinate script")]
    private RaycastHit hit;
    private float cameraPan;

    private Vector3 camPosition;
    private Vector3 camMask;
    private Vector3 followMask;
    public bool direct;

    public Camera cam;
    private PlayerControl playerControl;

    private PlayerDeath playerDeath;
    public bool aiming;

    public float cameraWeight;
    /// <summary>
    /// Dirr starts DirectIt, which turns on direct look-at after one second.
    /// </summary>
    void Dirr()
    {
        StartCoroutine("DirectIt");
    }

    void Start()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        playerControl = player.GetComponent<PlayerControl>();
        playerDeath = playerControl.GetComponent<PlayerDeath>();
    }
    private bool _AxisInUse = false;
    void Update()
    {
        // Aim input is read only while the player is controllable, not losing control and not
        // taking off the helmet; otherwise aiming is forced off.
        if(playerControl.loseControl == false && playerControl.controlable == true && playerControl.takeOffHelmet == false)
        {
            if (CnControls.CnInputManager.GetButtonDown("E"))
            {
                aiming = !aiming;
            }
            else if (CnControls.CnInputManager.GetAxis("PS4_L2") > 0)
            {
                aiming = true;
                // _AxisInUse marks aiming started by L2, so releasing the trigger to zero clears
                // it once, without undoing an aim toggled by E.
                _AxisInUse = true;
            }
            else if (CnControls.CnInputManager.GetAxis("PS4_L2") < 1 && _AxisInUse == true)
            {
                _AxisInUse = false;
                aiming = false;
            }
        }
        else
        {
            aiming = false;
        }
    }

    /// <summary>
    /// This runs at the end of LateUpdate, so the eased distances and angles move the camera from
    /// the next frame on.
    /// </summary>
    void LateLateUpdate()
    {
        if (aiming)
        {
            smooth = Mathf.Lerp(smooth, 13f, 10 * Time.deltaTime);
            distAway = Mathf.Lerp(distAway, 1f, 5 * Time.deltaTime);
            offsetAngle = Mathf.Lerp(offsetAngle, 60, 15 * Time.deltaTime);
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 35, 5 * Time.deltaTime);
        }
        else
        {
            // Outside aiming, smooth eases to 4; cameraWeight scales it where it is used, so
            // following slows as control fades.
            smooth = Mathf.Lerp(smooth, 4, 10 * Time.deltaTime);
            distAway = Mathf.Lerp(distAway, 1.5f, 5 * Time.deltaTime);
            if(playerControl.GetComponent<PlayerDeath>().died == true)
            {
                // Death widens the view to 75 instead of 55.
                cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 75, 2 * Time.deltaTime);
            }
            else
            {
                cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 55, 2 * Time.deltaTime);
            }
            offsetAngle = Mathf.Lerp(offsetAngle, 30, 15 * Time.deltaTime);
        }

        if(playerControl.controlable == true)
        {
            // cameraWeight rises toward 1 twice as fast as it falls toward 0.
            cameraWeight = Mathf.Lerp(cameraWeight, 1f, 2 * Time.deltaTime);
        }
	    else
        {
            cameraWeight = Mathf.Lerp(cameraWeight, 0f, 1 * Time.deltaTime);
        }
        /////////////////////////////////////////////
        float pos = -playerControl.slideY;
        // Height follows slideY: a slideY of -50 raises DistanceUp from -2.1 to -1.1.
        DistanceUp = (pos / 50) - 2.1f;
        DistanceAway = distAway;
        // Orbit yaw trails the target's yaw by offsetAngle, easing to 30 degrees at rest and 60
        // when aiming.
        rotateAround = target.eulerAngles.y - offsetAngle;
    }

    void LateUpdate()
    {
        if (target != null)
        {
            // The aim point is 2 units above the target.
            Vector3 targetPos = new Vector3(target.position.x, target.position.y + 2f, target.position.z);                           // The position we are trying to reach
            Quaternion rot = Quaternion.Euler(cameraHeight, rotateAround, cameraPan);
            Vector3 dirr = Vector3.one;

            // Rotating (1,1,1) by a fixed 55 degree pitch and the orbit yaw gives the direction
            // the camera is pulled back along.
            Vector3 rotateVector = rot * dirr;

            camPosition = (targetPos + Vector3.up * DistanceUp) - (rotateVector * DistanceAway);       // The direction and distance we wish to be from the player
            // camMask uses the same formula but is not pushed off walls, so it stays the linecast
            // end.
            camMask = (targetPos + Vector3.up * DistanceUp) - (rotateVector * DistanceAway);           // A mask which will keep our line of sight which is used later.

            // Occlusion runs before smoothing so the camera eases toward the wall-corrected
            // position.
            occludeRay( ref targetPos );
            smoothCamMethod();
            LateLateUpdate();
        }
    }

    void smoothCamMethod()
    {
        if(playerControl.loseControl == true)
        {
            // While control is lost the camera closes in on the hips and slows to a stop within 7
            // units.
            if(Vector3.Distance(transform.position, playerControl.hips.position) < 7)
            {
                speed = Mathf.Lerp(speed, 0f, 5f * Time.deltaTime);
            }
            else
            {
                speed = Mathf.Lerp(speed, 2f, 5f * Time.deltaTime);
            }
            
            transform.position = Vector3.Lerp(transform.position, playerControl.hips.position, Time.deltaTime * speed);
            
  
            Vector3 relativePos = playerControl.hips.position - transform.position;
            Quaternion rotation = Quaternion.LookRotation(relativePos);
            if (playerDeath.died == true)
            {
                // After death the camera turns toward the hips faster, 5 instead of 2.
                transform.rotation = Quaternion.Lerp(transform.rotation, rotation, 5 * Time.deltaTime);
            }
            else
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, rotation, 2 * Time.deltaTime);
            }
        }
	    else
        {
            transform.position = Vector3.Lerp( transform.position, camPosition, Time.deltaTime * smooth * cameraWeight );       // We change our position closer to that of the target
            if (!direct)
            {

                Vector3 relativePos = faceTo.position - transform.position;
                // Quaternion.Lerp clamps t at 1, so with smooth 4 and full weight the rotation
                // snaps to faceTo each frame.
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(relativePos), 2 * smooth * cameraWeight);
            }
            else
            {
                // this rotates according to player position
                transform.LookAt(faceTo);
                // Stopping coroutines here also cancels a pending DirectIt.
                StopAllCoroutines();

            }
        }
    }

    void occludeRay( ref Vector3 targetFollow )
    {
        // declare a new raycast hit
        RaycastHit wallHit = new RaycastHit();

        // linecast from your player (targetFollow) to your cameras mask (camMask) to find collisions.
        if ( Physics.Linecast( targetFollow, camMask, out wallHit, CamOcclusion ) )
        {
            // the x and z coordinates are pushed away from the wall by the hit.normal which is the direction of the wall hit
            // the y coordinate is transform.position.y because if the wall is at an angle the camera will move up or down oddly
            camPosition = new Vector3( wallHit.point.x + wallHit.normal.x * 0.5f, camPosition.y, wallHit.point.z + wallHit.normal.z * 0.5f );
        }
        else
        {
            // if there is no obstruction, the camera will be left where we left it.
            // we don't want the camera to bounce back after the linecast
        }
    }
    IEnumerator DirectIt()
    {
        yield return new WaitForSeconds(1f);
        direct = true;
        print("direct ENABLED");
    }

	void OnDrawGizmos()
	{
	}
}
