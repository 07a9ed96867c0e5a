using UnityEngine;
using System.Collections;

/// <summary>
/// Pistol controller. Aiming, reloading and fire-rate state are static, so every instance shares
/// them and they outlive a disabled component.
/// </summary>
public class GunControl : MonoBehaviour {
	public Animator _gunAnim;
	private Animator _anim;
	public static bool isAiming;
	public static bool isHoldingGun = true;

	public static bool isReloading;
	private bool pulledOut;
	private bool hitted;
	private float holdingWeight;
	public GUITexture aimCursor;
	public GUITexture hitCursor;
	private float crossX;
	private float crossY;
	private float crossZ;
	public Transform cameraShoot;
	private CamAnim camAnim;
	public GameObject impactMetal;
	public GameObject impactWall;
	public GameObject impactblood;
	public GameObject bulletHole;
	public GameObject bloodHole;
	public Transform muzzleFlash;
	public Renderer muzzleRender;
	public AudioSource gunSound;
	public Transform shellPos;
	public Light lightFlash;
	public Rigidbody shell;
	public int rounds;
	private Vector3 direction;
	public static bool canShoot = true;
	public float force = 5;
	public float radius = 10;
	public float exploForce = 10;
	public float steadiness = 120;
	public float soundRange = 15;
	private Transform lastHit;
	public int ammo = 16;
	public Transform pistolBag;
	public Transform pistolHand;
	public Transform pistol;
	bool puttedBack = true;
	
	void OnEnable () {
		_anim = transform.GetComponent<Animator>();
	}
	
	/// <summary>
	/// Clearing the static aim flag here keeps the cursor from staying up after the gun object is
	/// switched off. Switching the object off also stops the shot, reload and pull-out coroutines,
	/// so the flags they would have restored are restored here.
	/// </summary>
	void OnDisable () {
		isAiming = false;
		canShoot = true;
		isReloading = false;
		pulledOut = false;
	}
	
	void Start (){
		camAnim = cameraShoot.GetChild(0).GetComponent<CamAnim>(); // Reference to cameraShoot object: CamAnim script
		_anim = transform.GetComponent<Animator>(); // Reference to the animator component 
	}

	/// <summary>
	/// Weapon 2 is the pistol and weapon 0 is empty hands. The pulledOut and puttedBack flags stop
	/// a second coroutine from starting while one is still running.
	/// </summary>
	public void CheckTool(){
		if (PlayerControl.currentWeapon == 2 && !pulledOut){
			StartCoroutine("PullOut");
		}
		if (PlayerControl.currentWeapon == 0 && !puttedBack){
			StartCoroutine("PutBack");
		}
	}
	
	void Update(){
		if (PlayerControl.currentWeapon == 2){ // if the player has the gun
			// Aim and reload are ignored during a reload, and ReloadDelay also forces aiming off.
			if (CnControls.CnInputManager.GetButtonDown("E") && !isReloading){
				isAiming = !isAiming;
			}
			if (CnControls.CnInputManager.GetButtonDown("R") && !isReloading){
					StartCoroutine("ReloadDelay");
					_anim.CrossFade("reloading", 0.2f);
			}
		}
		
		// if player is holding gun
		if (isHoldingGun) { 
			// At 3 per second, layer 4 blends fully in or out in about a third of a second,
			// whatever the frame rate.
			holdingWeight += 3 * Time.deltaTime;
		} else { 
			holdingWeight -= 3 * Time.deltaTime; 
		}
		
		holdingWeight = Mathf.Clamp (holdingWeight, 0, 1); 
		_anim.SetLayerWeight(4, holdingWeight); 
		
		/////////////////
		//aiming cursor//
		/////////////////
		aimCursor.transform.localScale = new Vector3(crossX, crossY, crossZ);
		// The crosshair shrinks while ready to fire and grows during the shot cooldown. Steadiness
		// is changed per frame, not per second, so recovery speed depends on frame rate.
		if(canShoot){
			crossX -= 0.09f * Time.deltaTime;
			crossY -= 0.15f * Time.deltaTime;
			crossZ -= 0.15f * Time.deltaTime;
			steadiness += 3;
		}
		else{
			steadiness -= 30;
			crossX += 0.15f * Time.deltaTime;
			crossY += 0.25f * Time.deltaTime;
			crossZ += 0.25f * Time.deltaTime;
		}
		
		// The ranges keep the cursor visible and cap spread. Steadiness between 30 and 120 sets
		// the forward component of the spread vector in Shooting.
		crossX = Mathf.Clamp(crossX, 0.01f, 0.03f);
		crossY = Mathf.Clamp(crossY, 0.02f, 0.057f);
		crossZ = Mathf.Clamp(crossZ, 0.02f, 0.057f);
		steadiness = Mathf.Clamp(steadiness, 30, 120);
        Aiming();
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Aiming the gun in gameplay
    /// </summary>
    void Aiming()
    {
        // when the player is aiming state
        if (isAiming)
        {
            // when the player is aiming and clicking the mouse
            if (canShoot && CnControls.CnInputManager.GetButtonDown("Q"))
            {
                isHoldingGun = true; // the player still holds gun
                _gunAnim.PlayInFixedTime("Slide");
                _anim.PlayInFixedTime("shooting"); // animation aim shooting
                // ShootDelay has to start in the same frame, before the next Update can read
                // canShoot as true again.
                StartCoroutine("ShootDelay"); // delay for next shots to come
                Shooting(); // main shooting event
            }
        }

        // if the player is aiming
        if (isAiming)
        {
            // if the bullet is hitted to an object
            if (hitted)
            {
                // fade color aimcursor to 0
                Color cursorColor = aimCursor.color;
                // Both cursors cross-fade at 3 alpha per second, so a swap takes about 0.33 s.
                cursorColor.a -= 3 * Time.deltaTime;
                cursorColor.a = Mathf.Clamp(cursorColor.a, 0, 1);
                aimCursor.color = cursorColor;

                // fade color hitcursor to 1
                Color hitColor = hitCursor.color;
                hitColor.a += 3 * Time.deltaTime;
                hitColor.a = Mathf.Clamp(hitColor.a, 0, 1);
                hitCursor.color = hitColor;
            }
            else
            {
                // fade color hitcursor to 0
                Color hitColor = hitCursor.color;
                hitColor.a -= 3 * Time.deltaTime;
                hitColor.a = Mathf.Clamp(hitColor.a, 0, 1);
                hitCursor.color = hitColor;

                // fade color aimcursor to 1
                Color cursorColor = aimCursor.color;
                cursorColor.a += 3 * Time.deltaTime;
                cursorColor.a = Mathf.Clamp(cursorColor.a, 0, 1);
                aimCursor.color = cursorColor;
            }
        }
        // if the player is not aiming
        else
        {
            // fade color hitcursor to 0
            Color hitColor = hitCursor.color;
            hitColor.a -= 3 * Time.deltaTime;
            hitColor.a = Mathf.Clamp(hitColor.a, 0, 1);
            hitCursor.color = hitColor;

            // fade color aimcursor to 0
            Color cursorColor = aimCursor.color;
            cursorColor.a -= 3 * Time.deltaTime;
            cursorColor.a = Mathf.Clamp(cursorColor.a, 0, 1);
            aimCursor.color = cursorColor;
        }
    }

    //delay for next shoot fire
    IEnumerator ShootDelay()
    {
        canShoot = false;
        // 0.25 s between shots allows about 4 shots per second at most.
        yield return new WaitForSeconds(0.25f);
        canShoot = true;
    }

    IEnumerator ReloadDelay()
    {
        isReloading = true;
        canShoot = false;
        isAiming = false;
        // canShoot and isReloading are restored together after 4 s.
        yield return new WaitForSeconds(4);
        canShoot = true;
        isReloading = false;
    }

    /// <summary>
    /// Moves the pistol from the holster to the player's hand.
    /// </summary>
    IEnumerator PullOut(){
    	puttedBack = false;
    	pulledOut =  true;
    	yield return new WaitForSeconds(.5f);
    	pistol.parent = pistolHand;
    	pistol.localRotation =  Quaternion.identity;
    	pistol.localPosition = Vector3.zero;
    	pistol.localScale = Vector3.one;
    	// pulledOut stays true for 2 s after the move, which blocks a repeat pull-out during that
    	// time.
    	yield return new WaitForSeconds(2);
    	pulledOut = false;
    	yield return new WaitForSeconds(2);
    }

    IEnumerator PutBack()
    {
    	puttedBack = true;
    	_anim.CrossFade("pistol_aim0", .2f);
    	yield return new WaitForSeconds(.5f);
    	pistol.parent = pistolBag;
    	pistol.localRotation =  Quaternion.identity;
    	pistol.localPosition = Vector3.zero;
    	pistol.localScale = Vector3.one;
    	yield return new WaitForSeconds(2);
    	// puttedBack goes false again 2 s later, so a later CheckTool with weapon 0 can start
    	// another PutBack.
    	puttedBack = false;
    }

    void Muzzle()
    { //This function determines when the muzzle flash on the guns is visible
        muzzleRender.transform.Rotate(0, 0, Random.Range(0, 360));
        // This toggles rather than sets. StopMuzzle turns both off after 0.05 s, so rapid calls
        // still end hidden.
        muzzleRender.enabled = !muzzleRender.enabled;
        lightFlash.enabled = !lightFlash.enabled;
        StartCoroutine("StopMuzzle");
    }
    IEnumerator StopMuzzle()
    { //Muzzle flash sticks around for 0.05 seconds then disappears
        yield return new WaitForSeconds(.05f);
        muzzleRender.enabled = false;
        lightFlash.enabled = false;
    }

    //////////////////////////////////////////////
    /// <summary>
    /// Main shooting logic to get collision on targets & bullet sound
    /// </summary>
    void Shooting()
    {
        Muzzle();
        gunSound.Play(); // bullet sound

        // Under slow motion the pitch is divided by 3, giving about 0.27 to 0.3. At normal speed
        // it gives about 1.04 to 1.17.
        if (Time.timeScale < 1) // change pitch of slow motion in gameplay
        {
            gunSound.pitch = Random.Range(0.8f, 0.9f) / 3f; // randomize pitch to make sound more smoothed
        }
        else
        {
            gunSound.pitch = Random.Range(0.8f, 0.9f) * 1.3f;
        }

        camAnim.hardShake = true; // hard camera shake!

        // The int 5 is a layer mask, so only layers 0 and 2 are tested. The same mask is used by
        // the raycast below.
        Collider[] cols = Physics.OverlapSphere(muzzleFlash.position, soundRange, 5);
        foreach (Collider col in cols)
        {
            if (col.transform.root.tag == "Zombie")
            {

            }
        }

        Vector3 spos = shellPos.position;
        //Spawns the bullet shell right next to the player as a gun is firing
        Rigidbody clone = Instantiate(shell, spos, Quaternion.identity);
        clone.transform.parent = shellPos;
        clone.transform.localPosition = Vector3.zero;
        // The int overload of Random.Range excludes its max. For example, x is from -5 to -2 and y
        // is from 2 to 4, in this object's local space.
        clone.velocity = transform.TransformDirection(Random.Range(-2, 2) - 3, Random.Range(-1, 2) + 3, -Random.Range(-2, 2) + 1);
        // Integer Random.Range(0, 2) gives only 0 or 1, so a shot is either dead centre or offset
        // by one unit.
        float val = Random.Range(0, 2);
        float angle = Random.Range(0.0f, 2.0f * Mathf.PI);
        // With offset 1 and steadiness 120, the deviation is about 0.5 degrees. At steadiness 30
        // it is about 1.9 degrees.
        direction = new Vector3(val * Mathf.Cos(angle), val * Mathf.Sin(angle), steadiness);
        direction = cameraShoot.TransformDirection(direction.normalized);

        RaycastHit hit;
        if (Physics.Raycast(cameraShoot.position, direction, out hit, 500f, 5))
        {
            // if bullet hited player
            if (hit.transform.root.tag == "Player")
            {
                print("Player Shot Himself");
                // Returning here skips every impact effect and force for this shot.
                return;
            }

            // The direct hit gets an impulse along the shooter's forward axis. Then everything
            // within radius also gets an explosion push, including the hit body.
            if (hit.collider.GetComponent<Rigidbody>())
            {
                Vector3 explosionPos = hit.collider.transform.position;
                Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);

                hit.rigidbody.AddForce(transform.forward * force, ForceMode.Impulse);
                foreach (Collider hitCol in colliders)
                {
                    if (hitCol.attachedRigidbody)
                    {
                        hitCol.attachedRigidbody.AddExplosionForce(exploForce, explosionPos, radius);
                    }
                }
            }

            if (hit.transform.tag == "Ground" || hit.transform.tag == "Wooden"){
                Vector3 rotVector = new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
                // Offsetting 0.01 along the normal keeps the particle effect from clipping into
                // the surface.
                Instantiate(impactWall, hit.point + 0.01f * hit.normal, Quaternion.FromToRotation(rotVector, hit.normal));
                GameObject go1 = Instantiate(bulletHole, hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                // Parenting the hole to the hit object makes it move with that object.
                go1.transform.parent = hit.transform;
            }
            if (hit.transform.tag == "Metal") {
                Vector3 rotVector = new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
                Instantiate(impactMetal, hit.point + 0.01f * hit.normal, Quaternion.FromToRotation(rotVector, hit.normal));
                GameObject go1 = Instantiate(bulletHole, hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                go1.transform.parent = hit.transform;
            }

            //IF player hit enemy
            if (hit.transform.root.tag == "Enemy")
            {
                Vector3 rotVector = new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
                // blood impact on the character + blood hole
                Instantiate(impactblood, hit.point + 0.01f * hit.normal, Quaternion.FromToRotation(rotVector, hit.normal));
                GameObject go1 = Instantiate(bloodHole, hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                go1.transform.parent = hit.transform;
                // BulletForce reads lastHit after a short wait, and lastHit is assigned on the
                // next line, before the coroutine resumes.
                StartCoroutine("BulletForce");
                lastHit = hit.transform;
            }

            // A hit on a Head transform only updates lastHit and spawns no effect of its own.
            if (hit.transform.name == "Head")
            {
                lastHit = hit.transform;
            }
            if (hit.transform.tag == "Untagged") {
                Vector3 rotVector = new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
                Instantiate(impactWall, hit.point + 0.01f * hit.normal, Quaternion.FromToRotation(rotVector, hit.normal));
                GameObject go1 = Instantiate(bulletHole, hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                go1.transform.parent = hit.transform;
            }
        }
    }

    /// <summary>
    /// hitted drives the hit-cursor fade in Aiming for about 0.21 s.
    /// </summary>
    IEnumerator BulletForce()
    {
        hitted = true;
        yield return new WaitForSeconds(0.01f);

        Vector3 explosionPos = lastHit.transform.position;
        Collider[] colliders = Physics.OverlapSphere(explosionPos, 10);
        // This needs a Rigidbody on lastHit. Impulse is 20 to 29, since the int range excludes its
        // max.
        lastHit.GetComponent<Rigidbody>().AddForce(transform.forward * Random.Range(20, 30), ForceMode.Impulse);
        foreach (Collider hitCol in colliders)
        {
            if (hitCol.attachedRigidbody)
            {
                hitCol.attachedRigidbody.AddExplosionForce(10, explosionPos, 5);
            }
        }
        yield return new WaitForSeconds(0.2f);
        hitted = false;
    }

    void OnDrawGizmos()
    {
        if (!canShoot)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(muzzleFlash.position, soundRange);
        }
    }
}
