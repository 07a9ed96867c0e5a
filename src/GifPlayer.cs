/*
 * Plays a Resources folder of textures as an animation on the first material. A coroutine that
 * restarts itself advances the index by skipFrame every speed seconds, and Update shows that frame
 * and wraps back to 0 when loop is set.
 */
using UnityEngine;
using System.Linq;
using System.Collections;

public class GifPlayer : MonoBehaviour {

int numbers;
int maxNumbers;
public string folderName;
public bool loop;

[Header ("Sources")]
public Material[] mat;
public Texture[] texture;
public float speed = 0.01f;
public int skipFrame = 1;

void Start () {

numbers = 0;
texture = Resources.LoadAll( folderName, typeof(Texture) ).Cast<Texture>().ToArray();	//texture array should have what is in the folder
PlayTV ();

}
	
void Update () {
	
mat[0].mainTexture = texture[numbers];
// For example, with 10 textures and skipFrame 2 the index reaches 8, that frame is shown, and then
// it wraps to 0.
maxNumbers = texture.Length - skipFrame;
if (numbers >= maxNumbers) {
			
	if (loop) {
		
		numbers = 0;
			            
	}else{
			
		StopCoroutine ("Playing");
			
	}
		
}		
		
		
}


void PlayTV() {
	
	StartCoroutine ("Playing");
	
}

IEnumerator Playing() {
		
	numbers += skipFrame;
	
	yield return new WaitForSeconds (speed);
	PlayTV ();

}

}
