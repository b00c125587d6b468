/*
 * Flips world gravity between the two orients of the lever the player stands at. Update watches
 * for Q and pulls the lever's Animator trigger. Reorient then sets Physics.gravity, starts a
 * coroutine that turns this object through 90 degrees over 30 fixed updates, plays a sound and
 * records the new orient. standingOnSwitcher, currentSwitch and the two orients are public and
 * hidden in the Inspector, so other code must set them before Q has any effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GatewayMisc;

public class GravitySwitch : MonoBehaviour {
	
	// Has the player entered the trigger area
	[HideInInspector]public bool standingOnSwitcher = false;

	// The current Orients the samemode is
	[HideInInspector]public Orient currentOrientA;
	[HideInInspector]public Orient currentOrientB;

	// Current switch
	[HideInInspector]public GameObject currentSwitch;

	// Is the switch rotating?
	public bool isRotating = false;

	// Orient of player
	public Orient playerOrient = Orient.NegY;

	public Quaternion newRotation;
	public Quaternion current;

	private AudioSource switchSound;

	// Runs before any Start, so the sound is there when PlayerController.Start reorients.
	void Awake () {
		// Uses the second AudioSource on this object, so at least two must be attached.
		switchSound = GetComponents<AudioSource>()[1];
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Q) && standingOnSwitcher){ // If Player Presses Q
			// If playerOrient matches neither lever orient, pressing Q does nothing.
			if(playerOrient == currentOrientA){ // If player orient is set to A
				currentSwitch.GetComponent<Animator>().SetTrigger("pulled");
				Reorient(currentOrientB);
			}else if(playerOrient == currentOrientB){ // if player orient is set to B
				currentSwitch.GetComponent<Animator>().SetTrigger("pulled");
				Reorient(currentOrientA);
			}
		}
	}

	private IEnumerator interpolate(Vector3 _rotation){
		float counter = 0;

		while (counter < 30) // 30 fixed updates
		{
			// Each step turns through a thirtieth of the total in world space, so 30 steps add up
			// to the full angle. For example, (0,0,90) turns 3 degrees per step.
			transform.Rotate(_rotation/30, Space.World); 
			yield return new WaitForFixedUpdate();
			counter++;
		}
	}

	public void Reorient(Orient newOrient){
		// Apply gravity for player

		if(newOrient == Orient.PosX){
			Physics.gravity = new Vector3(9.81f, 0, 0);

		}else if(newOrient == Orient.NegX){
			Physics.gravity = new Vector3(-9.81f, 0, 0);

		}else if(newOrient == Orient.PosY){
			Physics.gravity = new Vector3(0, 9.81f, 0);

		}else if(newOrient == Orient.NegY){
			Physics.gravity = new Vector3(0, -9.81f, 0);

		}else if(newOrient == Orient.PosZ){
			Physics.gravity = new Vector3(0, 0, 9.81f);

		}else if(newOrient == Orient.NegZ){
			Physics.gravity = new Vector3(0, 0, -9.81f);
		}

		// For example, going from NegY to PosX gives (0,-1,0) × (1,0,0) = (0,0,1), and scaled by
		// 90 that is a 90 degree turn about world Z. Opposite orients give a zero cross product,
		// so gravity flips but the object does not turn.
		StartCoroutine(interpolate(Vector3.Cross(OrientTools.OrientToVector(playerOrient), OrientTools.OrientToVector(newOrient))*90)); // Start Rotation
		// Cross Product will create the axis for the rotation to occur

		switchSound.Play();

		// This must come after the cross product, which needs the old orient.
		playerOrient = newOrient;

	} // End of Reorient Function

} // End of Script
