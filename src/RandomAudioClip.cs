using UnityEngine;

public class RandomAudioClip : MonoBehaviour {
    public AudioSource audioSource;
    public AudioClip[] audioClips;

	// Use this for initialization
	void Start () {
        audioSource.clip = audioClips[Random.Range(0, audioClips.Length)];
        // At timeScale 1 the pitch lands in 0.88–0.99. The integer Range excludes its upper bound,
        // and audioClips must not be empty.
        audioSource.pitch = Random.Range(0.8f, 0.9f) * (Time.timeScale + 0.10f);
        audioSource.Play();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
