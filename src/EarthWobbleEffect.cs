/*
 * Makes the object wobble. From Start, a new random per-axis factor near 1 is picked every wobble
 * seconds, and each frame localScale eases toward that factor times scale.
 */
using UnityEngine;

public class EarthWobbleEffect : MonoBehaviour {

private Vector3 randomVector; 

public float speed = 2.45f;

public float wobble = 0.3f;

public float scale = 1.0f;

void Start() { 
// wobble is read only here, so changing it later does not change the interval.
InvokeRepeating("RandomVector", 0f, wobble);
}

void RandomVector() { 
randomVector = new Vector3(Random.Range(0.95f, 1.05f), Random.Range(0.98f, 1.05f), Random.Range(0.98f, 1.05f));} 


void Update() {
transform.localScale = Vector3.Lerp (transform.localScale, randomVector * scale, speed * Time.deltaTime);

} 
}
