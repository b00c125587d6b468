/*
 * Joins rooms with corridor paths by choosing a start and an end grid node and passing them to
 * PathfindingLG.FindPath. PathBetween2Rooms pairs a free door of one room with a free door of the
 * other on the same floor. PathBetweenRoomCorridor runs from one door to the nearest saved
 * corridor node on the room's floor. Both first refresh the shared skip-ID list, then use FindDoor
 * and FindFirstFreeNode to move each door onto a neighbouring node that no room holds, and
 * InitialiseNode to seed the search. A door's connected flag becomes true only when FindPath
 * succeeds.
 */
using UnityEngine;
using Solnelix.LevelGenerationTool.RoomBuilding;
using System.Collections.Generic;
using System.Linq;
using Solnelix.LevelGenerationTool.Regions;

namespace Solnelix.LevelGenerationTool.Generation
{
	/// <summary>
	/// Functioning
	/// </summary>
	public sealed class ConnectRoomsLG
	{
		/// <summary>
		/// Finds a path between two specified rooms. Returns true if successful, false otherwise. Returns false if doors are null.
		/// </summary>
		#region Written Code - Must read tutorial before starting
		static List<int> stdsIDsToSkip = new List<int> ();

		/// <summary>
		/// Without preset doors, i walks the first room's doors and j walks the second's, with j
		/// wrapping to 0 as i advances, so the pairs are tried in order. A pair is used only when
		/// both doors pass FindDoor and share a floor. If FindPath fails, the outer loop resumes
		/// from the current i and j and tries the next pair. With preset doors, FindDoor's checks
		/// are skipped, each end node comes from the door's stored regionNode, and a failed
		/// FindPath returns false.
		/// </summary>
		public static bool PathBetween2Rooms (Room _room1, Room _room2, DoorData _presetDoor1 = null, 
		                                                                DoorData _presetDoor2 = null)
		{
			//Ensures the removal of any CorridorNode saves upon completion of pathfinding
			SetupStdSkipIDs ();

			DoorData outDoor1 = null;
			DoorData outDoor2 = null;
			PathNodeLG tempPathNode = new PathNodeLG ();
			Vector3 startNode = Vector3.zero;
			Vector3 endNode = Vector3.one * -2;
			//tells loop when the doors are null
			bool doorsFound = false;
			int i = 0;
			int j = 0;
			bool check1 = true;
			bool check2 = true;

			// check1 stays true only when every door of the first room is already connected, or
			// the room has no doors. Either room in that state ends the call with false before any
			// search.
			for (int x = 0; x < _room1.roomDoorData.Count; x++) {
				if (!_room1.roomDoorData [x].connected) {
					check1 = false;
				}
			}
			for (int x = 0; x < _room2.roomDoorData.Count; x++) {
				if (!_room2.roomDoorData [x].connected) {
					check2 = false;
				}
			}
			if (check1 || check2) {
				return false;
			}
			while (!doorsFound) {
				if (_presetDoor1 == null && _presetDoor2 == null) {
					while (i < _room1.roomDoorData.Count || j < _room2.roomDoorData.Count) {
						outDoor1 = null;
						outDoor2 = null;
			
						// Returns as soon as either index has run past its list, which keeps the
						// indexing below in range.
						if (i == _room1.roomDoorData.Count || j == _room2.roomDoorData.Count) {
							return false;
						}
						if (!_room1.roomDoorData [i].connected) {
							outDoor1 = FindDoor (ref startNode, _room1, _room1.roomDoorData [i]);
						}
			
						// A connected or unusable first door moves on to the next i without
						// resetting j.
						if (outDoor1 == null) {
							i++;
							continue;
						}
						doorsFound = false;

						if (!_room2.roomDoorData [j].connected) {
							outDoor2 = FindDoor (ref endNode, _room2, _room2.roomDoorData [j]);
							if (outDoor2 != null) {
								doorsFound = true;
							}
						}
			
						// Example with 2 and 3 doors: the pairs go (0,0), (0,1), (0,2), then j
						// wraps and i becomes 1 for (1,0), and so on.
						if (j == _room2.roomDoorData.Count - 1) {
							i++;
							j = 0;
						} else {
							j++;
						}
						if (outDoor1 == null || outDoor2 == null) {
						} else {
							// Doors on different floors are passed over, because FindPath only
							// receives the corridor node list for the first room's floor.
							if (outDoor1.floor == outDoor2.floor) {
								break;
							}
						}
						if (i == _room1.roomDoorData.Count || j == _room2.roomDoorData.Count) {
							if (LevelGeneration.Instance.DebugMessages) {
								Debug.Log ("All doors tested between " + _room1.name + " and " + _room2.name + 
								". No path could be made.");
							}
							return false;
						}
					}
				} else {
					outDoor1 = _presetDoor1;
					startNode = FindFirstFreeNode (_room1, outDoor1, outDoor1.regionNode);
					outDoor2 = _presetDoor2;
					endNode = FindFirstFreeNode (_room2, outDoor2, outDoor2.regionNode);
				}

				if (outDoor1 == null && outDoor2 == null) {
					if (LevelGeneration.Instance.DebugMessages) {
						Debug.Log ("No doors needed joining");
					}
					return false;
				}

				// FindPath gets -1 here unless the first room sets CustomPath, in which case its
				// CustomPathLength is passed.
				int pathLength = -1;
				if (_room1.CustomPath) {
					pathLength = _room1.CustomPathLength;
				}
				if (outDoor1 != null && outDoor2 != null) {
					InitialiseNode (tempPathNode, startNode, RoomStructure.Corridor);
					// Magnitude is the squared straight-line distance, with no square root: start
					// (2,0,3) and end (5,0,7) give 9 + 0 + 16 = 25.
					tempPathNode.Magnitude = Mathf.Pow (startNode.x - endNode.x, 2)
					+ Mathf.Pow (startNode.y - endNode.y, 2) + Mathf.Pow (startNode.z - endNode.z, 2);
					if (!PathfindingLG.FindPath (tempPathNode, endNode, false, 
					                             stdsIDsToSkip, RoomStructure.Corridor,
					                             LevelGeneration.Instance.CorridorNodes [(int)_room1.RegionNode.y], 
					                             false, pathLength, false)) {
						// Clearing both flags leaves these doors free for later attempts.
						outDoor1.connected = false;
						outDoor2.connected = false;
						doorsFound = false;
						// Preset doors have no other pair to try.
						if (_presetDoor1 != null || _presetDoor2 != null) {
							return false;
						}
					} else {
						outDoor1.connected = true;
						outDoor2.connected = true;
						return true;
					}
				} else {
					if (LevelGeneration.Instance.DebugMessages) {
						if (outDoor1 == null) {
							Debug.Log ("First room: " + _room1 + " has a null door.");
						}
						if (outDoor2 == null) {
							Debug.Log ("Second room: " + _room2 + " has a null door.");
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Finds a path between a specified room and the nearest corridor node. 
		/// Returns true if successful. False otherwise.
		/// </summary>
		/// <param name="_room">Room.</param>
		public static bool PathBetweenRoomCorridor (Room _room, DoorData _startDoor = null, bool useDoorNode = false)
		{

			//Stops pathfinding implementations of saving corridor nodes
			SetupStdSkipIDs ();

			DoorData tempDoorData = null;
			PathNodeLG tempPathNode = new PathNodeLG ();
			Vector3 startNode = Vector3.zero;
			Vector3 endNode = Vector3.one * -2;
			// With no start door, the first door in list order that passes FindDoor is used.
			// useDoorNode makes FindDoor begin from each door's stored regionNode instead of
			// converting the door's position.
			if (_startDoor == null) {
				for (int x = 0; x < _room.roomDoorData.Count; x++) {
					tempDoorData = FindDoor (ref startNode, _room, _room.roomDoorData [x], useDoorNode);
					if (tempDoorData != null) {
						break;
					}
				}
			} else {
				tempDoorData = FindDoor (ref startNode, _room, _startDoor, useDoorNode);
			}

			if (tempDoorData != null) {
				InitialiseNode (tempPathNode, startNode, RoomStructure.Corridor);
			
				bool initialMagnitide = false;
				float tempMagnitude = 0f;
				// Scans the saved corridor nodes on the start node's floor for the one with the
				// smallest squared distance. The first entry seeds Magnitude, and because the test
				// is >=, a tie goes to the later entry. If the list is empty, endNode stays at
				// (-2, -2, -2).
				for (int i = (int)tempPathNode.Position.y, j = 0; j < LevelGeneration.Instance.CorridorNodes[i].Count; j++) {

					tempMagnitude = Mathf.Pow (startNode.x - LevelGeneration.Instance.CorridorNodes [i] [j].x, 2f) +
					Mathf.Pow (startNode.y - LevelGeneration.Instance.CorridorNodes [i] [j].y, 2f) +
					Mathf.Pow (startNode.z - LevelGeneration.Instance.CorridorNodes [i] [j].z, 2f);
				
					if (!initialMagnitide) {
						tempPathNode.Magnitude = tempMagnitude;
						initialMagnitide = true;
					}
				
					if (tempMagnitude >= 0 && tempPathNode.Magnitude >= tempMagnitude) {
						tempPathNode.Magnitude = tempMagnitude;
						endNode = LevelGeneration.Instance.CorridorNodes [i] [j];
					}
				}

				int pathLength = -1;
				if (_room.CustomPath) {
					pathLength = _room.CustomPathLength;
				}
				if (!PathfindingLG.FindPath (tempPathNode, endNode, false, stdsIDsToSkip, 
				                             RoomStructure.Corridor, LevelGeneration.Instance.CorridorNodes [(int)_room.RegionNode.y], 
				                             false, pathLength, false)) {
					// On failure, a room tagged Stairs returns at once and keeps its nodes and
					// door state. Any other room marks the door unconnected, frees its nodes
					// through PositionRoomLG.UnoccupyNodes and sets SaveDoors to false.
					for (int x = 0; x < _room.roomTags.Count; x++) {
						if (_room.roomTags [x] == RoomTags.Stairs.ToString ()) {
							if (LevelGeneration.Instance.DebugMessages) {
								Debug.Log ("Could not create a path between " + _room.name + " and corridor.");
							}
							return false;
						}
					}
					tempDoorData.connected = false;
					PositionRoomLG.UnoccupyNodes (_room);
					_room.SaveDoors = false;
					if (LevelGeneration.Instance.DebugMessages && _room != null) {
						Debug.Log ("Could not create a path between " + _room.name + " and corridor.");
					}
					return false;
				} else {
					tempDoorData.connected = true;
					return true;
				}
			} else {

				// With no usable door, the room is released the same way as after a failed search.
				PositionRoomLG.UnoccupyNodes (_room);
				_room.SaveDoors = false;
				if (LevelGeneration.Instance.DebugMessages && _room != null) {
					Debug.Log ("Room to corridor returned a null door for " + _room.name);
				}
				return false;
			}
		}

		static void SetupStdSkipIDs ()
		{
			// Assigns the list held by LevelGeneration's RSIDL rather than a copy, so this static
			// field and that list are the same object for every search.
			stdsIDsToSkip = LevelGeneration.Instance.RSIDL.regionSkipIds;
		}

		/// <summary>
		/// Sets the position of the node and ensures any future previous paths have no reference to this node
		/// </summary>
		/// <param name="_node">Node.</param>
		/// <param name="_startPoint">Start point.</param>
		/// <param name="_type">Type.</param>
		static void InitialiseNode (PathNodeLG _node, Vector3 _startPoint, RoomStructure _type)
		{
			// The previous node sits at the negated start, so (3,0,4) gives (-3,0,-4). It
			// therefore differs from the start unless the start is the origin. Magnitude is not
			// set here; the callers set it afterwards.
			_node.Position = _startPoint;
			_node.PathType = _type;
			_node.PreviousNode = new PathNodeLG ();
			_node.PreviousNode.Position = _startPoint * -1;
			//For the first node to have a distance of zero, we set it behind off by one
			_node.DistanceCovered = 0;
			_node.PreviousNode.DistanceCovered = -1;
		}

		static DoorData FindDoor (ref Vector3 _startNodePosition, Room _room, DoorData _currentDoor, bool useDoorNode = false)
		{
			// The start node is written through the ref parameter even when null is returned. The
			// door is returned only when that node is inside the ship, its region cell lists a
			// non-zero regionID after index 0, and its nodeType is not Room.
			DoorData currentDoor = _currentDoor;
			int length = 0;
			bool tempBool = false;
			if (!useDoorNode) {
				_startNodePosition = RoomAppendageData.ConvertAppendageToRegionSpace (_room, currentDoor);
				_startNodePosition = FindFirstFreeNode (_room, currentDoor, _startNodePosition);
			} else {
				_startNodePosition = currentDoor.regionNode;
				_startNodePosition = FindFirstFreeNode (_room, currentDoor, _startNodePosition);
			}

			if (CheckBoundariesLG.NodeWithinShipBounds (_startNodePosition)) {
				length = RegionManager.Instance.regionData [ (int)_startNodePosition.x ].regionDataY [ (int)_startNodePosition.y ]
					.regionDataZ [ (int)_startNodePosition.z ].regionID.Count;
				for (int i = 1; i < length; i++) {
					if (RegionManager.Instance.regionData [ (int)_startNodePosition.x ].regionDataY [ (int)_startNodePosition.y ]
						.regionDataZ [ (int)_startNodePosition.z ].regionID [i] != 0) {
						tempBool = true;
						break;
					}
				}

				if (tempBool && LevelGeneration.Instance.nodeData [ (int)_startNodePosition.x ] [ (int)_startNodePosition.y ]
					[ (int)_startNodePosition.z ].nodeType != Solnelix.LevelGenerationTool.RoomStructure.Room) {
					return currentDoor;
				}
			}
			return null;
		}

		static Vector3 FindFirstFreeNode (Room _room, DoorData _door, Vector3 _startNode)
		{
			//returns the first node surrounding the door that isn't taken by a room
			Vector3 returnNode = _startNode;
			int rotation = 0;
			// Quadrants add modulo 4, so a room at 3 with a door at 2 gives 5, which wraps to 1. A
			// single subtraction only wraps correctly when each quadrant is between 0 and 3.
			rotation = _room.rotationQuadrant + _door.rotationQuadrant;
			if (rotation > 3) {
				rotation -= 4;
			}
			// Quadrants 0 and 2 step along z, and 1 and 3 step along x. The offset -1 is tried
			// before 0: from (4,0,6) at quadrant 0, (4,0,5) is returned if it is inside the ship
			// and not a room, otherwise (4,0,6). If both fail, the start node is returned
			// unchanged.
			switch (rotation) {
			case 0:
				for (int i = -1; i < 1; i++) {
					if (CheckNodeForStructures (new Vector3 (returnNode.x, returnNode.y, returnNode.z + i))) {
						returnNode = new Vector3 (returnNode.x, returnNode.y, returnNode.z + i);
						break;
					}
				}
				break;
			case 1:
				for (int i = -1; i < 1; i++) {
					if (CheckNodeForStructures (new Vector3 (returnNode.x + i, returnNode.y, returnNode.z))) {
						returnNode = new Vector3 (returnNode.x + i, returnNode.y, returnNode.z);
						break;
					}
				}
				break;
			case 2:
				for (int i = -1; i < 1; i++) {
					if (CheckNodeForStructures (new Vector3 (returnNode.x, returnNode.y, returnNode.z + i))) {
						returnNode = new Vector3 (returnNode.x, returnNode.y, returnNode.z + i);
						break;
					}
				}
				break;
			case 3:
				for (int i = -1; i < 1; i++) {
					if (CheckNodeForStructures (new Vector3 (returnNode.x + i, returnNode.y, returnNode.z))) {
						returnNode = new Vector3 (returnNode.x + i, returnNode.y, returnNode.z);
						break;
					}
				}
				break;
			}

			return returnNode;
		}

		// Returns false if node is outside the ship or occupied by a room
		static bool CheckNodeForStructures (Vector3 _node)
		{
			Vector3 inShip = _node;
			if (CheckBoundariesLG.NodeWithinShipBounds (inShip)) {
				// Coordinates are truncated to int for indexing, so node positions are expected to
				// be whole numbers.
				if (LevelGeneration.Instance.nodeData [ (int)inShip.x ] [ (int)inShip.y ] [ (int)inShip.z ].nodeType != Solnelix.LevelGenerationTool.RoomStructure.Room) {
					return true;
				}
			}
			return false;
		}

		#endregion
	}
}
