/*
 * Moves the elevator transform toward targetPos while up is true and back to its start position
 * otherwise. Entering or leaving the trigger toggles up after 2 seconds, and callOnce pairs each
 * enter with one exit. The Player is parented here while inside so that it rides along.
 */
using UnityEngine;

public class Elevator: MonoBehaviour {

    public float speed;
    public Transform elevator;
    public bool up;
    bool callOnce;
    public Vector3 targetPos;
    Vector3 defaultPos;

	// Use this for initialization
	void Start () {
        defaultPos = elevator.position;
	}
	
	// Update is called once per frame
	void Update () {
	    if(up == true)
        {
            elevator.position = Vector3.MoveTowards(elevator.position, targetPos, speed * Time.deltaTime);
        }
	    else
        {
            elevator.position = Vector3.MoveTowards(elevator.position, defaultPos, speed * Time.deltaTime);
        }
	}
    void OnTriggerEnter(Collider hit)
    {
        if(hit.transform != this.transform && !callOnce)
        {
            callOnce = true;
            Invoke("ToggleElevator", 2f);
            print("Up");
        }
        if(hit.transform.tag == "Player")
        {
            hit.transform.parent = this.transform;
        }

    }
    void OnTriggerExit(Collider hit)
    {
        if (hit.transform != this.transform && callOnce)
        {
            callOnce = false;
            Invoke("ToggleElevator", 2f);
            print("Down");
        }
        if (hit.transform.tag == "Player")
        {
            hit.transform.parent = null;
        }
    }

    void ToggleElevator()
    {
        up = !up;
        // CancelInvoke drops every pending invoke on this component, including a toggle queued by
        // the opposite trigger event.
        CancelInvoke();
    }
}
