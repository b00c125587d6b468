/*
 * Validates a placed room's doors against the grid and records them once they are accepted.
 * CheckDoorConnections requires that no door sits on a door already recorded and that every door
 * lies inside the ship. At least one door must also face a region cell that is not already a room
 * and lies outside this room. It then runs CheckConjoiningRoomDoors over the room's four side
 * faces. On the way it writes each door's regionNode, which SaveDoors reads, so the room's
 * RegionNode, rotation and boundary nodes must be set first, and SaveDoors belongs after a passing
 * check.
 */
using UnityEngine;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.RoomBuilding;

namespace Solnelix.LevelGenerationTool.Generation
{
    public sealed class CheckDoorConnectionsLG
    {
        public static bool CheckDoorConnections(Room _room)
        {
            // no need to check if this room has no doors
            if (_room.roomDoorData.Count == 0)
            {
                return true;
            }
            // connectionsFound is never reset, so one connecting door is enough for the whole
            // room.
            bool connectionsFound = false;
            Vector3 doorCoord = Vector3.zero;
            Orientation doorDir = Orientation.Horizontal;
            for (int doorID = 0; doorID < _room.roomDoorData.Count; ++doorID)
            {
                // find door location in region space
                doorCoord = RoomAppendageData.ConvertAppendageToRegionSpace(_room, _room.roomDoorData[doorID]);
                // Stored on the door so that FindDoorInScene, CheckConjoiningRoomDoors and SaveDoors
                // use its region-space position at the room's current placement.
                _room.roomDoorData[doorID].regionNode = doorCoord;
                // check if door overlaps another door
                if (FindDoorInScene(_room, _room.roomDoorData[doorID]))
                {
                    if (LevelGeneration.Instance.DebugMessages)
                    {
                        Debug.Log("Found door in scene");
                    }
                    // Any overlap rejects the room at once.
                    return false;
                }
                // Quarter turns 1 and 3 swap Horizontal and Vertical, while 0 and 2 keep the
                // original; in quadrants 1 and 3, any orientation other than Horizontal becomes
                // Horizontal.
                doorDir = _room.roomDoorData[doorID].initialOrientation;
                // make sure door direction matches world direction
                switch (_room.rotationQuadrant)
                {
                    case 0:
                        break;
                    case 1:
                        if (_room.roomDoorData[doorID].initialOrientation == Orientation.Horizontal)
                        {
                            doorDir = Orientation.Vertical;
                        }
                        else
                        {
                            doorDir = Orientation.Horizontal;
                        }
                        break;
                    case 2:
                        break;
                    case 3:
                        if (_room.roomDoorData[doorID].initialOrientation == Orientation.Horizontal)
                        {
                            doorDir = Orientation.Vertical;
                        }
                        else
                        {
                            doorDir = Orientation.Horizontal;
                        }
                        break;
                    default:
                        break;
                }

                // make sure door coord in accessible spot
                if (!CheckBoundariesLG.NodeWithinShipBounds(doorCoord))
                {
                    // One door outside the ship fails the room, even if an earlier door already
                    // connected.
                    return false;
                }

                int indexCount = 0;
                bool nodeDataFound = false;
                // account for angled doors
                for (int i = -1; i < 1; i++)
                {
                    // i takes -1 and then 0, so each door first tests the cell one step back along
                    // its probe axis and then its own cell: z for Horizontal doors, x for Vertical
                    // ones.
                    nodeDataFound = false;
                    if (doorDir == Orientation.Horizontal)
                    {
                        // The bounds test keeps the regionData and nodeData lookups below from
                        // indexing past the ship's edge.
                        if (CheckBoundariesLG.NodeWithinShipBounds(new Vector3(doorCoord.x, doorCoord.y, doorCoord.z + i)))
                        {
                            indexCount = RegionManager.Instance.regionData
                                [(int)doorCoord.x].regionDataY
                                [(int)doorCoord.y].regionDataZ
                                [(int)(doorCoord.z + i)].regionID.Count;

                            // Index 0 of the regionID list is skipped; any later non-zero entry
                            // marks the cell as belonging to a region.
                            for (int regionIndex = 1; regionIndex < indexCount; ++regionIndex)
                            {
                                if (RegionManager.Instance.regionData
                                    [(int)doorCoord.x].regionDataY
                                    [(int)doorCoord.y].regionDataZ
                                    [(int)(doorCoord.z + i)].regionID[regionIndex] != 0)
                                {
                                    nodeDataFound = true;
                                    break;
                                }
                            }
                            // A candidate cell must also not already hold a room structure.
                            if (nodeDataFound &&
                                LevelGeneration.Instance.nodeData
                                [(int)doorCoord.x]
                                [(int)doorCoord.y]
                                [(int)(doorCoord.z + i)].nodeType != RoomStructure.Room)
                            {
                                // Stairs rooms also need CheckNodeForRegion to return false for
                                // RSIDL's regionSkipIds before the cell counts.
                                if (_room.HasTag(RoomTags.Stairs.ToString()))
                                {
                                    if (!RegionManager.Instance.CheckNodeForRegion(new Vector3((int)doorCoord.x, (int)doorCoord.y, (int)(doorCoord.z + i)), LevelGeneration.Instance.RSIDL.regionSkipIds) &&
                                        CheckBoundariesLG.NodeOutwithRoom(_room, new Vector3(doorCoord.x, doorCoord.y, doorCoord.z + i)))
                                    {
                                        connectionsFound = true;
                                    }
                                }
                                else
                                {
                                    // NodeOutwithRoom stops a door from counting a cell inside its
                                    // own room as a connection.
                                    if (CheckBoundariesLG.NodeOutwithRoom(_room, new Vector3(doorCoord.x, doorCoord.y, doorCoord.z + i)))
                                    {
                                        connectionsFound = true;
                                    }
                                }
                            }
                            // This leaves only the offset loop. The door loop keeps running, so
                            // every door still gets its overlap and bounds checks and its
                            // regionNode. Because the flag never resets, later doors stop after
                            // their first in-bounds cell.
                            if (connectionsFound)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Vertical doors run the same test along x.
                        if (CheckBoundariesLG.NodeWithinShipBounds(new Vector3(doorCoord.x + i, doorCoord.y, doorCoord.z)))
                        {
                            indexCount = RegionManager.Instance.regionData
                                [(int)(doorCoord.x + i)].regionDataY
                                [(int)doorCoord.y].regionDataZ
                                [(int)doorCoord.z].regionID.Count;

                            for (int regionIndex = 1; regionIndex < indexCount; ++regionIndex)
                            {
                                if (RegionManager.Instance.regionData
                                    [(int)(doorCoord.x + i)].regionDataY
                                    [(int)doorCoord.y].regionDataZ
                                    [(int)doorCoord.z].regionID[regionIndex] != 0)
                                {
                                    nodeDataFound = true;
                                    break;
                                }
                            }
                            if (nodeDataFound &&
                                LevelGeneration.Instance.nodeData
                                [(int)(doorCoord.x + i)]
                                [(int)doorCoord.y]
                                [(int)doorCoord.z].nodeType != RoomStructure.Room)
                            {
                                if (_room.HasTag(RoomTags.Stairs.ToString()))
                                {
                                    if (!RegionManager.Instance.CheckNodeForRegion(new Vector3((int)(doorCoord.x + i), (int)doorCoord.y, (int)doorCoord.z), LevelGeneration.Instance.RSIDL.regionSkipIds) &&
                                        CheckBoundariesLG.NodeOutwithRoom(_room, new Vector3(doorCoord.x + i, doorCoord.y, doorCoord.z)))
                                    {
                                        connectionsFound = true;
                                    }
                                }
                                else
                                {
                                    if (CheckBoundariesLG.NodeOutwithRoom(_room, new Vector3(doorCoord.x + i, doorCoord.y, doorCoord.z)))
                                    {
                                        connectionsFound = true;
                                    }
                                }
                            }
                            if (connectionsFound)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // The conjoining check runs only once a connection exists; with none, the final return
            // gives false.
            if (connectionsFound)
            {
                if (CheckConjoiningRoomDoors(_room))
                {
                    connectionsFound = true;
                }
                else
                {
                    return false;
                }
            }
            return connectionsFound;
        }

        /// <summary>
        /// Scans every cell of the room's +z, -z, +x and -x faces, each placed at node plus the max
        /// or min boundary on that axis. Wherever CheckAppendageList reports a door of the face's
        /// orientation, every door of this room must already have a recorded door at its own
        /// regionNode, or the check fails. Example: RegionNode z 5 with boundaries -2 and 1 puts
        /// the -z face at z 3 and the +z face at z 6.
        /// </summary>
        private static bool CheckConjoiningRoomDoors(Room _room)
        {
            Vector3 loc = Vector3.zero;
            Vector3 node = _room.RegionNode;
            // Bounds are truncated to ints, and the loops stop before the max values, matching the
            // exclusive max that NodeOutwithRoom uses.
            int minX = (int)(node.x + _room.MinBoundaryNode.x);
            int maxX = (int)(node.x + _room.MaxBoundaryNode.x);

            int minY = (int)(node.y + _room.MinBoundaryNode.y);
            int maxY = (int)(node.y + _room.MaxBoundaryNode.y);

            int minZ = (int)(node.z + _room.MinBoundaryNode.z);
            int maxZ = (int)(node.z + _room.MaxBoundaryNode.z);

            // +z
            for (int x = minX; x < maxX; x++)
            {
                for (int y = minY; y < maxY; y++)
                {
                    if (x == maxX && y == maxY)
                    {
                        break;
                    }
                    loc = new Vector3(x, y, _room.MaxBoundaryNode.z + node.z);
                    // The z faces look for Horizontal doors and the x faces for Vertical ones,
                    // matching the axis each orientation probes in CheckDoorConnections.
                    if (RoomAppendageData.CheckAppendageList<DoorData>(loc, Orientation.Horizontal))
                    {
                        for (int i = 0; i < _room.roomDoorData.Count; ++i)
                        {
                            // Each of this room's doors is looked up at its regionNode with
                            // Orientation.None; a single miss fails the whole room.
                            if (!RoomAppendageData.CheckAppendageList<DoorData>(_room.roomDoorData[i].regionNode, Orientation.None))
                            {
                                return false;
                            }
                        }
                    }

                    // -z
                    loc = new Vector3(x, y, _room.MinBoundaryNode.z + node.z);
                    if (RoomAppendageData.CheckAppendageList<DoorData>(loc, Orientation.Horizontal))
                    {
                        for (int i = 0; i < _room.roomDoorData.Count; ++i)
                        {
                            if (!RoomAppendageData.CheckAppendageList<DoorData>(_room.roomDoorData[i].regionNode, Orientation.None))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            // +x
            for (int z = minZ; z < maxZ; z++)
            {
                for (int y = minY; y < maxY; y++)
                {
                    if (z == maxZ && y == maxY)
                    {
                        break;
                    }
                    loc = new Vector3(_room.MaxBoundaryNode.x + node.x, y, z);
                    if (RoomAppendageData.CheckAppendageList<DoorData>(loc, Orientation.Vertical))
                    {
                        for (int i = 0; i < _room.roomDoorData.Count; ++i)
                        {
                            if (!RoomAppendageData.CheckAppendageList<DoorData>(_room.roomDoorData[i].regionNode, Orientation.None))
                            {
                                return false;
                            }
                        }
                    }

                    // -x
                    loc = new Vector3(_room.MinBoundaryNode.x + node.x, y, z);
                    if (RoomAppendageData.CheckAppendageList<DoorData>(loc, Orientation.Vertical))
                    {
                        for (int i = 0; i < _room.roomDoorData.Count; ++i)
                        {
                            if (!RoomAppendageData.CheckAppendageList<DoorData>(_room.roomDoorData[i].regionNode, Orientation.None))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when CheckAppendageList finds a door at this door's regionNode with
        /// Orientation.None.
        /// </summary>
        private static bool FindDoorInScene(Room _room, DoorData _door)
        {
            if (RoomAppendageData.CheckAppendageList<DoorData>(_door.regionNode, Orientation.None))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Records a copy of each door both in the nodeData cell at its regionNode and in
        /// LevelGeneration.DoorConnections, with joiningRoom set to this room. regionNode must
        /// already be set and lie inside the ship, or the nodeData index throws. A null room does
        /// nothing, and calling this twice adds every door twice.
        /// </summary>
        public static void SaveDoors(Room _room)
        {
            if (_room != null)
            {
                Vector3 temp = Vector3.zero;
                for (int i = 0; i < _room.roomDoorData.Count; ++i)
                {
                    var door = new DoorData();

                    // The world-space position from the conversion below is stored as int x, z and
                    // floor, truncated toward zero, so 2.9 becomes 2 and -0.5 becomes 0.
                    door.connection = _room.roomDoorData[i].connection;
                    // convert the door to world space
                    temp = RoomAppendageData.ConvertLocalAppendageToWorldSpace(_room, _room.roomDoorData[i]);
                    // x
                    door.x = (int)temp.x;
                    // z
                    door.z = (int)temp.z;
                    // floor
                    door.floor = (int)temp.y;
                    door.spawnJoint = _room.roomDoorData[i].spawnJoint;
                    door.spawnDoor = _room.roomDoorData[i].spawnDoor;
                    door.joiningRoom = _room;
                    door.regionNode = _room.roomDoorData[i].regionNode;
                    door.rotationQuadrant = _room.roomDoorData[i].rotationQuadrant;
                    door.finalRotationQuadrant = (door.rotationQuadrant + _room.rotationQuadrant) % 4;
                    door.initialOrientation = _room.roomDoorData[i].initialOrientation;
                    door.currentOrientation = _room.roomDoorData[i].currentOrientation;

                    LevelGeneration.Instance.nodeData[(int)door.regionNode.x][(int)door.regionNode.y][(int)door.regionNode.z].appendageData.Add(door);

                    LevelGeneration.Instance.DoorConnections.Add(door);
                }
            }
        }
    }
}
