/*
 * Drives a third-person character that switches between animator-and-CharacterController control
 * and a ragdoll fall state. Update reads input and blends animator layers 1 to 4 (run, jump,
 * action, fall). It then calls LoseControl, and after that either moves and aims the character or,
 * when not controllable, disables the CharacterController. The shared flags loseControl and
 * controlable carry the state: trips, hard hits, long airtime or a large height set loseControl.
 * GetUp later clears loseControl and, after a further wait, restores controlable so the springs
 * can recover in between.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using CnControls;

public class TrevorFullRagdoll : MonoBehaviour {

	public bool keyboard;
	
	Animator _anim;
	CharacterController _characterController;

	// Animator Parameters
	public float inputX;
	public float inputY;
	public float slideY;
	float slideX;
	float aimY;
	float rotY;
	
	/// <summary>
	/// Seconds spent airborne; the AirTime invoke resets it 0.1 s after landing.
	/// </summary>
	float airTime;
	/// <summary>
	/// Layer weights are clamped to 0..1 each frame in Update.
	/// </summary>
	float runWieght;
	float jumpWeight;
	float actionWeight;
	float fallWeight;

	[HideInInspector] public bool isRunning;
	bool isJumping;
	
	// Player Movement Settings
	Vector3 moveDiraction = Vector3.zero;
	/// <summary>
	/// Eases toward 7 while running and toward 2.45 otherwise.
	/// </summary>
	float playerSpeed = 3;


	/// <summary>
	/// While false, the CharacterController is off and the transform follows the ragdoll hips.
	/// </summary>
	public bool controlable = true;
	[HeaderAttribute("Ragdoll Control")]
	public float ragdollSpeed;
	public bool loseControl;
	public bool isStanding = true;
	public RagdollStability ragdollStability;
	public RagdollGuide ragdollGuide;
	public FollowTransform bodyRot;		
	bool punching;
	/// <summary>
	/// Picks the belly or back variants of the get-up animation, hip offset and facing.
	/// </summary>
	public bool getUpFromBelly;
	/// <summary>
	/// Set while GetUp runs, so LoseControl starts it only once per fall.
	/// </summary>
	bool getUp;
	
	[HeaderAttribute("Player Height")]
	public float playerHeight;
	public Transform hips;
	public LayerMask raycastLayer;
	
	[HeaderAttribute("Player Camera")]
	public Transform aimPoint;	
	public Transform camFollow;

	void Start () {

		// Off mobile, mouse aiming is always on; on mobile the inspector value stands.
		if (!Application.isMobilePlatform) {

			keyboard = true;
									
		}
			
		_anim = GetComponent<Animator>();
		_characterController = GetComponent<CharacterController>();

		aimY = 13;
		// Starting yaw from the current rotation keeps Aiming from snapping the character on the
		// first frame.
		slideX = transform.eulerAngles.y;		
		isStanding = true;
		
	}
	
	void Update () {
					
	
		
		if (Input.GetKeyDown("e")) {	// Wakes you up
			
			StartCoroutine ("GetUp");				
			
		}
				
		
		
		if (Input.GetKeyDown("f")) {	// Trips you
			
			loseControl = true;						
			
		}
				
		
		
		// Toggles between normal speed and 0.2; any other timeScale returns to 1.
		if (Input.GetKeyDown (KeyCode.Menu) || Input.GetKeyDown (KeyCode.Tab)) {	// Slowmotion
			
			if (Time.timeScale == 1) {
				
				Time.timeScale = 0.2f;
				
			} else {
				
				Time.timeScale = 1f;
				
			}						
		
		}
						
		

		if (!loseControl && controlable) {
			
			if (CnInputManager.GetButton ("LeftShift")) {

				// The run layer fills in about a third of a second and drains over one second.
				runWieght += 3 * Time.deltaTime;
				playerSpeed = Mathf.Lerp (playerSpeed, 7, 3 * Time.deltaTime);
				
				isRunning = true;
				
			} else {
				
				isRunning = false;
				playerSpeed = Mathf.Lerp (playerSpeed, 2.45f, 3 * Time.deltaTime);
				runWieght -= 1 * Time.deltaTime;
				
			}
			
		}
			

		float axisX = CnInputManager.GetAxis ("Horizontal");
		float axisY = CnInputManager.GetAxis ("Vertical");
		// At 1.5 per second, going from 0 to full stick takes about 0.67 s; the smoothing also
		// runs while not in control.
		inputX = Mathf.MoveTowards (inputX, axisX, 1.5f * Time.deltaTime);
		inputY = Mathf.MoveTowards (inputY, axisY, 1.5f * Time.deltaTime);
		

		// Punching
		if (CnInputManager.GetButtonDown ("Q")) {			
			
			Punch();			
			
		}
		
		if (punching) {
			
			// The action layer rises at 6 per second while punching and falls at 5.
			actionWeight += 6 * Time.deltaTime;
			
		} else {
			
			actionWeight -= 5 * Time.deltaTime;
			
		}
		
		
		
		// Clamps
		runWieght = Mathf.Clamp (runWieght, 0, 1);
		jumpWeight = Mathf.Clamp (jumpWeight, 0, 1);
		actionWeight = Mathf.Clamp (actionWeight, 0, 1);
		fallWeight = Mathf.Clamp (fallWeight, 0, 1);
		
		// Animator Variables
		_anim.SetLayerWeight (1, runWieght);
		_anim.SetLayerWeight (2, jumpWeight);
		_anim.SetLayerWeight (3, actionWeight);
		_anim.SetLayerWeight (4, fallWeight);		
		// Speed of the first body part, which LoseControl treats as the hips.
		ragdollSpeed = ragdollStability.bodyParts [0].velocity.magnitude;
		
		
		// LoseControl runs before the branch below, so a change to controlable takes effect in the
		// same frame.
		LoseControl ();
		
		
		if (controlable) {
			
			// Collisions within layer 10 are ignored while controlled and restored while not; the
			// checks avoid setting this every frame.
			if (!Physics.GetIgnoreLayerCollision(10, 10))
				Physics.IgnoreLayerCollision(10, 10);
			
			_characterController.enabled = true;
			Movement (inputX, inputY);
			Aiming ();
	
		} else if (!controlable) {
			
			if (Physics.GetIgnoreLayerCollision (10, 10))			
				Physics.IgnoreLayerCollision (10, 10, false);
			
			aimPoint.localPosition = new Vector3 (aimPoint.localPosition.x, -0.5f, aimPoint.localPosition.z);
						
			_characterController.enabled = false;									
			
			// Tracking yaw here lets control resume without a turn.
			slideX = transform.eulerAngles.y;
			
		}
						
	}
	
	
	void Movement (float x, float y) {

		_anim.SetFloat ("moveX", x);
		_anim.SetFloat ("moveY", y);	
		
		// Move uses the previous frame's direction, so isGrounded below reflects this move.
		_characterController.Move(moveDiraction * Time.deltaTime);
			
		
		if (_characterController.isGrounded) {
			
			// While running only forward input moves the character, and Aiming turns it with the
			// horizontal axis instead.
			if (isRunning) {
				
				if (inputY > 0.5f) {
					
					moveDiraction = new Vector3(0, 0, y);
					
				} else {
					
					moveDiraction = new Vector3(0, 0, y);
					
				}
				
			} else {
				
				moveDiraction = new Vector3(x, 0, y);
								
			}
			
			
			// Converts to world space and scales by speed; y is 0 here until a jump or gravity
			// sets it.
			moveDiraction = transform.TransformDirection(moveDiraction);
			moveDiraction *= playerSpeed;
			
			
			
			jumpWeight -= 3 * Time.deltaTime;
			isJumping = false;	
			// Queued each grounded frame and cancelled while airborne, so airTime resets only
			// after 0.1 s on the ground.
			Invoke ("AirTime", 0.1f);
			
			
			} else {
			
			if (isJumping) {
				
				jumpWeight += 5 * Time.deltaTime;
				
			} else {
				
							
				// After 1 s of falling without a jump the jump layer starts to blend in, and after
				// 2 s the character trips into ragdoll.
				if (airTime > 1) {
					
					if (airTime > 2) {
						
						airTime = 0;					
						_anim.CrossFade ("LoseControl", 0.05f);
						loseControl = true;
						
					}
					
					jumpWeight += 1 * Time.deltaTime;
					
				}
				
			}
			
			airTime += 1 * Time.deltaTime;			
			CancelInvoke ("AirTime");
				
			}
				
		
		
	
		// A jump needs the layer 2 state finished, no transition, and forward input above 0.5.
		if (_anim.GetCurrentAnimatorStateInfo(2).normalizedTime > 1 && !_anim.IsInTransition (2)) {
			
			if (CnInputManager.GetButtonDown ("Jump") && !isJumping && inputY > 0.5f) {
				
				
				// Starts at 5 upward and loses 15 per second below, so the rise peaks after about
				// a third of a second.
				moveDiraction.y = 5;
				
				_anim.CrossFade ("Jump", 0.05f);	
				isJumping = true;
				
			}
			
		}
		
		moveDiraction.y -= 15 * Time.deltaTime;
					
	}
	
	

	void AirTime () {
		
		airTime = 0;
		
	}
	
	
	
	void Aiming () {
			
		// Only touches on the right half of the screen aim; while running they change pitch but
		// not yaw.
		foreach(Touch t in Input.touches) {
		
			Vector2 pos = t.position;
			
			if (pos.x > Screen.width / 2) {					
				slideY += t.deltaPosition.y * 2;
				aimY += t.deltaPosition.y / 1.5f;
				
				if (!isRunning) {
											
					slideX += t.deltaPosition.x;
					
				}
				
			}
					
		}
						
		slideX += Input.GetAxis("Ps4_RH") * 3;
		slideY -= Input.GetAxis("Ps4_RV") * 5;
		aimY -= Input.GetAxis ("Ps4_RV") * 1.7f;
		
		if (keyboard) {
			
			slideX += Input.GetAxis("Mouse X") * 3;
			slideY += Input.GetAxis("Mouse Y") * 5;
			aimY -= Input.GetAxis("Mouse Y") * 1.7f;
			
		}
		
		
		// Clamping to ±80 maps pitch to an aim point local Y between -1 and 1.
		slideY = Mathf.Clamp (slideY, -80, 80);
		
		
		if (isRunning) {						

			slideX += CnInputManager.GetAxis ("Horizontal") * 3;
			
		}

		
		aimPoint.localPosition = new Vector3 (aimPoint.localPosition.x, slideY / 80, aimPoint.localPosition.z);
			
			
		// Only yaw is applied to the body; pitch moves the aim point alone.
		transform.rotation = Quaternion.Euler (new Vector3 (0, slideX, 0));
		
	}
	
	
	
	/// <summary>
	/// For example, a hit of 12 only sets the stability spring to 500, while a hit of 20 also makes
	/// the character lose control.
	/// </summary>
	public void BodyHitVelocity (float _hitVelocity, string _bodyHit) {
		
		if (_hitVelocity > 10) {
		
			ragdollStability.spring = 500;
		
		}
		
		if (_hitVelocity > 15) {
		
			loseControl = true;
			
		}
		
	}

	
	void LoseControl () {	// Loops lose control state
				
		
		Transform hips = ragdollStability.bodyParts[0].transform;
		
		RaycastHit hit;
		Vector3 hipsPos = hips.position;
		// Casts down up to 1000; if nothing is hit, playerHeight keeps its last value.
		if (Physics.Raycast(hipsPos, -Vector3.up, out hit, 1000f, raycastLayer)) {
			
			Debug.DrawLine(hipsPos, hit.point, Color.red);
			playerHeight = Vector3.Distance (hips.position, hit.point);
					
		}		
		
		if (getUpFromBelly) {
			
			_anim.SetBool ("GetUpBelly", true);
			
		} else {
					
		_anim.SetBool ("GetUpBelly", false);
			
		}
			
		
		// More than 5 above ground always forces ragdoll and loops Struggling on layer 4 each time
		// that state finishes.
		if (playerHeight > 5) {			// In the air
			
			loseControl = true;
			
			if (_anim.GetCurrentAnimatorStateInfo(4).normalizedTime > 1 && !_anim.IsInTransition (4)) {
				
				_anim.CrossFade ("Struggling", 0.05f);
			
			}
			
		} else {	// Falling
									
		
			// Once back within 5, Struggling crossfades to Ducking.
			if (_anim.GetCurrentAnimatorStateInfo(4).IsName ("Struggling") && !_anim.IsInTransition (4)) {
			
				_anim.CrossFade ("Ducking", 0.05f);
				
			}
			
			
			// The ragdoll counts as settled when the hips move slower than 0.05.
			if (ragdollSpeed < 0.05f) {			// In a relaxed position
			
					// The getUp flag stops GetUp from restarting every frame until loseControl is
					// cleared and the branch below resets it.
					if (loseControl && !getUp) {
						
						StartCoroutine ("GetUp");
						
					}
				
			}
			
			
		}
		
		
		if (loseControl) {		
			
			isStanding = false;

			if (playerHeight > 2) {
			
				// The torque grows with both speed and height, so higher, faster falls spin
				// harder.
				ragdollStability.bodyParts[0].AddRelativeTorque (new Vector3(100000000 * ragdollSpeed * playerHeight, 0, 0), ForceMode.Force);	// spin in air
				
			}			
			
			if (ragdollSpeed > 3) {
			
				fallWeight += 1 * Time.deltaTime;			
			
			} else {
				
				fallWeight -= 1 * Time.deltaTime;
				
			}
			
			
			moveDiraction = Vector3.zero;
			airTime = 0;
			runWieght -= 1 * Time.deltaTime;
			jumpWeight -= 3 * Time.deltaTime;			
			
			controlable = false;
			// Easing the stability spring toward 0 lets the ragdoll go limp.
			ragdollStability.spring = Mathf.Lerp (ragdollStability.spring, 0, 10 * Time.deltaTime);
			
			if (_anim.GetCurrentAnimatorStateInfo(4).IsName ("LoseControl")) {
				
				fallWeight += 1 * Time.deltaTime;	
				ragdollGuide.spring = Mathf.Lerp (ragdollGuide.spring, 500, 3 * Time.deltaTime);	// Strain on the ragdol when falling
				
			} else {
				
				// The target rises with height and speed; for example height 1 and speed 2 gives
				// 82.
				ragdollGuide.spring = Mathf.Lerp (ragdollGuide.spring, playerHeight * ragdollSpeed + 80, 3 * Time.deltaTime);	// Strain on the ragdol when falling
				
			}
			
			ragdollStability.enabled = false;
			bodyRot.enabled = false;
				
			if (getUpFromBelly) {
				
				// The transform is pinned below the hips, lower for the belly pose, so the
				// animated body stays with the ragdoll.
				transform.position = hips.position - new Vector3(0, 0.6f, 0);		// creates a pivot holding player in place
				
			} else {
				
				transform.position = hips.position - new Vector3(0, 0.4f, 0);		// creates a pivot holding player in place
				
			}
						
			// Horizontal vector from the eighth-indexed part to the first; the belly pose faces
			// the opposite way.
			Vector3 animationDir = ragdollStability.bodyParts[0].position - ragdollStability.bodyParts[8].position;	// This line gets the forward down direction
			animationDir.y = 0;
			
			if (getUpFromBelly) {
				
				if (_anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1 && !_anim.IsInTransition(0)) {
								
					_anim.CrossFade ("ChestPain180", 0.5f);										
					
				}
				
				transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.LookRotation(-animationDir), 4 * Time.deltaTime);
				
			} else {
					
				if (_anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1 && !_anim.IsInTransition(0)) {
								
					_anim.CrossFade ("ChestPain", 0.5f);															
										
				}			
				
				transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.LookRotation(animationDir), 4 * Time.deltaTime);
				
			}
						
			
	
			
			// The aim point's parent drops toward local Y 1 while down and returns to 3.37 once
			// up.
			Transform _aimPoint = aimPoint.parent;
			_aimPoint.localPosition = Vector3.Lerp (_aimPoint.localPosition, new Vector3(
			_aimPoint.localPosition.x, 1, _aimPoint.localPosition.z), 2 * Time.deltaTime);
			
	
			
			

		} else {	// Gets  up there isn't any lose controll state
			
			Transform _aimPoint = aimPoint.parent;
			_aimPoint.localPosition = Vector3.Lerp (_aimPoint.localPosition, new Vector3(
			_aimPoint.localPosition.x, 3.37f, _aimPoint.localPosition.z), 2 * Time.deltaTime);

			fallWeight -= 1 * Time.deltaTime;
			
			// Stability recovers faster once control is back than while the get-up still runs.
			if (controlable) {
				
				ragdollStability.spring = Mathf.Lerp (ragdollStability.spring, 1000, 1 * Time.deltaTime);
				
			} else {
				
				ragdollStability.spring = Mathf.Lerp (ragdollStability.spring, 1000, 0.3f * Time.deltaTime);
				
			}
					
			
			ragdollGuide.spring = Mathf.Lerp (ragdollGuide.spring, 5000, 2 * Time.deltaTime);
			
			ragdollStability.enabled = true;
			bodyRot.enabled = true;	
			// Clearing this lets the next fall start GetUp again.
			getUp = false;
						
		}
		
	
		
	}
	
	
	
	IEnumerator GetUp () {
		
		
		
		print ("Gets UP");
		
		getUp = true;
		// A random 1 to 1.1 s wait keeps the body down before the get-up animation starts.
		yield return new WaitForSeconds (Random.Range (1f, 1.1f));		// held face down on the floor

		if (getUpFromBelly) {
			
			_anim.CrossFade ("GetUpFromBelly", 0.1f, 0, 0);
			
		} else {
							
			_anim.CrossFade ("GetUpFromBack", 0.1f, -1, 0);
			
		}

		yield return new WaitForSeconds (0.1f);
		// loseControl clears 0.1 s into the animation, so springs recover while control stays off
		// for another 1.9 s (belly) or 3 s (back).
		loseControl = false;
		
		
		
		
		if (getUpFromBelly) {
			
			yield return new WaitForSeconds (1.9f);
		
		} else {
			
			yield return new WaitForSeconds (3);	// Waits for player's transition out of the ragdoll
			
		}

		controlable = true;
		isStanding = true;
		
		print ("Finished");
		
		
	}
	
	
	
	void Punch () {
		
		// Cancelling first means repeated presses keep punching true until 2.5 s after the last
		// one.
		CancelInvoke ("PunchTimer");
		punching = true;
		Invoke ("PunchTimer", 2.5f);
		
		// The value is 0, 1 or 2; on 0 no animation plays, but the action layer still rises.
		int punch = Random.Range (0, 3);
		
		if (punch == 1) {
		
			_anim.CrossFade ("Punching", 0.05f);	
			
		} else if (punch == 2) {
			
			_anim.CrossFade ("Kicking", 0.05f);
			
		}
		
	}
	
	
	void PunchTimer () {
		
		punching = false;
		
	}
	
}
