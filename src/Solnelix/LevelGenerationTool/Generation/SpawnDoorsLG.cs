/*
 * Instantiates a door for every connection flagged spawnDoor, choosing the prefab from the region
 * of the connection's node and a direction vector derived from its final rotation quadrant. Each
 * door is placed at the connection's x, floor and z, parented, and named with its connection
 * index. It is then turned about the vertical axis by the joining room's and the connection's
 * rotation quadrants together, ninety degrees each.
 */
using UnityEngine;
using System.Collections.Generic;
using Solnelix.LevelGenerationTool;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.RoomBuilding;

namespace Solnelix.LevelGenerationTool.Generation
{

	public sealed class SpawnDoorsLG : MonoBehaviour {

		public static void GenerateDoors( List< DoorData > _connectionsList, List< DoorSpawnInfo> _doorsList,
			GameObject _doorParent, List< DoorSpawnInfo > _usedDoors ) {
			List< DoorData > connectionsList = _connectionsList;
			List< DoorSpawnInfo > doorsList = _doorsList;
			List< DoorSpawnInfo > usedDoors = _usedDoors;
			DoorSpawnInfo door = null;
			
			for( int i = 0; i < connectionsList.Count; i++ ) {
				if( connectionsList[ i ].spawnDoor ) {
					Vector3 rayDir = Vector3.zero;

					// Quadrants 0 to 3 map to -z, -x, +z and +x; any other value leaves the
					// direction at zero.
					switch( connectionsList[ i ].finalRotationQuadrant ) {
					case 0: rayDir = new Vector3( 0.0f, 0.0f, -1.0f ); break;
					case 1: rayDir = new Vector3( -1.0f, 0.0f, 0.0f ); break;
					case 2: rayDir = new Vector3( 0.0f, 0.0f, 1.0f ); break;
					case 3: rayDir = new Vector3( 1.0f, 0.0f, 0.0f ); break;
					}

					int doorChoice = DetermineDoorRegionID( doorsList, connectionsList[ i ].regionNode, connectionsList[ i ].regionNode + rayDir );

					// doorChoice falls back to 0, so doorsList must hold at least one prefab.
					usedDoors.Add( Instantiate( doorsList[ doorChoice ],
						new Vector3( 
							connectionsList[ i ].x,
							connectionsList[ i ].floor,
							connectionsList[ i ].z ), Quaternion.identity) );
					
					door = usedDoors[ usedDoors.Count - 1 ];

					door.transform.parent = _doorParent.transform;
					door.name = door.name.Substring( 0, door.name.Length - 7 ) + " (" + i + ")";

					// all rotations between the base and attached rooms minus an offset for rotating a room
					// door rotation must be shifted
					int rotQuadrant = connectionsList[ i ].joiningRoom.rotationQuadrant + connectionsList[ i ].rotationQuadrant;

					// Removes an index if it is 4 or greater
					if( rotQuadrant >= 4 ) {
						// For example, quadrants 3 and 2 sum to 5 and wrap to 1.
						rotQuadrant -= 4;
					}

					// Quaternion math
					// Convert the saved rotation quadrant back into degrees
					float angle = connectionsList[ i ].joiningRoom.rotationQuadrant * 90.0f +
						connectionsList[ i ].rotationQuadrant * 90.0f;

					// Create a rotation vector from the shifted values
					door.transform.rotation = Quaternion.Euler( new Vector3( 0.0f, angle, 0.0f ) );
				}
			}
		}

		/// <summary>
		/// The break leaves only the inner loop, so the last prefab with a matching region is
		/// chosen; with no match the first prefab is used. Region names are turned into IDs with
		/// StringToRegionID before each check.
		/// </summary>
		private static int DetermineDoorRegionID( List< DoorSpawnInfo > _doorPrefabs, Vector3 _node, Vector3 _secondNode ) {
			int doorChoice = 0; // default ensures a door will exist after checks
			int converted = 0; // value of doors as ints

			// iterate through all possible doors
			for( int j = 0; j < _doorPrefabs.Count; j++ ) {

				// check all regions of door
				for( int k = 0; k < _doorPrefabs[ j ].connectedRegions.Count; k++ ) {
					converted = RegionManager.Instance.StringToRegionID( _doorPrefabs[ j ].connectedRegions[ k ] );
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
