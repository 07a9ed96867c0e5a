/*
 * Drives camera Animator layers 1 to 3 each frame. The static badSituation flag picks Action or
 * Idle to move the action and run weights. hardShake raises the shake weight and starts a
 * 0.3-second timer that clears it. All three weights are clamped to 0..1 before they are written.
 */
using UnityEngine;
using System.Collections;

public class CamAnim : MonoBehaviour {

    bool once;
    public bool hardShake;
    PlayerControl player;
    public static bool badSituation = false;
    Animator _animator;
    float actionWeight;
    float runWeight;
    float shakeWeight;
    public float viewRange = 15f;
    float joy;

	// Use this for initialization
	void Start () {
        _animator = GetComponent<Animator>();
        player = GameObject.FindWithTag("Player").GetComponent<PlayerControl>();
	}
	
	// Update is called once per frame
	void Update () {
        // A full diagonal stick of (1,1) gives joy 1, and a full single-axis push gives about
        // 0.71.
        joy = new Vector2(player.inputX, player.inputY).magnitude / Mathf.Sqrt(2);

	    if(badSituation == true)
        {
            Action();
        }
	    else
        {
            Idle();
        }

        if(hardShake == true)
        {
            shakeWeight += 5 * Time.deltaTime;
            // once keeps the coroutine from restarting every frame while hardShake stays true. It
            // resets as soon as hardShake goes false.
            if(!once)
            {
                once = true;
                StartCoroutine("Hard");
            }
        }
	    else
        {
            once = false;
            shakeWeight -= 5 * Time.deltaTime;
        }

        actionWeight = Mathf.Clamp(actionWeight, 0, 1);
        runWeight = Mathf.Clamp(runWeight, 0, 1);
        shakeWeight = Mathf.Clamp(shakeWeight, 0, 1);
        _animator.SetLayerWeight(1, actionWeight);
        _animator.SetLayerWeight(2, runWeight);
        _animator.SetLayerWeight(3, shakeWeight);
	}

    IEnumerator Hard()
    {
        yield return new WaitForSeconds(0.3f);
        hardShake = false;
        StopCoroutine("Hard");
    }

    void Action()
    {
        if(player.isRunning)
        {
            // While running, the run weight is set directly, with no ramp: joy 0.5 gives 0.75, and
            // joy above about 0.67 is later clamped to 1.
            runWeight = joy * 1.5f;
        }
	    else
        {
            actionWeight += 1 * Time.deltaTime;
            runWeight -= 1 * Time.deltaTime;
        }
    }

    void Idle()
    {
        actionWeight -= 1 * Time.deltaTime;
        runWeight -= 1 * Time.deltaTime;
    }
    
    void GoodSituation()
    {
        badSituation = false;
    }
}
