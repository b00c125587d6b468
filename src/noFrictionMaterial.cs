/*
 * Holds a PhysicMaterial assigned in the inspector for other components to read.
 */
using UnityEngine;

public class noFrictionMaterial : MonoBehaviour {
	public PhysicMaterial noFrictionMat;
}
