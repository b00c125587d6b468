/*
 * Fits a room into the shared ship grid held by LevelGeneration.Instance.nodeData and
 * RegionManager.Instance. PositionRoom first keeps only the region nodes that have a long enough
 * free run along x and z. FindFreeNode then tries those nodes in random order, each with random
 * anchor cells inside the room and random quarter-turn rotations. Each candidate passes through
 * collision, door, window, edge, floor joint and wall joint checks, chained one inside the next.
 * The first candidate that passes them all marks its cells occupied and rotates the room, after
 * which RoomWorldPosition turns region node, anchor and rotation quadrant into a world position.
 * Room fields such as RegionNode, PrimaryRoomNode, rotationQuadrant and the boundary nodes are
 * written during the search and read by every later step, so RoomCollision must run before
 * OccupyNodes for a given placement.
 */
using System.Collections.Generic;

using Solnelix.LevelGenerationTool.LevelSettings;
using Solnelix.LevelGenerationTool.RoomBuilding;
using Solnelix.LevelGenerationTool.Regions;

using UnityEngine;
using UnityEngine.UI;

namespace Solnelix.LevelGenerationTool.Generation
{
    /// <summary>
    /// Holds only static methods; all state lives on the Room passed in and on the shared
    /// LevelGeneration and RegionManager singletons.
    /// </summary>
    public sealed class PositionRoomLG
    {
        /// <summary>
        /// Firstly, all applicable region nodes are collected from the current room selected from the region manager.
        /// Then a node is selected at random, and this node becomes the origin for the starting node calculation.
        /// Before this happens, the start node has to have a free path way/space around it.
        /// Once a route is established, the list is cleared and this method finishes returning the results.
        /// </summary>
        public static Vector3 PositionRoom(Room _room, int _specificFloor = -1, int _specificX = -1, int _specificZ = -1, int _specificRot = -1, int _specificRoomX = -1, int _specificRoomZ = -1)
        {
            // Stays Vector3.zero unless a placement is found and finalised, so zero is also what
            // callers get on every failure path.
            Vector3 finalPos = Vector3.zero;

            // Found by matching the room's regionChoice against each region's regionID; the first
            // match wins, and it stays null when nothing matches, which skips the checks and the
            // node scan below and reaches the null branch after them.
            RegionEntry giveRegion = null;

            // Parallel lists: entry n of _availableRegionFlags is the index into associatedNodes
            // of the node stored at entry n of _availableRegionNodes.
            List<int> _availableRegionFlags = new List<int>();
            List<Vector3> _availableRegionNodes = new List<Vector3>();

            for (int r = 0; r < RegionManager.Instance.regions.Count; r++)
            {
                if (RegionManager.Instance.regions[r].regionID == _room.regionChoice)
                {
                    giveRegion = RegionManager.Instance.regions[r];
                    break;
                }
            }

            // A region named Inaccessible means the room has no usable region, so zero is returned
            // and the room is left as it is.
            if (giveRegion != null && giveRegion.regionName == "Inaccessible")
            {
                Debug.LogWarning(_room.name + " has no regions declared.");
                return Vector3.zero;
            }

            // A region with no nodes cannot host the room, so unlike the Inaccessible case the
            // room is deleted before zero is returned.
            if (giveRegion != null && giveRegion.associatedNodes.Count < 1)
            {
                if (LevelGeneration.Instance.DebugMessages)
                {
                    Debug.Log("No associated nodes for " + giveRegion.regionName + " - removing " + _room.name);
                }
                LevelGeneration.Instance.DeleteRoom(_room);
                return Vector3.zero;
            }

            Vector3 position = Vector3.zero;
            bool successCase = false;
            int iterationCount = 0;
            // Each region node is a candidate, and only nodes that pass the optional coordinate
            // filter and both free-run scans are kept.
            for (int ix = 0; giveRegion != null && ix < giveRegion.associatedNodes.Count; ix++)
            {
                successCase = false;

                // The -1 defaults mean no filter. With all three unset every node qualifies; with
                // only one set, only that coordinate is compared (z, x, or floor against y).
                if (_specificFloor == -1 && _specificX == -1 && _specificZ == -1)
                {
                    position = giveRegion.associatedNodes[ix];
                }
                else if (_specificFloor == -1 && _specificX == -1)
                {
                    if (_specificZ == giveRegion.associatedNodes[ix].z)
                        position = giveRegion.associatedNodes[ix];
                    else
                        continue;
                }
                else if (_specificFloor == -1 && _specificZ == -1)
                {
                    if (_specificX == giveRegion.associatedNodes[ix].x)
                        position = giveRegion.associatedNodes[ix];
                    else
                        continue;
                }
                else if (_specificX == -1 && _specificZ == -1)
                {
                    if (_specificFloor == giveRegion.associatedNodes[ix].y)
                        position = giveRegion.associatedNodes[ix];
                    else
                        continue;
                }
                else
                {
                    // Any other mix of supplied values compares all three coordinates, so a value
                    // left at -1 here must match -1 exactly.
                    if (_specificFloor == giveRegion.associatedNodes[ix].y)
                    {
                        if(_specificX == giveRegion.associatedNodes[ix].x)
                        {
                            if (_specificZ == giveRegion.associatedNodes[ix].z)
                            {
                                position = giveRegion.associatedNodes[ix];
                            }
                            else
                                continue;
                        }
                        else
                            continue;
                    }
                    else
                        continue;                    
                }

                // The counter is reset for each node, so a run counted for the previous candidate
                // cannot carry over.
                iterationCount = 0;

                // NODES ARE AT POSITION FOR EACH POINT AHEAD ON X AXIS EVALUATED, DEPENDING ON ROOM LENGTH -- SO SAME Y AND Z, X IS MODIFIED THROUGH LENGTH VARIABLE (INCREMENT 1).
                for (int x = -(int)_room.GridSize.x + 1; x < (int)_room.GridSize.x; x++)
                {
                    // Scans offsets from -(GridSize.x - 1) to GridSize.x - 1 along x through the
                    // node, covering every window of the room's length that could contain it; for
                    // GridSize.x = 3 that is offsets -2 to 2. Cells outside the ship neither add
                    // to the run nor reset it.
                    if (CheckBoundariesLG.NodeWithinShipBounds(new Vector3(position.x + x, position.y, position.z)))
                    {
                        // nodeData is indexed as [x][y][z]; the bounds test just above keeps the
                        // shifted x inside the array.
                        if (!LevelGeneration.Instance.nodeData[(int)position.x + x][(int)position.y][(int)position.z].occupied)
                        {
                            iterationCount++;

                            // The run only has to reach the smaller of the room's x and z sizes,
                            // so either orientation can pass. With GridSize (3, 1, 2), two
                            // consecutive free cells along x are enough.
                            if (iterationCount >= _room.GridSize.x || iterationCount >= _room.GridSize.z)
                            {
                                successCase = true;
                                break;
                            }
                        }
                        else
                        {
                            // An occupied cell breaks the run, so only consecutive free cells
                            // count.
                            iterationCount = 0;
                        }
                    }
                }
                if (successCase)
                {
                    // Both the flag and the counter are cleared, so the z scan must succeed on its
                    // own.
                    successCase = false;
                    iterationCount = 0;
                    
                    // NODES ARE AT POSITION FOR EACH POINT AHEAD ON Z AXIS EVALUATED, DEPENDING ON ROOM LENGTH -- SO SAME X AND Y, Z IS MODIFIED THROUGH LENGTH VARIABLE (INCREMENT 1).
                    for (int z = -(int)_room.GridSize.z + 1; z < (int)_room.GridSize.z; z++)
                    {
                        // Same windowed scan as along x, now along z with x and y fixed, and with
                        // the same smaller-of-two threshold.
                        if (CheckBoundariesLG.NodeWithinShipBounds(new Vector3(position.x, position.y, position.z + z)))
                        {
                            if (!LevelGeneration.Instance.nodeData[(int)position.x][(int)position.y][(int)position.z + z].occupied)
                            {
                                iterationCount++;

                                if (iterationCount >= _room.GridSize.z || iterationCount >= _room.GridSize.x)
                                {
                                    successCase = true;
                                    break;
                                }
                            }
                            else
                            {
                                iterationCount = 0;
                            }
                        }
                    }
                }
                if (successCase)
                {
                    // A node is kept only if both axes had a long enough free run.
                    _availableRegionFlags.Add(ix);
                    _availableRegionNodes.Add(position);
                }
            }            

            if (giveRegion != null)
            {                
                // FindFreeNode writes its choice back onto the room (RegionNode, PrimaryRoomNode,
                // rotationQuadrant, bounds). On failure it either deletes the room or flags
                // ceaseSpawning, which the next check reads.
                FindFreeNode(_room, _availableRegionFlags, _availableRegionNodes, _specificRot, _specificRoomX, _specificRoomZ);

                // Skipped when FindFreeNode has flagged the room to stop spawning.
                if (_room != null && _room.ceaseSpawning == false)
                {
                    finalPos = RoomWorldPosition(_room);

                    // Only the room named EndRoom (0) is affected; it may be cancelled here if it
                    // lands too near the start room.
                    calculateDistance(_room, finalPos);

                    // Checked again because the distance check may cancel the room. If the
                    // reference now compares as null, nothing is finalised and zero is returned.
                    if (_room == null)
                    {
                        return Vector3.zero;
                    }

                    // The computed world position is applied to the transform only here, after the
                    // distance check has run.
                    FinaliseRoom(_room, finalPos);
                }              
            }
            else
            {
                if (LevelGeneration.Instance.DebugMessages)
                {
                    Debug.Log("Region choice is null.");
                }
            }

            _availableRegionNodes.Clear();
            _availableRegionFlags.Clear();           

            return finalPos;
        }

        /// <summary>
        /// Rejects an end room placed too close to the start room. The straight-line distance
        /// between the computed position and the object named StartRoom (0) must be at least a
        /// quarter of the ship's x dimension. With ShipDim.x = 80 the threshold is 20, so a
        /// distance of 18 cancels its path and deletes it. Rooms with any other
        /// name pass through untouched, and a missing start room only logs a warning.
        /// </summary>
        public static void calculateDistance(Room _room, Vector3 finalPos)
        {
            if (_room != null)
            {
                if (_room.name == "EndRoom (0)")
                {
                    GameObject startRoom = GameObject.Find("StartRoom (0)");

                    if (startRoom != null)
                    {
                        float distanceBetweenRooms = 0f;

                        // Euclidean distance written out component by component; it equals
                        // Vector3.Distance between the same two points.
                        distanceBetweenRooms = Mathf.Sqrt(Mathf.Pow(finalPos.x - (startRoom.transform.position.x), 2) + Mathf.Pow(finalPos.y - (startRoom.transform.position.y), 2) + Mathf.Pow(finalPos.z - (startRoom.transform.position.z), 2));

                        // Only a rejected end room is undone; its appendages are not saved yet, so
                        // only its path is cancelled. A distance at or above the threshold leaves
                        // the placement intact.
                        if (distanceBetweenRooms < LevelSettings.Settings.ShipDim.x / 4f)
                        {
                            Debug.LogWarning("distance between rooms denied, distance: " + distanceBetweenRooms);


                            LevelGeneration.Instance.CancelPath(_room, 1, true);


                            if (_room == null)
                            {
                                Debug.LogWarning("The room is null");
                            }
                        }
                        else
                        {
                            Debug.LogWarning("distance between rooms accepted, distance: " + distanceBetweenRooms);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Could not find start room");
                    }
                }
            }
            else
            {
                Debug.LogWarning("Current room is null");
            }
        }

        /// <summary>
        /// Moves the room to its computed world position, then calls Init with the room itself and
        /// a zero vector. Because Init runs after the move, it runs with the final transform
        /// position already set.
        /// </summary>
        private static void FinaliseRoom(Room _room, Vector3 _finalPos)
        {
            _room.transform.position = _finalPos;
            _room.Init(_room, Vector3.zero);
        }

        /// <summary>
        /// Searches three nested levels, each drawn at random without repeats: a region node from
        /// the pre-filtered list, an anchor cell inside the room (0 to GridSize.x - 1, 0, 0 to
        /// GridSize.z - 1), and a rotation quadrant 0 to 3. A failed choice is removed from its
        /// list and the loop counter is stepped back, so each level keeps drawing until its list is
        /// empty or a placement succeeds. The three ref flags set by NodeFound break out of all
        /// levels at once. For a 2x3 room, up to 6 anchors times 4 rotations are tried per region
        /// node.
        /// </summary>
        public static void FindFreeNode(Room _room, List<int> _regionNodesIndices, List<Vector3> _regionNodes, int _specificRot = -1, int _specificRoomX = -1, int _specificRoomZ = -1)
        {
            Room activeRoom = _room;

            // Holds indices into the parallel _regionNodes list, not into the region's own node
            // list; entries are removed as they fail.
            List<int> nodeIterationListIndices = new List<int>();
            List<Vector3> nodeListOccupationNodes = new List<Vector3>();
            List<int> nodeRotationIterationList = new List<int>();

            for (int i = 0; i < _regionNodesIndices.Count; i++)
            {
                nodeIterationListIndices.Add(i);
            }

            
            // Set only by NodeFound, together with the other two flags; if it is still false after
            // the loops, no placement was found.
            bool regionNodeFlag = false;
            
            bool roomNodeFlag = false;
            bool rotationFlag = false;
          
            // Assigned only when the room has no preset rotation, so for preset rooms it keeps its
            // initial 0.
            float yaw = 0f;

            int randomNodeIndex = 0;
            int randomRegionNode = 0;
            int rotationIterator = 0;
            int randomNodeID = 0;

            Vector3 finalNode = Vector3.zero;

            // Pass One / Num of Region Nodes
            for (int i = 0; i < nodeIterationListIndices.Count; i++)
            {
                // Pass Two / Remove nodes from region node list
                randomRegionNode = Random.Range(0, nodeIterationListIndices.Count);
                // randomRegionNode indexes the shrinking list, while randomNodeID is the fixed
                // index into _regionNodes held at that position.
                randomNodeID = nodeIterationListIndices[randomRegionNode];

                roomNodeFlag = false;
                // The anchor list is rebuilt for every region node because the previous attempt
                // removed entries from it.
                nodeListOccupationNodes = new List<Vector3>();             

                for (int x = 0; x < _room.GridSize.x; x++)
                {
                    for (int z = 0; z < _room.GridSize.z; z++)
                    {
                        // Anchors lie on the room's bottom layer only (y = 0), one per footprint
                        // cell.
                        nodeListOccupationNodes.Add(new Vector3(x, 0, z));
                    }
                }

                // RegionNode is set here because the stairs check below reads it.
                activeRoom.RegionNode = _regionNodes[randomNodeID];

                // A bottom stair piece is refused when the cell directly below its region node
                // belongs to the stairs region; that node is dropped like any failed one. The
                // y - 1 >= 0 guard keeps the lookup from going below floor 0.
                if (_room.StairsType == StairStructure.Bottom)
                {
                    int stairsID = RegionManager.Instance.StairsRegionID;
                    
                    if(activeRoom.RegionNode.y - 1 >= 0)
                    {
                        if (RegionManager.Instance.CheckNodeForRegion(new Vector3(activeRoom.RegionNode.x, activeRoom.RegionNode.y - 1, activeRoom.RegionNode.z), stairsID, -1))
                        {
                            nodeIterationListIndices.RemoveAt(randomRegionNode);
                            i--;
                            continue;
                        }
                    }
                }
                else if (_room.HasTag(RoomTags.Stairs.ToString()))
                {
                    // Other stair pieces use only the anchor supplied by the caller, so the random
                    // anchor draw has a single choice.
                    nodeListOccupationNodes = new List<Vector3>();
                    nodeListOccupationNodes.Add(new Vector3(_specificRoomX, 0, _specificRoomZ));
                }

                for (int j = 0; j < nodeListOccupationNodes.Count; j++)
                {
                    // Pass Three / Remove occupation nodes from occupation node list
                    
                    randomNodeIndex = Random.Range(0, nodeListOccupationNodes.Count);
                    finalNode = nodeListOccupationNodes[randomNodeIndex];

                    rotationFlag = false;
                    nodeRotationIterationList.Clear();


                    if(_room.PresetRotation == false)
                    {
                        // If there's no special rotation, rotation flag is the same as rotation...
                        // So this list is iterated through with pass four
                        for (int rot = 0; rot < 4; rot++)
                        {
                            nodeRotationIterationList.Add(rot);
                        }
                    }
                    else
                    {
                        // A preset rotation gives one rotation attempt per anchor.
                        nodeRotationIterationList.Add(0);
                    }

                    // Anchors always have y = 0 here, so RoomFloor is simply the region node's y.
                    activeRoom.RoomFloor = (int)_regionNodes[randomNodeID].y - (int)finalNode.y;
                    
                    for (int k = 0; k < nodeRotationIterationList.Count; k++)
                    {
                        // Pass Four / Determine Rotation
                        activeRoom.RegionNode = _regionNodes[randomNodeID];

                        // Drawn from the remaining rotations; a failed one is removed further
                        // down, so each is tried once.
                        rotationIterator = Random.Range(0, nodeRotationIterationList.Count);

                        if(_room.PresetRotation == false)
                        {
                            // Stairs given a specific rotation use it on every attempt instead of
                            // the random draw. The draw still decides which list entry is removed
                            // on failure.
                            if(_room.HasTag(RoomTags.Stairs.ToString()) && _specificRot != -1)
                            {
                                yaw = _specificRot * 90f;
                                activeRoom.rotationQuadrant = _specificRot;
                            }
                            else
                            {
                                // Quadrant q gives a yaw of q * 90 degrees about the up axis,
                                // which NodeFound applies; q is also what RoomWorldPosition
                                // switches on.
                                yaw = nodeRotationIterationList[rotationIterator] * 90f;
                                activeRoom.rotationQuadrant = nodeRotationIterationList[rotationIterator];
                            }                                
                        }
                        else
                        {
                            if(_room.HasTag(RoomTags.Stairs.ToString()) && _specificRot != -1)
                            {
                                activeRoom.rotationQuadrant = _specificRot;
                            }
                            else
                            {
                                // yaw is never assigned for a preset room, so this yields quadrant
                                // 0.
                                activeRoom.rotationQuadrant = (int)(yaw / 90f);
                            }                                 
                        }
                        
                        Vector3 curNode = new Vector3(finalNode.x, finalNode.y, finalNode.z);

                        // RoomCollision and the boundary finders read the anchor from the room, so
                        // it must be stored before the checks.
                        activeRoom.PrimaryRoomNode = curNode;

                        // (Collision Check) - Including boundary collision check
                        if(RoomCollision(activeRoom) == false)
                        {
                            // Do rooms connect to doors? If so occupy room and correct region nodes... Move to next stage...                       

                            if(activeRoom.roomDoorData.Count > 0)
                            {
                                // Door checks run only for rooms with doors; ResolvePaths then
                                // occupies the cells and tries a path from each door.
                                if (CheckDoorConnectionsLG.CheckDoorConnections(activeRoom))
                                {
                                    if(ResolvePaths(_room))
                                    {
                                        if (WindowConnections(activeRoom, ref roomNodeFlag, ref regionNodeFlag, ref rotationFlag, curNode, yaw))
                                        {
                                            break;
                                        }

                                        // If the later gates fail after paths were resolved, those
                                        // paths are cancelled before the next rotation is tried,
                                        // with the door count as the index argument.
                                        LevelGeneration.Instance.CancelPath(_room, _room.roomDoorData.Count, false);
                                    }
                                }
                            }
                            else
                            {
                                // Rooms without doors skip the door and path stages and go
                                // straight to the window, edge, floor and wall chain.
                                if (WindowConnections(activeRoom, ref roomNodeFlag, ref regionNodeFlag, ref rotationFlag, curNode, yaw))
                                {
                                    break;
                                }
                            }                         
                        }

                        // Removing the failed rotation and stepping k back makes the loop end
                        // exactly when every rotation has been tried. With a preset rotation the
                        // single entry stays, and the loop ends after one pass as k reaches Count.
                        if (rotationFlag == false && _room.PresetRotation == false)
                        {
                            nodeRotationIterationList.RemoveAt(rotationIterator);
                            k--;
                        }

                        if (rotationFlag)
                        {
                            break;
                        }
                    }

                    // Same removal pattern for anchors: a failed anchor is dropped and j is
                    // stepped back.
                    if (roomNodeFlag == false)
                    {              
                        nodeListOccupationNodes.RemoveAt(randomNodeIndex);
                        j--;
                    }

                    if (roomNodeFlag)
                    {
                        break;
                    }
                }

                // Same pattern for region nodes; the loop ends when none remain or one succeeds.
                if (regionNodeFlag == false)
                {        
                    nodeIterationListIndices.RemoveAt(randomRegionNode);
                    i--;
                }

                if (regionNodeFlag)
                {
                    break;
                }
            }

            // No match was found, so the loop finished by iterating over all rooms.
            if (regionNodeFlag == false)
            {
                // Found by scanning the tags directly; isStairs only decides whether the
                // LevelRooms entry is flagged below.
                bool isStairs = false;

                for(int i = 0; i < _room.roomTags.Count; i++)
                {
                    if (activeRoom.roomTags[i] == RoomTags.Stairs.ToString())
                        isStairs = true;
                }

                // Rooms of type Room are deleted through SendMessage, and RequireReceiver makes
                // Unity log an error if nothing on LevelGeneration handles DeleteRoom. Any other
                // room type is only flagged to stop spawning.
                if (activeRoom.RoomType == RoomStructure.Room)
                {
                    if (!isStairs)
                    {
                        // Stair rooms of type Room are deleted without this flag being set.
                        LevelGeneration.Instance.LevelRooms[activeRoom.roomIndex].ceaseSpawning = true;
                    }


                    if (LevelGeneration.Instance.DebugMessages)
                    {
                        Debug.Log("Could not find free node for " + activeRoom.name + " - ceasing spawning of room.");
                    }
                    LevelGeneration.Instance.SendMessage("DeleteRoom", activeRoom, SendMessageOptions.RequireReceiver);
                }
                else
                    activeRoom.ceaseSpawning = true;
            }

            nodeIterationListIndices.Clear();

        }

        /// <summary>
        /// First of four chained gates: windows, external edges, floor joints, wall joints. Each
        /// gate runs its own check only when the room has that kind of data, then calls the next.
        /// True comes back only after the last gate has called NodeFound; the ref flags are passed
        /// straight through to it.
        /// </summary>
        private static bool WindowConnections(Room _room, ref bool _roomNodeFlag, ref bool _regionNodeFlag, ref bool _rotationFlag, Vector3 _currentNode, float _yaw)
        {
            if (_room.roomWindowData.Count > 0)
            {
                if (WindowData.CheckWindowSides(_room))
                {
                    if (EdgeConnections(_room, ref _roomNodeFlag, ref _regionNodeFlag, ref _rotationFlag, _currentNode, _yaw))
                    {
                        return true;
                    }
                }
                    
            }
            else
            {
                if (EdgeConnections(_room, ref _roomNodeFlag, ref _regionNodeFlag, ref _rotationFlag, _currentNode, _yaw))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Second gate: external edge data is checked with ExternalEdgeData.CheckExternalEdges
        /// before handing on to the floor gate. Rooms without edge data pass straight through.
        /// </summary>
        private static bool EdgeConnections(Room _room, ref bool _roomNodeFlag, ref bool _regionNodeFlag, ref bool _rotationFlag, Vector3 _currentNode, float _yaw)
        {
            if (_room.roomExternalEdgeData.Count > 0)
            {
                if (ExternalEdgeData.CheckExternalEdges(_room))
                {
                    if (FloorConnections(_room, ref _roomNodeFlag, ref _regionNodeFlag, ref _rotationFlag, _currentNode, _yaw))
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (FloorConnections(_room, ref _roomNodeFlag, ref _regionNodeFlag, ref _rotationFlag, _currentNode, _yaw))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Third gate: floor joints are validated with a null second argument, and then the wall
        /// gate decides.
        /// </summary>
        private static bool FloorConnections(Room _room, ref bool _roomNodeFlag, ref bool _regionNodeFlag, ref bool _rotationFlag, Vector3 _currentNode, float _yaw)
        {
            if (_room.roomFloorJointData.Count > 0)
            {
                if (JoiningFloorData.CheckFloorJoints(_room, null))
                {
                    if (WallConnections(_room, ref _roomNodeFlag, ref _regionNodeFlag, ref _rotationFlag, _currentNode, _yaw))
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (WallConnections(_room, ref _roomNodeFlag, ref _regionNodeFlag, ref _rotationFlag, _currentNode, _yaw))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Last gate: once wall joints pass, a positive SeparationRadius also requires that no room
        /// with the same name is nearby; a radius of zero or less skips that search. Every success
        /// path calls NodeFound before returning true, so a true result means the room's cells have
        /// been marked occupied.
        /// </summary>
        private static bool WallConnections(Room _room, ref bool _roomNodeFlag, ref bool _regionNodeFlag, ref bool _rotationFlag, Vector3 _currentNode, float _yaw)
        {
            if (_room.wallJointData.Count > 0)
            {
                if (WallJointData.CheckWallJoints(_room))
                {
                    if (_room.SeparationRadius > 0)
                    {
                        if (!CheckForDuplicateRoom(_room))
                        {
                            NodeFound(_room, ref _roomNodeFlag, ref _regionNodeFlag, ref _rotationFlag, _currentNode, _yaw);
                            return true;
                        }
                    }
                    else
                    {
                        NodeFound(_room, ref _roomNodeFlag, ref _regionNodeFlag, ref _rotationFlag, _currentNode, _yaw);
                        return true;
                    }
                }
            }
            else
            {
                if (_room.SeparationRadius > 0)
                {
                    if (!CheckForDuplicateRoom(_room))
                    {
                        NodeFound(_room, ref _roomNodeFlag, ref _regionNodeFlag, ref _rotationFlag, _currentNode, _yaw);
                        return true;
                    }
                }
                else
                {
                    NodeFound(_room, ref _roomNodeFlag, ref _regionNodeFlag, ref _rotationFlag, _currentNode, _yaw);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Commits a placement: marks the room's cells, turns the room's GameObject by yaw around
        /// the up axis, and sets all three flags so FindFreeNode leaves its rotation, anchor and
        /// region loops. OccupyNodes reads the bounds stored by RoomCollision, so it relies on
        /// RoomCollision having run for this same anchor and rotation.
        /// </summary>
        private static void NodeFound(Room _room, ref bool _roomNodeFlag, ref bool _regionNodeFlag, ref bool _rotationFlag, Vector3 _currentNode, float _yaw)
        {
            OccupyNodes(_room);
            // RotateAround takes the anchor's grid coordinates as the pivot point in world space.
            _room.gameObject.transform.RotateAround(_currentNode, Vector3.up, _yaw);

            _roomNodeFlag = true;
            _regionNodeFlag = true;
            _rotationFlag = true;
        }

        /// <summary>
        /// Occupies the room's cells before any path check and marks the doors to be saved. Paths
        /// are attempted only once more than 10 rooms are in use, and only for Room-type rooms that
        /// have doors and are not stairs; in every other case it returns true. The first door whose
        /// corridor path fails cancels the path at that door's index and returns false, so later
        /// doors are not tried.
        /// </summary>
        private static bool ResolvePaths(Room _room)
        {
            OccupyNodes(_room);
            _room.SaveDoors = true;

            bool isStairs = false;

            if (_room.HasTag(RoomTags.Stairs.ToString()))
                isStairs = true;

            if (LevelGeneration.Instance.RoomsInUse.Count > 10)
            {
                if (_room.RoomType == RoomStructure.Room)
                {
                    if (_room.roomDoorData.Count > 0 && isStairs == false)
                    {
                        for (int i = 0; i < _room.roomDoorData.Count; i++)
                        {
                            if (ConnectRoomsLG.PathBetweenRoomCorridor(_room, _room.roomDoorData[i], false) == false)
                            {
                                LevelGeneration.Instance.CancelPath(_room, i, false);
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Looks for any other room whose name contains this room's name within a diamond of
        /// Manhattan radius SeparationRadius around the region node, on the same floor only; the
        /// room's own cells, already occupied when it has doors, are passed over. x walks from the
        /// radius down to 0 while the z span widens by one each step, and both +x and -x are
        /// checked. With radius 2 the offsets are (±2, 0), then (±1, -1..1), then (0, -2..2). Cells
        /// outside the ship are skipped.
        /// </summary>
        private static bool CheckForDuplicateRoom(Room _room)
        {
            int iterationLength = 0;
            // A substring from 0 with the full length is the whole name, so the match is a plain
            // test of whether the other name contains this one.
            string roomClassName = _room.name.Substring(0, _room.name.Length);
            for (int x = _room.SeparationRadius; x >= 0; x--)
            {
                for (int y = -iterationLength; y <= iterationLength; y++)
                {
                    if (CheckBoundariesLG.NodeWithinShipBounds(new Vector3(_room.RegionNode.x + x, _room.RegionNode.y, _room.RegionNode.z + y)))
                    {
                        if (LevelGeneration.Instance.nodeData[(int)(_room.RegionNode.x + x)][(int)_room.RegionNode.y][(int)(_room.RegionNode.z + y)].nodeRoom != null &&
                            LevelGeneration.Instance.nodeData[(int)(_room.RegionNode.x + x)][(int)_room.RegionNode.y][(int)(_room.RegionNode.z + y)].nodeRoom != _room)
                        {
                            if (LevelGeneration.Instance.nodeData[(int)(_room.RegionNode.x + x)][(int)_room.RegionNode.y][(int)(_room.RegionNode.z + y)].nodeRoom.name.Contains(roomClassName))
                            {
                                return true;
                            }
                        }
                    }

                    if (CheckBoundariesLG.NodeWithinShipBounds(new Vector3(_room.RegionNode.x - x, _room.RegionNode.y, _room.RegionNode.z + y)))
                    {
                        if (LevelGeneration.Instance.nodeData[(int)(_room.RegionNode.x - x)][(int)_room.RegionNode.y][(int)(_room.RegionNode.z + y)].nodeRoom != null &&
                            LevelGeneration.Instance.nodeData[(int)(_room.RegionNode.x - x)][(int)_room.RegionNode.y][(int)(_room.RegionNode.z + y)].nodeRoom != _room)
                        {
                            if (LevelGeneration.Instance.nodeData[(int)(_room.RegionNode.x - x)][(int)_room.RegionNode.y][(int)(_room.RegionNode.z + y)].nodeRoom.name.Contains(roomClassName))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Widening the z span as x shrinks is what keeps the scanned area a diamond rather
                // than a square.
                iterationLength++;
            }

            return false;
        }

        /// <summary>
        /// Returns true when the room cannot be placed at its current anchor and rotation. The
        /// bounds from CheckBoundariesLG are stored on the room as offsets from RegionNode and
        /// walked as half-open ranges [min, max). A cell collides if it lies outside the ship, does
        /// not carry the room's regionChoice, or is already occupied. The ship bounds test comes
        /// first because the regionData and nodeData lookups would index outside their arrays
        /// otherwise.
        /// </summary>
        private static bool RoomCollision(Room _room)
        {
            Vector3 curNode = _room.PrimaryRoomNode;
            Vector3 regionNode = _room.RegionNode;

            Vector3 min = CheckBoundariesLG.FindMinInitBounds(_room, curNode);
            Vector3 max = CheckBoundariesLG.FindMaxInitBounds(_room, curNode);

            // Stored even when the check fails, so the room always carries the bounds of its
            // latest attempt; OccupyNodes, UnoccupyNodes and DetermineConnectedNodes read them.
            _room.MinBoundaryNode = min;
            _room.MaxBoundaryNode = max;

            int xComponent = 0;
            int yComponent = 0;
            int zComponent = 0;

            bool regionFlag = false;

            for (int x = (int)_room.MinBoundaryNode.x; x < (int)_room.MaxBoundaryNode.x; x++)
            {
                for (int y = (int)_room.MinBoundaryNode.y; y < (int)_room.MaxBoundaryNode.y; y++)
                {
                    for (int z = (int)_room.MinBoundaryNode.z; z < (int)_room.MaxBoundaryNode.z; z++)
                    {
                        xComponent = (int)regionNode.x + x;
                        yComponent = (int)regionNode.y + y;
                        zComponent = (int)regionNode.z + z;                  

                        
                        if (!CheckBoundariesLG.NodeWithinShipBounds(new Vector3(xComponent, yComponent, zComponent)))
                        {
                            return true;
                        }                        
                                                

                        regionFlag = false;

                        // A cell may belong to several regions; any one match with regionChoice is
                        // enough.
                        for (int j = 0; j < RegionManager.Instance.regionData[xComponent].regionDataY[yComponent].regionDataZ[zComponent].regionID.Count; j++)
                        {                    
                            if (RegionManager.Instance.regionData[xComponent].regionDataY[yComponent].regionDataZ[zComponent].regionID[j] == _room.regionChoice)
                            {
                                regionFlag = true;
                                break;
                            }                                                                                    
                        }

                        if (regionFlag == false)
                        {
                            return true;
                        }                        
                          
                        // If the node is occupied, return true for a collision event
                        if (LevelGeneration.Instance.nodeData[xComponent][yComponent][zComponent].occupied)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Marks every cell in the stored bounds, offset by RegionNode, as occupied by this room
        /// with its RoomType. There is no ship bounds check here, so the bounds must already have
        /// passed RoomCollision for this region node. Running it twice on one placement, as
        /// ResolvePaths followed by NodeFound does, writes the same values again.
        /// </summary>
        public static void OccupyNodes(Room _room)
        {
            Vector3 curPosition = _room.RegionNode;

            NodeData node = null;

            int maxX = (int)_room.MaxBoundaryNode.x;
            int maxY = (int)_room.MaxBoundaryNode.y;
            int maxZ = (int)_room.MaxBoundaryNode.z;

            int minX = (int)_room.MinBoundaryNode.x;
            int minY = (int)_room.MinBoundaryNode.y;
            int minZ = (int)_room.MinBoundaryNode.z;

            for (int x = minX; x < maxX; x++)
            {
                for (int y = minY; y < maxY; y++)
                {
                    for (int z = minZ; z < maxZ; z++)
                    {
                        node = LevelGeneration.Instance.nodeData[(int)curPosition.x + x][(int)curPosition.y + y][(int)curPosition.z + z];
                        
                        node.occupied = true;
                        node.nodeType = _room.RoomType;
                        node.nodeRoom = _room;
                    }
                }
            }
        }

        /// <summary>
        /// Reverses OccupyNodes over the same stored bounds, setting each cell to unoccupied, type
        /// None and no room. Unlike OccupyNodes, it skips cells outside the ship. It also replaces
        /// RoomNodes with an empty list. Every in-ship cell within the bounds is cleared, whichever
        /// room its nodeRoom points to.
        /// </summary>
        public static void UnoccupyNodes(Room _room)
        {
            Vector3 curPosition = _room.RegionNode;

            _room.RoomNodes = new List<Vector3>();

            NodeData node = null;

            int maxX = 0;
            int maxY = 0;
            int maxZ = 0;

            int minX = 0;
            int minY = 0;
            int minZ = 0;

            maxX = (int)_room.MaxBoundaryNode.x;
            maxY = (int)_room.MaxBoundaryNode.y;
            maxZ = (int)_room.MaxBoundaryNode.z;

            minX = (int)_room.MinBoundaryNode.x;
            minY = (int)_room.MinBoundaryNode.y;
            minZ = (int)_room.MinBoundaryNode.z;

            for (int x = minX; x < maxX; x++)
            {
                for (int y = minY; y < maxY; y++)
                {
                    for (int z = minZ; z < maxZ; z++)
                    {                                          

                        // This guard lets the method run on stored bounds that reach past the
                        // ship's edge.
                        if (CheckBoundariesLG.NodeWithinShipBounds(new Vector3(curPosition.x + x, curPosition.y + y, curPosition.z + z)))
                        {
                            node = LevelGeneration.Instance.nodeData[(int)curPosition.x + x][(int)curPosition.y + y][(int)curPosition.z + z];

                            node.occupied = false;
                            node.nodeType = RoomStructure.None;
                            node.nodeRoom = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the six neighbours of every in-ship cell within the room's bounds and records
        /// which directions are open. Index 0 is +y, 1 is -y, 2 is -x, 3 is +x, 4 is +z and 5 is
        /// -z. The neighbour's matching index comes from NodeData.GetOppositeDirection.
        /// </summary>
        public static void DetermineConnectedNodes(Room _room)
        {
            Vector3 curPosition = Vector3.zero;
            Vector3 modPosition = Vector3.zero;

            NodeData activeNode = null;

            for (int x = (int)_room.MinBoundaryNode.x; x < (int)_room.MaxBoundaryNode.x; x++)
            {
                for (int y = (int)_room.MinBoundaryNode.y; y < (int)_room.MaxBoundaryNode.y; y++)
                {
                    for (int z = (int)_room.MinBoundaryNode.z; z < (int)_room.MaxBoundaryNode.z; z++)
                    {                        

                        if ((CheckBoundariesLG.NodeWithinShipBounds(new Vector3(_room.RegionNode.x + x, _room.RegionNode.y + y, _room.RegionNode.z + z))))
                        {
                            curPosition = new Vector3(_room.RegionNode.x + x, _room.RegionNode.y + y, _room.RegionNode.z + z);
                            activeNode = LevelGeneration.Instance.nodeData[(int)curPosition.x][(int)curPosition.y][(int)curPosition.z];

                            // Up
                            modPosition = new Vector3(curPosition.x, curPosition.y + 1, curPosition.z);
                            CheckAdjacentNodeForConnection(_room, modPosition, curPosition, activeNode, 0);

                            // Down
                            modPosition = new Vector3(curPosition.x, curPosition.y - 1, curPosition.z);
                            CheckAdjacentNodeForConnection(_room, modPosition, curPosition, activeNode, 1);

                            // West
                            modPosition = new Vector3(curPosition.x - 1, curPosition.y, curPosition.z);
                            CheckAdjacentNodeForConnection(_room, modPosition, curPosition, activeNode, 2);

                            // East
                            modPosition = new Vector3(curPosition.x + 1, curPosition.y, curPosition.z);
                            CheckAdjacentNodeForConnection(_room, modPosition, curPosition, activeNode, 3);

                            // Forward
                            modPosition = new Vector3(curPosition.x, curPosition.y, curPosition.z + 1);
                            CheckAdjacentNodeForConnection(_room, modPosition, curPosition, activeNode, 4);

                            // Back
                            modPosition = new Vector3(curPosition.x, curPosition.y, curPosition.z - 1);
                            CheckAdjacentNodeForConnection(_room, modPosition, curPosition, activeNode, 5);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether one side of a room cell opens toward its neighbour; neighbours outside
        /// the ship are ignored. Vertical sides open when NodeOutwithRoom returns false for the
        /// neighbour, and stair-to-stair links always open. For a horizontal side, a
        /// NoCullingAppendage on that wall returns at once and leaves the side untouched. Otherwise
        /// the side opens when NodeOutwithRoom returns false, or when a door, floor joint, window
        /// or line-of-sight appendage sits on the wall, each checked only if the room has that kind
        /// of data.
        /// </summary>
        private static void CheckAdjacentNodeForConnection(Room _room, Vector3 _moddedNode, Vector3 _originalNode, NodeData _activeNode, int _UDLRFBIndex)
        {
            if (CheckBoundariesLG.NodeWithinShipBounds(_moddedNode))
            {
                NodeData modNode = LevelGeneration.Instance.nodeData[(int)_moddedNode.x][(int)_moddedNode.y][(int)_moddedNode.z];

                // The opposite index is the neighbour's side that faces back toward this cell.
                int nodeOppositeDir = NodeData.GetOppositeDirection(_UDLRFBIndex);

                // UP OR DOWN
                if (_UDLRFBIndex < 2)
                {                    
                    if(CheckBoundariesLG.NodeOutwithRoom(_room, _moddedNode) == false)
                    {
                        SetNodeConnections(_activeNode, modNode, _UDLRFBIndex, nodeOppositeDir);
                    }
                    // If the room has stairs, then node connections are to be forced. Stairs do not need to be near windows, meaning they can
                    // only ever connect through an interior wall, but this is still with respect to the bounds - meaning the last node in the x
                    // and z axis otherwise would not connect without this check
                    if (_room.HasTag(RoomTags.Stairs.ToString()))
                    {
                        if(modNode.nodeRoom != null)
                        {
                            if(modNode.nodeRoom.HasTag(RoomTags.Stairs.ToString()))
                            {
                                SetNodeConnections(_activeNode, modNode, _UDLRFBIndex, nodeOppositeDir);
                            }
                        }         
                    }
                }
                // LEFT, RIGHT, FORWARD, BACK
                else
                {
                    if(_UDLRFBIndex == 2)
                    {
                        // Walls are keyed by the cell on their positive side. West and back use
                        // the original cell, while east and forward use the cell one step along +x
                        // or +z. So the wall between x = 3 and x = 4 is looked up at x = 4 from
                        // either side.
                        if (RoomAppendageData.CheckAppendageList<NoCullingAppendage>(_originalNode, Orientation.Vertical) == true)
                            return;
                    }

                    if (_UDLRFBIndex == 3)
                    {
                        if (RoomAppendageData.CheckAppendageList<NoCullingAppendage>(_originalNode + Vector3.right, Orientation.Vertical) == true)
                            return;
                    }

                    if (_UDLRFBIndex == 4)
                    {
                        if (RoomAppendageData.CheckAppendageList<NoCullingAppendage>(_originalNode + Vector3.forward, Orientation.Horizontal) == true)
                            return;
                    }
                    if (_UDLRFBIndex == 5)
                    {
                        if (RoomAppendageData.CheckAppendageList<NoCullingAppendage>(_originalNode, Orientation.Horizontal) == true)
                            return;
                    }

                    if (CheckBoundariesLG.NodeOutwithRoom(_room, _moddedNode) == false)
                    {
                        SetNodeConnections(_activeNode, modNode, _UDLRFBIndex, nodeOppositeDir);
                    }
                      
                    // Walls crossed along x are looked up in vertical appendage lists; walls
                    // crossed along z, in the branch below, use horizontal lists with the same
                    // positive-side key.
                    if (_UDLRFBIndex == 2 || _UDLRFBIndex == 3)
                    {
                        Vector3 curPos = Vector3.zero;

                        if(_UDLRFBIndex == 2)
                        {
                            curPos = _originalNode;
                        }                            
                        else
                        {
                            curPos = _moddedNode;
                        }

                        if (_room.roomDoorData.Count > 0)
                        {
                            if (RoomAppendageData.CheckAppendageList<DoorData>(curPos, Orientation.Vertical) == true)
                            {
                                SetNodeConnections(_activeNode, modNode, _UDLRFBIndex, nodeOppositeDir);
                            }
                        }
                        if (_room.roomFloorJointData.Count > 0)
                        {
                            if (RoomAppendageData.CheckAppendageList<JoiningFloorData>(curPos, Orientation.Vertical) == true)
                            {
                                // Unlike the other appendage cases, a floor joint on a wall
                                // crossed along x sets both sides directly, even when the active
                                // cell has a room.
                                _activeNode.connectedNodesUDLRFB[_UDLRFBIndex] = true;

                                modNode.connectedNodesUDLRFB[nodeOppositeDir] = true;
                            }
                        }


                        if (_room.roomWindowData.Count > 0)
                        {
                            if (RoomAppendageData.CheckAppendageList<WindowData>(curPos, Orientation.Vertical) == true)
                            {
                                SetNodeConnections(_activeNode, modNode, _UDLRFBIndex, nodeOppositeDir);
                            }
                        }

                        if(_room.LOSJointData.Count > 0)
                        {
                            if (RoomAppendageData.CheckAppendageList<LineOfSightData>(curPos, Orientation.Vertical) == true)
                            {
                                SetNodeConnections(_activeNode, modNode, _UDLRFBIndex, nodeOppositeDir);
                            }
                        }


                    }
                    else
                    {
                        Vector3 curPos = Vector3.zero;

                        if (_UDLRFBIndex == 5)
                        {
                            curPos = _originalNode;
                        }                            
                        else
                        {
                            curPos = _moddedNode;
                        }

                        if (_room.roomDoorData.Count > 0)
                        {
                            if (RoomAppendageData.CheckAppendageList<DoorData>(curPos, Orientation.Horizontal) == true)
                            {
                                SetNodeConnections(_activeNode, modNode, _UDLRFBIndex, nodeOppositeDir);
                            }
                        }

                        if (_room.roomFloorJointData.Count > 0)
                        {
                            if (RoomAppendageData.CheckAppendageList<JoiningFloorData>(curPos, Orientation.Horizontal) == true)
                            {
                                SetNodeConnections(_activeNode, modNode, _UDLRFBIndex, nodeOppositeDir);
                            }
                        }

                        if (_room.roomWindowData.Count > 0)
                        {
                            if (RoomAppendageData.CheckAppendageList<WindowData>(curPos, Orientation.Horizontal) == true)
                            {
                                SetNodeConnections(_activeNode, modNode, _UDLRFBIndex, nodeOppositeDir);
                            }
                        }

                        if (_room.LOSJointData.Count > 0)
                        {
                            if (RoomAppendageData.CheckAppendageList<LineOfSightData>(curPos, Orientation.Horizontal) == true)
                            {
                                SetNodeConnections(_activeNode, modNode, _UDLRFBIndex, nodeOppositeDir);
                            }
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Always opens the active cell's side; the neighbour's opposite side is opened only when
        /// the active cell has no room assigned.
        /// </summary>
        private static void SetNodeConnections(NodeData _activeNode, NodeData _modNode, int _firstIndex, int _oppositeIndex)
        {
            _activeNode.connectedNodesUDLRFB[_firstIndex] = true;

            if(_activeNode.nodeRoom == null)
            {       
                _modNode.connectedNodesUDLRFB[_oppositeIndex] = true;                
            }
        }

        /// <summary>
        /// Converts grid coordinates to world space: each axis is a cell index times CuboidDim plus
        /// ShipPos. The anchor is added or subtracted per quadrant, with x and z swapped for
        /// quadrants 1 and 3. With region node (10, 2, 5), anchor (1, 0, 2), CuboidDim (4, 3, 4)
        /// and ShipPos zero, quadrant 0 gives (36, 6, 12). An anchor from FindFreeNode has y = 0,
        /// so the height then depends on the region node's floor alone.
        /// </summary>
        public static Vector3 RoomWorldPosition(Room _room)
        {
            Vector3 finalPos = Vector3.zero;

            Vector3 curNode = _room.PrimaryRoomNode;
            Vector3 regionNode = _room.RegionNode;

            switch (_room.rotationQuadrant)
            {
                // No rotation
                case 0:
                    // All rooms were declared in the space first and foremost before rotation. Therefore, without a rotation taking place,
                    // The final position of the room is based on it's region node, which is its actual spawning node of the room.
                    // Without this, the room cannot be initialised in the correct space, it will only take place if the corresponding region
                    // node and primary node coincide.
                    finalPos = new Vector3((regionNode.x - curNode.x) * LevelSettings.Settings.CuboidDim.x + LevelSettings.Settings.ShipPos.x,
                        (regionNode.y - curNode.y) * LevelSettings.Settings.CuboidDim.y + LevelSettings.Settings.ShipPos.y,

                        (regionNode.z - curNode.z) * LevelSettings.Settings.CuboidDim.z + LevelSettings.Settings.ShipPos.z);
                    break;
                // Quadrant 1 swaps axes: world x steps back by the anchor's z and world z steps
                // forward by its x; the example gives (32, 6, 24).
                case 1:
                    finalPos = new Vector3((regionNode.x - curNode.z) * LevelSettings.Settings.CuboidDim.x + LevelSettings.Settings.ShipPos.x,
                        (regionNode.y - curNode.y) * LevelSettings.Settings.CuboidDim.y + LevelSettings.Settings.ShipPos.y,

                        (regionNode.z + curNode.x) * LevelSettings.Settings.CuboidDim.z + LevelSettings.Settings.ShipPos.z);
                    break;
                // Quadrant 2 adds the anchor on both axes instead of subtracting it; the example
                // gives (44, 6, 28).
                case 2:
                    finalPos = new Vector3((regionNode.x + curNode.x) * LevelSettings.Settings.CuboidDim.x + LevelSettings.Settings.ShipPos.x,
                        (regionNode.y - curNode.y) * LevelSettings.Settings.CuboidDim.y + LevelSettings.Settings.ShipPos.y,

                        (regionNode.z + curNode.z) * LevelSettings.Settings.CuboidDim.z + LevelSettings.Settings.ShipPos.z);
                    break;
                // Quadrant 3 moves x forward by the anchor's z and z back by its x; the example
                // gives (48, 6, 16).
                case 3:
                    finalPos = new Vector3((regionNode.x + curNode.z) * LevelSettings.Settings.CuboidDim.x + LevelSettings.Settings.ShipPos.x,
                        (regionNode.y - curNode.y) * LevelSettings.Settings.CuboidDim.y + LevelSettings.Settings.ShipPos.y,

                        (regionNode.z - curNode.x) * LevelSettings.Settings.CuboidDim.z + LevelSettings.Settings.ShipPos.z);
                    break;
                // Any quadrant outside 0 to 3 deletes the room and returns Vector3.zero.
                default:
                    LevelGeneration.Instance.SendMessage("DeleteRoom", _room, SendMessageOptions.RequireReceiver);

                    if (LevelGeneration.Instance.DebugMessages)
                    {
                        Debug.Log("Could not position " + _room.name + " correctly - removing room.");
                    }
                    break;
            }

            return finalPos;
        }
    }
}
