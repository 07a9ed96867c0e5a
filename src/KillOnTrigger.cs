/*
 * Takes control away from whatever enters this trigger: a Player-tagged root gets
 * PlayerControl.loseControl set, an NPC-tagged root gets AztecaNPC.loseControl set.
 */
using UnityEngine;

public class KillOnTrigger : MonoBehaviour {
	public PlayerControl player;
	
	public AztecaNPC azteca;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnTriggerEnter(Collider hit){
		if (hit.transform.root.tag == "Player"){
			player = hit.transform.root.GetComponent<PlayerControl>();
			player.loseControl = true;
		}
		
		// NPC roots without an AztecaNPC are skipped.
		if (hit.transform.root.tag == "NPC" && hit.transform.root.GetComponent<AztecaNPC>()){
			hit.transform.root.GetComponent<AztecaNPC>().loseControl =  true;
		}
	}
}
