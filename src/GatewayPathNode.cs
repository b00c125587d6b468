/*
 * Component with empty Start and Update that does nothing at runtime.
 */
using UnityEngine;

public class GatewayPathNode : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
} // End of Class
