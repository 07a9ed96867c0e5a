using UnityEngine;

public class WheelControl : MonoBehaviour {
    private WheelHit wheelHit;

    public ParticleSystem wheelSmoke;

    WheelCollider wheelCollider;

    // Use this for initialization
    void Start() {
        wheelCollider = GetComponent<WheelCollider>();
    }

    // Update is called once per frame
    void Update() {
        WheelSmoke();
    }

    void WheelSmoke() {
        wheelCollider.GetGroundHit(out wheelHit);

        float wheelSideSlip = wheelHit.sidewaysSlip;
        float wheelFwdSlip = wheelHit.forwardSlip;

        // Airborne wheels count as no slip, so the smoke stops.
        if (!wheelCollider.isGrounded) {
            wheelFwdSlip = 0;
            wheelSideSlip = 0;
        }

        if (Mathf.Abs(wheelSideSlip) > 0.2f || Mathf.Abs(wheelFwdSlip) > 0.2f) {
            // Checking isPlaying avoids restarting emission every frame.
            if (!wheelSmoke.isPlaying)
                wheelSmoke.Play();
        } else
        if (wheelSmoke.isPlaying)
            wheelSmoke.Stop();

        // The slip's size: a forward slip of -0.5 or 0.5 gives a start speed of 0.5.
        wheelSmoke.startSpeed = Mathf.Abs(wheelFwdSlip);
    }
}
