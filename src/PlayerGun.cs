/*
 * Runs the player's weapons. Each frame, Update reads fire input, fires index 0 or 2 while aiming,
 * blends the aim and hold animator layers, and runs the weapon wheel. SwitchWeapon is reached from
 * the wheel buttons or the joystick selector, and it sets the index used for meshes, sounds,
 * muzzles and shell points. PistolShoot and AkShoot both lead into Shoot, which raycasts from the
 * main camera and applies damage, forces and impact effects by what was hit. ShootDelay clears
 * canShoot for the weapon's cooldown, and opening the wheel slows time unless the special ability
 * is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using CnControls;
using Random = UnityEngine.Random;

public class PlayerGun : MonoBehaviour
{
    public bool showWheel;
    float wheelFade;
    bool droppedOnce;
	public bool isShooting;
    public CanvasGroup canvasGroup;
    public GameObject[] meshes;
    public Button[] wheelButtons;
    public GameObject[] controlButts;

    public AudioSource wheelFx;

    [Header("Weapons Controls")]
    public bool canShoot = true;
	public LayerMask gunLayerMask;
    public int weapon;
    public float steadiness = 120.0f;
    float coolDown;
    float aimWeight;
    float holdGunWeight;

    [Header("Weapon Sounds")]
    public AudioSource gunSound;
	public AudioClip[] gunSoundClips;

	[Header("Weapon Impacts")]
	public GameObject wallImpact;
	public GameObject sparkImpact;
    public GameObject glassImpact;
	public GameObject bulletHole;
	public GameObject bloodHole;
	public GameObject bloodImpact;
	public GameObject bulletShell;
	public Renderer[] muzzleRenderer;
    public Light[] muzzleLight;
	public Transform[] shellPos;
	public GUITexture crossHair;
	public GUITexture vignette;
    public GUITexture green;

    public BoxBlur blur;

	[Header("Weapons Animator")]
	public Animator[] _weaponsAnim;
    public PlayerCamAnim _camAnim;

    Animator _anim;
    public PlayerControl playerControl;
	PlayerSpecialAbility ability;
	public SmoothFollowClip smoothFollowClip;
	PlayerDeath playerDeath;
	public Camera weaponCam;

    Transform lastHit;

    private void Start()
    {
        // The game starts on index 4, which SwitchWeapon treats as having no mesh and AimCheck
        // keeps from aiming.
        weapon = 4;
        _anim = GetComponent<Animator>();
		playerDeath = GetComponent<PlayerDeath>();
        blur = Camera.main.GetComponent<BoxBlur>();
        ability = GetComponent<PlayerSpecialAbility>();
        weaponCam = Camera.main;
        Listeners();

        Invoke("HideMeshes", 0.01f);
    }

	void Update ()
    {
		// Holding C forces slow motion every frame, and ShowWheel is one place that sets the scale
		// back to 1.
		if (Input.GetKey(KeyCode.C)) {
			Time.timeScale = 0.1f;
		}
        // Fire input is read only when control is not lost or the player is controlable; when
        // control is lost instead, any gun muzzle flash is switched off.
        if (playerControl.loseControl == false || playerControl.controlable == true)
        {
            if (canShoot == true)
            {
                // R2 must read exactly 1 to fire. Only indices 0 and 2 fire and only while aiming,
                // and canShoot limits the rate.
                if(CnInputManager.GetButton("Q") || CnInputManager.GetAxis("PS4_R2") == 1)
                {
                    if (smoothFollowClip.aiming == true)
                    {
                        isShooting = true;
                    }

                    if (weapon == 0)
                    {
                        if (smoothFollowClip.aiming == true)
                        {
                            PistolShoot();
                        }
                    }
                    else if (weapon == 2)
                    {
                        if (smoothFollowClip.aiming == true)
                        {
                            AkShoot();
                        }
                    }
                }
                else
                {
                    isShooting = false;
                }
            }       
        }
        else if(playerControl.loseControl == true)
        {
            if (weapon == 0 || weapon == 2)
            {
                StartCoroutine("StopMuzzle");
            }
        }

		// DropWeapon is called every frame after death, but droppedOnce lets only the first call
		// detach the mesh.
		if(playerDeath.died == true)
		{
			if (weapon == 0 || weapon == 2)
			{
				DropWeapon(weapon);
			}
        }

        if(smoothFollowClip.aiming == true)
        {
            if (weapon == 0 || weapon == 2)
            {
                CrossHair(true);
                // aimWeight weights animator layer 3. It eases toward 1 at 8 per second while a
                // gun is aimed and back to 0 otherwise.
                aimWeight = Mathf.Lerp(aimWeight, 1, 8 * Time.deltaTime);
            }
            else
            {
                aimWeight = Mathf.Lerp(aimWeight, 0, 8 * Time.deltaTime);
            }
        }
        else
        {
            CrossHair(false);
            aimWeight = Mathf.Lerp(aimWeight, 0, 6 * Time.deltaTime);
        }

        _anim.SetLayerWeight(3, aimWeight);

        WeaponCheck();
        AimCheck();
        Wheel();
        JoystickWheelSelector();
    }

	/// <summary>
	/// Hides all meshes and closes the wheel. For 0 (0.4 s cooldown) and 2 (0.08 s) it shows that
	/// mesh, loads the clip at the same index and crossfades the aim animation; every other index
	/// hides the aim and shoot buttons.
	/// </summary>
	public void SwitchWeapon (int _weapon)
    {
        weapon = _weapon;
		HideMeshes ();
        ShowWheel(false);

        if (_weapon == 0)
        {
            coolDown = 0.4f;
            AimButtons(true, true);
            meshes[_weapon].SetActive(true);
			gunSound.clip = gunSoundClips[weapon];
			gunSound.loop = false;
			_anim.CrossFade ("NoGun", 0.2f);
			_anim.CrossFade ("AimPistol", 0.2f);               
        } 
		else if (weapon == 2)
		{
            coolDown = 0.08f;
            AimButtons(true, true);
            meshes[_weapon].SetActive(true);
			gunSound.clip = gunSoundClips[weapon];
			gunSound.loop = false;
			_anim.CrossFade ("RifleIdle", 0.2f);
			_anim.CrossFade("AimRifleAK", 0.2f);
		}
        else
        {
            AimButtons(false, false);
        }

        if (_weapon == 4)
        {
            smoothFollowClip.aiming = false;
            CrossHair(false);
            AimButtons(false, false);
        }
    }

    /// <summary>
    /// holdGunWeight drives layer 9 and rises to 1 only while weapon 2 is held without aiming and
    /// the player is not jumping, on a handle or out of control. At 3 per second a full blend takes
    /// about 0.33 s, and during a jump it drops at 1 per second.
    /// </summary>
    void WeaponCheck ()
    {
        if (weapon == 2 && smoothFollowClip.aiming == false)
        {
            if (playerControl.isJumping == true)
            {
                holdGunWeight = Mathf.MoveTowards(holdGunWeight, 0, 1 * Time.deltaTime);
            }
            else if (playerControl.handsOnHandle == true || playerControl.loseControl == true)
            {
                holdGunWeight = Mathf.MoveTowards(holdGunWeight, 0, 3 * Time.deltaTime);
            }
            else
            {
                holdGunWeight = Mathf.MoveTowards(holdGunWeight, 1, 3 * Time.deltaTime);
            }           
        }
        else
        {
            holdGunWeight = Mathf.MoveTowards(holdGunWeight, 0, 3 * Time.deltaTime);
        }

        _anim.SetLayerWeight(9, holdGunWeight);
    }

    /// <summary>
    /// Aiming is forced off whenever control is lost or the index is anything but 0 or 2.
    /// </summary>
    void AimCheck ()
    {
        if (playerControl.loseControl == true || weapon == 1 || weapon == 3 || weapon == 4 || weapon == 5 || weapon == 6 || weapon == 7)
        {
            smoothFollowClip.aiming = false;
        }
    }
    
    void AimButtons (bool _aim, bool _shoot)
    {
        controlButts[0].SetActive(_aim);
        controlButts[1].SetActive(_shoot);
    }

    void Wheel ()
    {
        // Tab toggles the wheel, and L1 opens it on press and closes it on release. Input is
        // ignored while control is lost, and an open wheel is then closed below.
        if (playerControl.loseControl == false)
        {
            if (CnInputManager.GetButtonDown("Tab"))
            {
                ShowWheel(!showWheel);
            }
            else if (CnInputManager.GetButtonDown("PS4_L1"))
            {
                ShowWheel(true);
            }
            else if (CnInputManager.GetButtonUp("PS4_L1") == true)
            {
                ShowWheel(false);
            }
        }

        if(showWheel == true && playerControl.loseControl == true)
        {
            ShowWheel(false);
        }

        if (showWheel == true)
        {
            Color vig = vignette.color;
            vig.a = Mathf.Lerp(vig.a, 0.3f, 20 * Time.deltaTime);
            vignette.color = vig;

            wheelFx.pitch = 1;
            wheelFx.volume = 1;

            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;
            // ShowWheel drops timeScale to 0.1, so this fade-in covers about 3 per real second and
            // the wheel appears in about a third of a second.
            wheelFade = Mathf.MoveTowards(wheelFade, 1, 30 * Time.deltaTime);
        }
        else
        {
            Color vig = vignette.color;
            vig.a = Mathf.Lerp(vig.a, 0, 10 * Time.deltaTime);
            vignette.color = vig;

            // While the wheel is closed its sound rises in pitch and fades. It stops once the
            // pitch passes 2, unless the ability is active.
            wheelFx.pitch = Mathf.Lerp(wheelFx.pitch, 3, 2 * Time.deltaTime);
            wheelFx.volume = Mathf.Lerp(wheelFx.volume, 0, 3 * Time.deltaTime);

            if(wheelFx.pitch > 2 && ability.active == false)
            {
                wheelFx.Stop();
            }

            canvasGroup.blocksRaycasts = false;

            // Raycasts are blocked straight away, but interactable is cleared only once the
            // fade-out reaches alpha 0.
            if (canvasGroup.alpha == 0)
            {
                canvasGroup.interactable = false;
            }
            wheelFade = Mathf.MoveTowards(wheelFade, 0, 3 * Time.deltaTime);
        }
        canvasGroup.alpha = wheelFade;
    }

    /// <summary>
    /// Sets showWheel and switches the blur (one iteration when open), the green and vignette
    /// overlays and the wheel sound. Time.timeScale is set to 0.1 or back to 1 only while the
    /// special ability is inactive.
    /// </summary>
    void ShowWheel (bool _enable)
    {
        if(_enable == true)
        {
            showWheel = true;
            wheelFx.Play();
            blur.enabled = true;
            blur.Iterations = 1;         
            green.enabled = true;
            vignette.enabled = true;
            if (ability.active == false)
            {
                Time.timeScale = 0.1f;
            }         
        }
        else
        {
            showWheel = false;
            blur.enabled = false;
            blur.Iterations = 0;
            green.enabled = false;
            vignette.enabled = false;
            if (ability.active == false)
            {
                Time.timeScale = 1;
            }
        }      
    }

	void HideMeshes ()
    {
		for (int i = 0; i < meshes.Length; i++) 
		{
			meshes [i].SetActive (false);
		}
	}

	void DropWeapon (int _weapon)
	{
        if (droppedOnce == false)
        {
            droppedOnce = true;
            // Unparents the mesh and gives it a mass-3 rigidbody and a solid collider so it falls
            // as a physics object; the mesh needs a BoxCollider.
            meshes[_weapon].transform.parent = null;
            meshes[_weapon].AddComponent<Rigidbody>().mass = 3;
            meshes[_weapon].GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Interpolate;
            meshes[_weapon].GetComponent<BoxCollider>().isTrigger = false;
        }
	}

	void CrossHair (bool _show)
    {
        if (showWheel == false)
        {
            if (_show == true)
            {
                Color c = crossHair.color;
                c.a = Mathf.Lerp(c.a, 1, 10 * Time.deltaTime);
                crossHair.color = c;
            }
            else
            {
                Color c = crossHair.color;
                c.a = Mathf.Lerp(c.a, 0, 10 * Time.deltaTime);
                crossHair.color = c;
            }
        }
        else
        {
            Color c = crossHair.color;
            // With the wheel open, the crosshair fades ten times faster than the normal fades.
            c.a = Mathf.Lerp(c.a, 0, 100 * Time.deltaTime);
            crossHair.color = c;
        }  
	}

    void Muzzle ()
    {
		// A random spin around z varies each flash. The flags are toggled here and StopMuzzle
		// turns both off 0.05 s later.
		muzzleRenderer [weapon].transform.Rotate (0, 0, Random.Range (0, 360));
        muzzleRenderer[weapon].enabled = !muzzleRenderer[weapon].enabled;
		muzzleLight [weapon].enabled = !muzzleLight [weapon].enabled;
        StartCoroutine("StopMuzzle");
    }

	IEnumerator StopMuzzle ()
	{
		yield return new WaitForSeconds (0.05f);
		muzzleRenderer [weapon].enabled = false;
		muzzleLight [weapon].enabled = false;
	}

    IEnumerator ShootDelay()
    {
        // The cooldown counts scaled time, so under slow motion the rifle's 0.08 s becomes 0.8
        // real seconds at timeScale 0.1.
        canShoot = false;
        yield return new WaitForSeconds(coolDown);
        canShoot = true;
    }

	// Shooting Stuff .......................................................................
	void Shoot ()
    {
        Muzzle();

		gunSound.Play();
        // Pitch follows the time scale: about 0.96–1.08 at scale 1 and 0.24–0.27 at 0.1.
        gunSound.pitch = Random.Range(0.8f, 0.9f) * (Time.timeScale + 0.2f);

		Vector3 _shellPos = shellPos[weapon].position;
		GameObject shell = Instantiate (bulletShell, _shellPos, Quaternion.identity);
		// Integer Random.Range excludes its max, so shells live 5 to 24 seconds. Their
		// player-local velocity components fall in 1–4, 2–4 and 0–1.
		Destroy (shell, Random.Range (5, 25));
		shell.transform.rotation = Quaternion.LookRotation (transform.forward);
		shell.GetComponent<Rigidbody>().velocity = transform.TransformDirection (Random.Range (-2, 2) + 3, Random.Range (-1, 2) + 3, Random.Range (-1, 1) + 1);

        // The int overload gives 0 or 1. With steadiness 120, the normalized (cos, sin, 120)
        // strays at most about 0.48 degrees from the camera's forward, and 0 fires dead centre;
        // raising steadiness tightens the spread.
        float range = Random.Range(0, 2);
        float angle = Random.Range(0, 2 * Mathf.PI);

        Vector3 accuracy = new Vector3(range * Mathf.Cos(angle), range * Mathf.Sin(angle), steadiness);
        accuracy = weaponCam.transform.TransformDirection(accuracy.normalized);
        
		RaycastHit hit;
		// Rays reach 500 units and hit only layers in gunLayerMask.
		if (Physics.Raycast (weaponCam.transform.position, accuracy, out hit, 500, gunLayerMask)) 
		{
            if (hit.transform.root.tag == "Player")
            {
				print ("Player Shot Himself");
            }
            else
            {
                // A rigidbody that is hit takes an impulse of 10 along the player's forward. Every
                // rigidbody within 5 units of the hit collider's position also gets an explosion
                // force of 10.
                if (hit.collider.GetComponent<Rigidbody>())
                {
                    Vector3 explosionPos = hit.collider.transform.position;
                    Collider[] colliders = Physics.OverlapSphere(explosionPos, 5.0F);
                    hit.rigidbody.AddForceAtPosition(transform.forward * 10, hit.point, ForceMode.Impulse);
                    foreach (Collider hitCol in colliders)
                    {
                        if (hitCol.attachedRigidbody)
                        {
                            hitCol.attachedRigidbody.AddExplosionForce(10.0F, explosionPos, 5.0F);
                        }
                    }
                }

                // These checks are independent, so one hit can trigger several; a Vehicle gets
                // sparks and a bullet hole and also the wall impact below. The 0.01 offset along
                // the normal keeps effects just off the surface.
                if (hit.collider.name == "GlassCollider")
				{
					if(hit.collider.GetComponent<GlassGlobal>())
					{
						hit.collider.GetComponent<GlassGlobal>().BreakGlass();
					}
						
					GameObject glassImp = Instantiate (glassImpact, hit.point + 0.01f * hit.normal, Quaternion.LookRotation (hit.normal));
					Destroy (glassImp, 5);
				}

				if (hit.collider.name.Contains ("Light"))
				{
					hit.collider.gameObject.SetActive (false);
					GameObject glassImp = Instantiate (glassImpact, hit.point + 0.01f * hit.normal, Quaternion.LookRotation (hit.normal));
					Destroy (glassImp, 5);
				}

				if (hit.transform.tag == "Vehicle" && hit.transform.GetComponent<CarJointControl>()) 
				{
					CarJointControl carData = hit.transform.GetComponent<CarJointControl> ();
					// Shots remove 5–9 health only while health is above 50, so shooting alone
					// leaves a car above 41. Glass impacts appear only between 80 and 90 health
					// when the car has glass.
					if (carData.health > 50) {
						carData.health -= Random.Range(5, 10);
					}
                    if(carData.health < 90 && carData.health > 80 && carData.glass)
                    {
                        GameObject glassImp = Instantiate(glassImpact, hit.point + 0.01f * hit.normal, Quaternion.LookRotation(hit.normal));
                        Destroy(glassImp, 5);
                    }
					GameObject bullHole1 = Instantiate (bulletHole, hit.point, Quaternion.FromToRotation (Vector3.up, hit.normal));
					// Parenting the hole to the hit transform makes it move with the car.
					bullHole1.transform.parent = hit.transform;
					GameObject sparkImp = Instantiate (sparkImpact, hit.point + 0.01f * hit.normal, Quaternion.LookRotation (hit.normal));
					Destroy (sparkImp, 5);
				}
					
				// The NPC takes 10–79 damage, targets the player and loses control, and a hit on
				// mixamorig:Head zeroes its health. BulletForce starts before lastHit is set, but
				// its first yield means it reads lastHit after this assignment.
				if (hit.transform.root.tag == "NPC" && hit.transform.root.GetComponent<AztecaNPC>())
				{				
					AztecaNPC npcScript = hit.transform.root.GetComponent<AztecaNPC>();
					npcScript.target = transform;
					npcScript.loseControl = true;			
					npcScript.health -= Random.Range (10, 80);
					StartCoroutine ("BulletForce");
					lastHit = hit.transform;

					if (hit.transform.name == "mixamorig:Head") {
						npcScript.health = 0;
					}
				}

				if(hit.transform.tag == "Ragdoll")
				{
					Vector3 angleCalc = new Vector3(Random.Range(0,360), Random.Range(0,360), Random.Range(0,360));
					GameObject bloodImp = Instantiate (bloodImpact, hit.point + 0.01f * hit.normal, Quaternion.FromToRotation(angleCalc,hit.normal));
					Destroy (bloodImp, 2);
					GameObject bloodHol = Instantiate (bloodHole, hit.point, Quaternion.FromToRotation (Vector3.up, hit.normal));
					bloodHol.transform.parent = hit.transform;
				}

				if (hit.transform.tag == "Weapon" || hit.transform.tag == "Vehicle") 
				{
					Vector3 angleCalc = new Vector3(Random.Range(0,360), Random.Range(0,360), Random.Range(0,360));
					GameObject wallImp = Instantiate (wallImpact, hit.point + 0.01f * hit.normal, Quaternion.FromToRotation(angleCalc,hit.normal));
					Destroy (wallImp, 5);
				}

				// Untagged and LoseControl surfaces get both a wall impact and a bullet hole
				// parented to them.
				if (hit.transform.tag == "Untagged" || hit.transform.tag == "LoseControl") {

					Vector3 angleCalc = new Vector3(Random.Range(0,360), Random.Range(0,360), Random.Range(0,360));
					GameObject wallImp = Instantiate (wallImpact, hit.point + 0.01f * hit.normal, Quaternion.FromToRotation(angleCalc,hit.normal));
					Destroy (wallImp, 5);
					GameObject bullHole = Instantiate (bulletHole, hit.point, Quaternion.FromToRotation (Vector3.up, hit.normal));
					bullHole.transform.parent = hit.transform;
				}
		    }
        }
	}

    /// <summary>
    /// After 0.01 s, pushes the last hit NPC part with a 30–49 impulse along the player's forward.
    /// Rigidbodies found within 10 units get a 55 explosion force of radius 3. lastHit must carry a
    /// Rigidbody.
    /// </summary>
    IEnumerator BulletForce()
    {
        yield return new WaitForSeconds(0.01f);

        Vector3 explosionPos = lastHit.transform.position;
        Collider[] colliders = Physics.OverlapSphere(explosionPos, 10.0F);
        lastHit.GetComponent<Rigidbody>().AddForce(transform.forward * Random.Range(30,50), ForceMode.Impulse);

        foreach (Collider hitCol in colliders)
        {
            if (hitCol.attachedRigidbody)
            {
                hitCol.attachedRigidbody.AddExplosionForce(55.0F, explosionPos, 3.0F);
            }
        }

        yield return new WaitForSeconds(0.2f);
    }

    float _joyDir;
    /// <summary>
    /// Each of the eight wheel buttons calls SwitchWeapon with its own index, so wheelButtons needs
    /// at least eight entries.
    /// </summary>
    void Listeners()
    {
        wheelButtons[0].onClick.AddListener(() => { SwitchWeapon(0); });
        wheelButtons[1].onClick.AddListener(() => { SwitchWeapon(1); });
        wheelButtons[2].onClick.AddListener(() => { SwitchWeapon(2); });
        wheelButtons[3].onClick.AddListener(() => { SwitchWeapon(3); });
        wheelButtons[4].onClick.AddListener(() => { SwitchWeapon(4); });
        wheelButtons[5].onClick.AddListener(() => { SwitchWeapon(5); });
        wheelButtons[6].onClick.AddListener(() => { SwitchWeapon(6); });
        wheelButtons[7].onClick.AddListener(() => { SwitchWeapon(7); });
    }

    void PistolShoot()
    {
        _weaponsAnim[weapon].PlayInFixedTime("Slide");
        _anim.PlayInFixedTime("Shooting_pistol");
        StartCoroutine("ShootDelay");
        _camAnim.HardShake(0.3f);
        Shoot();
    }

    void AkShoot ()
    {
        _weaponsAnim[weapon].PlayInFixedTime("Slide");
        _anim.PlayInFixedTime("Shooting_rifle");
        StartCoroutine("ShootDelay");
        _camAnim.HardShake(0.3f);
        Shoot();
    }

    void JoystickWheelSelector()
    {
        // Rotation Joystick
        float _RH = CnInputManager.GetAxis("Ps4_RH");
        float _RV = -CnInputManager.GetAxis("Ps4_RV");
        Vector3 joystickVec = new Vector3(_RH, 0, _RV);
        if (joystickVec != Vector3.zero)
        {
            Quaternion joystickRot = Quaternion.LookRotation(joystickVec);
            // Rounds the stick heading into 51.4-degree sectors: pushing right gives 90, and
            // 90/51.4 = 1.75 rounds to 2. Headings near 360 round to 7, so the result stays within
            // 0–7, and a centred stick keeps the last value.
            _joyDir = Mathf.Round(joystickRot.eulerAngles.y / 51.4f);
        }
                      
        if (CnInputManager.GetButton("PS4_L1") == true)
        {
            // Holding L1 highlights the button under the stick, and releasing L1 switches to that
            // index, which also closes the wheel.
            wheelButtons[(int)_joyDir].Select();
        }

        if (CnInputManager.GetButtonUp("PS4_L1") == true)
        {
            SwitchWeapon((int)_joyDir);
        }
    }
}
