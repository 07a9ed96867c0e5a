/*
 * Moves a CharacterController from two input axes each frame and drives animator parameters and
 * layer weights. Update picks walk or run speed from Left Shift, ramps the run layer weight, then
 * calls Movement. Movement applies the previous frame's moveDiraction before recomputing it, so
 * new input takes effect one frame late. Direction is rebuilt only while grounded, and the jump
 * layer weight rises while airborne.
 */
using UnityEngine;

public class PlayerFullRagdoll : MonoBehaviour
{
    Animator _anim;
    CharacterController _characterController;
    Vector3 moveDiraction = Vector3.zero;
    public float inputX;
    public float inputY;
    float playerSpeed = 3.0f;
    private float rotY;
    float runWieght;
    float jumpWeight;
    bool isRunning;

    void Start()
    {
        _anim = GetComponent<Animator>();
        _characterController = GetComponent<CharacterController>();
    }

    void Update()
    {
        if(Input.GetKey(KeyCode.LeftShift))
        {
            runWieght += 1 * Time.deltaTime;
            playerSpeed = 5;
            isRunning = true;
        }
        else
        {
            playerSpeed = 2;
            isRunning = false;
            runWieght -= 1 * Time.deltaTime;
        }

        inputX = CnControls.CnInputManager.GetAxis("Horizontal");
        inputY = CnControls.CnInputManager.GetAxis("Vertical");
        // The clamp keeps the weight in 0..1; at 1 unit per second, a full blend from walk to run
        // takes one second of holding Shift.
        runWieght = Mathf.Clamp(runWieght, 0.0f, 1.0f);
        _anim.SetLayerWeight(1, runWieght);

        Movement(inputX, inputY);
    }

    void Movement(float x, float y)
    {
        _anim.SetFloat("moveX", x);
        _anim.SetFloat("moveY", y);
        
        _characterController.Move(moveDiraction * Time.deltaTime);
        if (_characterController.isGrounded)
        {
            if(isRunning)
            { 
                // While running, sideways input is kept at a third only when forward input exceeds
                // 0.5 (x = 0.9 gives 0.3); otherwise strafing is dropped.
                if(inputY > 0.5f)
                {
                    moveDiraction = new Vector3(x / 3, 0, y);
                }
                else
                moveDiraction = new Vector3(0, 0, y);
            }
            else
            {
                moveDiraction = new Vector3(x, 0, y);
            }
            moveDiraction = transform.TransformDirection(moveDiraction);
            moveDiraction *= playerSpeed;
            if (CnControls.CnInputManager.GetButtonDown("Jump"))
            {
               
            }
            jumpWeight -= 4 * Time.deltaTime;
        }
        else
        {
            jumpWeight += 2 * Time.deltaTime;
        }
        jumpWeight = Mathf.Clamp(jumpWeight, 0.0f, 1.0f);
        _anim.SetLayerWeight(2, jumpWeight);
        // Gravity adds 15 units per second squared every frame; grounded frames rebuild the vector
        // with y = 0 first, so on the ground y stays at -15·deltaTime.
        moveDiraction.y -= 15 * Time.deltaTime;
    }
}
