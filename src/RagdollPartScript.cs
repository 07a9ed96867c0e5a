using UnityEngine;

public class RagdollPartScript : MonoBehaviour
{
    public StairDismount mainScript;

    // Use this for initialization
    void Start()
    {

    }

    void OnCollisionEnter(Collision collision)
    {
        //if it is not colliding with self
        if (transform.root != collision.transform.root)
        {
            //if the impact is strong enough
            if (collision.relativeVelocity.magnitude > 4)
            {
                // Only speeds above 4 score, so the minimum is 400; a speed of 4.6 gives 500.
                int points = 100 * Mathf.RoundToInt(collision.relativeVelocity.magnitude);
                print(points);
            }
        }
    }


    // Update is called once per frame
    void Update()
    {

    }
}
