using UnityEngine;

public class ScoreTextScript : MonoBehaviour
{
    float startTime;
    public float fadeTime = 1;
    // Use this for initialization
    void Start()
    {
        startTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        transform.Translate(0, Time.deltaTime * 1, 0);
        // Alpha falls linearly from 1 to 0 over fadeTime seconds while the text rises 1 unit/s.
        // The object is destroyed at 0.
        float alpha = 1 - (Time.time - startTime) / fadeTime;
        GetComponent<TextMesh>().color = new Color(1, 1, 1, alpha);
        if(alpha <=0)
        {
            Destroy(gameObject);
        }
    }
}
