using UnityEngine;

/// <summary>
/// Trails the bike at distance and height, damping yaw and height separately, and widens the field
/// of view with speed.
/// </summary>
public class BikeCamera : MonoBehaviour
{
    public float distance = 6.4f;
    public float height = 1.4f;
    public float rotationDamping = 3.0f;
    public float heightDamping = 2.0f;
    public float zoom = 0.5f;
    public float DefaultFOV = 60;

    public Transform bike;
    public GameObject camerai;
    public float targetHeight = 0;
    public bool rotate;
    Vector3 rotationVector;

    Rigidbody bikeRigid;
    // Use this for initialization
    void Start()
    {
        bikeRigid = bike.root.GetComponent<Rigidbody>();
    }

    void LateUpdate()
    {
        // Drags are per-frame deltas, so they are added once a frame, here, not per physics step.
        if (Application.isMobilePlatform)
        {
            foreach (Touch t in Input.touches)
            {
                // Only touches on the right half of the screen orbit the camera, at 2 degrees per
                // pixel dragged.
                if (t.position.x < (Screen.width / 2)) continue;
                if (t.position.x > (Screen.width / 2))
                {
                    targetHeight += t.deltaPosition.x * 2f;
                }
            }
        }
        else
            targetHeight += Input.GetAxis("Mouse X") * 3f;
        // Calculate the current rotation angles
        float wantedRotationAngle = rotationVector.y + targetHeight;
        float wantedHeight = bike.position.y + height;

        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;

        // Damp the rotation around the y-axis
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

        // Damp the height
        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

        // Convert the angle into a rotation
        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

        // Set the position of the camera on the x-z plane to:
        // distance meters behind the target
        transform.position = bike.position;
        // Only yaw and height are damped; the horizontal position snaps to the bike each frame.
        transform.position -= currentRotation * Vector3.forward * distance;

        // Set the height of the camera
        Vector3 newPos = transform.position;
        newPos.y = currentHeight;
        transform.position = newPos;

        // Always look at the target
        transform.LookAt(bike);
    }

    void FixedUpdate()
    {
        Vector3 localVelocity = bike.InverseTransformDirection(bikeRigid.velocity);
        // Reversing faster than 2 m/s with rotate set swings the camera round to face the bike's
        // front.
        if (localVelocity.z < -2f && rotate)
        {
            rotationVector.y = bike.eulerAngles.y+180;
        }
        else
        {
            rotationVector.y = bike.eulerAngles.y;
        }

        float acc = bike.root.GetComponent<Rigidbody>().velocity.magnitude;
        // At 20 m/s with zoom 0.5 the field of view is 60 + 10 = 70.
        camerai.GetComponent<Camera>().fieldOfView = DefaultFOV + acc * zoom;
        // The controller stick is read on every platform, in addition to touch or mouse.
        targetHeight += Input.GetAxis("Ps4_RH") * 3f;
        if (localVelocity.z > 5)
        {
            // Above 5 m/s forward, the orbit offset recentres at 80 degrees/s.
            targetHeight = Mathf.MoveTowards(targetHeight, 0, 80 * Time.deltaTime);
        }
        // Wraps by one turn, keeping the offset within -360..360 for normal drags.
        if (targetHeight > 360)
            targetHeight -= 360;

        if (targetHeight < -360)
            targetHeight += 360;
    }
}
