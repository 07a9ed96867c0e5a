using UnityEngine;

public class GuiSlideShow : MonoBehaviour {

	private int currentBackground;
	private int lastBackground;
	public GUITexture[] backgrounds;
	public float slideTime = 5.0f;
	public float fadeDuration = 1.0f;

	// Use this for initialization
	void Start () {
		// An index equal to Length means no slide is fading out.
		this.lastBackground = this.backgrounds.Length;
		InvokeRepeating("SlideShow", slideTime, slideTime);
	}
	
	// Update is called once per frame
	void Update () {
		
		if (lastBackground < this.backgrounds.Length) {
			Color lastColor = this.backgrounds[lastBackground].color;
			// fadeDuration is a rate in alpha per second: 1 fades in one second, 2 in half a
			// second.
			lastColor.a = Mathf.MoveTowards(lastColor.a, 0.0f, fadeDuration * Time.deltaTime);
			this.backgrounds[lastBackground].color = lastColor;
		}

		// Index -1 is a step with no slide fading in.
		if (currentBackground > -1) {
			Color backGroundColor = this.backgrounds[currentBackground].color;
			backGroundColor.a = Mathf.MoveTowards(backGroundColor.a, 1.0f, fadeDuration * Time.deltaTime);
			this.backgrounds[currentBackground].color = backGroundColor;
		}
	}

	private void SlideShow(){
		this.currentBackground++;
		// The index cycles 0 to Length-1, then -1, while the last slide fades out; the first slide
		// fades in at once, and the first switch comes after slideTime.
		if (currentBackground == this.backgrounds.Length) {
			this.currentBackground = -1;
			this.lastBackground = this.backgrounds.Length - 1;
		} 
		if (currentBackground == 0) {
			// On returning to the first slide, nothing is faded out.
			lastBackground = this.backgrounds.Length;
		} else if(currentBackground > 0) {
			this.lastBackground = currentBackground -1;
		}
	}
}
