/*
 * Spawns the door joint for one door connection and sets it up for navigation. The door's final
 * rotation quadrant gives a direction, and the prefab is chosen from the regions of the door's
 * node and of the neighbouring node in that direction. The joint is placed at the door's x and z,
 * at a height of regionNode.y times the cuboid height, then named with _index and parented. Its
 * meshes get the "DefaultNavVision" layer plus a MeshCollider, and the joint is finally turned by
 * both rotation quadrants, ninety degrees each.
 */
using UnityEngine;
using System.Collections.Generic;
using Solnelix.LevelGenerationTool;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.RoomBuilding;
using Solnelix.LevelGenerationTool.LevelSettings;

namespace Solnelix.LevelGenerationTool.Generation
{
	public sealed class SpawnJointsLG : MonoBehaviour {

		public static void SpawnJoint( List< DoorJoint > _jointsInUse, List< DoorJoint > _jointPrefabs,
			GameObject _jointParent, DoorData _curDoor, List< GameObject > _navMeshes, int _index ){

			DoorJoint doorJoint = null;

			// connects the corridor to the room
			// spawns a door joint with the proper orientation and
			// calculate movility properties for the navmesh agent
			DoorData door = _curDoor;
			Vector3 rayDir = Vector3.zero;

			switch( door.finalRotationQuadrant ) {
			case 0: rayDir = new Vector3( 0.0f, 0.0f, -1.0f ); break;
			case 1: rayDir = new Vector3( -1.0f, 0.0f, 0.0f ); break;
			case 2: rayDir = new Vector3( 0.0f, 0.0f, 1.0f ); break;
			case 3: rayDir = new Vector3( 1.0f, 0.0f, 0.0f ); break;
			}

			// Worked example: quadrant 1 gives -x, so a door at region node (4, 2, 3) also checks
			// (3, 2, 3).
			int jointChoice = DetermineJointRegionID( _jointPrefabs, door.regionNode, door.regionNode + rayDir );
			
			// Spawns the door joint
			_jointsInUse.Add( Instantiate( _jointPrefabs[ jointChoice ] ) );
			
			doorJoint = _jointsInUse[ _jointsInUse.Count - 1  ];
			// Drops the seven-character "(Clone)" suffix before appending the index.
			doorJoint.name = doorJoint.name.Substring(0, doorJoint.name.Length - 7) + " (" + _index + ")";
			
			// Positions and rotate the joint with the proper orientation
			doorJoint.transform.position = new Vector3(
				door.x,
				door.regionNode.y * LevelSettings.Settings.CuboidDim.y,
				door.z );

			doorJoint.transform.parent = _jointParent.transform;

			// If the root has no mesh, only its direct children are checked, because iterating a
			// Transform yields immediate children; deeper meshes get no layer or collider.
			if( doorJoint.GetComponent< MeshFilter >() ) {

				// Adjust layers for interior joint walls - including navigation
				doorJoint.gameObject.layer = LayerMask.NameToLayer( "DefaultNavVision" );
				doorJoint.gameObject.AddComponent< MeshCollider >();
			}
			else {
				foreach( Transform child in doorJoint.transform ) {
					if( child.gameObject.GetComponent< MeshFilter >() ) {

						// Adjust layers for exterior joint walls - including navigation 
						child.gameObject.layer = LayerMask.NameToLayer( "DefaultNavVision" );
						child.gameObject.AddComponent< MeshCollider >();
					}
				}
			}

			// Quaternion math
			// Convert the saved rotation quadrant back into degrees
			float angle = door.joiningRoom.rotationQuadrant * 90.0f +
				door.rotationQuadrant * 90.0f;

			// Revert the joint to upright
			doorJoint.transform.rotation = Quaternion.Euler( new Vector3( 0.0f, angle, 0.0f ) );
		}

		/// <summary>
		/// Same rule as for doors: the last joint prefab with any matching region wins, otherwise
		/// the first.
		/// </summary>
		private static int DetermineJointRegionID( List< DoorJoint > _jointPrefabs, Vector3 _node, Vector3 _secondNode ) {
			int doorChoice = 0; // default ensures a door will exist after checks
			int converted = 0; // value of doors as ints

			// iterate through all possible doors
			for( int j = 0; j < _jointPrefabs.Count; j++ ) {
				
				// check all regions of door
				for( int k = 0; k < _jointPrefabs[ j ].connectedRegions.Count; k++ ) {
					converted = RegionManager.Instance.StringToRegionID( _jointPrefabs[ j ].connectedRegions[ k ] );
					if( RegionManager.Instance.CheckNodeForRegion( _node, converted, -1 ) || 
					    RegionManager.Instance.CheckNodeForRegion( _secondNode, converted, -1 ) ) {
						doorChoice = j; break;
					}
				}
			}

			return doorChoice;
		}
	}
}
