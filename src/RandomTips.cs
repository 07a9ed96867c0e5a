/*
 * Picks a random tip every 8 seconds, starting after 1, fading the text in while the pick is
 * non-empty and out when an empty entry is drawn. An empty pick leaves the old text, so it fades
 * out visibly. ChangeColor swaps black and white, keeping alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomTips : MonoBehaviour {
    public Text text;
    public string[] tipStrings;
    int colorIndex;
    string targetString =string.Empty;

	// Use this for initialization
	void Start () {
        InvokeRepeating("RandomTip", 1, 8);
	}
	
	// Update is called once per frame
	void Update () {
	if(targetString.Length == 0)
        {
            Color color = text.color;

            // Lerp with factor deltaTime closes about that fraction of the gap per frame, so alpha
            // approaches its goal exponentially.
            color.a = Mathf.Lerp(
                        color.a,
                        0,
                        1 * Time.deltaTime
                        );
            text.color = color;
        }
        else
        {
            Color color = text.color;

            color.a = Mathf.Lerp(
                        color.a,
                        1,
                        1 * Time.deltaTime
                        );
            text.color = color;
        }
	}

    void RandomTip()
    {
        targetString = tipStrings[Random.Range(0, tipStrings.Length)];
        if (targetString.Length >0)
        {
            text.text = targetString;
        }
    }

   public void ChangeColor()
    {
        Color color = text.color;
        if (colorIndex ==0)
        {
            color = Color.black;
            colorIndex = 1;
        }
        else
        {
            color = Color.white;
            colorIndex = 0;
        }
        color.a = text.color.a;
        text.color = color;
    }
}
