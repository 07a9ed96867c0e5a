/*
 * Follows and orbits a target like the mouse-driven camera, but its yaw is locked to the target's
 * heading minus offsetAngle. Each LateUpdate it eases smoothing, distance, field of view and
 * offsetAngle and derives the height from the player's slideY. It builds the desired position,
 * pulls it out of any occluding surface, and then eases there or toward the hips when the player
 * is not standing. direct starts true, so the camera snaps to faceTo each frame unless that flag
 * is cleared.
 */
using UnityEngine;

public class TrevorCamera : MonoBehaviour
{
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

    public bool direct = true;
    public Camera cam;

    TrevorFullRagdoll playerControl;

    void Dirr()
    {
        StartCoroutine("DirectIt");
    }

    void Start()
    {
        GameObject _player = GameObject.FindGameObjectWithTag("Player");
        // Needs an object tagged Player. Its component supplies isStanding, isRunning, slideY and
        // hips.
        playerControl = _player.GetComponent<TrevorFullRagdoll>();
    }

    void LateLateUpdate()
    {
        if (aiming)
        {
            smooth = Mathf.Lerp(smooth, 10, 10 * Time.deltaTime);

            distAway = Mathf.Lerp(distAway, 1f, 5 * Time.deltaTime);

            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 35, 5 * Time.deltaTime);

            offsetAngle = Mathf.Lerp(offsetAngle, 70, 15 * Time.deltaTime);
        }

        else
        {
            // smooth decays toward 0 while the player is down. After standing it recovers to 4 at
            // a rate of only 1, so the follow eases back in slowly.
            if (playerControl.isStanding)
                smooth = Mathf.Lerp(smooth, 4, 1 * Time.deltaTime);
            else
                smooth = Mathf.Lerp(smooth, 0, 5 * Time.deltaTime);

            distAway = Mathf.Lerp(distAway, 1.5f, 5 * Time.deltaTime);

            // Running widens the field of view toward 70.
            if (playerControl.isRunning)
                cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 70, 1 * Time.deltaTime);
            else
                cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 55, 2 * Time.deltaTime);

            offsetAngle = Mathf.Lerp(offsetAngle, 30, 15 * Time.deltaTime);
        }

        float getY = -playerControl.slideY;

        // With slideY 0 the height term is -2.5. Each 38 units of slideY shifts it by 1.
        DistanceUp = (getY / 38) - 2.5f;
        DistanceAway = distAway;

        // For example, a target yaw of 90 with offsetAngle settled near 30 gives an orbit yaw of
        // about 60.
        rotateAround = (target.eulerAngles.y - offsetAngle);

    }

    void LateUpdate()
    {
        if (target != null)
        {
            LateLateUpdate();

            Vector3 followPoint = new Vector3(target.position.x, target.position.y + 2, target.position.z);
            // Rotating Vector3.one by pitch 55 and this yaw gives the offset, which is √3 long, so
            // the camera sits about 1.73 × DistanceAway from the follow point.
            Quaternion rotation = Quaternion.Euler(cameraHeight, rotateAround, cameraPan);
            Vector3 posOffset = Vector3.one;
            Vector3 rotatedPosition = rotation * posOffset;

            camPosition = followPoint + Vector3.up * DistanceUp - rotatedPosition * DistanceAway;

            camMask = followPoint + Vector3.up * DistanceUp - rotatedPosition * DistanceAway;

            occludeRay(ref followPoint);

            smoothCamMethod();

        }
    }

    void smoothCamMethod()
    {
        if (!playerControl.isStanding)
        {
            // While the player is down, speed eases to 0 within 8 units of the hips and toward 4
            // beyond them. The camera then closes on a point 1 unit above the hips.
            if (Vector3.Distance(transform.position, playerControl.hips.position) < 8)
                speed = Mathf.Lerp(speed, 0, 3 * Time.deltaTime);
            else
                speed = Mathf.Lerp(speed, 4, 2 * Time.deltaTime);

            transform.position = Vector3.Lerp(transform.position, playerControl.hips.position + Vector3.up, Time.deltaTime * speed);

            Vector3 directionDummy = playerControl.hips.position - transform.position;
            Quaternion rotated = Quaternion.LookRotation(directionDummy);
            transform.rotation = Quaternion.Lerp(transform.rotation, rotated, Time.deltaTime * 3);
        }
        else
        {
            // Position eases at smooth per second here, half the rate of the mouse-driven camera.
            transform.position = Vector3.Lerp(transform.position, camPosition, Time.deltaTime * smooth);

            if (!direct)
            {
                Vector3 directionDummy = faceTo.position - transform.position;
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(directionDummy), Time.deltaTime * smooth * 3.0f);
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
            // Places the camera half a unit off the surface along its horizontal normal and keeps
            // the computed height.
            camPosition = new Vector3(wallHit.point.x + wallHit.normal.x * .5f, camPosition.y, wallHit.point.z + wallHit.normal.z * .5f);

        }
    }

    void OnDrawGizmos()
    {
    }
}
