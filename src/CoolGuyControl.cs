/*
 * Moves the player, blends its animations and recovers it from ragdoll falls. Update reads
 * CnInputManager axes and buttons and eases inputX and inputY. It adjusts sprint speed and the
 * animator weights, then lets LoseControl decide the fallen state. While controlable, Movement
 * drives the CharacterController relative to the main camera, and Aiming accumulates slideY, aimY
 * and slideX, which the camera scripts read. While control is lost, the controller is disabled and
 * the transform follows the hips. The GetUp coroutine plays a get-up animation and restores
 * control after fixed delays, with loseControl, controlable, isStanding and getUp coordinating the
 * phases.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CoolGuyControl : MonoBehaviour
{
    /// <summary>
    /// This Script controls the movement for the Player.
    /// It's based on Input.GetAxis control, it means that any Gamepad or Keyboard can have the movement working.
    /// The CharacterController is going to be in charge of the velocity, speed, direction and physics for the player, 
    /// meaning that the Player won't move if nothing is pressed and the Player Rigidbody can't be set to kinematic.
    /// </summary>

    public bool keyboard;

    public Animator _anim;

    CharacterController _characterController;

    float dest;

    public bool controlable = true;

    Vector3 moveDiraction = Vector3.zero;

    Vector3 currentDir = Vector3.zero;

    float playerSpeed = 3.0f;

    public float currentSpeed;

    public float inputX;

    public float inputY;

    public float slideY;

    float slideX;

    float aimY;

    public float joy;

    float rotY;

    float airTime;

    float runWieght;

    float jumpWeight;
    float actionWeight;
    float fallWeight;

    [HideInInspector]
    public bool isRunning;

    public bool isJumping;

    [Header("Player Camera")]
    public Transform aimPoint;

    public Transform camFollow;

    public Transform arrowPointer;

    bool punching;

    [Header("Ragdoll Control")]
    public float ragdollSpeed;
    public bool isStanding = true;
    public bool loseControl;
    public bool getUpFromBelly;
    bool getUp;
    [Header("Player Height")]
    public float playerHeight;

    public Transform hips;
    public LayerMask raycastLayer;

    void Start()
    {
        // keyboard turns on mouse look in Aiming.
        if (!Application.isMobilePlatform)
            keyboard = true;

        if (!_anim)
            _anim = GetComponent<Animator>();

        _characterController = GetComponent<CharacterController>();

        aimY = 13;

        // slideX starts at the body's current yaw.
        slideX = transform.eulerAngles.y;

        isStanding = true;
    }

    void Update()
    {
        if (Input.GetKeyDown("e"))
            StartCoroutine("GetUp");



        if (Input.GetKeyDown("f"))
            loseControl = true;

        if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Tab))
        {
            // Menu or Tab switches the time scale between 1 and 3. Any other current value goes to
            // 1.
            if (Time.timeScale == 1)
                Time.timeScale = 3;
            else
                Time.timeScale = 1;
        }

        if (CnControls.CnInputManager.GetButton("Jump"))
        {

        }

        if (!loseControl && controlable)
        {
            if (CnControls.CnInputManager.GetButton("LeftShift"))
            {
                // The weight grows by deltaTime but loses |inputX|/20 each frame. At 60 fps with
                // inputX 1, that is 0.017 - 0.05, so full sideways sprinting lowers it.
                runWieght += 1 * Time.deltaTime - (Mathf.Abs(_anim.GetFloat("inputX")) / 20);

                // The target speed is 7 minus |inputX|. With inputX 0.5, the player accelerates
                // toward 6.5.
                playerSpeed = Mathf.Lerp(playerSpeed, 7 - Mathf.Abs(_anim.GetFloat("inputX")), 1 * Time.deltaTime);

                isRunning = true;

                if (joy == 0)
                    _anim.CrossFade("Idle To Sprint", 0.1f);
            }
            else
            {
                isRunning = false;

                playerSpeed = Mathf.Lerp(playerSpeed, 3.7f, 3 * Time.deltaTime);

                runWieght -= 1 * Time.deltaTime;
            }
        }

        float getInputX = CnControls.CnInputManager.GetAxis("Horizontal");

        float getInputY = CnControls.CnInputManager.GetAxis("Vertical");

        // inputX and inputY move at most 1.2 per second, so going from 0 to 1 takes about 0.83 s.
        inputX = Mathf.MoveTowards(inputX, getInputX, 1.2f * Time.deltaTime);
        inputY = Mathf.MoveTowards(inputY, getInputY, 1.2f * Time.deltaTime);

        if (CnControls.CnInputManager.GetButtonDown("Q"))
        {
            Punch();
        }

        // actionWeight rises at 6 per second while punching and falls at 5 per second otherwise.
        // The clamp below keeps it in 0..1.
        if (punching)
            actionWeight += 6 * Time.deltaTime;
        else
            actionWeight -= 5 * Time.deltaTime;

        // All four weights are clamped to 0..1, but only runWieght is applied here, to animator
        // layer 1.
        runWieght = Mathf.Clamp(runWieght, 0, 1);
        jumpWeight = Mathf.Clamp(jumpWeight, 0, 1);
        actionWeight = Mathf.Clamp(actionWeight, 0, 1);
        fallWeight = Mathf.Clamp(fallWeight, 0, 1);

        _anim.SetLayerWeight(1, runWieght);

        LoseControl();

        if (controlable)
        {
            // Collisions among layer 10 objects are ignored while the player is controllable and
            // restored when it is not.
            if (!Physics.GetIgnoreLayerCollision(10, 10))
                Physics.IgnoreLayerCollision(10, 10, true);

            _characterController.enabled = true;

            Movement(inputX, inputY);
            Aiming();


        }
        else
        {
            if (Physics.GetIgnoreLayerCollision(10, 10))
                Physics.IgnoreLayerCollision(10, 10, false);

            aimPoint.localPosition = new Vector3(aimPoint.localPosition.x, -0.5f, aimPoint.localPosition.z);

            _characterController.enabled = false;

            // Keeping slideX at the body's yaw lets aiming resume from the heading the body ended
            // on.
            slideX = transform.eulerAngles.y;
        }
    }

    void Movement(float x, float y)
    {
        // Camera scripts read currentSpeed, for example to drift the orbit above 3.2.
        currentSpeed = _characterController.velocity.magnitude;

        // Dividing by √2 maps full diagonal input (1,1) to 1. A single axis at 1 gives about 0.71.
        joy = new Vector2(CnControls.CnInputManager.GetAxis("Horizontal"), CnControls.CnInputManager.GetAxis("Vertical")).magnitude / Mathf.Sqrt(2);

        if (joy == 0)
            moveDiraction = Vector3.MoveTowards(moveDiraction, Vector3.zero, 5 * Time.deltaTime);

        // dest is the component of the move vector along transform.right. It keeps its last value
        // once the vector reaches zero.
        if (moveDiraction != Vector3.zero)
            dest = Vector3.Dot(moveDiraction, transform.right);

        currentDir = Vector3.MoveTowards(currentDir, moveDiraction, 2 * Time.deltaTime);

        // mult is dest clamped to 0..1, so only rightward motion also feeds inputY. For example,
        // dest 0.5 targets inputX 1.0 and adds 0.5 to inputY, while dest -0.5 targets inputX -0.5
        // and adds nothing.
        float mult = dest;

        mult = Mathf.Clamp(mult, 0f, 1f);

        _anim.SetFloat("inputX", Mathf.Lerp(_anim.GetFloat("inputX"), (dest + mult), 2 * Time.deltaTime));

        // Velocity is divided by √6, so a speed of about 2.45 reaches a blend of 1 before the
        // clamp.
        float forwardBlend = Mathf.Abs(Mathf.Lerp(_anim.GetFloat("inputY"), _characterController.velocity.magnitude / Mathf.Sqrt(6), 6 * Time.deltaTime));

        forwardBlend = Mathf.Clamp(forwardBlend, 0f, 1f);

        _anim.SetFloat("inputY", forwardBlend + mult);

        // The move uses the vector from the previous frame. The vector rebuilt below takes effect
        // on the next call.
        _characterController.Move(moveDiraction * Time.deltaTime);


        Vector3 forward = Camera.main.transform.TransformDirection(Vector3.forward);

        forward.y = 0.0f;

        forward = forward.normalized;

        // right is forward turned 90 degrees about the vertical axis, taken from the camera's
        // flattened view.
        Vector3 right = new Vector3(forward.z, 0.0f, -forward.x);

        if (_characterController.isGrounded)
        {
            // On the ground, the vector is rebuilt from camera-relative input. The body turns
            // toward it at no more than 100 degrees per second.
            moveDiraction = x * right + y * forward;

            if (moveDiraction != Vector3.zero)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(moveDiraction), 100 * Time.deltaTime);

            // strafeCost is 2 × |inputX|, at most 5. With inputX 1 and speed 3.7, the move speed
            // drops to 1.7.
            float strafeCost = (Mathf.Abs(_anim.GetFloat("inputX")) * 2);

            strafeCost = Mathf.Clamp(strafeCost, 0f, 5f);

            moveDiraction *= playerSpeed - strafeCost;

            jumpWeight -= 3 * Time.deltaTime;

            isJumping = false;

            // Each grounded frame schedules an airTime reset 0.1 s later. An airborne frame
            // cancels every pending reset, so a touch shorter than 0.1 s does not clear it.
            Invoke("AirTime", 0.1f);

        }
        else
        {
            if (isJumping)
                jumpWeight += 5 * Time.deltaTime;

            else if (airTime > 1f)
            {
                if (airTime > 2)
                    airTime = 0;

                jumpWeight += 1 * Time.deltaTime;
            }

            airTime += 1 * Time.deltaTime;

            CancelInvoke("AirTime");
        }

        // Gravity subtracts 15 per second from the vertical part. It only accumulates in the air,
        // because grounded frames rebuild a flat vector.
        moveDiraction.y -= 15f * Time.deltaTime;

        Vector3 Forward = CnControls.CnInputManager.GetAxis("Horizontal") * right + CnControls.CnInputManager.GetAxis("Vertical") * forward;

        Forward.y = 0;

        if (joy > 0 && Forward != Vector3.zero)
            arrowPointer.rotation = Quaternion.LookRotation(Forward);

        // The arrow scales with joy and shrinks to nothing at zero input.
        arrowPointer.localScale = new Vector3(40, 100, 100) * joy;
    }

    void AirTime()
    {
        airTime = 0;
    }

    void Aiming()
    {
        foreach (Touch touch in Input.touches)
        {
            // Only touches on the right half of the screen steer the view.
            if (touch.position.x < Screen.width / 2)
                continue;

            if (touch.position.x > Screen.width / 2)
            {
                Vector2 position = touch.deltaPosition;
                slideY += position.y * 2f;
                aimY += position.y / 1.5f;

                // slideX follows touch only when not running. While running, horizontal movement
                // input steers it instead.
                if (!isRunning)
                    slideX += position.x;
            }
        }

        slideX += Input.GetAxis("Ps4_RH") * 3f;
        slideY -= Input.GetAxis("Ps4_RV") * 5f;
        aimY -= Input.GetAxis("Ps4_RV") * 1.7f;



        if (keyboard)
        {
            slideX += Input.GetAxis("Mouse X") * 3f;
            slideY += Input.GetAxis("Mouse Y") * 5f;
            aimY -= Input.GetAxis("Mouse Y") * 1.7f;
        }

        // The clamp of ±80 maps the aim point's local height below to -1..1.
        slideY = Mathf.Clamp(slideY, -80, 80);

        if (isRunning)
            slideX += CnControls.CnInputManager.GetAxis("Horizontal") * 3f;

        if (aimY <= 0)
        {

        }

        if (aimY > 0)
        {

        }


        aimPoint.localPosition = new Vector3(aimPoint.localPosition.x, slideY / 80, aimPoint.localPosition.z);
    }

    public void BodyHitVelocity(float _hitVelocity, string _bodyHit)
    {
        if (_hitVelocity > 10)
        {

        }
        if (_hitVelocity > 15)
        {

        }
    }

    void LoseControl()
    {
        RaycastHit hit;
        Vector3 origin = hips.transform.position;

        // Casts down from the hips for up to 1000 units on raycastLayer. If nothing is hit,
        // playerHeight keeps its last value.
        if (Physics.Raycast(origin, Vector3.down, out hit, 1000.0f, raycastLayer))
        {
            Debug.DrawLine(origin, hit.point, Color.red);
            playerHeight = Vector3.Distance(hips.transform.position, hit.point);
        }

        if (getUpFromBelly)
            _anim.SetBool("GetUpBelly", true);
        else
            _anim.SetBool("GetUpBelly", false);

        if (playerHeight > 5)
        {

        }
        else if (ragdollSpeed < 0.05f)
        {
            // GetUp starts only when the hips are within 5 units of the ground, ragdollSpeed is
            // below 0.05, control is lost and no get-up is already running.
            if (loseControl && !getUp)
                StartCoroutine("GetUp");
        }
        else
        {

        }

        if (loseControl)
        {
            isStanding = false;

            moveDiraction = Vector3.zero;
            airTime = 0;
            runWieght -= 1 * Time.deltaTime;
            jumpWeight -= 3 * Time.deltaTime;
            controlable = false;

            // The transform is kept below the hips, by 0.6 on the belly and 0.4 otherwise, so the
            // body follows the ragdoll.
            if (getUpFromBelly)
                transform.position = hips.position - new Vector3(0, 0.6f, 0);
            else
                transform.position = hips.position - new Vector3(0, 0.4f, 0);

            if(getUpFromBelly)
            {

            }
            var upDown = aimPoint.parent;
            // The parent of aimPoint eases to a local height of 1 while the player is down and
            // back to 3.37 once standing.
            upDown.transform.localPosition = Vector3.Lerp(upDown.transform.localPosition, new Vector3(upDown.transform.localPosition.x, 1, upDown.transform.localPosition.z), 2 * Time.deltaTime);
            

        }
        else
        {
            var upDown = aimPoint.parent;
            upDown.transform.localPosition = Vector3.Lerp(upDown.transform.localPosition, new Vector3(upDown.transform.localPosition.x, 3.37f, upDown.transform.localPosition.z), 2 * Time.deltaTime);

            fallWeight -= 1 * Time.deltaTime;

            // Clearing getUp after recovery allows the next fall to start a new GetUp.
            getUp = false;
        }
    }

    IEnumerator GetUp()
    {
        print("Gets UP");

        getUp = true;

        yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 1.1f));

        if (getUpFromBelly)
            _anim.CrossFade("GetUpFromBelly", 0.1f, 0, 0);
        else
            _anim.CrossFade("GetUpFromBack", 0.1f, -1, 0);

        yield return new WaitForSeconds(.1f);

        // loseControl clears 0.1 s into the crossfade. controlable and isStanding return only
        // after another 1.9 s (belly) or 3 s, so input stays off during the animation.
        loseControl = false;

        if(getUpFromBelly)
            yield return new WaitForSeconds(1.9f);
        else
            yield return new WaitForSeconds(3);

        controlable = true;
        isStanding = true;

        print("Finished");
    }

    void Punch()
    {
        // Cancelling the pending timer keeps punching true for 2.5 s after the latest press.
        CancelInvoke("PunchTimer");
        punching = true;

        Invoke("PunchTimer", 2.5f);

        // Range(0, 3) on ints returns 0, 1 or 2. 0 plays nothing, 1 plays a punch and 2 plays a
        // kick, each about a third of the time.
        int _punch = UnityEngine.Random.Range(0, 3);

        if (_punch == 1)
            _anim.CrossFade("Punching", 0.05f);
        if (_punch == 2)
            _anim.CrossFade("Kicking", 0.05f);
    }

    void PunchTimer()
    {
        punching = false;
    }


}
