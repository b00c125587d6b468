/*
 * Chooses, instantiates, turns and places one single-cell walkway prefab on the level grid held by
 * LevelGeneration. Generate1x1Segment first classifies the eight cells around the target cell
 * through CheckSegmentConnections and adds sides that doors imply. It then picks a prefab type
 * from how many sides join and how they are laid out; the private helpers read the same static
 * fields that call fills in, so they only give meaningful answers while it runs.
 * DetermineSegmentRotation turns the instance and moves its pivot so it still covers the target
 * cell, and the covered cells are then marked in nodeData. If the piece has doors and no corridor
 * path can be found for them, it is destroyed and replaced by a walled piece that takes over its
 * transform and cells; with no walled piece of its shape, the cell is left empty.
 */
using Solnelix.LevelGenerationTool.LevelSettings;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.RoomBuilding;
using System.Collections.Generic;
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Generation
{
    /// <summary>
    /// Every member is static and is used without an instance; Instantiate and DestroyImmediate are
    /// reached through the static methods inherited from UnityEngine.Object.
    /// </summary>
    public sealed class Spawn1x1SegmentLG : MonoBehaviour
    {
        /// <summary>
        /// Classification of the eight surrounding cells, filled by CheckSegmentConnections: 0
        /// right (x+1), 1 left (x-1), 2 top (z+1), 3 bottom (z-1), then the diagonals 4 (x+1,z-1),
        /// 5 (x-1,z-1), 6 (x-1,z+1), 7 (x+1,z+1). An entry equal to roomType means that cell joins
        /// this walkway, and Inaccessible marks cells outside the ship or reported for region 0.
        /// </summary>
        static RoomStructure[] nodeChecks;

        /// <summary>
        /// Number of the orthogonal entries 0 to 3 that join, including sides forced open by doors;
        /// the values 1 to 4 select a prefab family in the switch below.
        /// </summary>
        static int connections;
        /// <summary>
        /// Receives the count from the four diagonal checks, so diagonal cells never add to
        /// connections.
        /// </summary>
        static int diagonalConnects;

        /// <summary>
        /// Region IDs in which a cell counts as joined when it is empty, or holds a room of the
        /// same type or a WalkwayConnector room.
        /// </summary>
        static List<int> connectionRegionIDs;
        /// <summary>
        /// Region IDs tested against the orthogonal neighbours; whether a neighbour lies inside
        /// them steers the choice between plain, door and wall variants and the rotation of
        /// straights.
        /// </summary>
        static List<int> rotationRegionIDs;

        /// <summary>
        /// Grid coordinates of the cell being filled, not a world position; each component is cast
        /// to int to index nodeData.
        /// </summary>
        static Vector3 regionNode;

        /// <summary>
        /// True when DoorData.ShouldSkipDoors says this cell takes no doors. It is also set to true
        /// before a failed path check, so that the shared selectors then return wall or platform
        /// pieces instead of door pieces.
        /// </summary>
        static bool skipDoors;

        static RoomStructure roomType;

        /// <summary>
        /// The caller's list; every new piece is appended to it, and the replacement branch removes
        /// the entry second from the end.
        /// </summary>
        static List<Room> roomsInUse;
        /// <summary>
        /// Searched in order by RoomOfConnectionType, so the first prefab of a given connection
        /// type wins.
        /// </summary>
        static List<GameObject> roomPrefabs;
        /// <summary>
        /// Room of the piece just placed; DetermineSegmentRotation reads its RoomConnectionsType
        /// for three-way pieces.
        /// </summary>
        static Room currentRoom;

        static GameObject roomObject;

        /// <summary>
        /// Orthogonal neighbours on the same y layer; top and bottom lie along z, left and right
        /// along x.
        /// </summary>
        static Vector3 topNode;
        static Vector3 bottomNode;
        static Vector3 leftNode;
        static Vector3 rightNode;

        /// <summary>
        /// Fills the static state from the arguments. If the target cell may take a walkway, it
        /// classifies the neighbours, picks and instantiates a prefab, positions and turns it,
        /// marks its cells in nodeData and resolves its doors. _loopIndex is used only in the new
        /// object's name. Nothing is placed when the cell already holds a room of the same type, or
        /// a room that is not an open WalkwayConnector.
        /// </summary>
        public static void Generate1x1Segment(List<Room> _roomsInUse, List<GameObject> _roomPrefabs,
            RoomStructure _mainRoomType, Vector3 _regionNode, GameObject _parent,
            List<int> _connectionRegionIDs, List<int> _rotationRegionIDs, int _loopIndex)
        {
            roomPrefabs = _roomPrefabs;
            roomsInUse = _roomsInUse;

            // nodeChecks is allocated again and both counters are zeroed, so the classification of
            // an earlier segment cannot carry over into this one through the static fields.
            nodeChecks = new RoomStructure[8];
            connections = 0;
            regionNode = _regionNode;
            skipDoors = false;
            roomType = _mainRoomType;
            diagonalConnects = 0;

            connectionRegionIDs = _connectionRegionIDs;
            rotationRegionIDs = _rotationRegionIDs;

            // Example: for regionNode (4,0,7), top is (4,0,8), bottom (4,0,6), left (3,0,7) and
            // right (5,0,7).
            topNode = new Vector3(regionNode.x, regionNode.y, regionNode.z + 1);
            bottomNode = new Vector3(regionNode.x, regionNode.y, regionNode.z - 1);
            leftNode = new Vector3(regionNode.x - 1, regionNode.y, regionNode.z);
            rightNode = new Vector3(regionNode.x + 1, regionNode.y, regionNode.z);

            // Goes on when the cell has no room, or holds an open WalkwayConnector room of another
            // type that this walkway may overlay. The null test comes first, so the nodeRoom
            // accesses after it are skipped by short-circuiting when the cell is empty.
            if (LevelGeneration.Instance.nodeData[(int)(regionNode.x)][(int)(regionNode.y)][(int)(regionNode.z)].nodeRoom == null ||
                (LevelGeneration.Instance.nodeData[(int)(regionNode.x)][(int)(regionNode.y)][(int)(regionNode.z)].nodeType != _mainRoomType &&
                LevelGeneration.Instance.nodeData[(int)(regionNode.x)][(int)(regionNode.y)][(int)(regionNode.z)].nodeRoom.HasTag("WalkwayConnector") &&
                LevelGeneration.Instance.nodeData[(int)(regionNode.x)][(int)(regionNode.y)][(int)(regionNode.z)].nodeRoom.OpenRoom))
            {
                #region Region connection checks

                for (int i = 0; i < 8; i++)
                {
                    nodeChecks[i] = RoomStructure.None;
                }

                // The orthogonal checks share the connections counter. Example: walkway to the
                // right and top only gives connections 2, with entries 0 and 2 equal to roomType.
                nodeChecks[0] = CheckSegmentConnections(roomType, connectionRegionIDs, ref connections, rightNode);
                nodeChecks[1] = CheckSegmentConnections(roomType, connectionRegionIDs, ref connections, leftNode);
                nodeChecks[2] = CheckSegmentConnections(roomType, connectionRegionIDs, ref connections, topNode);
                nodeChecks[3] = CheckSegmentConnections(roomType, connectionRegionIDs, ref connections, bottomNode);

                #region Diagonals

                // The diagonals use a separate counter, so they refine the shape without changing
                // connections. The consecutive pairs 4-5, 5-6, 6-7 and 7-4 flank the bottom, left,
                // top and right sides, which the corner, T and four-way tests below rely on.
                nodeChecks[4] = CheckSegmentConnections(roomType, connectionRegionIDs, ref diagonalConnects, new Vector3(regionNode.x + 1, regionNode.y, regionNode.z - 1));
                nodeChecks[5] = CheckSegmentConnections(roomType, connectionRegionIDs, ref diagonalConnects, new Vector3(regionNode.x - 1, regionNode.y, regionNode.z - 1));
                nodeChecks[6] = CheckSegmentConnections(roomType, connectionRegionIDs, ref diagonalConnects, new Vector3(regionNode.x - 1, regionNode.y, regionNode.z + 1));
                nodeChecks[7] = CheckSegmentConnections(roomType, connectionRegionIDs, ref diagonalConnects, new Vector3(regionNode.x + 1, regionNode.y, regionNode.z + 1));

                #endregion

                // Computed before the prefab choice because several branches swap door pieces for
                // wall pieces when it is true.
                skipDoors = DoorData.ShouldSkipDoors(roomsInUse, 4, regionNode);

                // Doors force sides open even when the neighbour did not match. The lookups treat
                // a cell's own Horizontal entry as its bottom edge and its own Vertical entry as
                // its left edge, so the top and right edges are read from the Horizontal entry of
                // topNode and the Vertical entry of rightNode. The inner != test stops a side that
                // is already counted from being counted twice.
                if (RoomAppendageData.FindAppendageAtNode<DoorData>(regionNode, Orientation.Horizontal) != null)
                {
                    if (nodeChecks[3] != roomType)
                    {
                        nodeChecks[3] = roomType;
                        connections++;
                    }
                }

                if (RoomAppendageData.FindAppendageAtNode<DoorData>(regionNode, Orientation.Vertical) != null)
                {
                    if (nodeChecks[1] != roomType)
                    {
                        nodeChecks[1] = roomType;
                        connections++;
                    }
                }

                if (RoomAppendageData.FindAppendageAtNode<DoorData>(topNode, Orientation.Horizontal) != null)
                {
                    if (nodeChecks[2] != roomType)
                    {
                        nodeChecks[2] = roomType;
                        connections++;
                    }
                }

                if (RoomAppendageData.FindAppendageAtNode<DoorData>(rightNode, Orientation.Vertical) != null)
                {
                    if (nodeChecks[0] != roomType)
                    {
                        nodeChecks[0] = roomType;
                        connections++;
                    }
                }
                #endregion

                #region Room List assignment

                // The number of joined sides picks the prefab family. Within a family, walkway
                // diagonals choose the platform variants that fill the corner between two joined
                // sides, and neighbours outside rotationRegionIDs choose door or wall variants.
                switch (connections)
                {
                    case 1:

                        roomObject = RoomOfConnectionType(ConnectorType.End);

                        break;

                    case 2:

                        // Opposite sides joined, left with right or top with bottom, make a
                        // straight.
                        if ((nodeChecks[0] == roomType && nodeChecks[1] == roomType) || (nodeChecks[2] == roomType && nodeChecks[3] == roomType))
                        {
                            // At least one orthogonal neighbour lies outside rotationRegionIDs. A
                            // plain straight is still used when a whole axis, left and right or
                            // top and bottom, lies outside. Example: top outside with the other
                            // three inside matches neither axis, so StraightDoor, or StraightWall
                            // when doors are skipped.
                            if (CheckAdjacentNodesForRotationsIDs())
                            {
                                if ((!RegionManager.Instance.CheckNodeForRegion(rightNode, rotationRegionIDs) &&
                                    !RegionManager.Instance.CheckNodeForRegion(leftNode, rotationRegionIDs)) ||
                                    (!RegionManager.Instance.CheckNodeForRegion(topNode, rotationRegionIDs) &&
                                    !RegionManager.Instance.CheckNodeForRegion(bottomNode, rotationRegionIDs)))
                                {
                                    roomObject = RoomOfConnectionType(ConnectorType.Straight);
                                }
                                else
                                {
                                    if (!skipDoors)
                                    {
                                        roomObject = RoomOfConnectionType(ConnectorType.StraightDoor);
                                    }
                                    else
                                    {
                                        roomObject = RoomOfConnectionType(ConnectorType.StraightWall);
                                    }
                                }
                            }
                            else
                            {
                                // All four orthogonal neighbours are inside rotationRegionIDs, so
                                // a plain straight fits.
                                roomObject = RoomOfConnectionType(ConnectorType.Straight);
                            }
                        }
                        else if (!skipDoors)
                        {
                            if ((nodeChecks[0] == roomType && nodeChecks[3] == roomType && nodeChecks[4] == roomType && !RegionManager.Instance.CheckNodeForRegion(leftNode, rotationRegionIDs)) ||
                                (nodeChecks[1] == roomType && nodeChecks[3] == roomType && nodeChecks[5] == roomType && !RegionManager.Instance.CheckNodeForRegion(topNode, rotationRegionIDs)) ||
                                (nodeChecks[1] == roomType && nodeChecks[2] == roomType && nodeChecks[6] == roomType && !RegionManager.Instance.CheckNodeForRegion(rightNode, rotationRegionIDs)) ||
                                (nodeChecks[2] == roomType && nodeChecks[0] == roomType && nodeChecks[7] == roomType && !RegionManager.Instance.CheckNodeForRegion(bottomNode, rotationRegionIDs)))
                            {
                                roomObject = ChooseSegmentBasedOnCorner(ConnectorType.CornerDoorPlatformL, ConnectorType.CornerDoorL);
                            }
                            else if ((nodeChecks[0] == roomType && nodeChecks[3] == roomType && nodeChecks[4] == roomType && !RegionManager.Instance.CheckNodeForRegion(topNode, rotationRegionIDs)) ||
                                (nodeChecks[1] == roomType && nodeChecks[3] == roomType && nodeChecks[5] == roomType && !RegionManager.Instance.CheckNodeForRegion(rightNode, rotationRegionIDs)) ||
                                (nodeChecks[1] == roomType && nodeChecks[2] == roomType && nodeChecks[6] == roomType && !RegionManager.Instance.CheckNodeForRegion(bottomNode, rotationRegionIDs)) ||
                                (nodeChecks[2] == roomType && nodeChecks[0] == roomType && nodeChecks[7] == roomType && !RegionManager.Instance.CheckNodeForRegion(leftNode, rotationRegionIDs)))
                            {
                                roomObject = ChooseSegmentBasedOnCorner(ConnectorType.CornerDoorPlatformR, ConnectorType.CornerDoorR);
                            }
                            else
                            {
                                // No door-side test matched: a plain corner, in its platform form
                                // when a corner's diagonal is walkway.
                                roomObject = ChooseSegmentBasedOnCorner(ConnectorType.CornerPlatform, ConnectorType.Corner);
                            }
                        }
                        else
                        {
                            // Doors are skipped here. When all four orthogonal neighbours are
                            // inside rotationRegionIDs, a plain corner fits.
                            if (RegionManager.Instance.CheckNodeForRegion(leftNode, rotationRegionIDs) && RegionManager.Instance.CheckNodeForRegion(topNode, rotationRegionIDs) &&
                                RegionManager.Instance.CheckNodeForRegion(rightNode, rotationRegionIDs) && RegionManager.Instance.CheckNodeForRegion(bottomNode, rotationRegionIDs))
                            {
                                roomObject = ChooseSegmentBasedOnCorner(ConnectorType.CornerPlatform, ConnectorType.Corner);
                            }
                            else
                            {
                                // Two neighbours that share a corner both lie outside
                                // rotationRegionIDs: FourWay when a filled corner exists,
                                // otherwise LTurn.
                                if (CheckAdjacentNodesForTwoRoomRegions())
                                {
                                    roomObject = ChooseSegmentBasedOnCorner(ConnectorType.FourWay, ConnectorType.LTurn);
                                }
                                else
                                {
                                    // Chooses which hand the wall pieces go on: R when a neighbour
                                    // outside the regions is paired with the side named beside it,
                                    // for example the right neighbour outside while bottom is
                                    // joined; L otherwise.
                                    if ((!RegionManager.Instance.CheckNodeForRegion(rightNode, rotationRegionIDs) && nodeChecks[3] == roomType) ||
                                        (!RegionManager.Instance.CheckNodeForRegion(leftNode, rotationRegionIDs) && nodeChecks[2] == roomType) ||
                                        (!RegionManager.Instance.CheckNodeForRegion(topNode, rotationRegionIDs) && nodeChecks[0] == roomType) ||
                                        (!RegionManager.Instance.CheckNodeForRegion(bottomNode, rotationRegionIDs) && nodeChecks[1] == roomType))
                                    {
                                        roomObject = ChooseSegmentBasedOnCorner(ConnectorType.CornerWallPlatR, ConnectorType.CornerWallR);
                                    }
                                    else
                                    {
                                        roomObject = ChooseSegmentBasedOnCorner(ConnectorType.CornerWallPlatL, ConnectorType.CornerWallL);
                                    }
                                }
                            }
                        }

                        break;

                    case 3:
                        
                        // Any orthogonal neighbour outside rotationRegionIDs sends the choice
                        // through ChooseDoorBasedTJWalkway, which weighs skipDoors as well as the
                        // diagonals.
                        if (CheckAdjacentNodesForRotationsIDs())
                        {
                            roomObject = ChooseDoorBasedTJWalkway(ConnectorType.TJunctionDoor);
                        }
                        else if ((nodeChecks[4] == roomType && nodeChecks[7] == roomType && nodeChecks[1] != RoomStructure.Inaccessible && nodeChecks[5] != RoomStructure.Inaccessible && nodeChecks[6] != RoomStructure.Inaccessible) ||
                            (nodeChecks[4] == roomType && nodeChecks[5] == roomType && nodeChecks[2] != RoomStructure.Inaccessible && nodeChecks[7] != RoomStructure.Inaccessible && nodeChecks[6] != RoomStructure.Inaccessible) ||
                            (nodeChecks[5] == roomType && nodeChecks[6] == roomType && nodeChecks[0] != RoomStructure.Inaccessible && nodeChecks[7] != RoomStructure.Inaccessible && nodeChecks[4] != RoomStructure.Inaccessible) ||
                            (nodeChecks[6] == roomType && nodeChecks[7] == roomType && nodeChecks[3] != RoomStructure.Inaccessible && nodeChecks[5] != RoomStructure.Inaccessible && nodeChecks[4] != RoomStructure.Inaccessible))
                        {
                            roomObject = RoomOfConnectionType(ConnectorType.TJunctionPlatform);
                        }
                        else if ((nodeChecks[4] == roomType && nodeChecks[1] == roomType && nodeChecks[3] == roomType && nodeChecks[0] == roomType) ||
                            (nodeChecks[5] == roomType && nodeChecks[2] == roomType && nodeChecks[1] == roomType && nodeChecks[3] == roomType) ||
                            (nodeChecks[6] == roomType && nodeChecks[0] == roomType && nodeChecks[2] == roomType && nodeChecks[1] == roomType) ||
                            (nodeChecks[7] == roomType && nodeChecks[3] == roomType && nodeChecks[0] == roomType && nodeChecks[2] == roomType))
                        {
                            roomObject = RoomOfConnectionType(ConnectorType.TJunctionOneExitL);
                        }
                        else if ((nodeChecks[4] == roomType && nodeChecks[2] == roomType && nodeChecks[0] == roomType && nodeChecks[3] == roomType) || 
                            (nodeChecks[5] == roomType && nodeChecks[0] == roomType && nodeChecks[3] == roomType && nodeChecks[1] == roomType) ||
                            (nodeChecks[6] == roomType && nodeChecks[3] == roomType && nodeChecks[1] == roomType && nodeChecks[2] == roomType) ||
                            (nodeChecks[7] == roomType && nodeChecks[1] == roomType && nodeChecks[2] == roomType && nodeChecks[0] == roomType))
                        {
                            roomObject = RoomOfConnectionType(ConnectorType.TJunctionOneExitR);
                        }
                        else
                        {
                            // No diagonal pattern matched, so a plain T junction.
                            roomObject = RoomOfConnectionType(ConnectorType.TJunction);
                        }

                        break;

                    // All four sides join, and the chain looks at which diagonals are not walkway.
                    // No walkway diagonal gives the crossroad; at most one gives TwoExit; two
                    // adjacent missing gives OneExit; two opposite missing gives OppositeRails;
                    // one missing gives LTurn; none missing gives FourWay. Example: only 5 and 6
                    // missing, which share the left side, reaches FourWayOneExit.
                    case 4:

                        if (nodeChecks[4] != roomType && nodeChecks[5] != roomType && nodeChecks[6] != roomType && nodeChecks[7] != roomType)
                        {
                            roomObject = RoomOfConnectionType(ConnectorType.FourWayCrossroad);
                        }
                        else if ((nodeChecks[4] != roomType && nodeChecks[5] != roomType && nodeChecks[6] != roomType) ||
                            (nodeChecks[5] != roomType && nodeChecks[6] != roomType && nodeChecks[7] != roomType) ||
                            (nodeChecks[6] != roomType && nodeChecks[7] != roomType && nodeChecks[4] != roomType) ||
                            (nodeChecks[7] != roomType && nodeChecks[4] != roomType && nodeChecks[5] != roomType))
                        {
                            roomObject = RoomOfConnectionType(ConnectorType.FourWayTwoExit);
                        }
                        else if ((nodeChecks[4] != roomType && nodeChecks[5] != roomType) ||
                            (nodeChecks[5] != roomType && nodeChecks[6] != roomType) ||
                            (nodeChecks[6] != roomType && nodeChecks[7] != roomType) ||
                            (nodeChecks[7] != roomType && nodeChecks[4] != roomType))
                        {
                            roomObject = RoomOfConnectionType(ConnectorType.FourWayOneExit);
                        }
                        else if ((nodeChecks[4] != roomType && nodeChecks[6] != roomType) ||
                            (nodeChecks[5] != roomType && nodeChecks[7] != roomType))
                        {
                            roomObject = RoomOfConnectionType(ConnectorType.FourWayOppositeRails);
                        }
                        else if (nodeChecks[4] != roomType || nodeChecks[5] != roomType || nodeChecks[6] != roomType || nodeChecks[7] != roomType)
                        {
                            roomObject = RoomOfConnectionType(ConnectorType.LTurn);
                        }
                        else
                        {
                            roomObject = RoomOfConnectionType(ConnectorType.FourWay);
                        }

                        break;
                }

                // Everything below configures the chosen instance; it is skipped when
                // RoomOfConnectionType found no prefab of the wanted type.
                if (roomObject != null)
                {
                    // Appended first, so the piece is the last list entry; the replacement branch
                    // relies on that position.
                    roomsInUse.Add(roomObject.GetComponent<Room>());

                    currentRoom = roomsInUse[roomsInUse.Count - 1];

                    // Drops the last seven characters, the length of the "(Clone)" suffix that
                    // Unity's Instantiate adds, and appends the loop index. Example:
                    // "Piece(Clone)" with index 12 becomes "Piece (12)".
                    currentRoom.name = currentRoom.name.Substring(0, currentRoom.name.Length - 7) + " (" + _loopIndex + ")";

                    // A first position: cell index times CuboidDim, plus ShipPos. Example: node
                    // (2,0,3) with CuboidDim (4,3,4) and ShipPos at zero gives (8,0,12).
                    // DetermineSegmentRotation sets the final position after turning the piece.
                    currentRoom.transform.position = new Vector3((regionNode.x) * LevelSettings.Settings.CuboidDim.x, (regionNode.y) * LevelSettings.Settings.CuboidDim.y, (regionNode.z) * LevelSettings.Settings.CuboidDim.z) + LevelSettings.Settings.ShipPos;

                    currentRoom.transform.parent = _parent.transform;

                    currentRoom.RandomRegion();
                    currentRoom.PrimaryRoomNode = Vector3.zero;
                    currentRoom.RegionNode = regionNode;
                    // Equals the cell's y layer, because PrimaryRoomNode was set to zero just
                    // above.
                    currentRoom.RoomFloor = (int)currentRoom.RegionNode.y - (int)currentRoom.PrimaryRoomNode.y;
                    currentRoom.SaveDoors = false;

                    // Must run before the bounds below, which are shifted by the rotationQuadrant
                    // this call writes.
                    DetermineSegmentRotation(roomType, connections, currentRoom.gameObject, nodeChecks, regionNode, rotationRegionIDs);

                    // Recorded even when the cell already holds an open connector, so cells
                    // classified later see this walkway type here.
                    LevelGeneration.Instance.nodeData[(int)(regionNode.x)][(int)(regionNode.y)][(int)(regionNode.z)].nodeType = roomType;

                    // Cells are claimed only when this cell was free. Over an existing connector
                    // room only nodeType changes, and nodeRoom keeps the older room.
                    if (!LevelGeneration.Instance.nodeData[(int)(regionNode.x)][(int)(regionNode.y)][(int)(regionNode.z)].occupied ||
                        LevelGeneration.Instance.nodeData[(int)(regionNode.x)][(int)(regionNode.y)][(int)(regionNode.z)].nodeRoom == null)
                    {
                        // Larger footprints get their bounds from CheckBoundariesLG and are
                        // shifted by the same per-quadrant offsets that DetermineSegmentRotation
                        // applies to the pivot, so the bounds stay relative to the target cell.
                        if (currentRoom.GridSize != Vector3.one)
                        {
                            currentRoom.MinBoundaryNode = CheckBoundariesLG.FindMinInitBounds(currentRoom, Vector3.zero);
                            currentRoom.MaxBoundaryNode = CheckBoundariesLG.FindMaxInitBounds(currentRoom, Vector3.zero);

                            if (currentRoom.rotationQuadrant == 1)
                                currentRoom.MaxBoundaryNode += Vector3.forward;

                            if (currentRoom.rotationQuadrant == 2)
                                currentRoom.MaxBoundaryNode += Vector3.forward + Vector3.right;

                            if (currentRoom.rotationQuadrant == 3)
                                currentRoom.MaxBoundaryNode += Vector3.right;

                            // The minimum gets the same shift as the maximum, so the footprint
                            // size does not change.
                            if (currentRoom.rotationQuadrant == 1)
                                currentRoom.MinBoundaryNode += Vector3.forward;

                            if (currentRoom.rotationQuadrant == 2)
                                currentRoom.MinBoundaryNode += Vector3.forward + Vector3.right;

                            if (currentRoom.rotationQuadrant == 3)
                                currentRoom.MinBoundaryNode += Vector3.right;
                        }
                        else
                        {
                            // A 1x1 piece covers only offset (0,0,0); with bounds 0 to 1, each
                            // loop below runs exactly once.
                            currentRoom.MinBoundaryNode = Vector3.zero;
                            currentRoom.MaxBoundaryNode = Vector3.one;
                        }

                        var maxNode_X = (int)currentRoom.MaxBoundaryNode.x;
                        var maxNode_Y = (int)currentRoom.MaxBoundaryNode.y;
                        var maxNode_Z = (int)currentRoom.MaxBoundaryNode.z;
                        var minNode_X = (int)currentRoom.MinBoundaryNode.x;
                        var minNode_Y = (int)currentRoom.MinBoundaryNode.y;
                        var minNode_Z = (int)currentRoom.MinBoundaryNode.z;

                        NodeData node = null;

                        // Upper bounds are exclusive, and each offset is added to regionNode, so
                        // the whole footprint has to lie within nodeData.
                        for (int x = minNode_X; x < maxNode_X; x++)
                        {
                            for (int y = minNode_Y; y < maxNode_Y; y++)
                            {
                                for (int z = minNode_Z; z < maxNode_Z; z++)
                                {
                                    node = LevelGeneration.Instance.nodeData[(int)(regionNode.x) + x][(int)(regionNode.y) + y][(int)(regionNode.z) + z];

                                    node.occupied = true;
                                    node.nodeRoom = currentRoom;
                                    node.nodeType = roomType;
                                }
                            }
                        }                        
                    }

                    // Doors are resolved only when this piece owns its cell. A piece laid over an
                    // existing connector just passes on its appendage data in the else branch.
                    if (currentRoom.roomDoorData.Count > 0 &&
                        LevelGeneration.Instance.nodeData[(int)regionNode.x][(int)regionNode.y][(int)regionNode.z].nodeRoom == currentRoom)
                    {
                        if (!skipDoors)
                        {
                            for (int i = 0; i < currentRoom.roomDoorData.Count; i++)
                            {
                                // Door positions are converted to region space before the path
                                // check reads them.
                                currentRoom.roomDoorData[i].regionNode =
                                    RoomAppendageData.ConvertAppendageToRegionSpace(currentRoom, currentRoom.roomDoorData[i]);
                            }

                            // Set before the path check so that, if the check fails,
                            // ChooseDoorBasedTJWalkway below returns platform or wall pieces
                            // rather than door pieces.
                            skipDoors = true;

                            // On success the doors are kept: the bounds go back to the single
                            // cell, and SaveDoors is set before the appendage data is handled.
                            if (ConnectRoomsLG.PathBetweenRoomCorridor(currentRoom, null, true))
                            {
                                currentRoom.MinBoundaryNode = Vector3.zero;
                                currentRoom.MaxBoundaryNode = Vector3.one;

                                currentRoom.SaveDoors = true;

                                Room.HandleAppendageData(currentRoom);
                            }
                            else
                            {
                                // No path was found. A walled piece of matching shape is built,
                                // the original's placement is copied onto it, and then the
                                // original is destroyed.
                                GameObject _roomObject = null;

                                switch (connections)
                                {
                                    case 2:
                                        // Straights become StraightWall. Corners use the same
                                        // region tests as the corner branch for skipped doors, but
                                        // with different prefab pairs.
                                        if ((nodeChecks[0] == roomType && nodeChecks[1] == roomType) || (nodeChecks[2] == roomType && nodeChecks[3] == roomType))
                                        {
                                            _roomObject = RoomOfConnectionType(ConnectorType.StraightWall);
                                        }
                                        else if (CheckAdjacentNodesForTwoRoomRegions())
                                        {
                                            _roomObject = ChooseSegmentBasedOnCorner(ConnectorType.FourWay, ConnectorType.LTurn);
                                        }
                                        else
                                        {
                                            if ((!RegionManager.Instance.CheckNodeForRegion(rightNode, rotationRegionIDs) && nodeChecks[3] == roomType) ||
                                                (!RegionManager.Instance.CheckNodeForRegion(leftNode, rotationRegionIDs) && nodeChecks[2] == roomType) ||
                                                (!RegionManager.Instance.CheckNodeForRegion(topNode, rotationRegionIDs) && nodeChecks[0] == roomType) ||
                                                (!RegionManager.Instance.CheckNodeForRegion(bottomNode, rotationRegionIDs) && nodeChecks[1] == roomType))
                                            {
                                                _roomObject = ChooseSegmentBasedOnCorner(ConnectorType.CornerWallPlatR, ConnectorType.TJunctionOneExitL);
                                            }
                                            else
                                            {
                                                _roomObject = ChooseSegmentBasedOnCorner(ConnectorType.CornerWallPlatL, ConnectorType.TJunctionOneExitR);
                                            }
                                        }

                                        break;

                                    case 3:

                                        // skipDoors is already true here, so the selector returns
                                        // only platform, open, one-exit or wall T pieces.
                                        _roomObject = ChooseDoorBasedTJWalkway(ConnectorType.TJunctionWall);

                                        break;

                                    case 4:

                                        _roomObject = ChooseDoorBasedTJWalkway(ConnectorType.FourWay);

                                        break;
                                }

                                // With no walled piece of this shape (an end piece has none, or the
                                // prefab is missing) the cell stays empty, as when the first choice
                                // finds no prefab: the original, whose appendages were never saved,
                                // is removed, and the failed path check already freed its cell.
                                if (_roomObject == null)
                                {
                                    Object.DestroyImmediate(currentRoom.gameObject);
                                    roomsInUse.RemoveAt(roomsInUse.Count - 1);
                                    return;
                                }

                                // The new piece is added last, so the original sits at Count - 2
                                // when it is removed below.
                                roomsInUse.Add(_roomObject.GetComponent<Room>());

                                var tempRoom = roomsInUse[roomsInUse.Count - 1];

                                tempRoom.name = tempRoom.name.Substring(0, tempRoom.name.Length - 7) + " (" + _loopIndex + ")";

                                // Position, rotation and scale are copied rather than worked out
                                // again, so DetermineSegmentRotation does not run for the new
                                // piece.
                                tempRoom.transform.position = currentRoom.transform.position;

                                tempRoom.transform.parent = _parent.transform;
                                // Region choice, primary region, node and floor are copied, so the
                                // new piece belongs to the same region as the original.
                                tempRoom.regionChoice = currentRoom.regionChoice;
                                tempRoom.regionChoiceIndex = currentRoom.regionChoiceIndex;
                                tempRoom.PrimaryRoomNode = currentRoom.PrimaryRoomNode;
                                tempRoom.PrimaryRegion = currentRoom.PrimaryRegion;
                                tempRoom.RegionNode = regionNode;
                                tempRoom.RoomFloor = (int)currentRoom.RegionNode.y - (int)currentRoom.PrimaryRoomNode.y;
                                tempRoom.SaveDoors = false;
                                tempRoom.rotationQuadrant = currentRoom.rotationQuadrant;

                                tempRoom.transform.rotation = currentRoom.transform.rotation;
                                tempRoom.transform.localScale = currentRoom.transform.localScale;
                                tempRoom.MinBoundaryNode = currentRoom.MinBoundaryNode;
                                tempRoom.MaxBoundaryNode = currentRoom.MaxBoundaryNode;

                                // The original's appendages are removed before the object itself
                                // is destroyed.
                                RoomAppendageData.RemoveRoomAppendages(currentRoom);

                                // DestroyImmediate removes the object at once. Afterwards
                                // currentRoom compares equal to null under Unity's overloaded
                                // equality, which the check before the final Init relies on.
                                Object.DestroyImmediate(roomsInUse[roomsInUse.Count - 2].gameObject);
                                roomsInUse.RemoveAt(roomsInUse.Count - 2);

                                // The cell is claimed again when it is free or was owned by the
                                // destroyed original.
                                if (!LevelGeneration.Instance.nodeData[(int)(regionNode.x)][(int)(regionNode.y)][(int)(regionNode.z)].occupied ||
                                    LevelGeneration.Instance.nodeData[(int)(regionNode.x)][(int)(regionNode.y)][(int)(regionNode.z)].nodeRoom == null ||
                                    LevelGeneration.Instance.nodeData[(int)(regionNode.x)][(int)(regionNode.y)][(int)(regionNode.z)].nodeRoom == currentRoom)
                                {
                                    if (tempRoom.GridSize != Vector3.one)
                                    {
                                        tempRoom.MinBoundaryNode = CheckBoundariesLG.FindMinInitBounds(tempRoom, Vector3.zero);
                                        tempRoom.MaxBoundaryNode = CheckBoundariesLG.FindMaxInitBounds(tempRoom, Vector3.zero);

                                        if (tempRoom.rotationQuadrant == 1)
                                            tempRoom.MaxBoundaryNode += Vector3.forward;

                                        if (tempRoom.rotationQuadrant == 2)
                                            tempRoom.MaxBoundaryNode += Vector3.forward + Vector3.right;

                                        if (tempRoom.rotationQuadrant == 3)
                                            tempRoom.MaxBoundaryNode += Vector3.right;

                                        if (tempRoom.rotationQuadrant == 1)
                                            tempRoom.MinBoundaryNode += Vector3.forward;

                                        if (tempRoom.rotationQuadrant == 2)
                                            tempRoom.MinBoundaryNode += Vector3.forward + Vector3.right;

                                        if (tempRoom.rotationQuadrant == 3)
                                            tempRoom.MinBoundaryNode += Vector3.right;
                                    }
                                    else
                                    {
                                        tempRoom.MinBoundaryNode = Vector3.zero;
                                        tempRoom.MaxBoundaryNode = Vector3.one;
                                    }

                                    var max_X = (int)tempRoom.MaxBoundaryNode.x;
                                    var max_Y = (int)tempRoom.MaxBoundaryNode.y;
                                    var max_Z = (int)tempRoom.MaxBoundaryNode.z;
                                    var min_X = (int)tempRoom.MinBoundaryNode.x;
                                    var min_Y = (int)tempRoom.MinBoundaryNode.y;
                                    var min_Z = (int)tempRoom.MinBoundaryNode.z;

                                    NodeData node = null;

                                    for (int x = min_X; x < max_X; x++)
                                    {
                                        for (int y = min_Y; y < max_Y; y++)
                                        {
                                            for (int z = min_Z; z < max_Z; z++)
                                            {
                                                node = LevelGeneration.Instance.nodeData[(int)(regionNode.x) + x][(int)(regionNode.y) + y][(int)(regionNode.z) + z];

                                                node.occupied = true;
                                                // Only free cells or cells left by the original
                                                // change owner; occupied is set in every case.
                                                if (node.nodeRoom == null || node.nodeRoom == currentRoom)
                                                {
                                                    node.nodeType = tempRoom.RoomType;
                                                    node.nodeRoom = tempRoom;
                                                }
                                            }
                                        }
                                    }
                                }

                                tempRoom.Init(tempRoom, Vector3.zero);

                                // The new piece's door data is cleared after Init, so
                                // HandleAppendageData registers no doors for the walled piece.
                                if (tempRoom.roomDoorData.Count > 0)
                                {
                                    tempRoom.roomDoorData.Clear();
                                }

                                Room.HandleAppendageData(tempRoom);
                            }
                        }
                    }
                    else
                    {
                        // There are no doors to resolve, or the cell belongs to another room, so
                        // the appendages are registered as they are.
                        Room.HandleAppendageData(currentRoom);
                    }

                    // False once the original was destroyed in the replacement branch, so Init
                    // runs only on a live piece.
                    if (currentRoom != null)
                    {
                        currentRoom.Init(currentRoom, Vector3.zero);
                    }
                }

                #endregion
            }            
        }

        /// <summary>
        /// Returns a new instance of the first prefab in roomPrefabs whose Room has the wanted
        /// RoomConnectionsType, so list order decides between duplicates. Every prefab needs a Room
        /// component for the comparison. Logs an error and returns null when none matches.
        /// </summary>
        static GameObject RoomOfConnectionType(ConnectorType _type)
        {
            for (int i = 0; i < roomPrefabs.Count; i++)
            {
                if (roomPrefabs[i].GetComponent<Room>().RoomConnectionsType == _type)
                {
                    return Instantiate(roomPrefabs[i]);
                }
            }

            Debug.LogError("Room with connection type: " + _type + " not found.");

            return null;
        }

        /// <summary>
        /// Picks a three-way piece, or a walled piece in the replacement branch, using the same
        /// diagonal tests as the plain T case. The outcome depends on nodeChecks, roomType and
        /// skipDoors.
        /// </summary>
        static GameObject ChooseDoorBasedTJWalkway(ConnectorType _type)
        {
            // Both diagonals on one side are walkway and the cells opposite are not Inaccessible:
            // a platform piece when doors are skipped, otherwise a door piece.
            if ((nodeChecks[4] == roomType && nodeChecks[7] == roomType && nodeChecks[1] != RoomStructure.Inaccessible && nodeChecks[5] != RoomStructure.Inaccessible && nodeChecks[6] != RoomStructure.Inaccessible) ||
                            (nodeChecks[4] == roomType && nodeChecks[5] == roomType && nodeChecks[2] != RoomStructure.Inaccessible && nodeChecks[7] != RoomStructure.Inaccessible && nodeChecks[6] != RoomStructure.Inaccessible) ||
                            (nodeChecks[5] == roomType && nodeChecks[6] == roomType && nodeChecks[0] != RoomStructure.Inaccessible && nodeChecks[7] != RoomStructure.Inaccessible && nodeChecks[4] != RoomStructure.Inaccessible) ||
                            (nodeChecks[6] == roomType && nodeChecks[7] == roomType && nodeChecks[3] != RoomStructure.Inaccessible && nodeChecks[5] != RoomStructure.Inaccessible && nodeChecks[4] != RoomStructure.Inaccessible))
            {
                if (skipDoors)
                {
                    return RoomOfConnectionType(ConnectorType.TJunctionPlatform);
                }

                return RoomOfConnectionType(ConnectorType.TJunctionDoor);
            }

            // Reached when an Inaccessible cell failed the test above. Both diagonals on one side
            // are walkway, but the orthogonal cell opposite them is not joined. Example: diagonals
            // 4 and 7 with left not joined gives TJOpen.
            if ((nodeChecks[4] == roomType && nodeChecks[7] == roomType && nodeChecks[1] != roomType) ||
                (nodeChecks[4] == roomType && nodeChecks[5] == roomType && nodeChecks[2] != roomType) ||
                (nodeChecks[5] == roomType && nodeChecks[6] == roomType && nodeChecks[0] != roomType) ||
                (nodeChecks[6] == roomType && nodeChecks[7] == roomType && nodeChecks[3] != roomType))
            {
                return RoomOfConnectionType(ConnectorType.TJOpen);
            }

            // Same single-diagonal tests for the two hands as in the plain T case.
            if ((nodeChecks[4] == roomType && nodeChecks[1] == roomType && nodeChecks[3] == roomType && nodeChecks[0] == roomType) ||
                (nodeChecks[5] == roomType && nodeChecks[2] == roomType && nodeChecks[1] == roomType && nodeChecks[3] == roomType) ||
                (nodeChecks[6] == roomType && nodeChecks[0] == roomType && nodeChecks[2] == roomType && nodeChecks[1] == roomType) ||
                (nodeChecks[7] == roomType && nodeChecks[3] == roomType && nodeChecks[0] == roomType && nodeChecks[2] == roomType))
            {
                return RoomOfConnectionType(ConnectorType.TJunctionOneExitL);
            }

            if ((nodeChecks[4] == roomType && nodeChecks[2] == roomType && nodeChecks[0] == roomType && nodeChecks[3] == roomType) ||
                (nodeChecks[5] == roomType && nodeChecks[0] == roomType && nodeChecks[3] == roomType && nodeChecks[1] == roomType) ||
                (nodeChecks[6] == roomType && nodeChecks[3] == roomType && nodeChecks[1] == roomType && nodeChecks[2] == roomType) ||
                (nodeChecks[7] == roomType && nodeChecks[1] == roomType && nodeChecks[2] == roomType && nodeChecks[0] == roomType))
            {
                return RoomOfConnectionType(ConnectorType.TJunctionOneExitR);
            }

            // No diagonal pattern matched: a wall piece when doors are skipped, otherwise a door
            // piece.
            if (skipDoors)
            {
                return RoomOfConnectionType(ConnectorType.TJunctionWall);
            }

            return RoomOfConnectionType(ConnectorType.TJunctionDoor);
        }

        static bool CheckAdjacentNodesForRotationsIDs()
        {
            // True when at least one of the four orthogonal neighbours lies outside
            // rotationRegionIDs; false only when all four lie inside.
            if (!RegionManager.Instance.CheckNodeForRegion(rightNode, rotationRegionIDs) || !RegionManager.Instance.CheckNodeForRegion(leftNode, rotationRegionIDs) ||
                            !RegionManager.Instance.CheckNodeForRegion(topNode, rotationRegionIDs) || !RegionManager.Instance.CheckNodeForRegion(bottomNode, rotationRegionIDs))
            {
                return true;
            }

            return false;
        }

        static bool CheckAdjacentNodesForTwoRoomRegions()
        {
            // True when two neighbours that share a corner, right-bottom, bottom-left, left-top or
            // top-right, both lie outside rotationRegionIDs; an opposite pair alone does not
            // count.
            if ((!RegionManager.Instance.CheckNodeForRegion(rightNode, rotationRegionIDs) && !RegionManager.Instance.CheckNodeForRegion(bottomNode, rotationRegionIDs)) ||
                (!RegionManager.Instance.CheckNodeForRegion(bottomNode, rotationRegionIDs) && !RegionManager.Instance.CheckNodeForRegion(leftNode, rotationRegionIDs)) ||
                (!RegionManager.Instance.CheckNodeForRegion(leftNode, rotationRegionIDs) && !RegionManager.Instance.CheckNodeForRegion(topNode, rotationRegionIDs)) ||
                (!RegionManager.Instance.CheckNodeForRegion(topNode, rotationRegionIDs) && !RegionManager.Instance.CheckNodeForRegion(rightNode, rotationRegionIDs)))
            {
                return true;
            }

            return false;
        }

        static bool CheckCornersForRoomType()
        {
            // True when two adjacent sides and the diagonal between them are all walkway. Example:
            // right, bottom and diagonal 4. Used to choose the platform forms of corner pieces.
            if ((nodeChecks[0] == roomType && nodeChecks[3] == roomType && nodeChecks[4] == roomType) ||
                (nodeChecks[1] == roomType && nodeChecks[3] == roomType && nodeChecks[5] == roomType) ||
                (nodeChecks[1] == roomType && nodeChecks[2] == roomType && nodeChecks[6] == roomType) ||
                (nodeChecks[2] == roomType && nodeChecks[0] == roomType && nodeChecks[7] == roomType))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns an instance of _type1 when CheckCornersForRoomType holds, otherwise of _type2.
        /// </summary>
        static GameObject ChooseSegmentBasedOnCorner(ConnectorType _type1, ConnectorType _type2)
        {
            if (CheckCornersForRoomType())
            {
                return RoomOfConnectionType(_type1);
            }

            return RoomOfConnectionType(_type2);
        }

        /// <summary>
        /// Classifies one cell against a walkway of type _mainRoomType and increments _connections
        /// when the cell joins. Inside _externalIDs, a cell joins when it is empty, of matching
        /// type or a WalkwayConnector. Outside them, it joins only when occupied by a matching type
        /// or a WalkwayConnector room; otherwise its own nodeType is returned. Cells outside the
        /// ship bounds, or reported by CheckNodeForRegionExclusive for region 0, come back
        /// Inaccessible.
        /// </summary>
        public static RoomStructure CheckSegmentConnections(RoomStructure _mainRoomType, List<int> _externalIDs, ref int _connections, Vector3 _node)
        {
            RoomStructure roomType = RoomStructure.None;

            if (RegionManager.Instance.CheckNodeForRegion(_node, _externalIDs))
            {
                // In this branch nodeData is indexed without a bounds test, so cells in the given
                // regions must lie inside the grid.
                if (LevelGeneration.Instance.nodeData[(int)(_node.x)][(int)(_node.y)][(int)(_node.z)].nodeRoom != null)
                {
                    if (LevelGeneration.Instance.nodeData[(int)(_node.x)][(int)(_node.y)][(int)(_node.z)].nodeType == _mainRoomType ||
                            LevelGeneration.Instance.nodeData[(int)(_node.x)][(int)(_node.y)][(int)(_node.z)].nodeRoom.HasTag("WalkwayConnector"))
                    {
                        _connections++;
                        roomType = _mainRoomType;
                    }
                }
                else
                {
                    // An empty cell inside the region counts as joined.
                    _connections++;
                    roomType = _mainRoomType;
                }
            }
            else
            {
                // Outside the region, the bounds test comes before the occupied read, and &&
                // short-circuits, so nodeData is never indexed for a cell outside the ship.
                if (CheckBoundariesLG.NodeWithinShipBounds(_node) && LevelGeneration.Instance.nodeData[(int)(_node.x)][(int)(_node.y)][(int)(_node.z)].occupied)
                {
                    if (LevelGeneration.Instance.nodeData[(int)(_node.x)][(int)(_node.y)][(int)(_node.z)].nodeType == _mainRoomType ||
                        (LevelGeneration.Instance.nodeData[(int)(_node.x)][(int)(_node.y)][(int)(_node.z)].nodeRoom != null &&
                        LevelGeneration.Instance.nodeData[(int)(_node.x)][(int)(_node.y)][(int)(_node.z)].nodeRoom.HasTag("WalkwayConnector")))
                    {
                        _connections++;
                        roomType = _mainRoomType;
                    }
                    else
                    {
                        if (CheckBoundariesLG.NodeWithinShipBounds(_node))
                        {
                            // A cell that is occupied but does not join reports its own nodeType,
                            // which is not roomType, so the tests above treat it as closed.
                            roomType = LevelGeneration.Instance.nodeData[(int)(_node.x)][(int)(_node.y)][(int)(_node.z)].nodeType;
                        }
                    }
                }
                else
                {
                    if (CheckBoundariesLG.NodeWithinShipBounds(_node))
                    {
                        roomType = LevelGeneration.Instance.nodeData[(int)(_node.x)][(int)(_node.y)][(int)(_node.z)].nodeType;
                    }
                }
            }

            // Runs last and overrides whatever type was chosen above; _connections is not changed
            // here.
            if (!CheckBoundariesLG.NodeWithinShipBounds(_node) || RegionManager.Instance.CheckNodeForRegionExclusive(_node, 0))
            {
                roomType = RoomStructure.Inaccessible;
            }

            return roomType;
        }

        /// <summary>
        /// Turns the piece about the Y axis through the world origin to face its joined sides,
        /// stores the resulting quarter turn in rotationQuadrant, then sets the final position.
        /// Because the pivot of the turn is Vector3.zero, the position swings too, so it is always
        /// rewritten from _node at the end. Turns add to the prefab's own starting rotation. For
        /// three-way pieces it reads currentRoom, so it must run after Generate1x1Segment has set
        /// that field.
        /// </summary>
        public static void DetermineSegmentRotation(RoomStructure _mainRoomType, int _connections, GameObject _room, RoomStructure[] _nodeChecks, Vector3 _node, 
            List<int> _regionIDs)
        {
            RoomStructure[] _ns = _nodeChecks;
            RoomStructure _rt = _mainRoomType;

            // Counts walkway diagonals; only the three- and four-way cases use it.
            int diagCount = 0;

            switch (_connections)
            {
                case 1:

                    // A single joined side: 0° when it is left, 90° top, 180° right, 270° bottom.
                    // Under Unity's clockwise yaw, this means the unturned prefab opens towards
                    // -x.
                    if (_ns[0] == _rt)
                    {
                        _room.transform.RotateAround(Vector3.zero, Vector3.up, 180f);
                    }
                    else if (_ns[1] == _rt)
                    {
                        _room.transform.RotateAround(Vector3.zero, Vector3.up, 0f);
                    }
                    else if (_ns[2] == _rt)
                    {
                        _room.transform.RotateAround(Vector3.zero, Vector3.up, 90f);
                    }
                    else if (_ns[3] == _rt)
                    {
                        _room.transform.RotateAround(Vector3.zero, Vector3.up, 270f);
                    }

                    break;

                case 2:

                    // Straights along x take 0° or 180° depending on whether the top neighbour is
                    // in _regionIDs; straights along z take 90° or 270° depending on the right
                    // neighbour, so the side facing +z at 0° turns to the neighbour outside.
                    if (_ns[0] == _rt && _ns[1] == _rt)
                    {
                        if (!RegionManager.Instance.CheckNodeForRegion(new Vector3(regionNode.x, regionNode.y, regionNode.z + 1), _regionIDs))
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 0f);
                        }
                        else
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 180f);
                        }
                    }
                    else if (_ns[2] == _rt && _ns[3] == _rt)
                    {
                        if (!RegionManager.Instance.CheckNodeForRegion(new Vector3(regionNode.x + 1, regionNode.y, regionNode.z), _regionIDs))
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 90f);
                        }
                        else
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 270f);
                        }
                    }
                    else if (_ns[1] == _rt && _ns[3] == _rt)
                    {
                        _room.transform.RotateAround(Vector3.zero, Vector3.up, 0f);
                    }
                    else if (_ns[0] == _rt && _ns[3] == _rt)
                    {
                        _room.transform.RotateAround(Vector3.zero, Vector3.up, 270f);
                    }
                    else if (_ns[1] == _rt && _ns[2] == _rt)
                    {
                        _room.transform.RotateAround(Vector3.zero, Vector3.up, 90f);
                    }
                    else if (_ns[0] == _rt && _ns[2] == _rt)
                    {
                        _room.transform.RotateAround(Vector3.zero, Vector3.up, 180f);
                    }

                    break;

                case 3:

                    // Counts only entries 4 to 7, the diagonals.
                    for (int i = 4; i < _ns.Length; i++)
                    {
                        if (_ns[i] == _rt)
                        {
                            diagCount++;
                        }
                    }

                    // With arms left, right and bottom as the 0° base, the other arm sets map to
                    // 270°, 180° and 90°. For one walkway diagonal, or a TJunctionOneExitR piece,
                    // the diagonal that is filled picks between two turns. Example: left, right
                    // and bottom with only diagonal 5 walkway gives 270°.
                    if (_ns[1] == _rt && _ns[0] == _rt && _ns[3] == _rt)
                    {
                        if (diagCount == 1 || currentRoom.RoomConnectionsType == ConnectorType.TJunctionOneExitR)
                        {
                            if (_ns[5] == _rt)
                            {
                                _room.transform.RotateAround(Vector3.zero, Vector3.up, 270f);
                            }
                            else
                            {
                                _room.transform.RotateAround(Vector3.zero, Vector3.up, 0f);
                            }
                        }
                        else
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 0f);
                        }
                    }
                    else if (_ns[0] == _rt && _ns[2] == _rt && _ns[3] == _rt)
                    {
                        if (diagCount == 1 || currentRoom.RoomConnectionsType == ConnectorType.TJunctionOneExitR)
                        {
                            if (_ns[4] == _rt)
                            {
                                _room.transform.RotateAround(Vector3.zero, Vector3.up, 180f);
                            }
                            else
                            {
                                _room.transform.RotateAround(Vector3.zero, Vector3.up, 270f);
                            }
                        }
                        else
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 270f);
                        }
                    }
                    else if (_ns[0] == _rt && _ns[1] == _rt && _ns[2] == _rt)
                    {
                        if (diagCount == 1 || currentRoom.RoomConnectionsType == ConnectorType.TJunctionOneExitR)
                        {
                            if (_ns[7] == _rt)
                            {
                                _room.transform.RotateAround(Vector3.zero, Vector3.up, 90f);
                            }
                            else
                            {
                                _room.transform.RotateAround(Vector3.zero, Vector3.up, 180f);
                            }
                        }
                        else
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 180f);
                        }
                    }
                    else if (_ns[1] == _rt && _ns[2] == _rt && _ns[3] == _rt)
                    {
                        if (diagCount == 1 || currentRoom.RoomConnectionsType == ConnectorType.TJunctionOneExitR)
                        {
                            if (_ns[6] == _rt)
                            {
                                _room.transform.RotateAround(Vector3.zero, Vector3.up, 0f);
                            }
                            else
                            {
                                _room.transform.RotateAround(Vector3.zero, Vector3.up, 90f);
                            }
                        }
                        else
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 90f);
                        }
                    }

                    break;

                case 4:

                    // Counts walkway diagonals among entries 4 to 7.
                    for (int i = 4; i < _ns.Length; i++)
                    {
                        if (_ns[i] == _rt)
                        {
                            diagCount++;
                        }
                    }

                    // Exactly one walkway diagonal: the turn follows which one it is. Only one
                    // test can match, so only one turn is applied.
                    if (diagCount == 1)
                    {
                        if (_ns[4] == _rt)
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 90f);
                        }

                        if (_ns[5] == _rt)
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 180f);
                        }

                        if (_ns[6] == _rt)
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 270f);
                        }

                        if (_ns[7] == _rt)
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 0f);
                        }
                    }

                    // Exactly two walkway diagonals: the turn follows which pair is missing, an
                    // adjacent pair in the first four tests or an opposite pair in the last two.
                    // With exactly two missing, only one test matches.
                    if (diagCount == 2)
                    {
                        if (_ns[4] != _rt && _ns[5] != _rt)
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 0f);
                        }

                        if (_ns[5] != _rt && _ns[6] != _rt)
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 90f);
                        }

                        if (_ns[6] != _rt && _ns[7] != _rt)
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 180f);
                        }

                        if (_ns[7] != _rt && _ns[4] != _rt)
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 270f);
                        }

                        if (_ns[6] != _rt && _ns[4] != _rt)
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 90f);
                        }

                        if (_ns[7] != _rt && _ns[5] != _rt)
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 0f);
                        }
                    }

                    // Exactly three walkway diagonals: the turn follows the one that is missing.
                    // With zero or four, no turn is applied at all.
                    if (diagCount == 3)
                    {
                        if (_ns[4] != _rt)
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 270f);
                        }

                        if (_ns[5] != _rt)
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 0f);
                        }

                        if (_ns[6] != _rt)
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 90f);
                        }

                        if (_ns[7] != _rt)
                        {
                            _room.transform.RotateAround(Vector3.zero, Vector3.up, 180f);
                        }
                    }

                    break;
            }

            // Quarter turns 0 to 3 taken from the yaw, rounded to the nearest; for example 270° gives
            // 3, and 359.99° gives 0. The bounds code and the replacement piece read this value.
            if (_room.GetComponent<Room>())
                _room.GetComponent<Room>().rotationQuadrant = Mathf.RoundToInt(_room.transform.rotation.eulerAngles.y / 90f) % 4;

            // Moves the pivot to the corner the turned footprint needs. Unity's +90° yaw maps +x
            // to -z, so a piece spanning x 0..1 and z 0..1 would span z -1..0, and one cell added
            // in z restores it. A 180° turn needs one cell added in both x and z; a 270° turn
            // needs one in x.
            switch (Mathf.RoundToInt(_room.transform.rotation.eulerAngles.y / 90f) % 4)
            {
                case 0:
                    _room.transform.position = new Vector3((_node.x) * LevelSettings.Settings.CuboidDim.x, _node.y *
                        LevelSettings.Settings.CuboidDim.y, (_node.z) * LevelSettings.Settings.CuboidDim.z) + LevelSettings.Settings.ShipPos;
                    break;
                case 1:
                    _room.transform.position = new Vector3((_node.x) * LevelSettings.Settings.CuboidDim.x, _node.y *
                        LevelSettings.Settings.CuboidDim.y, (_node.z + 1) * LevelSettings.Settings.CuboidDim.z) + LevelSettings.Settings.ShipPos;
                    break;
                case 2:
                    _room.transform.position = new Vector3((_node.x + 1) * LevelSettings.Settings.CuboidDim.x, _node.y *
                        LevelSettings.Settings.CuboidDim.y, (_node.z + 1) * LevelSettings.Settings.CuboidDim.z) + LevelSettings.Settings.ShipPos;
                    break;
                case 3:
                    _room.transform.position = new Vector3((_node.x + 1) * LevelSettings.Settings.CuboidDim.x, _node.y *
                        LevelSettings.Settings.CuboidDim.y, (_node.z) * LevelSettings.Settings.CuboidDim.z) + LevelSettings.Settings.ShipPos;
                    break;
            }
        }
    }
}
