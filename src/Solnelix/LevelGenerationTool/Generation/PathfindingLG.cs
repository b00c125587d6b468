/*
 * Runs a breadth-first search over the ship's cell grid from a start node to an end cell, or to
 * the first neighbouring corridor cell, expanding only into in-bounds cells that lie in a
 * non-skipped region and are still free or already of the requested type. Each queued node links
 * to its parent, so once the search stops the chain is walked back to the start. That walk claims
 * each cell in LevelGeneration's node data, adds it to the caller's saved list and flags height
 * changes in nodeYAccess. When a hiding place is requested for a None-type start node, a second
 * flood over free cells then lowers each cell's lengthFromHidingRoom. State lives in static fields
 * and the LevelGeneration and RegionManager singletons, so successive calls affect each other
 * through nodeYAccess, the node data and the saved list.
 */
using Solnelix.LevelGenerationTool.Generation;
using Solnelix.LevelGenerationTool.LevelSettings;
using Solnelix.LevelGenerationTool.Regions;
using System.Collections.Generic;
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Generation
{
    /// <summary>
    /// Holds no instance state; every member is static and FindPath is the entry point that uses
    /// the other methods.
    /// </summary>
    public sealed class PathfindingLG
    {
        /// <summary>
        /// Flags cells touched where a claimed path changes height; FindPath refuses any vertical
        /// move out of or into a flagged cell. Indexed [x, y, z], it must already be allocated to
        /// at least Settings.ShipCubesCount before the first FindPath call, which only clears it.
        /// </summary>
        public static bool[,,] nodeYAccess;
        /// <summary>
        /// While false, the next FindPath call clears nodeYAccess and sets this true, so the grid
        /// is cleared once and keeps its flags across all later searches.
        /// </summary>
        public static bool initNodeY = false;

        /// <summary>
        /// Generate a path between given _startNode and endNode
        /// </summary>
        /// <param name="_startNode">The node to start the path</param>
        /// <param name="_endNode">The node to end the path</param>
        /// <param name="_regionsIDsToSkip">A list of region IDs to skip - if the region DOES match, skip it</param>
        /// <param name="_pathType">The type of node to expand upon</param>
        /// <param name="_savedNodes">The given list of nodes that the path expanded over</param>
        public static bool FindPath(PathNodeLG _startNode, Vector3 _endNode, bool _hasHidingplace, List<int> _regionsIDsToSkip, RoomStructure _pathType, List<Vector3> _savedNodes, bool stopAtFirstCorridor = false, int _maxPathLength = -1, bool _allowY = false, Vector3 _xyzJumps = default(Vector3), int _yStaggerDistance = 1)
        {
            if (!initNodeY)
            {
                for (int x = 0; x < (int)Settings.ShipCubesCount.x; x++)
                {
                    for (int y = 0; y < (int)Settings.ShipCubesCount.y; y++)
                    {
                        for (int z = 0; z < (int)Settings.ShipCubesCount.z; z++)
                        {
                            nodeYAccess[x, y, z] = false;
                        }
                    }
                }
                initNodeY = true;
            }

            List<int> regionIDsToSkip = _regionsIDsToSkip;

            //If the endNode is defaulted, return false
            if (_endNode == Vector3.one * -2)
                return false;

            // Step sizes per axis; a default (all-zero) _xyzJumps keeps steps of one, any other
            // value is truncated, so (2, 1, 2) moves two cells on x and z and one on y.
            int xJump = 1;
            int yJump = 1;
            int zJump = 1;

            if (_xyzJumps != default(Vector3))
            {
                xJump = (int)_xyzJumps.x;
                yJump = (int)_xyzJumps.y;
                zJump = (int)_xyzJumps.z;
            }

            // The start node must be unexpanded, or the first pass would skip it, find it is the
            // last queued node and report that no path exists.
            _startNode.Expanded = false;

            //Create the nodelist for the path
            List<PathNodeLG> nodeList = new List<PathNodeLG>();
            // nodeList is both the queue and the visited set: nodesAdded is the read index, nodes
            // are only appended, and AddNodeToList scans the whole list for duplicates.
            nodeList.Add(_startNode);

            //Assign the current/next node struct
            PathNodeLG currentNode = nodeList[nodeList.Count - 1];
            // nextNode is a separate copy of the node being expanded, with its own PreviousNode,
            // so marking list nodes as expanded never changes it; after the search it still holds
            // the last expanded node, unexpanded, which seeds the hiding-room flood.
            PathNodeLG nextNode = new PathNodeLG();
            nextNode.Expanded = currentNode.Expanded;
            nextNode.Position = currentNode.Position;
            nextNode.PathType = currentNode.PathType;
            nextNode.DistanceCovered = currentNode.DistanceCovered;
            nextNode.PreviousNode = new PathNodeLG();
            nextNode.PreviousNode.Position = Vector3.one * -1;
            // _startNode.PreviousNode must not be null, since its fields are read here and again
            // when the start node is expanded.
            nextNode.PreviousNode.Expanded = currentNode.PreviousNode.Expanded;
            nextNode.PreviousNode.DistanceCovered = currentNode.PreviousNode.DistanceCovered;

            //New nodes
            PathNodeLG left = null;
            PathNodeLG right = null;
            PathNodeLG up = null;
            PathNodeLG down = null;
            PathNodeLG left2 = null;
            PathNodeLG right2 = null;
            // Counts dequeued nodes, not added ones; it is the queue's read index.
            int nodesAdded = 0;
            bool foundNodeInList = false;
            Vector3 nodeToAdd = Vector3.zero;

            bool canSkipY = false;

            //Attempt to expand current node until it reaches end position
            while (currentNode.Position != _endNode)
            {
                //If the selected node to expand upon was NOT already expanded
                if (nodeList[nodesAdded].Expanded == false)
                {
                    //Sets the node from the list as the current node
                    currentNode = nodeList[nodesAdded];

                    //Set struct information to prevent referencing
                    nextNode.Expanded = currentNode.Expanded;
                    nextNode.Position = currentNode.Position;
                    nextNode.PathType = currentNode.PathType;
                    nextNode.DistanceCovered = currentNode.DistanceCovered;
                    nextNode.PreviousNode = new PathNodeLG();
                    nextNode.PreviousNode.Position = currentNode.PreviousNode.Position;
                    nextNode.PreviousNode.Expanded = currentNode.PreviousNode.Expanded;
                    nextNode.PreviousNode.DistanceCovered = currentNode.PreviousNode.DistanceCovered;

                    //If a maximum path distance was provided
                    if (_maxPathLength != -1)
                    {
                        //Fail if the path will be too long
                        if (currentNode.DistanceCovered > _maxPathLength)
                        {
                            // Nodes are dequeued in order of DistanceCovered, so the first one
                            // past the limit means the end cannot be reached within it; with
                            // _maxPathLength 5, dequeuing a node at distance 6 fails the whole
                            // search.
                            return false;
                        }
                    }

                    // Reaching the end breaks before expanding, leaving currentNode on the end
                    // node for the walk back and nodeToAdd on the end cell for the length check.
                    if (currentNode.Position == _endNode)
                    {
                        nodeToAdd = currentNode.Position;
                        break;
                    }

                    //The left node + properties
                    left = new PathNodeLG();
                    // Planar neighbours: left and right step on x, up and down step on z; y never
                    // changes among these four.
                    left.Position = new Vector3(currentNode.Position.x - xJump, currentNode.Position.y, currentNode.Position.z);
                    left.PathType = currentNode.PathType;
                    left.PreviousNode = currentNode;
                    left.DistanceCovered = currentNode.DistanceCovered + 1;

                    //The right node + properties
                    right = new PathNodeLG();
                    right.Position = new Vector3(currentNode.Position.x + xJump, currentNode.Position.y, currentNode.Position.z);
                    right.PathType = currentNode.PathType;
                    right.PreviousNode = currentNode;
                    right.DistanceCovered = currentNode.DistanceCovered + 1;

                    //The up node + properties
                    up = new PathNodeLG();
                    up.Position = new Vector3(currentNode.Position.x, currentNode.Position.y, currentNode.Position.z - zJump);
                    up.PathType = currentNode.PathType;
                    up.PreviousNode = currentNode;
                    up.DistanceCovered = currentNode.DistanceCovered + 1;

                    //The down node + properties
                    down = new PathNodeLG();
                    down.Position = new Vector3(currentNode.Position.x, currentNode.Position.y, currentNode.Position.z + zJump);
                    down.PathType = currentNode.PathType;
                    down.PreviousNode = currentNode;
                    down.DistanceCovered = currentNode.DistanceCovered + 1;

                    // Vertical neighbours exist only with _allowY and only at distances that are
                    // multiples of _yStaggerDistance, which must then be non-zero; with a stagger
                    // of 3, height can change when leaving nodes at distance 0, 3, 6 and so on.
                    canSkipY = false;

                    //Adding/removing y-axis
                    if (_allowY && (currentNode.DistanceCovered % _yStaggerDistance == 0))
                    {
                        //The left2 node + properties
                        left2 = new PathNodeLG();
                        // left2 and right2 step down and up on y by yJump.
                        left2.Position = new Vector3(currentNode.Position.x, currentNode.Position.y - yJump, currentNode.Position.z);
                        left2.PathType = currentNode.PathType;
                        left2.PreviousNode = currentNode;
                        left2.DistanceCovered = currentNode.DistanceCovered + 1;

                        //The right2 node + properties
                        right2 = new PathNodeLG();
                        right2.Position = new Vector3(currentNode.Position.x, currentNode.Position.y + yJump, currentNode.Position.z);
                        right2.PathType = currentNode.PathType;
                        right2.PreviousNode = currentNode;
                        right2.DistanceCovered = currentNode.DistanceCovered + 1;

                        canSkipY = true;
                    }

                    //Path complete
                    if (stopAtFirstCorridor)
                    {
                        // Only a node whose PathType is None stops beside an existing Corridor
                        // cell, tested in the order left, right, up, down, with vertical
                        // neighbours never tested. currentNode stays on the cell beside the
                        // corridor, so the corridor cell itself is not claimed, and nodeToAdd
                        // holds the corridor cell for the length check.
                        if (currentNode.PathType == RoomStructure.None)
                        {
                            //Generate if a left Corridor node is found
                            if (PathFoundNodeType(left.Position, currentNode.PreviousNode.Position, RoomStructure.Corridor))
                            {
                                nodeToAdd = left.Position;
                                break;
                            }
                            //Generate if a right Corridor node is found
                            else if (PathFoundNodeType(right.Position, currentNode.PreviousNode.Position, RoomStructure.Corridor))
                            {
                                nodeToAdd = right.Position;
                                break;
                            }
                            //Generate if a up Corridor node is found
                            else if (PathFoundNodeType(up.Position, currentNode.PreviousNode.Position, RoomStructure.Corridor))
                            {
                                nodeToAdd = up.Position;
                                break;
                            }
                            //Generate if a down Corridor node is found
                            else if (PathFoundNodeType(down.Position, currentNode.PreviousNode.Position, RoomStructure.Corridor))
                            {
                                nodeToAdd = down.Position;
                                break;
                            }
                        }
                    }

                    //Add all nodes (that pass the requirements) to add to the nodelist
                    AddNodeToList(nodeList, nodeList, left, regionIDsToSkip, _pathType, currentNode, _xyzJumps);
                    AddNodeToList(nodeList, nodeList, right, regionIDsToSkip, _pathType, currentNode, _xyzJumps);
                    AddNodeToList(nodeList, nodeList, up, regionIDsToSkip, _pathType, currentNode, _xyzJumps);
                    AddNodeToList(nodeList, nodeList, down, regionIDsToSkip, _pathType, currentNode, _xyzJumps);

                    // A height change is allowed only from a cell not flagged in nodeYAccess and
                    // only into an in-bounds cell that is not flagged either; each neighbour's
                    // bounds test comes before its lookup because the array is indexed directly.
                    if (canSkipY)
                    {
                        //If the current position has not been explored yet on the y axis
                        if (!nodeYAccess[(int)currentNode.Position.x, (int)currentNode.Position.y, (int)currentNode.Position.z])
                        {
                            if (CheckBoundariesLG.NodeWithinShipBounds(left2.Position))
                            {
                                if (!nodeYAccess[(int)left2.Position.x, (int)left2.Position.y, (int)left2.Position.z])
                                {
                                    AddNodeToList(nodeList, nodeList, left2, regionIDsToSkip, _pathType, currentNode, _xyzJumps);
                                }
                            }

                            if (CheckBoundariesLG.NodeWithinShipBounds(right2.Position))
                            {
                                if (!nodeYAccess[(int)right2.Position.x, (int)right2.Position.y, (int)right2.Position.z])
                                {
                                    AddNodeToList(nodeList, nodeList, right2, regionIDsToSkip, _pathType, currentNode, _xyzJumps);
                                }
                            }
                        }
                    }

                    //Set node as expanded
                    nodeList[nodesAdded].Expanded = true;
                }

                //There are no nodes left to add
                if ((nodeList[nodesAdded].Expanded == true && nodesAdded == nodeList.Count - 1))
                {
                    // The last queued node is expanded and nothing new was appended, so the queue
                    // is exhausted and no path exists.
                    if (LevelGeneration.Instance.DebugMessages)
                        Debug.Log("Couldn't finish path - no nodes to expand into.");

                    return false;
                }

                // Moves the read index on; the loop condition tests currentNode, which changes
                // only when a node is dequeued.
                nodesAdded++;
            }

            // For a None-type path without a hiding place, the reached cell's lengthFromHidingRoom
            // plus the new path must fit the limit: with lengthFromHidingRoom 4, currentNode at
            // distance 3 and _maxPathLength 7, 4 + 3 + 1 = 8 exceeds 7 and the search fails before
            // any cell is claimed.
            if (currentNode.PathType == RoomStructure.None)
            {
                //If no hiding place is set
                if (!_hasHidingplace)
                {
                    //Fail if the path will be too long
                    if (_maxPathLength != -1 && LevelGeneration.Instance.nodeData[(int)nodeToAdd.x][(int)nodeToAdd.y][(int)nodeToAdd.z].lengthFromHidingRoom + currentNode.DistanceCovered + 1 > _maxPathLength)
                    {
                        return false;
                    }
                }
            }

            //Path found
            int path = 0;
            Vector3 lastPosition = currentNode.Position;
            // Walks the PreviousNode chain from the reached node back to the node whose
            // DistanceCovered is 0, handling that node too before the break below.
            while (currentNode.DistanceCovered >= 0)
            {
                foundNodeInList = false;
                nodeToAdd = currentNode.Position;

                //Check to see if a node already exists in this spot
                for (int i = 0; i < _savedNodes.Count; i++)
                {
                    // _savedNodes belongs to the caller and keeps growing, so cells it already
                    // holds are neither re-marked nor counted in path.
                    if (nodeToAdd == _savedNodes[i])
                    {
                        foundNodeInList = true;
                        break;
                    }
                }

                //Create node in spot where no existing node is found
                if (!foundNodeInList)
                {
                    // Claims the cell with the requested _pathType, which may differ from the
                    // PathType carried by the nodes.
                    LevelGeneration.Instance.nodeData[(int)nodeToAdd.x][(int)nodeToAdd.y][(int)nodeToAdd.z].occupied = true;
                    LevelGeneration.Instance.nodeData[(int)nodeToAdd.x][(int)nodeToAdd.y][(int)nodeToAdd.z].nodeType = _pathType;

                    // When this cell's y differs from lastPosition.y, the cell walked just before it,
                    // two blocks of xJump by yJump by zJump cells are flagged in nodeYAccess, one
                    // starting at this cell and one starting at lastPosition.
                    if (lastPosition.y != nodeToAdd.y)
                    {
                        for (int x = 0; x < xJump; x++)
                        {
                            for (int y = 0; y < yJump; y++)
                            {
                                for (int z = 0; z < zJump; z++)
                                {
                                    nodeYAccess[(int)nodeToAdd.x + x, (int)nodeToAdd.y + y, (int)nodeToAdd.z + z] = true;
                                    nodeYAccess[(int)lastPosition.x + x, (int)lastPosition.y + y, (int)lastPosition.z + z] = true;
                                }
                            }
                        }
                    }

                    _savedNodes.Add(nodeToAdd);

                    // With a hiding place and a None path type, each cell stores its distance plus
                    // one, so the start cell gets 1 and a cell four steps out gets 5.
                    if (_hasHidingplace)
                    {
                        if (_pathType == RoomStructure.None)
                            LevelGeneration.Instance.nodeData[(int)nodeToAdd.x][(int)nodeToAdd.y][(int)nodeToAdd.z].lengthFromHidingRoom = currentNode.DistanceCovered + 1;
                    }

                    // Counts only cells newly claimed by this call.
                    path++;
                }

                lastPosition = nodeToAdd;

                if (currentNode.DistanceCovered == 0)
                    break;

                currentNode = currentNode.PreviousNode;
            }

            // Every laid path records its count of newly claimed cells in CorridorMagnitudes, so
            // that CancelPath can undo it.
            if (path >= 0)
                LevelGeneration.Instance.CorridorMagnitudes.Add(path);

            // nextNode still holds the copy of the last expanded node: the end cell, or the cell
            // beside the found corridor.
            nodeToAdd = nextNode.Position;

            //Add hiding room
            if (currentNode.PathType == RoomStructure.None && _hasHidingplace)
            {
                // Second breadth-first pass from that cell over free cells, reusing nodesAdded as
                // its read index and nl as both queue and visited set.
                nodesAdded = 0;
                List<PathNodeLG> nl = new List<PathNodeLG>();
                nl.Add(nextNode);

                // distance starts one past the reached cell's path distance and only grows; a
                // cell's lengthFromHidingRoom is lowered to it when larger and never raised.
                int distance = nextNode.DistanceCovered + 1;

                do
                {
                    //If the selected node to expand upon was NOT already expanded
                    if (nl[nodesAdded].Expanded == false)
                    {
                        nextNode = nl[nodesAdded];
                        nodeToAdd = nextNode.Position;

                        if (LevelGeneration.Instance.nodeData[(int)nodeToAdd.x][(int)nodeToAdd.y][(int)nodeToAdd.z].lengthFromHidingRoom > distance)
                            LevelGeneration.Instance.nodeData[(int)nodeToAdd.x][(int)nodeToAdd.y][(int)nodeToAdd.z].lengthFromHidingRoom = distance;

                        //The left node + properties
                        CreateNewNode(ref left, new Vector3(nodeToAdd.x - xJump, nodeToAdd.y, nodeToAdd.z), nextNode);

                        //The right node + properties
                        CreateNewNode(ref right, new Vector3(nodeToAdd.x + xJump, nodeToAdd.y, nodeToAdd.z), nextNode);

                        //The up node + properties
                        CreateNewNode(ref up, new Vector3(nodeToAdd.x, nodeToAdd.y, nodeToAdd.z - zJump), nextNode);

                        //The down node + properties
                        CreateNewNode(ref down, new Vector3(nodeToAdd.x, nodeToAdd.y, nodeToAdd.z + zJump), nextNode);

                        //Add all nodes (that pass the requirements) to add to the nodelist
                        AddHidingNodeToList(nl, nl, left);
                        AddHidingNodeToList(nl, nl, right);
                        AddHidingNodeToList(nl, nl, up);
                        AddHidingNodeToList(nl, nl, down);

                        //Set node as expanded
                        nl[nodesAdded].Expanded = true;
                    }

                    // distance grows by one after each step unless the current nextNode's parent
                    // has DistanceCovered exactly distance - 1.
                    if (nextNode.PreviousNode.DistanceCovered != distance - 1)
                    {
                        distance++;
                    }

                    // The loop stops once the read index passes the last queued node; if the seed
                    // adds no neighbours, nodesAdded becomes 1 against a list of one and the flood
                    // ends after that single cell.
                    nodesAdded++;
                }
                while (nodesAdded < nl.Count);
            }

            // Empties the search queue; claimed cells remain in _savedNodes and in the level grid.
            nodeList.Clear();
            return true;
        }

        /// <summary>
        /// Builds a fresh node into the caller's variable one step past _currentNode, leaving
        /// PathType and Expanded as PathNodeLG initialises them.
        /// </summary>
        static void CreateNewNode(ref PathNodeLG _node, Vector3 _position, PathNodeLG _currentNode)
        {
            _node = new PathNodeLG();
            _node.Position = _position;
            _node.PreviousNode = _currentNode;
            _node.DistanceCovered = _currentNode.DistanceCovered + 1;
        }

        /// <summary>
        /// True only for an in-bounds cell of the given type that is not the previous node's
        /// position, so a node cannot count the cell it came from.
        /// </summary>
        static bool PathFoundNodeType(Vector3 _nodePosition, Vector3 _previousNodePos, RoomStructure _nodeType)
        {
            if (CheckBoundariesLG.NodeWithinShipBounds(_nodePosition))
            {
                if (LevelGeneration.Instance.nodeData[(int)_nodePosition.x][(int)_nodePosition.y][(int)_nodePosition.z].nodeType == _nodeType)
                {
                    //If the node exists but is not the same position as the previous node, return true (hint: this confirms a 2 node path length far)
                    if (_nodePosition != _previousNodePos)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Queues a candidate only if it is in bounds, some region entry past index 0 is non-zero
        /// while RegionManager.Instance.CheckNodeForRegion returns false for its position and
        /// _skipIDs, the cell is free or already of _pathType with the node carrying _pathType, the
        /// jump block at the current node passes CheckBetweenXYZJumps, and no listed node holds the
        /// same position.
        /// </summary>
        static void AddNodeToList(List<PathNodeLG> _compareToNodeList, List<PathNodeLG> _addToNodeList, PathNodeLG _node, List<int> _skipIDs, RoomStructure _pathType, PathNodeLG _currentNode, Vector3 _xyzJumps)
        {
            //Check to see if the node is within the bounding box
            if (CheckBoundariesLG.NodeWithinShipBounds(_node.Position))
            {
                bool foundNodeInList = false;
                //Check to see if the node does NOT already exist and is eligible to be added
                NodeData abstractNode = LevelGeneration.Instance.nodeData[(int)_node.Position.x][(int)_node.Position.y][(int)_node.Position.z];
                // Only regionID entries past index 0 are scanned, so a cell whose list has no such
                // non-zero entry is never queued.
                RegionNodeDataZ regionCheck = RegionManager.Instance.regionData[(int)_node.Position.x].regionDataY[(int)_node.Position.y].regionDataZ[(int)_node.Position.z];

                //Check each region index, skipping [0]
                for (int i = 1; i < regionCheck.regionID.Count; i++)
                {
                    //If the given node position is NOT 0 (aka meaning it contains a region value that is not air) AND the node is NOT in one of the skipRegionsIDs list
                    if (regionCheck.regionID[i] != 0 && !RegionManager.Instance.CheckNodeForRegion(_node.Position, _skipIDs, -1))
                    {
                        //And... check if the abstractNodeData node is "None" or the path is set to the same noode type
                        if (abstractNode.nodeType == RoomStructure.None || _node.PathType == _pathType && abstractNode.nodeType == _pathType)
                        {
                            // In the condition above && binds tighter than ||, so a free cell
                            // passes whatever its PathType. The block tested is anchored at the
                            // current node, not the candidate, and a failure returns without
                            // trying further region entries.
                            if (!CheckBetweenXYZJumps(_xyzJumps, _currentNode.Position, _skipIDs, true))
                                return;

                            foundNodeInList = false;
                            //Check for existing nodes
                            for (int a = 0; a < _compareToNodeList.Count; a++)
                            {
                                if (_compareToNodeList[a].Position == _node.Position)
                                {
                                    foundNodeInList = true;
                                    break;
                                }
                            }

                            //If the node does not exist in the list yet, add it to the nodelist to expand upon later
                            if (!foundNodeInList)
                            {
                                _addToNodeList.Add(_node);
                                // Stops after adding so the node is queued once even if later
                                // region entries would also pass.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at once when _xyzJumps is (1, 1, 1). Otherwise every cell from
        /// _currentNodePos to _currentNodePos + _xyzJumps - 1 must be in bounds; with _skipIDs true
        /// none may make CheckNodeForRegion return true for _regionIDs, and with it false all must.
        /// With (2, 1, 2) four cells are tested; a zero vector runs no iterations and returns true.
        /// </summary>
        public static bool CheckBetweenXYZJumps(Vector3 _xyzJumps, Vector3 _currentNodePos, List<int> _regionIDs, bool _skipIDs = false)
        {
            if (_xyzJumps != Vector3.one)
            {
                //Check xj, yj, and zj at the selected node from current node for existing nodes
                //First confirm if there is an existing node at the current node
                int xJump = 1;
                int yJump = 1;
                int zJump = 1;
                Vector3 nodePos = Vector3.zero;

                //Scan the area around the current node to determine if a check should be made
                for (int x = 0; x < (int)_xyzJumps.x; x += xJump)
                {
                    for (int y = 0; y < (int)_xyzJumps.y; y += yJump)
                    {
                        for (int z = 0; z < (int)_xyzJumps.z; z += zJump)
                        {
                            nodePos = new Vector3(_currentNodePos.x + x, _currentNodePos.y + y, _currentNodePos.z + z);

                            // Any out-of-bounds cell in the block fails the whole check.
                            if (CheckBoundariesLG.NodeWithinShipBounds(nodePos))
                            {
                                //If a region is found
                                if (RegionManager.Instance.CheckNodeForRegion(nodePos, _regionIDs, -1))
                                {
                                    //If we are skipping said region
                                    if (_skipIDs)
                                        return false;
                                }
                                //If a region is NOT found
                                else
                                {
                                    //If we are NOT skipping said region
                                    if (!_skipIDs)
                                        return false;
                                }
                            }
                            else
                            {
                                //Not in bounds
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Flood candidates need only be in bounds, of type None and not yet in the list; regions
        /// and jump blocks play no part.
        /// </summary>
        static void AddHidingNodeToList(List<PathNodeLG> _compareToNodeList, List<PathNodeLG> _addToNodeList, PathNodeLG _node)
        {
            bool foundNodeInList = false;
            //Check to see if the node is within the bounding box
            if (CheckBoundariesLG.NodeWithinShipBounds(_node.Position))
            {
                //Check to see if the node does NOT already exist and is eligible to be added
                if (LevelGeneration.Instance.nodeData[(int)_node.Position.x][(int)_node.Position.y][(int)_node.Position.z].nodeType == RoomStructure.None)
                {
                    foundNodeInList = false;

                    for (int i = 0; i < _compareToNodeList.Count; i++)
                    {
                        if (_compareToNodeList[i].Position == _node.Position)
                        {
                            foundNodeInList = true;
                            break;
                        }
                    }

                    //If the node does not exist in the list yet, add it to the nodelist to expand upon later
                    if (!foundNodeInList)
                        _addToNodeList.Add(_node);
                }
            }
        }
    }
}
