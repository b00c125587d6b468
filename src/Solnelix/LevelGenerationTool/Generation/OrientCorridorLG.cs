/*
 * Works out how a corridor tile sits among its neighbours on the node grid.
 * DetermineSurroundingNodes counts the sides that join a corridor tile or a matching room door.
 * DetermineCorridorRotation then turns the corridor through its four quadrants until the number of
 * its doors facing such joins equals that count, and returns the angle in degrees.
 * StraightOrCorner tests the two z neighbours, then the two x neighbours, and reports a straight
 * piece when either pair connects. The checks look for a door on a positive side at the
 * neighbour's node, and for a door on a negative side at the tile's own node.
 */
using UnityEngine;
using Solnelix.LevelGenerationTool.RoomBuilding;

namespace Solnelix.LevelGenerationTool.Generation
{
	/// <summary>
	/// Functioning
	/// </summary>
	public sealed class OrientCorridorLG
	{
		#region Written Code - Must read tutorial before starting

		/// <summary>
		/// Determines the corridor rotation based on the number of surrounding nodes.
		/// </summary>
		/// <returns>The corridor rotation.</returns>
		/// <param name="_corridor">Corridor.</param>
		/// <param name="_surroundingNodes">Surrounding nodes.</param>
		public static int DetermineCorridorRotation (Room _corridor, int _surroundingNodes)
		{
			int result = 0;
			int countNodes = 0;
			Vector3 inRegionSpace = Vector3.zero;
			Vector3 origRegionSpace = _corridor.RegionNode;
			Vector3 testNode = Vector3.zero;
			// The search stops at the first quadrant whose count matches _surroundingNodes; if
			// none matches, rotationQuadrant stays 3 and 270 is returned. As a side effect, the
			// corridor's rotationQuadrant and every door's regionNode are overwritten, so they
			// hold the last quadrant tried.
			for (int k = 0; k < 4; k++) { //4 cardinal rotations
				_corridor.rotationQuadrant = k;
				countNodes = 0;
				for (int j = 0; j < _corridor.roomDoorData.Count; j++) {
					// Each door's region-space node is recomputed after every change of
					// rotationQuadrant and stored back on the door.
					inRegionSpace = RoomAppendageData.ConvertAppendageToRegionSpace (_corridor, _corridor.roomDoorData [j]);
					_corridor.roomDoorData [j].regionNode = inRegionSpace;

					//check positive x
					testNode = new Vector3 (origRegionSpace.x + 1, origRegionSpace.y, origRegionSpace.z);
					// A Vertical door at the +x neighbour's node counts when that neighbour is
					// a corridor. The continue skips the remaining checks, so each door adds at most
					// one.
					if (inRegionSpace == testNode && _corridor.roomDoorData [j].currentOrientation == Orientation.Vertical) {
						if (CheckBoundariesLG.NodeWithinShipBounds (testNode)) {
							if (LevelGeneration.Instance.nodeData [ (int)testNode.x ] [ (int)testNode.y ][ (int)testNode.z ].nodeType == RoomStructure.Corridor) {
								countNodes++;
								continue;
							}
						}
					}

					//check negative x
					testNode = new Vector3 (origRegionSpace.x - 1, origRegionSpace.y, origRegionSpace.z);
					// The -x and -z checks expect the door at the corridor's own node, which
					// matches where DetermineSurroundingNodes looks for doors on negative sides.
					if (inRegionSpace == origRegionSpace && _corridor.roomDoorData [j].currentOrientation == Orientation.Vertical) {
						if (CheckBoundariesLG.NodeWithinShipBounds (testNode)) {
							if (LevelGeneration.Instance.nodeData [ (int)testNode.x ] [ (int)testNode.y ][ (int)testNode.z ].nodeType == RoomStructure.Corridor) {
								countNodes++;
								continue;
							}
						}
					}

					//check positive z
					testNode = new Vector3 (origRegionSpace.x, origRegionSpace.y, origRegionSpace.z + 1);
					if (inRegionSpace == testNode && _corridor.roomDoorData [j].currentOrientation == Orientation.Horizontal) {
						if (CheckBoundariesLG.NodeWithinShipBounds (testNode)) {
							if (LevelGeneration.Instance.nodeData [ (int)testNode.x ] [ (int)testNode.y ][ (int)testNode.z ].nodeType == RoomStructure.Corridor) {
								countNodes++;
								continue;
							}
						}
					}

					//check negative z
					testNode = new Vector3 (origRegionSpace.x, origRegionSpace.y, origRegionSpace.z - 1);
					if (inRegionSpace == origRegionSpace && _corridor.roomDoorData [j].currentOrientation == Orientation.Horizontal) {
						if (CheckBoundariesLG.NodeWithinShipBounds (testNode)) {
							if (LevelGeneration.Instance.nodeData [ (int)testNode.x ] [ (int)testNode.y ][ (int)testNode.z ].nodeType == RoomStructure.Corridor) {
								countNodes++;
								continue;
							}
						}
					}
					// Once the target is reached, no more doors are examined, and the same test
					// after the door loop ends the quadrant search. Otherwise, a door that found
					// no open tile can still count when a room lies beside the corridor and
					// RoomAppendageData records a door of the same orientation at this door's
					// node. Neighbours are tried in the order +x, -x, +z, -z, and at most one of
					// them adds to the count.
					if (countNodes == _surroundingNodes) {
						break;
					}
					//for other neighbouring nodes that are part of a room
					//if either a corridor or room neighbors the door node region space
					//and the destination door is hallway and has same orientation
					if (CheckBoundariesLG.NodeWithinShipBounds (new Vector3 (origRegionSpace.x + 1, origRegionSpace.y, origRegionSpace.z)) 
					    && LevelGeneration.Instance.nodeData [ (int)origRegionSpace.x + 1 ] [ (int)origRegionSpace.y ][ (int)origRegionSpace.z ].nodeType == RoomStructure.Room 
					    && RoomAppendageData.CheckAppendageList<DoorData> (inRegionSpace, Orientation.Vertical)
					    && _corridor.roomDoorData [j].currentOrientation == Orientation.Vertical) {
						countNodes++;
					} else if (CheckBoundariesLG.NodeWithinShipBounds (new Vector3 (origRegionSpace.x - 1, origRegionSpace.y, origRegionSpace.z)) 
					           && LevelGeneration.Instance.nodeData [ (int)origRegionSpace.x - 1 ] [ (int)origRegionSpace.y ][ (int)origRegionSpace.z ].nodeType == RoomStructure.Room 
					           && RoomAppendageData.CheckAppendageList<DoorData> (inRegionSpace, Orientation.Vertical)
					           && _corridor.roomDoorData [j].currentOrientation == Orientation.Vertical) {
						countNodes++;
					} else if (CheckBoundariesLG.NodeWithinShipBounds (new Vector3 (origRegionSpace.x, origRegionSpace.y, origRegionSpace.z + 1)) 
					           && LevelGeneration.Instance.nodeData [ (int)origRegionSpace.x ] [ (int)origRegionSpace.y ][ (int)origRegionSpace.z + 1 ].nodeType == RoomStructure.Room 
					           && RoomAppendageData.CheckAppendageList<DoorData> (inRegionSpace, Orientation.Horizontal)
					           && _corridor.roomDoorData [j].currentOrientation == Orientation.Horizontal) {
						countNodes++;
					} else if (CheckBoundariesLG.NodeWithinShipBounds (new Vector3 (origRegionSpace.x, origRegionSpace.y, origRegionSpace.z - 1)) 
					           && LevelGeneration.Instance.nodeData [ (int)origRegionSpace.x ] [ (int)origRegionSpace.y ][ (int)origRegionSpace.z - 1 ].nodeType == RoomStructure.Room 
					           && RoomAppendageData.CheckAppendageList<DoorData> (inRegionSpace, Orientation.Horizontal)
					           && _corridor.roomDoorData [j].currentOrientation == Orientation.Horizontal) {
						countNodes++;
					}
				}
				if (countNodes == _surroundingNodes) {
					break;
				}
			}
			// Converts the quadrant to degrees, so quadrant 2 returns 180.
			result = _corridor.rotationQuadrant * 90;

			return result;
		}

		//returns the number of surrounding tiles
		//(don't worry about door nodes)
		public static int DetermineSurroundingNodes (Vector3 _regionNode)
		{
			// The result ranges from 0 to 4, one per side. Example: for tile (5,0,5), take a
			// corridor tile at (6,0,5) and a room at (5,0,4) with a Horizontal door recorded at
			// (5,0,5). The +x and -z checks each add one, so 2 is returned.
			int result = 0;

			//positive x
			Vector3 tempVector = _regionNode;
			Vector3 correspondingRegionNode = tempVector;
			tempVector = new Vector3 (_regionNode.x + 1, _regionNode.y, _regionNode.z);//region node 
			correspondingRegionNode = tempVector; 
			CheckDoorNode (ref result, correspondingRegionNode, tempVector, Orientation.Vertical);

			//positive z
			tempVector = new Vector3 (_regionNode.x, _regionNode.y, _regionNode.z + 1);//region node 
			correspondingRegionNode = tempVector; 
			CheckDoorNode (ref result, correspondingRegionNode, tempVector, Orientation.Horizontal);

			//negative x
			tempVector = _regionNode;
			correspondingRegionNode = new Vector3 (tempVector.x - 1, tempVector.y, tempVector.z);//region node 
			CheckDoorNode (ref result, correspondingRegionNode, tempVector, Orientation.Vertical);

			//negative z
			tempVector = _regionNode;
			correspondingRegionNode = new Vector3 (tempVector.x, tempVector.y, tempVector.z - 1);//region node 
			CheckDoorNode (ref result, correspondingRegionNode, tempVector, Orientation.Horizontal);

			return result;
		}

		static void CheckDoorNode (ref int _surroundingNodes, Vector3 _prospectiveNode,
		                                         Vector3 _currentRegion, Orientation _orient)
		{
			// Adds one only when the neighbour is inside the ship and occupied. A non-room tile
			// always counts; a room tile counts only when a door of _orient is recorded at
			// _currentRegion. Unoccupied or out-of-bounds neighbours add nothing.
			Vector3 temp = _prospectiveNode;
			Vector3 currentRegion = _currentRegion;
			if (CheckBoundariesLG.NodeWithinShipBounds (new Vector3 ((int)temp.x, (int)temp.y, (int)temp.z))) {//check node within range
				if (LevelGeneration.Instance.nodeData [ (int)temp.x ] [ (int)temp.y ][ (int)temp.z ].occupied) {//if node occupied by something
					if (LevelGeneration.Instance.nodeData [ (int)temp.x ] [ (int)temp.y ][ (int)temp.z ].nodeType == RoomStructure.Room) {//if is a room doorway
						if (RoomAppendageData.CheckAppendageList<DoorData> (currentRegion, _orient)) {//if either a corridor or room neighbors the door node region space
							_surroundingNodes++;//destination door is hallway and has same orientation
						}
					} else {//node is hallway tile
						_surroundingNodes++;
					}
				}
			}
		}

		/// <summary>
		/// Determines if a corridor node is straight or a corner. Returns true if _corridorNode is a straight path.
		/// </summary>
		/// <returns><c>true</c>, if node is straight <c>false</c> otherwise.</returns>
		/// <param name="_corridorNode">Corridor node.</param>
		public static bool StraightOrCorner (Vector3 _corridorNode)
		{
			// A straight result needs both neighbours on one axis to be inside the ship and
			// occupied. The z axis is tested first, and any true result returns before the x axis
			// is looked at.
			Vector3 temp = _corridorNode;
			if (CheckBoundariesLG.NodeWithinShipBounds (new Vector3 ((int)temp.x, (int)temp.y, (int)temp.z + 1)) 
			    && CheckBoundariesLG.NodeWithinShipBounds (new Vector3 ((int)temp.x, (int)temp.y, (int)temp.z - 1))) {//check node within range
				if (LevelGeneration.Instance.nodeData [ (int)temp.x ] [ (int)temp.y ][ (int)temp.z + 1 ].occupied
				    && LevelGeneration.Instance.nodeData [ (int)temp.x ] [ (int)temp.y ][ (int)temp.z - 1 ].occupied) {//if node occupied by something
					if (LevelGeneration.Instance.nodeData [ (int)temp.x ] [ (int)temp.y ][ (int)temp.z + 1 ].nodeType == RoomStructure.Corridor
					    && LevelGeneration.Instance.nodeData [ (int)temp.x ] [ (int)temp.y ][ (int)temp.z - 1 ].nodeType == RoomStructure.Corridor) {
						return true;//if node is hallway tile
					}
					// One side may be a room instead of a corridor when a Horizontal door links
					// through it. At z+1 the door is looked up at the neighbour's node; at z-1 it
					// is looked up at the tile's own node.
					if (LevelGeneration.Instance.nodeData [ (int)temp.x ] [ (int)temp.y ][ (int)temp.z - 1 ].nodeType == RoomStructure.Corridor
					    && RoomAppendageData.CheckAppendageList<DoorData> (new Vector3 (_corridorNode.x, _corridorNode.y, _corridorNode.z + 1), Orientation.Horizontal)) {
						return true;
					} else if (LevelGeneration.Instance.nodeData [ (int)temp.x ] [ (int)temp.y ][ (int)temp.z + 1 ].nodeType == RoomStructure.Corridor
					           && RoomAppendageData.CheckAppendageList<DoorData> (_corridorNode, Orientation.Horizontal)) {
						return true;
					} else {//there is a door connection room for up and down
						// When both z neighbours are rooms, a door at the tile's own node (the
						// z-1 side) must be paired with a door at z+1; a door at z-1 lies on that
						// room's far side.
						if (LevelGeneration.Instance.nodeData [ (int)temp.x ] [ (int)temp.y ][ (int)temp.z + 1 ].nodeType == RoomStructure.Room
						    && LevelGeneration.Instance.nodeData [ (int)temp.x ] [ (int)temp.y ][ (int)temp.z - 1 ].nodeType == RoomStructure.Room) {//if is a room doorway
							if (RoomAppendageData.CheckAppendageList<DoorData> (_corridorNode, Orientation.Horizontal)
							    && RoomAppendageData.CheckAppendageList<DoorData> (new Vector3 (_corridorNode.x, _corridorNode.y, _corridorNode.z + 1), Orientation.Horizontal)) {//if either a corridor or room neighbors the door node region space
								return true;//destination door is hallway and has same orientation
							}
							if (RoomAppendageData.CheckAppendageList<DoorData> (_corridorNode, Orientation.Horizontal)
							    && RoomAppendageData.CheckAppendageList<DoorData> (new Vector3 (_corridorNode.x, _corridorNode.y, _corridorNode.z + 1), Orientation.Horizontal)) {//if either a corridor or room neighbors the door node region space
								return true;//destination door is hallway and has same orientation
								//involved doors could be different orientations
							}
						}
					}
				}
			}

			// The x axis repeats the z-axis tests with Vertical doors, with x+1 taking the place
			// of z+1 and x-1 the place of z-1.
			if (CheckBoundariesLG.NodeWithinShipBounds (new Vector3 ((int)temp.x + 1, (int)temp.y, (int)temp.z))
			    && CheckBoundariesLG.NodeWithinShipBounds (new Vector3 ((int)temp.x - 1, (int)temp.y, (int)temp.z))) {//check node within range
				if (LevelGeneration.Instance.nodeData [ (int)temp.x + 1 ] [ (int)temp.y ][ (int)temp.z ].occupied
				    && LevelGeneration.Instance.nodeData [ (int)temp.x - 1 ] [ (int)temp.y ][ (int)temp.z ].occupied) {//if node occupied by something
					if (LevelGeneration.Instance.nodeData [ (int)temp.x + 1 ] [ (int)temp.y ][ (int)temp.z ].nodeType == RoomStructure.Corridor
					    && LevelGeneration.Instance.nodeData [ (int)temp.x - 1 ] [ (int)temp.y ][ (int)temp.z ].nodeType == RoomStructure.Corridor) {
						return true;//if node is hallway tile
					}

					if (LevelGeneration.Instance.nodeData [ (int)temp.x - 1 ] [ (int)temp.y ][ (int)temp.z ].nodeType == RoomStructure.Corridor
					    && RoomAppendageData.CheckAppendageList<DoorData> (new Vector3 (_corridorNode.x + 1, _corridorNode.y, _corridorNode.z), Orientation.Vertical)) {
						return true;
					} else if (LevelGeneration.Instance.nodeData [ (int)temp.x + 1 ] [ (int)temp.y ][ (int)temp.z ].nodeType == RoomStructure.Corridor
					           && RoomAppendageData.CheckAppendageList<DoorData> (_corridorNode, Orientation.Vertical)) {
						return true;
					} else {//there is a door connection room for up and down
						if (LevelGeneration.Instance.nodeData [ (int)temp.x + 1 ] [ (int)temp.y ][ (int)temp.z ].nodeType == RoomStructure.Room
						    && LevelGeneration.Instance.nodeData [ (int)temp.x - 1 ] [ (int)temp.y ][ (int)temp.z ].nodeType == RoomStructure.Room) {//if is a room doorway
							if (RoomAppendageData.CheckAppendageList<DoorData> (_corridorNode, Orientation.Vertical)
							    && RoomAppendageData.CheckAppendageList<DoorData> (new Vector3 (_corridorNode.x + 1, _corridorNode.y, _corridorNode.z), Orientation.Vertical)) {//if either a corridor or room neighbors the door node region space
								return true;//destination door is hallway and has same orientation
								//Layout: 
								//		<>
								//<><>C<><>
								//		<>
							} else if (RoomAppendageData.CheckAppendageList<DoorData> (_corridorNode, Orientation.Vertical)
							           && RoomAppendageData.CheckAppendageList<DoorData> (new Vector3 (_corridorNode.x + 1, _corridorNode.y, _corridorNode.z), Orientation.Vertical)) {//if either a corridor or room neighbors the door node region space
								return true;//destination door is hallway and has same orientation
								//in this case both doors have same orientation but both doors are in line
								//involved doors could be different orientations
								//Layout
								//		<>
								//<><>C<><>
								//		<>
							}
						}
					}
				}
			}
			// Reached when neither axis has a connected pair, including tiles at the ship's edge,
			// so the tile is treated as a corner.
			return false;
		}
		#endregion
	}
}
