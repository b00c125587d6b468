/*
 * Changes gravity at once, without animation or sound. Keypad keys jump straight to any of the six
 * orients, and Space toggles between the two lever orients while standingOnSwitcher is true.
 * Reorient sets Physics.gravity to 9.81 along the chosen axis and snaps this object's rotation to
 * a fixed angle for that axis.
 */
using UnityEngine;
using GatewayMisc;

public class GravitySwitch1 : MonoBehaviour {
	
	// Has the player entered the trigger area
	[HideInInspector]public bool standingOnSwitcher = false;

	// The current Orients the samemode is
	[HideInInspector]public Orient currentOrientA;
	[HideInInspector]public Orient currentOrientB;

	// Orient of player
	public Orient playerOrient = Orient.NegY;

	// Update is called once per frame
	void Update () {
		// Temporary Orient toggles
		if(Input.GetKeyDown(KeyCode.Keypad4)){
			Reorient(Orient.PosX);
		}if(Input.GetKeyDown(KeyCode.Keypad6)){
			Reorient(Orient.NegX);
		}if(Input.GetKeyDown(KeyCode.Keypad2)){
			Reorient(Orient.NegY);
		}if(Input.GetKeyDown(KeyCode.Keypad8)){
			Reorient(Orient.PosY);
		}if(Input.GetKeyDown(KeyCode.Keypad1)){
			Reorient(Orient.NegZ);
		}if(Input.GetKeyDown(KeyCode.Keypad3)){
			Reorient(Orient.PosZ);
		}

		// If playerOrient matches neither lever orient, Space does nothing.
		if(Input.GetKeyDown(KeyCode.Space) && standingOnSwitcher){ // If Player Presses Space
			if(playerOrient == currentOrientA){ // If player orient is set to A
				Reorient(currentOrientB);

			}else if(playerOrient == currentOrientB){ // if player orient is set to B
				Reorient(currentOrientA);

			}
		}
	}

	public void Reorient(Orient newOrient){
		// Apply gravity for player

		if(newOrient == Orient.NegX){
			Physics.gravity = new Vector3(-9.81f, 0, 0);
			// Assigning all three Euler angles replaces the whole rotation, so any earlier yaw is
			// lost. NegX maps to -90 about Z.
			gameObject.transform.eulerAngles = new Vector3(0,0,-90);

		}else if(newOrient == Orient.PosX){
			Physics.gravity = new Vector3(9.81f, 0, 0);
			gameObject.transform.eulerAngles = new Vector3(0,0,90);

		}else if(newOrient == Orient.NegY){
			Physics.gravity = new Vector3(0, -9.81f, 0);
			gameObject.transform.eulerAngles = new Vector3(0,0,0);

		}else if(newOrient == Orient.PosY){
			Physics.gravity = new Vector3(0, 9.81f, 0);
			gameObject.transform.eulerAngles = new Vector3(0,0,180);

		}else if(newOrient == Orient.NegZ){
			Physics.gravity = new Vector3(0, 0, -9.81f);
			gameObject.transform.eulerAngles = new Vector3(90,0,0);

		}else if(newOrient == Orient.PosZ){
			Physics.gravity = new Vector3(0, 0, 9.81f);
			gameObject.transform.eulerAngles = new Vector3(-90,0,0);
		}

		// An orient outside the six cases changes nothing above but is still recorded here.
		playerOrient = newOrient; // Set Player Orient to new Orient

	} // End of Reorient Function

} // End of Script
