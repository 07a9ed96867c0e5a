/*
 * Orbits this transform around target at a fixed distance. Right-half touch drags, the mouse (off
 * mobile) and the PS4 right stick add to yaw and pitch velocities. Those velocities are applied
 * each LateUpdate and then decay. Pitch is clamped to yMinLimit..yMaxLimit, and the field of view
 * widens with speed while running.
 */
using UnityEngine;

public class GarnonoOrbitCamera : MonoBehaviour
{
    public float distance = 5.0f;
    public float xSpeed = 120.0f;
    public float ySpeed = 120.0f;

    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;

    public float distanceMin = .5f;
    public float distanceMax = 15f;
    public LayerMask camMask;

    float rotationYAxis = 0.0f;
    float rotationXAxis = 0.0f;
    public float smoothTime = 2f;

    private float velocityX;
    private float velocityY;
    public Transform target;
    public Camera cam;
    public float speed = 2f;
    public PlayerControl playerControl;

    void Start()
    {
        Vector3 angles = transform.eulerAngles;
        rotationYAxis = angles.y;
        rotationXAxis = angles.x;

        //// Make the rigid body not change rotation
        if (GetComponent<Rigidbody>())
        {
            GetComponent<Rigidbody>().freezeRotation = true;
        }
    }

    void LateUpdate()
    {
        if (target)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.position.x > Screen.width / 2)
                {
                    // Horizontal touch is halved: with xSpeed 120, a 10-pixel drag adds 12 to
                    // velocityX, while the same vertical drag adds 24 to velocityY.
                    velocityX += touch.deltaPosition.x * xSpeed / 2 * 0.02f;
                    velocityY += touch.deltaPosition.y * ySpeed * 0.02f;
                }
            }

            // Orbit the player as the mouse moves
            if (!Application.isMobilePlatform)
            {
                velocityX += xSpeed * Input.GetAxis("Mouse X") * 0.02f;
                velocityY += ySpeed * Input.GetAxis("Mouse Y") * 0.02f;
            }

            velocityX += Input.GetAxis("Ps4_RH") * .2f;
            velocityY -= Input.GetAxis("Ps4_RV") * .2f;

            rotationYAxis += velocityX;
            rotationXAxis -= velocityY;
            rotationXAxis = ClampAngle(rotationXAxis, yMinLimit, yMaxLimit);

            Quaternion fromRotation = Quaternion.Euler(rotationXAxis, rotationYAxis, 0);
            Quaternion toRotation = fromRotation;

            Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
            Vector3 position = toRotation * negDistance + target.position;
            transform.rotation = toRotation;
            transform.position = position;

            // At 60 fps with smoothTime 2, about 3.3% of the velocity is removed each frame, which
            // gives the orbit its glide.
            velocityX = Mathf.Lerp(velocityX, 0, Time.deltaTime * smoothTime);
            velocityY = Mathf.Lerp(velocityY, 0, Time.deltaTime * smoothTime);

            if (playerControl.isRunning == true )
            {
                // The target FOV while running is 50 plus three times currentSpeed, so a speed of
                // 5 gives 65.
                cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 50 + (playerControl.currentSpeed * 3), 1 * Time.deltaTime);
            }
            else
            {
                cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 50, 1 * Time.deltaTime);
            }

            RaycastHit hit;
            if (Physics.Linecast(transform.position, target.position, out hit, camMask))
            {

            }

        }
    }

    public static float ClampAngle(float angle, float min, float max)
    {
        // Only one 360-degree wrap is applied before clamping, so with limits -20..80 an angle of
        // 370 becomes 10.
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }
}
