/*
 * Orbits a camera around a target and eases it after the target. Each LateUpdate, LateLateUpdate
 * eases the smoothing, distance, field of view and offsetAngle toward aiming or default values;
 * aiming is static, so every instance shares it. It also derives the height from the player's
 * slideY and adds mouse, stick or right-half touch drags to the yaw. LateUpdate then builds a
 * desired position, occludeRay moves it off any CamOcclusion surface, and smoothCamMethod eases
 * toward it, or toward the player's hips while control is lost. Start needs an object tagged
 * Player that carries the control component.
 */
using System.Collections;
using UnityEngine;


public class CoolGuyCam : MonoBehaviour
{
    /// <summary>
    /// In charge of the camera Orbiting around and smoothly following the target, everything is based on different rotations and Vector3 positions.
    /// Uses a Raycast to "pull" the camera closer to the target in case there is an object obstructing the camera's view of the player. The Raycast can be active only
    /// in the selected layers in CamOcclusion
    /// </summary>
    /// 
    [Header("Camera Properties")]
    public float DistanceAway;
    public float distAway;

    public float DistanceUp;
    public float smooth;

    float speed;

    [SerializeField]
    public static bool aiming = false;

    public float offsetAngle = 45;

    float rotateAround = 70;

    float cameraHeight = 55;
    float velX;
    [Header("Player to follow")]
    public Transform target;
    public Transform faceTo;
    [Header("Layer(s) to include")]
    public LayerMask CamOcclusion;               // Layers to occlude the camera
    [Header("Map coordinate script")]
    private RaycastHit hit;
    private float cameraPan = 0;
    private Vector3 camPosition;
    private Vector3 camMask;
    private Vector3 followMask;
    public bool direct;
    public Camera cam;

    CoolGuyControl playerControl;

    void Dirr()
    {
        StartCoroutine("DirectIt");
    }

    void Start()
    {
        GameObject _player = GameObject.FindGameObjectWithTag("Player");
        playerControl = _player.GetComponent<CoolGuyControl>();

        // Seeds the yaw accumulator from the target's heading minus offsetAngle, so the first
        // orbit matches that heading.
        velX = target.eulerAngles.y - offsetAngle;
    }

    void LateLateUpdate()
    {
        // Each Lerp moves a fraction rate × deltaTime of the remaining gap. At 60 fps a rate of 10
        // closes about 17% per frame.
        if (aiming)
        {
            smooth = Mathf.Lerp(smooth, 10, 10 * Time.deltaTime);

            distAway = Mathf.Lerp(distAway, 1f, 5 * Time.deltaTime);

            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 35, 5 * Time.deltaTime);

            offsetAngle = Mathf.Lerp(offsetAngle, 70, 15 * Time.deltaTime);
        }

        else
        {
            smooth = Mathf.Lerp(smooth, 4, 10 * Time.deltaTime);

            distAway = Mathf.Lerp(distAway, 1.5f, 5 * Time.deltaTime);

            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 55, 2 * Time.deltaTime);

            offsetAngle = Mathf.Lerp(offsetAngle, 30, 15 * Time.deltaTime);
        }

        float getY = -playerControl.slideY;

        // slideY is clamped to ±80 by the control component, so the height term runs from about
        // -4.6 (slideY 80) to -0.4 (slideY -80), and is -2.5 at 0.
        DistanceUp = (getY / 38) - 2.5f;
        DistanceAway = distAway;

        // Only one correction is applied per frame, which keeps the angles near (-360, 360) as
        // long as a frame adds less than 360 degrees.
        if (rotateAround > 360)
            rotateAround -= 360;
        if (rotateAround < -360)
            rotateAround += 360;


        if (velX > 360)
            velX -= 360;
        if (velX < -360)
            velX += 360;

        // Desktop builds read the mouse and the right stick. Mobile builds read only touches on
        // the right half of the screen.
        if (!Application.isMobilePlatform)
        {
            velX += 120 * Input.GetAxis("Mouse X") * 0.02f;
            velX += 25 * Input.GetAxis("Ps4_RH") * 0.2f;
        }
        else
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.position.x > Screen.width / 2)
                    velX += touch.deltaPosition.x * 60 * 0.02f; 
            }
        }

        // Above a speed of 3.2 the orbit drifts at 25 degrees per second towards the target's yaw
        // minus 35.5, the short way round.
        if(playerControl.currentSpeed > 3.2f)
        {
            if (Mathf.DeltaAngle(rotateAround, target.eulerAngles.y - 35.5f) < 0)
                velX -= 25 * Time.deltaTime;
            else
                velX += 25 * Time.deltaTime;
        }

        // rotateAround is overwritten by the accumulator each frame. The wrap applied to
        // rotateAround above is therefore replaced here.
        rotateAround = velX;
    }

    void LateUpdate()
    {
        if (target != null)
        {
            LateLateUpdate();

            Vector3 followPoint = new Vector3(target.position.x, target.position.y + 2, target.position.z);
            // Rotating Vector3.one by pitch 55 and the yaw gives the offset direction. Its length
            // is √3, so a DistanceAway of 1.5 places the camera about 2.6 units from followPoint.
            Quaternion rotation = Quaternion.Euler(cameraHeight, rotateAround, cameraPan);
            Vector3 posOffset = Vector3.one;
            Vector3 rotatedPosition = rotation * posOffset;

            camPosition = followPoint + Vector3.up * DistanceUp - rotatedPosition * DistanceAway;

            // camMask keeps the unblocked position as the linecast end, because occludeRay may
            // overwrite camPosition.
            camMask = followPoint + Vector3.up * DistanceUp - rotatedPosition * DistanceAway;

            occludeRay(ref followPoint);

            smoothCamMethod();

        }
    }

    void smoothCamMethod()
    {
        // While control is lost, speed eases to 0 within 7 units of the hips and to 2 beyond them.
        // The camera creeps toward the hips and turns to face them.
        if (playerControl.loseControl)
        {
            if (Vector3.Distance(transform.position, playerControl.hips.position) < 7)
                speed = Mathf.Lerp(speed, 0, 5 * Time.deltaTime);
            else
                speed = Mathf.Lerp(speed, 2, 5 * Time.deltaTime);

            transform.position = Vector3.Lerp (transform.position, playerControl.hips.position, Time.deltaTime * speed);

            Vector3 directionDummy = playerControl.hips.position - transform.position;
            Quaternion rotated = Quaternion.LookRotation(directionDummy);
            transform.rotation = Quaternion.Lerp(transform.rotation, rotated, Time.deltaTime * 5);
        }
        else
        {
            // Position eases at smooth × 2 per second. When direct is set, the camera snaps to
            // face faceTo and stops this component's coroutines.
            transform.position = Vector3.Lerp(transform.position, camPosition, smooth * 2 * Time.deltaTime);

            if (!direct)
            {
                Vector3 directionDummy = target.position - transform.position;
                Quaternion rotated = Quaternion.LookRotation(directionDummy);

                transform.rotation = Quaternion.Lerp(transform.rotation, rotated, smooth * 3 * Time.deltaTime);
            }

            else
            {
                transform.LookAt(faceTo);
                StopAllCoroutines();
            }
        }
    }

    void occludeRay(ref Vector3 targetFollow)
    {
        //declare a new raycast hit.
        RaycastHit wallHit = new RaycastHit();

        //linecast from the player to the main camera

        //If Linecast hits something
        if (Physics.Linecast(targetFollow, camMask, out wallHit, CamOcclusion))
        {
            // Puts the camera half a unit off the hit surface along its horizontal normal and
            // keeps the computed height.
            camPosition = new Vector3(wallHit.point.x + wallHit.normal.x * .5f, camPosition.y, wallHit.point.z + wallHit.normal.z * .5f);

        }
    }

    IEnumerator DirectIt()
    {
        // After one second, direct switches smoothCamMethod to the instant LookAt branch.
        yield return new WaitForSeconds(1);

        direct = true;
    }

    void OnDrawGizmos()
    {
    }
}
