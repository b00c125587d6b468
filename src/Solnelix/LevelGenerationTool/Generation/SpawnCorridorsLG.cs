/*
 * Spawns one corridor on a corridor node, choosing the first corridor prefab whose regions include
 * that node, and does nothing when none match. The new corridor is added to _corridorsInUse,
 * placed at the node's world position, recorded as that node's room in LevelGeneration's nodeData,
 * parented and told its region node. It then builds its region data and is turned about the centre
 * of its cuboid footprint by the angle OrientCorridorLG derives from _surroundingNodes. Its
 * appendages are adjusted and the corridor initialised only after that rotation, so those two
 * calls see the final orientation.
 */
using UnityEngine;
using System.Collections.Generic;
using Solnelix.LevelGenerationTool;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.RoomBuilding;
using Solnelix.LevelGenerationTool.LevelSettings;

namespace Solnelix.LevelGenerationTool.Generation
{
	public sealed class SpawnCorridorsLG : MonoBehaviour {

		/// <summary>
		/// Has no effect when no prefab fits; _indexI and _indexJ must be valid indices into
		/// CorridorNodes.
		/// </summary>
		public static void SpawnCorridor(List< Room > _corridorsInUse, int _indexI, int _indexJ,
			List< Room > _corridorTypePrefabs, GameObject _corParent, int _surroundingNodes){

			float corridorRotationAngle = 0;
			Room corridor = null;
			int choice; // choice of corridor to instantiate
			// Grid of region nodes; each node's x, y and z are cast to int below to index
			// nodeData, so they must be in-range node coordinates.
			List< List< Vector3 > > corridorNodes = LevelGeneration.Instance.CorridorNodes;
				
			// assigns the proper perametor to the corridor 
			// based on the region that the node is located in
			choice = ChooseCorridorByRegion( _corridorTypePrefabs, corridorNodes[ _indexI ][ _indexJ ] );
			
			// if choice has a value then a valid corridor exists for the region
			if( choice > -1 ) {
				
				// Create a corridor for this location
				_corridorsInUse.Add( Instantiate( _corridorTypePrefabs[ choice ] ) );
				
				// Instantiate put the clone at the end of the list; the name trim below removes
				// seven characters, the length of Unity's "(Clone)" suffix.
				corridor = _corridorsInUse[ _corridorsInUse.Count - 1 ];
				
				// The cannonical version uses the update to handle all 
				// rotation of the rooms. This solution should work for now.
				corridor.MinBoundaryNode = Vector3.zero;
				corridor.MaxBoundaryNode = Vector3.one;

				// node the corridor is on
				corridor.name = corridor.name.Substring(0, corridor.name.Length - 7) + "(" + corridorNodes[ _indexI ][ _indexJ ].y + ")" + " ("+ ( _indexJ + _indexI )+")";
				
				// Position the corridor
				corridor.transform.position =
					RegionManager.Instance.ConvertRegionNodeToShipWorldSpace( corridorNodes[ _indexI ][ _indexJ ] );
				// Effectively occupies a node
				LevelGeneration.Instance.nodeData[ (int) corridorNodes[ _indexI ][ _indexJ ].x ][ (int) corridorNodes[ _indexI ][ _indexJ ].y ][ (int) corridorNodes[ _indexI ][ _indexJ ].z ].nodeRoom =
					corridor;

				// Parent corridor underneath designated corridor parent
				corridor.transform.parent = _corParent.transform;
				
				// Tells corridor which region it is contained within
				corridor.RegionNode = corridorNodes[ _indexI ][ _indexJ ];

				// The cannonical version uses the update to handle all 
				// DOOR CONNECTION spawning. This solution should work for now.
				corridor.SaveDoors = false;

				// Generates corridor data
				corridor.RandomRegion();
					 
				// Allows for the corridor to rotate so that different
				// corridors can all be placed in a single region without
				// adding more regions to the table
				corridorRotationAngle = OrientCorridorLG.DetermineCorridorRotation( corridor, _surroundingNodes );

				// Rotate the corridor relative to its center
				// The rotation of the room copies the 
				// way the spawnDoors script works
				corridor.transform.RotateAround( corridor.transform.position +
					new Vector3( 
						LevelSettings.Settings.CuboidDim.x * 0.5f, 0.0f,
					    LevelSettings.Settings.CuboidDim.z * 0.5f ),
					    Vector3.up, corridorRotationAngle );

				// Then we adjust the locations to accomodate any rotation
				Room.HandleAppendageData( corridor );

				// Initializes the doors and rotations
				corridor.Init( corridor, corridorNodes[ _indexI ][ _indexJ ] );
			}
		}


		/// <summary>
		/// Chooses the corridor by region.
		/// </summary>
		/// <returns>
		/// The corridor by region.
		/// </returns>
		private static int ChooseCorridorByRegion( List< Room > _corridorTypePrefabs, Vector3 _node ) {
			int choice = -1; // invalid value

			// Region defaults to none by choice
			for( int i = 0; i < _corridorTypePrefabs.Count; i++ ) {
				// Prefab order sets priority: the first prefab whose region IDs contain the node
				// wins, and an empty list or no match returns -1.
				if( RegionManager.Instance.CheckNodeForRegion( _node, _corridorTypePrefabs[i].regionsCustomIDs, -1 ) ) {
					choice = i;
					break;
				}
			}

			return choice;
		}
	}
}
