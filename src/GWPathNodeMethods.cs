/*
 * Maps grid points to generated rooms and lists the grid points each room opens onto. Initialise
 * must run first, because every lookup indexes the per-layer room list it fetches by the point's y
 * value. NodeToRoom and NodeToRoomObject scan one layer for a room whose RegionNode matches the
 * point. surroundingNodeList works out adjacent points from a room's kind, connector shape and
 * facing, and hands stairwells and other non-general rooms to shaftHandler.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix.LevelGenerationTool;
using GatewayMisc;
using RoomBuilding = Solnelix.LevelGenerationTool.RoomBuilding;

public sealed class GWPathNodeMethods
{
	// This file is used as a Shortcut Library for various GameObjects

	// Make a ref to the List2D of rooms
	private List<GatewayMisc.List2D> roomList;

	public GWPathNodeMethods()
	{
		
	}

	public void Initialise(){
		// Needs a scene object named FeasibilityCheck that carries this component. The list
		// reference is shared, so later changes to its layers show up here.
		roomList = GameObject.Find("FeasibilityCheck").GetComponent<FeasibilityCheck>().RoomList;
	}

	public Room NodeToRoom(Vector3 node){
		// The cast truncates toward zero, so y must already be a whole layer index inside
		// roomList, or the indexing below throws.
		int yValue = (int)node.y;

		// Loop through each room determining if the given node exists within that room
		for(int i = 0; i < roomList[yValue].roomObject.Count; i++){
			if(roomList[yValue].roomObject[i].GetComponent<Room>() != null){ // is a room present, check for null
				// Start and end rooms are never returned, even if their node matches. Unity's
				// Vector3 == compares approximately, so tiny float differences still match, and
				// the first match wins.
				if((roomList[yValue].roomObject[i].GetComponent<Room>().name != "StartRoom (0)" && roomList[yValue].roomObject[i].GetComponent<Room>().name != "EndRoom (0)") && (node == roomList[yValue].roomObject[i].GetComponent<Room>().RegionNode)){
					return roomList[yValue].roomObject[i].GetComponent<Room>(); // return the corresponding room
				}
			}
		}
		// Null means no room in that layer sits at the point, so callers must check for it.
		return null;
	}

	/// <summary>
	/// Runs the same search as NodeToRoom but returns the GameObject that holds the Room.
	/// </summary>
	public GameObject NodeToRoomObject(Vector3 node){
		int yValue = (int)node.y;

		// Loop through each room determining if the given node exists within that room
		for(int i = 0; i < roomList[yValue].roomObject.Count; i++){
			if(roomList[yValue].roomObject[i].GetComponent<Room>() != null){ // is a room present, check for null
				if((roomList[yValue].roomObject[i].GetComponent<Room>().name != "StartRoom (0)" && roomList[yValue].roomObject[i].GetComponent<Room>().name != "EndRoom (0)") && (node == roomList[yValue].roomObject[i].GetComponent<Room>().RegionNode)){
					return roomList[yValue].roomObject[i]; // return the corresponding room
				}
			}
		}
		return null;
	}

	public List<Vector3> surroundingNodeList(Room currentRoom){
		List<Vector3> returnNodeList = new List<Vector3>();

		// Corridor
		if(currentRoom.RoomType == RoomStructure.Corridor){ // is currentRoom a Corridor?
			if(currentRoom.RoomConnectionsType == ConnectorType.TJunction){ // T-Junction

				// Neighbours are one step along the room's own axes from RegionNode. For example,
				// with RegionNode (2,0,3) and forward (0,0,1), a T-junction gives (2,0,2) and the
				// points on either side, but nothing ahead.
				returnNodeList = new List<Vector3>{currentRoom.RegionNode - currentRoom.transform.forward,
												   currentRoom.RegionNode - currentRoom.transform.right,
												   currentRoom.RegionNode + currentRoom.transform.right};
			}else if(currentRoom.RoomConnectionsType == ConnectorType.FourWay){ // Four Way
				returnNodeList = new List<Vector3>{currentRoom.RegionNode - currentRoom.transform.forward,
												   currentRoom.RegionNode + currentRoom.transform.forward,
												   currentRoom.RegionNode - currentRoom.transform.right,
												   currentRoom.RegionNode + currentRoom.transform.right};
			}if(currentRoom.RoomConnectionsType == ConnectorType.Straight){ // Straight
				returnNodeList = new List<Vector3>{currentRoom.RegionNode - currentRoom.transform.forward,
												   currentRoom.RegionNode + currentRoom.transform.forward};
			}else if(currentRoom.RoomConnectionsType == ConnectorType.Corner){ // Corner
				returnNodeList = new List<Vector3>{currentRoom.RegionNode - currentRoom.transform.forward,
												   currentRoom.RegionNode - currentRoom.transform.right};
			}
		}else if(currentRoom.RoomType == RoomStructure.Room){
			if(currentRoom.Category == RoomBuilding.RoomCategory.GeneralCategory){
				// General rooms have a single exit, one step behind their first RoomNodes entry.
				returnNodeList = new List<Vector3>{currentRoom.RoomNodes[0] - currentRoom.transform.forward};
			}else{
				returnNodeList = shaftHandler(currentRoom);
			}
		}else{
			Debug.LogWarning("Room type not 'Room' or 'Corridor'");
			// An unmatched corridor connector leaves the list empty, but this branch returns null,
			// which callers must handle.
			return null;
		}
		return returnNodeList;
	}

	public List<Vector3> shaftHandler(Room _currentRoom){

		List<Vector3> _returnNodeList = new List<Vector3>();
		// Stairwells must be handled differently as it can link offLn to onLn areas

		// STAIRS STRUCTURE EVALUATOR
		if(_currentRoom.StairsType == StairStructure.Bottom){ // Bottom
			_returnNodeList.Add(_currentRoom.RegionNode + _currentRoom.transform.up);
		}else if(_currentRoom.StairsType == StairStructure.Middle){ // Middle
			_returnNodeList.Add(_currentRoom.RegionNode + _currentRoom.transform.up);
			_returnNodeList.Add(_currentRoom.RegionNode - _currentRoom.transform.up);
		}else if(_currentRoom.StairsType == StairStructure.NoExitMiddle){ // Middle (No Exit)
			_returnNodeList.Add(_currentRoom.RegionNode + _currentRoom.transform.up);
			_returnNodeList.Add(_currentRoom.RegionNode - _currentRoom.transform.up);
		}else if(_currentRoom.StairsType == StairStructure.Top){ // Top
			_returnNodeList.Add(_currentRoom.RegionNode - _currentRoom.transform.up);
		}

		// DOOR CHECK
		if(_currentRoom.roomDoorData.Count == 1){ // 1 door 

			_returnNodeList.Add(_currentRoom.RegionNode - _currentRoom.transform.forward);
		}else if(_currentRoom.roomDoorData.Count == 2){ // 2 doors
			// Two-door rooms whose name contains _L are treated as corners that open behind and
			// along -right. Otherwise the two doors face back and front.
			if(_currentRoom.name.Contains("_L")){ // If  Cornered
				_returnNodeList.Add(_currentRoom.RegionNode - _currentRoom.transform.forward);
				_returnNodeList.Add(_currentRoom.RegionNode - _currentRoom.transform.right);

			}else{
				_returnNodeList.Add(_currentRoom.RegionNode - _currentRoom.transform.forward);
				_returnNodeList.Add(_currentRoom.RegionNode + _currentRoom.transform.forward);
			}

		}else if(_currentRoom.roomDoorData.Count == 3){ // 3 doors

			_returnNodeList.Add(_currentRoom.RegionNode - _currentRoom.transform.forward);
			_returnNodeList.Add(_currentRoom.RegionNode + _currentRoom.transform.forward);
			_returnNodeList.Add(_currentRoom.RegionNode - _currentRoom.transform.right);

		}else if(_currentRoom.roomDoorData.Count == 4){ // 4 doors

			_returnNodeList.Add(_currentRoom.RegionNode - _currentRoom.transform.forward);
			_returnNodeList.Add(_currentRoom.RegionNode + _currentRoom.transform.forward);
			_returnNodeList.Add(_currentRoom.RegionNode - _currentRoom.transform.right);
			_returnNodeList.Add(_currentRoom.RegionNode + _currentRoom.transform.right);

			// Adaptive Handling
			if(_currentRoom.StairsType == StairStructure.Bottom){ // Is Current room a stairwell?
				// The vertical neighbours added by the stairs step are taken out again here. So a
				// four-door Bottom, Top or Middle stairwell reports only its four side points,
				// while NoExitMiddle keeps both vertical ones.
				_returnNodeList.Remove(_currentRoom.RegionNode + _currentRoom.transform.up); // Remove the node if stairs are not connected
			}
			else if(_currentRoom.StairsType == StairStructure.Top){ // Top
				_returnNodeList.Remove(_currentRoom.RegionNode - _currentRoom.transform.up);
			}else if(_currentRoom.StairsType == StairStructure.Middle){ // Middle
				_returnNodeList.Remove(_currentRoom.RegionNode + _currentRoom.transform.up);
				_returnNodeList.Remove(_currentRoom.RegionNode - _currentRoom.transform.up);
			}
		}


		return _returnNodeList;
	}
} // End of Script
