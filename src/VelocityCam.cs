/*
 * Tilts and shifts a camera from a Rigidbody's motion. When local backward speed exceeds 5, it
 * swings to local x -0.45 and yaw 160. Otherwise it sits at x -0.83, pitches with vertical speed
 * and yaws and rolls with angular velocity.
 */
using UnityEngine;

public class VelocityCam : MonoBehaviour
{
    public Rigidbody _rig;
    public Vector3 rotOffset;
    public float defaultFOV;

    public Camera cam;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (_rig.transform.InverseTransformDirection(_rig.velocity).z < -5)
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(-0.45f, transform.localPosition.y, transform.localPosition.z), 4 * Time.deltaTime);
            transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(transform.localEulerAngles.x, 160, transform.localEulerAngles.z), 4 * Time.deltaTime);
        }

        else
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(-0.83f, transform.localPosition.y, transform.localPosition.z), 2 * Time.deltaTime);

            // Pitch adds vertical speed clamped to ±5 onto rotOffset.x. Roll is twice the z
            // angular velocity, clamped to ±3.
            Quaternion newRot = Quaternion.Euler(rotOffset.x + Mathf.Clamp(_rig.velocity.y, -5, 5),
                                                _rig.angularVelocity.y * 2,
                                                Mathf.Clamp(_rig.angularVelocity.z * 2, -3, 3));
            transform.localRotation = Quaternion.Lerp(transform.localRotation, newRot, 4 * Time.deltaTime);
        }
        // Field of view is speed/10 plus defaultFOV, kept between defaultFOV and 70. With a
        // default of 60, speed 50 gives 65 and speed 150 gives 70.
        cam.fieldOfView = Mathf.Clamp(_rig.velocity.magnitude / 10 + defaultFOV, defaultFOV, 70);

    }
}
