/*
 * Drives a two-wheeled physics vehicle from touch, keyboard and gamepad input, and keeps its
 * sounds, exhaust particles, gauges and visual meshes in step with the physics. Update measures
 * speed, applies balancing, lean and wheelie torques, and detects a sideways skid that drops the
 * bike out of control. FixedUpdate then either runs Control or keeps the rear brake on. Control
 * turns input into motor torque, brake torque, rear friction and a steer angle, and Update later
 * copies that angle to the front wheel and handlebars. The GetUp coroutine is the only code here
 * that sets loseControl back to false and controlable back to true.
 */
using System.Collections;
using UnityEngine;
using CnControls;

public class BikeControl : MonoBehaviour
{
    /// <summary>
    /// This is the rear wheel's signed ground speed in km/h, not engine revolutions. It is negative
    /// while the wheel rolls backward.
    /// </summary>
    public float rpm;
    public float currentSpeed;
    /// <summary>
    /// Rear brake torque that is ramped over time. Update, FixedUpdate and Control all write it or
    /// apply it to the rear wheel.
    /// </summary>
    private float tempBrakeTorque;
    private float pcAxis;
    private float accelerate;
    public float steer;
    /// <summary>
    /// Target lean fed into the balancing torque. Zero means upright, and the sign follows left or
    /// right steering input.
    /// </summary>
    private float sideDrag;
    public bool useSteerArrows;
    private float stability;
    /// <summary>
    /// Rear sideways stiffness captured in Start, before Control first changes it, so it can be
    /// restored after a handbrake slide.
    /// </summary>
    private float mySideFriction;
    private float steerAngle;
    public float playerWeightShift;

    [Header("Bike Smokes")]
    public ParticleSystem[] exhaustSmokes;

    [Header("Bike Velocity")]
    private Rigidbody m_rigidBody;
    public Transform centerOfMass;
    public float handleXoffset;
    public Transform[] handel;

    [Header("Audio")]
    public AudioSource bikeAudio;
    public AudioSource secEngine;
    public AudioSource thirdEngine;
    public AudioClip[] bikeClips;
    private float enginePitch;
    private float enginePitch2;

    public int gear;
    /// <summary>
    /// Upper speed in km/h for each gear, scanned in order by BikeEngine to pick the current gear.
    /// </summary>
    public int[] gearRatio;

    public Transform rpmSpeedometer;
    public Transform speedSpeedometer;

    [Header("Wheels")]
    WheelHit wheelHit;
    public bool controlable;
    public bool loseControl;
    public bool gettingUp;

    public float maxTorque = 250;
    public float topSpeed = 150;
    public float reverseSpeed = 30;

    /// <summary>
    /// Index 0 is steered and front-braked, and index 1 is driven, so both arrays need at least two
    /// entries.
    /// </summary>
    public WheelCollider[] wheelColliders = new WheelCollider[2];
    public Transform[] tireMeshes = new Transform[2];

    void Start()
    {
        bikeAudio = GetComponent<AudioSource>();

        m_rigidBody = GetComponent<Rigidbody>();
        // localPosition is measured from the parent, so it only matches the rigidbody's local
        // space when centerOfMass is a direct child of the bike.
        m_rigidBody.centerOfMass = centerOfMass.localPosition;

        mySideFriction = wheelColliders[1].sidewaysFriction.stiffness;
        // The integer overload excludes the maximum, so the starting handlebar angle runs from -40
        // to 39 until Control first overwrites it.
        steerAngle = Random.Range(-40, 40);

        if (PlayerPrefs.HasKey("useSteerArrows")) if (PlayerPrefs.GetInt("useSteerArrows") > 0)
                useSteerArrows = true;
    }

    void Update()
    {
        //Smokes enable
        if (currentSpeed < 5)
        {
            // Only the first particle system is checked, as a stand-for-all of the group.
            if (exhaustSmokes[0].isPlaying == false)
                foreach (ParticleSystem smoke in exhaustSmokes)
                    smoke.Play();
        }
        else
        if (exhaustSmokes[0].isPlaying == true)
            foreach (ParticleSystem smoke in exhaustSmokes)
                smoke.Stop();

        //Weight shift for front wheel elevation
        if (currentSpeed < 5)
        {
            // Below 5 km/h the shift eases toward 1, which adds a constant roll torque in the
            // balance step.
            playerWeightShift = Mathf.Lerp(playerWeightShift, 1, 4 * Time.deltaTime);
        }
        else
            playerWeightShift = Mathf.Lerp(playerWeightShift, 0, 4 * Time.deltaTime);

        //Bike velocity and rpm
        rpm = 2 * Mathf.PI * wheelColliders[1].radius * wheelColliders[1].rpm * 60 / 1000;
        rpm = Mathf.Round(rpm);
        // Converts m/s to km/h. The clamp keeps the value between 0 and topSpeed whatever the
        // direction of travel.
        currentSpeed = m_rigidBody.velocity.magnitude * 3.6f;
        currentSpeed = Mathf.Clamp(currentSpeed, 0, topSpeed);

        //Lose bike balance
        if (loseControl)
        {
            m_rigidBody.angularDrag = 0.05f;
            // Rises at 5000 per second, so the brake goes from 0 to full 10000 in two seconds.
            tempBrakeTorque = Mathf.MoveTowards(tempBrakeTorque, 10000f, 5000f * Time.deltaTime);
            wheelColliders[1].brakeTorque = tempBrakeTorque;
        }


        if (!loseControl)
        {
            //Bike balance settings
            m_rigidBody.angularDrag = 4 + Mathf.Clamp(m_rigidBody.angularVelocity.magnitude * 12, 0, 12);
            // The dot product is 0 when upright and ±1 when on the side. The torque vanishes where
            // it equals sideDrag, so sideDrag sets the lean the bike settles into.
            m_rigidBody.AddTorque(transform.forward * 50000 * (Vector3.Dot(-transform.right, Vector3.up) - sideDrag));
            m_rigidBody.AddTorque(transform.forward * 10000 * playerWeightShift);

            //Control bike
            if (controlable)
            {
                //Drifting

                if (useSteerArrows)
                {
                    if (CnInputManager.GetButton("A"))
                    {
                        sideDrag = Mathf.MoveTowards(sideDrag, -1, 5 * Time.deltaTime);
                    }
                    else if (CnInputManager.GetButton("D"))
                    {
                        sideDrag = Mathf.MoveTowards(sideDrag, 1, 5 * Time.deltaTime);
                    }
                    else
                    {
                        sideDrag = Mathf.MoveTowards(sideDrag, 0, 5 * Time.deltaTime);
                    }
                    // The speed factor runs from 0 at rest to 0.8 at 40 km/h and above, so the
                    // bike cannot lean while stopped.
                    sideDrag = sideDrag * (Mathf.Clamp(currentSpeed, 0, 40) / 50);
                }
                else
                {
                    // Analog steering scales the same way, but reaches at most 0.4.
                    sideDrag = CnInputManager.GetAxis("Horizontal") * (Mathf.Clamp(currentSpeed, 0, 40) / 100);
                }


                //Stunt upward force
                if (Vector3.Angle(transform.up, Vector3.up) > 70)
                {
                    // The lift grows with the tilt angle, for example 22*90 = 1980 when the bike
                    // lies on its side.
                    m_rigidBody.AddForce(Vector3.up * 22 * Vector3.Angle(transform.up, Vector3.up));
                }

                //Wheelie & stunt jump
                if (!wheelColliders[1].isGrounded)
                {
                    // Yaw torque from steering is four times stronger while the rear wheel is
                    // airborne, allowing turns in mid-jump.
                    m_rigidBody.AddTorque(transform.up * (40 * currentSpeed) * steer);
                }
                else
                {
                    m_rigidBody.AddTorque(transform.up * (10 * currentSpeed) * steer);
                }
                if (Application.isMobilePlatform)
                {
                    if (currentSpeed > 50 && CnInputManager.GetAxis("Vertical") < -0.8f)
                    {						
                        //Back wheelie
                        {
                            // currentSpeed never exceeds topSpeed, so the ratio stays between 0
                            // and 1. At 75 of 150 km/h with full pull this gives 10000 times the
                            // axis value.
                            m_rigidBody.AddTorque(transform.right * (Mathf.Clamp(currentSpeed / topSpeed, 0, 10) * 20000) * CnInputManager.GetAxis("Vertical"));
                        }
                    }
                }
                else
                {
                    if (Input.GetKey(KeyCode.UpArrow))
                    {
                        // The arrow keys give a digital wheelie axis, used only above 50 km/h.
                        pcAxis = 1;
                    }
                    else
                    if (Input.GetKey(KeyCode.DownArrow))
                    {
                        pcAxis = -1;
                    }
                    else
                        pcAxis = 0;


                    if (currentSpeed > 50)
                    {						
                        //Back wheelie
                        {
                            m_rigidBody.AddTorque(transform.right * (Mathf.Clamp(currentSpeed / topSpeed, 0, 10) * 20000) * pcAxis);
                        }
                    }
                }
            }
            if (controlable)
            {
                // While in control, the rear brake ramp releases at 5000 per second and the front
                // brake is cleared. Control may still overwrite both later in the physics step.
                tempBrakeTorque = Mathf.MoveTowards(tempBrakeTorque, 0f, 5000f * Time.deltaTime);
                wheelColliders[0].brakeTorque = 0;
                wheelColliders[1].brakeTorque = tempBrakeTorque;
            }
            else
            {
                tempBrakeTorque = Mathf.MoveTowards(tempBrakeTorque, 10000f, 5000f * Time.deltaTime);
                wheelColliders[1].brakeTorque = tempBrakeTorque;
            }
        }

        //Getting up condition
        if (gettingUp)
        {
            // Self-righting builds slowly (rate 0.5), and its torque of 80000 is scaled by
            // stability. Outside getting up, stability fades back toward 0.
            stability = Mathf.Lerp(stability, 1, 0.5f * Time.deltaTime);
            m_rigidBody.angularDrag = 2 + Mathf.Clamp(m_rigidBody.angularVelocity.magnitude * 10, 0, 10);
            m_rigidBody.AddTorque(transform.forward * 80000 * Vector3.Dot(-transform.right, Vector3.up) * stability);
        }
        else
            stability = Mathf.Lerp(stability, 0, 1 * Time.deltaTime);


        //Check if wheel can lose control
        wheelColliders[1].GetGroundHit(out wheelHit);
        // A sideways slip larger than 2 on the rear wheel removes control until GetUp restores it.
        if (Mathf.Abs(wheelHit.sidewaysSlip) > 2)
        {
            loseControl = true;
            controlable = false;
        }

        //Operate functions
        BikeEngine();
        UpdateMeshesPositions();

    }

    void FixedUpdate()
    {
        // When not controllable, zeroing accelerate also drops BikeEngine to its idle volumes.
        if (controlable)
            Control();
        else
        {
            accelerate = 0;
            wheelColliders[1].brakeTorque = tempBrakeTorque;
        }
    }

    void Control()
    {
		//Forward & backward acceleration axis
		if (CnInputManager.GetButton("W"))
            {
                // The W and S buttons take priority over the analog triggers. With no input,
                // accelerate eases to 0 at 5 per second.
                accelerate = 1;
            }
            else if (CnInputManager.GetButton("S"))
            {
                accelerate = -1;
            }
            else if (CnInputManager.GetAxis("PS4_R2") > 0)
			accelerate = CnInputManager.GetAxis("PS4_R2");
        else
        if (CnInputManager.GetAxis("PS4_L2") > 0)
                accelerate = -CnInputManager.GetAxis("PS4_L2");
            else
                accelerate = Mathf.MoveTowards(accelerate, 0, 5 * Time.deltaTime);
        

		//Can control bike
		if (rpm > topSpeed) {
			// Above topSpeed the motor gives only a token torque of 3 times accelerate.
			wheelColliders [1].motorTorque = accelerate * 3;
		} else {

	
				// Reverse needs exactly -1 with the wheel already rolling backward. Past
				// reverseSpeed the torque shrinks to the token amount. A partial L2 press takes
				// the else branch at full torque.
				if (accelerate == -1 && rpm < 0) {
					if (currentSpeed > reverseSpeed)
						wheelColliders [1].motorTorque = accelerate * 3;
					else
						wheelColliders [1].motorTorque = accelerate * maxTorque;
				} else {
					wheelColliders [1].motorTorque = accelerate * maxTorque;
				}
		}
	

        //Can't control bike
        if (accelerate == 0)
        {
            // Only reached once accelerate has fully eased to 0. A torque of ±1000 opposes the
            // roll, and the rounded rpm leaves no torque below 0.5 km/h.
            if (rpm > 0)
                wheelColliders[1].motorTorque = -1000;
            if (rpm < 0)
                wheelColliders[1].motorTorque = 1000;
        }
        
        //Braking back dynamically
        if (CnInputManager.GetButton("Jump")||CnInputManager.GetButton("PS4_R1"))
        {
            // The handbrake locks the rear wheel and drops its grip to 0.05 so the tail can slide.
            // Its brake value overrides the ramped brake torque.
            wheelColliders[1].brakeTorque = 100000;
            
            WheelFrictionCurve sideFriction = wheelColliders[1].sidewaysFriction;
            sideFriction.stiffness = 0.05f;
            wheelColliders[1].sidewaysFriction = sideFriction;
        }
        else
        {
            wheelColliders[1].brakeTorque = 0;
            
            WheelFrictionCurve sideFriction = wheelColliders[1].sidewaysFriction;
            if (loseControl)
            {
                sideFriction.stiffness = 0.05f;
            }
            else
            {
                // Restores the grip saved in Start, unless control is already lost.
                sideFriction.stiffness = mySideFriction;
            }
            wheelColliders[1].sidewaysFriction = sideFriction;
        }

        //Braking ahead axis
		if (accelerate < 0 && rpm > 0)
        {
            // Input opposite to motion brakes the front wheel in proportion, for example -0.6
            // while rolling forward gives 3000.
            wheelColliders[0].brakeTorque = 5000 * -accelerate;
        }
        else if (accelerate > 0 && rpm < 0)
        {
            wheelColliders[0].brakeTorque = 5000 * accelerate;
        }
        else
        {
            wheelColliders[0].brakeTorque = 0;
        }
        //Steering axis
        if (useSteerArrows)
        {
            if (CnInputManager.GetButton("A"))
            {
                steer = Mathf.MoveTowards(steer, -1, 5 * Time.deltaTime);
            }
            else if (CnInputManager.GetButton("D"))
            {
                steer = Mathf.MoveTowards(steer, 1, 5 * Time.deltaTime);
            }
            else
            {
                steer = Mathf.MoveTowards(steer, 0, 5 * Time.deltaTime);
            }
        }
        else
        {
            steer = CnInputManager.GetAxis("Horizontal");
        }

        // This equals steer*35*(1 - speed/(topSpeed+200)). With topSpeed 150, full lock is 35° at
        // rest and 20° at 150 km/h.
        steerAngle = -steer * (((currentSpeed / (topSpeed + 200)) * 35) - 35);
        steerAngle = Mathf.Clamp(steerAngle, -60, 60);
    }

    void UpdateMeshesPositions()
    {
        // The front collider and both handlebar pieces share the angle, and the handlebars keep a
        // fixed X tilt of handleXoffset.
        wheelColliders[0].steerAngle = steerAngle;
        Quaternion quat = Quaternion.AngleAxis(steerAngle, Vector3.up);
        handel[0].localRotation = Quaternion.Euler(handleXoffset, 0, 0) * quat;
        handel[1].localRotation = Quaternion.Euler(handleXoffset, 0, 0) * quat;

        // tireMeshes must be at least as long as wheelColliders, since each collider's pose is
        // copied to its matching mesh.
        for (int i = 0; i < wheelColliders.Length; i++)
        {
            Quaternion quaternion;
            Vector3 position;
            wheelColliders[i].GetWorldPose(out position, out quaternion);

            tireMeshes[i].position = position;
            tireMeshes[i].rotation = quaternion;
        }
    }

    void BikeEngine()
    {
        // Only a full-throttle value of exactly 1 brings up the extra engine layers.
        if (accelerate == 1)
        {
            secEngine.volume = Mathf.MoveTowards(secEngine.volume, 0.2f, 4f * Time.deltaTime);
            thirdEngine.volume = Mathf.MoveTowards(thirdEngine.volume, 0.3f, 2f * Time.deltaTime);
        }
        else
        {
            if (currentSpeed > 1)
                secEngine.volume = Mathf.MoveTowards(secEngine.volume, 0.1f, 4f * Time.deltaTime);
            else
                secEngine.volume = Mathf.MoveTowards(secEngine.volume, 0.05f, 1f * Time.deltaTime);
            thirdEngine.volume = Mathf.MoveTowards(thirdEngine.volume, 0, 2f * Time.deltaTime);
        }




        // Picks the first gear whose limit exceeds the speed. If no limit does, gear keeps its
        // previous value.
        for (int i = 0; i < gearRatio.Length; i++)			//Calculate pitch in each gear
        {
            if (gearRatio[i] > currentSpeed)
            {
                gear = i;
                break;
            }
        }

        float gearMinSpeed = 0;
        float gearMaxSpeed = 0;

        if (gear == 0)
            gearMinSpeed = 0;
        else
            gearMinSpeed = gearRatio[gear - 1];

        gearMaxSpeed = gearRatio[gear];

        // With limits {40,80,120} at 60 km/h: gear 1, range 40–80, so pitch = 20/40+1 = 1.5.
        // Within any gear it runs from 1 to 2.
        enginePitch = ((currentSpeed - gearMinSpeed) / (gearMaxSpeed - gearMinSpeed)) + 1;

        //Control audio pitch
        bikeAudio.pitch = (1 + (currentSpeed / topSpeed)) * Time.timeScale;
        secEngine.pitch = (enginePitch - 0.5f)*Time.timeScale;
        thirdEngine.pitch = 1 + (currentSpeed / topSpeed);

        //Calculate Meters
        Vector3 newRot = new Vector3(rpmSpeedometer.localEulerAngles.x, 0, (1 - enginePitch) * 215);
        rpmSpeedometer.localRotation = Quaternion.Lerp(rpmSpeedometer.localRotation, Quaternion.Euler(newRot), 2 * Time.deltaTime);
        // The speed needle maps 0 to topSpeed onto 0 to -215° with no easing.
        speedSpeedometer.localEulerAngles = new Vector3(speedSpeedometer.localEulerAngles.x, 0, -(currentSpeed / topSpeed) * 215);



    }

    /// <summary>
    /// Must be started as a coroutine. It waits 0.5 s, runs the righting torque for 2 s, then
    /// restores control and releases both brakes.
    /// </summary>
    IEnumerator GetUp()
    {
        yield return new WaitForSeconds(0.5f);
        gettingUp = true;
        yield return new WaitForSeconds(2f);
        gettingUp = false;
        loseControl = false;
        controlable = true;
        wheelColliders[0].brakeTorque = 0;
        wheelColliders[1].brakeTorque = 0;
    }

    void OnGUI()
    {
    }

}
