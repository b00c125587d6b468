/*
 * Checks the openings of a room placed on the region grid. DoorData tells whether doors near a
 * grid node should be skipped because a nearby room keeps its doors. ExternalEdgeData works out
 * which grid node each outer edge faces after the room's rotation, and whether that node lies
 * outside the ship or in an excluded region.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix.LevelGenerationTool.Helper;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
	[System.Serializable]
	public sealed class DoorData : RoomAppendageData
	{
		public bool connected;
		public ConnectionType connection;

		public bool spawnJoint = true;
		public bool spawnDoor = true;

		public DoorData() { }

		public static bool ShouldSkipDoors(List<Room> _roomsToTest, int _distanceBetweenDoors, Vector3 _node)
		{
			int _widthIndents = 0;
			bool _skip = false;
			Vector3 _currentNode = _node;
			List<Room> _rooms = _roomsToTest;

			// Scans a diamond of nodes around _node: at x offset ±i, the z offset ranges over ±(d
			// − i). For d = 2 that is x±2 at z, x±1 at z−1..z+1, and x at z−2..z+2, all on the
			// same y. Any room on those nodes with SaveDoors set makes the result true.
			for (int i = _distanceBetweenDoors; i >= 0; i--)
			{
				for (int widthOffset = -_widthIndents; widthOffset <= _widthIndents; widthOffset++)
				{
					for (int j = 0; j < _rooms.Count; j++)
					{
						if (_rooms[j].RegionNode == new Vector3(_currentNode.x + i, _currentNode.y, _currentNode.z + widthOffset))
						{
							if (_rooms[j].SaveDoors)
							{
								_skip = true;
							}
						}

						if (_rooms[j].RegionNode == new Vector3(_currentNode.x - i, _currentNode.y, _currentNode.z + widthOffset))
						{
							if (_rooms[j].SaveDoors)
							{
								_skip = true;
							}
						}
					}
				}

				_widthIndents++;
			}

			return _skip;
		}
	}

	[System.Serializable]
	public sealed class ExternalEdgeData : RoomAppendageData
	{
		public ExternalEdgeData() { }

		public static void SaveExternalEdges(Room _room)
		{
			if (_room != null)
			{
				Vector3 _appendageRoomSpace = Vector3.zero;
				for (int i = 0; i < _room.roomExternalEdgeData.Count; i++)
				{
					ExternalEdgeData _localAppendageData = new ExternalEdgeData();

					_appendageRoomSpace = ConvertLocalAppendageToWorldSpace(_room, _room.roomExternalEdgeData[i]);

					_localAppendageData.x = (int)_appendageRoomSpace.x;
					_localAppendageData.z = (int)_appendageRoomSpace.z;
					_localAppendageData.floor = (int)_appendageRoomSpace.y;
					_localAppendageData.joiningRoom = _room;
					_localAppendageData.regionNode = _room.roomExternalEdgeData[i].regionNode;
					_localAppendageData.rotationQuadrant = _room.roomExternalEdgeData[i].rotationQuadrant;
					_localAppendageData.initialOrientation = _room.roomExternalEdgeData[i].initialOrientation;
					_localAppendageData.currentOrientation = _room.roomExternalEdgeData[i].currentOrientation;
					_localAppendageData.finalRotationQuadrant = _room.roomExternalEdgeData[i].finalRotationQuadrant;

					if (Generation.CheckBoundariesLG.NodeWithinShipBounds(_localAppendageData.regionNode))
					{
						LevelGeneration.Instance.nodeData[(int)_localAppendageData.regionNode.x][(int)_localAppendageData.regionNode.y][(int)_localAppendageData.regionNode.z].appendageData.Add(_localAppendageData);
					}
				}
			}
		}

		public static bool CheckExternalEdges(Room _room)
		{
			Vector3 edgeNode = Vector3.zero;
			Vector3 childNode = Vector3.zero;
			bool[] unsuitableEdges = new bool[_room.roomExternalEdgeData.Count];

			int rotQuad = 0;
			int edgeIndex = 0;

			// reset bool array
			for (int i = 0; i < unsuitableEdges.Length; i++)
			{
				unsuitableEdges[i] = false;
			}

			// loop through each edge and evaluate its suitability
			foreach (var appendageData in _room.roomExternalEdgeData)
			{
				appendageData.regionNode = ConvertAppendageToRegionSpace(_room, appendageData);

				// The final quadrant is the edge's quadrant plus the room's, wrapped once: edge 3
				// in a room at 2 gives 5, then 1. This stays in 0..3 only while both inputs are in
				// 0..3. The result and regionNode are written back onto the room's own edge data.
				rotQuad = appendageData.rotationQuadrant + _room.rotationQuadrant;
				if (rotQuad >= 4)
				{
					rotQuad -= 4;
				}
				appendageData.finalRotationQuadrant = rotQuad;

				edgeNode = appendageData.regionNode;

				switch (rotQuad)
				{
					case 0:
						// Quadrant 0 tests the node one step toward −z and quadrant 1 the node one
						// step toward −x. Quadrants 2 and 3 test the edge node itself.
						childNode = new Vector3(edgeNode.x, edgeNode.y, edgeNode.z - 1);
						if (CheckEdgeNodes(childNode))
						{
							unsuitableEdges[edgeIndex] = true;
						}
						break;
					case 1:
						childNode = new Vector3(edgeNode.x - 1, edgeNode.y, edgeNode.z);
						if (CheckEdgeNodes(childNode))
						{
							unsuitableEdges[edgeIndex] = true;
						}
						break;
					case 2:
						childNode = edgeNode;
						if (CheckEdgeNodes(childNode))
						{
							unsuitableEdges[edgeIndex] = true;
						}
						break;
					case 3:
						childNode = edgeNode;
						if (CheckEdgeNodes(childNode))
						{
							unsuitableEdges[edgeIndex] = true;
						}
						break;
					default:
						break;
				}
				edgeIndex++;
			}

			// Returns true only when every edge is flagged. It also returns true when the room has
			// no external edges, because the loop never runs.
			bool _edgesOk = true;
			for (int i = 0; i < unsuitableEdges.Length; i++)
			{
				if (!unsuitableEdges[i])
				{
					_edgesOk = false;
				}
			}

			return _edgesOk;
		}

		static bool CheckEdgeNodes(Vector3 _tempNode)
		{
			// A node is flagged when it lies outside the ship bounds or when the region manager's
			// exclusive check reports it.
			if (!Generation.CheckBoundariesLG.NodeWithinShipBounds(_tempNode))
			{
				return true;
			}

			if (Regions.RegionManager.Instance.CheckNodeForRegionExclusive(_tempNode, 0, -1))
			{
				return true;
			}

			return false;
		}
	}
}
