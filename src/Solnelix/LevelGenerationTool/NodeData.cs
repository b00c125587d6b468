/*
 * Stores the per-cell state of the ship grid, with static helpers that read LevelGeneration's
 * nodeData grid. Each NodeData records occupancy, the room and region type covering it, its grid
 * coordinate and six connection flags indexed 0 to 5 as up, down, left, right, forward, back. The
 * search helpers turn a world position into a grid cell through RegionManager, then collect rooms
 * or cells inside a circle on that cell's floor. Their working values live in static fields shared
 * by every call. Connect and Disconnect use GetNodeDirection and GetOppositeDirection to set
 * matching flags on both cells, so a pair always agrees.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix.LevelGenerationTool.Lighting;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.LevelSettings;
using Solnelix.LevelGenerationTool.RoomBuilding;
using Solnelix.LevelGenerationTool.Generation;

namespace Solnelix.LevelGenerationTool
{
    public sealed class NodeData
    {
        public bool occupied;
        public bool hasPipe;
        public Room nodeRoom;
        public PrimaryRegionType primaryRegion;
        public RoomStructure nodeType = RoomStructure.None;
        public int lengthFromHidingRoom = 500;
        /// <summary>
        /// Grid coordinate of this cell; GetNodeDirection compares these, so it has to be set
        /// before Connect or Disconnect can pick a direction.
        /// </summary>
        public Vector3 regionNode = Vector3.zero;
        public bool[] connectedNodesUDLRFB = new bool[6];
        public List<RoomAppendageData> appendageData = new List<RoomAppendageData>();
        public List<GenericLight> nodeLights = new List<GenericLight>();

        public NodeData()
        {
            occupied = false;
            hasPipe = false;
            nodeType = RoomStructure.None;
            lengthFromHidingRoom = 500;
            nodeRoom = null;
            primaryRegion = PrimaryRegionType.None;
            connectedNodesUDLRFB = new bool[6];
            appendageData = new List<RoomAppendageData>();
            nodeLights = new List<GenericLight>();

            if (directions == null)
            {
                directions = new List<Vector3>();
            }
        }

        /// <summary>
        /// Static scratch values shared by both search methods and overwritten on each call, so
        /// nothing stored here lasts past the next search.
        /// </summary>
        private static List<Vector3> directions = new List<Vector3>();
        private static Vector3 node = Vector3.zero;
        private static Room tempRoom = null;
        private static NodeData tempNode = null;
        private static int nodeX = 0;
        private static int nodeY = 0;
        private static int nodeZ = 0;

        /// <summary>
        /// Appends each distinct room found within the circle to _storeRooms without clearing the
        /// list, and stamps each newly added room's fiendLightIDFrame with the current frame count.
        /// Offsets run from -_radius to _radius - 1 on x and z and must also satisfy x*x + z*z &lt;
        /// _radius*_radius; for _radius 2 only the nine offsets from -1 to 1 on both axes pass.
        /// </summary>
        public static void SurroundingNodeRooms(int _radius, Vector3 _worldPosition, List<Room> _storeRooms)
        {
            // Only the floor (y) of this cell is searched; the float coordinates are truncated to
            // ints.
            node = RegionManager.Instance.ConvertPointToRegionNode(_worldPosition);
            tempRoom = null;
            nodeX = (int)node.x;
            nodeY = (int)node.y;
            nodeZ = (int)node.z;
            var square = Mathf.Pow(_radius, 2);
            Vector3 position = Vector3.zero;

            for (int x = -_radius; x < _radius; x++)
            {
                for (int z = -_radius; z < _radius; z++)
                {
                    position.x = nodeX + x;
                    position.y = nodeY;
                    position.z = nodeZ + z;

                    // The bounds check runs first, so the nodeData lookup below never indexes
                    // outside the ship grid.
                    if (CheckBoundariesLG.NodeWithinShipBounds(position) &&
                        Mathf.Pow(x, 2) + Mathf.Pow(z, 2) < square)
                    {
                        tempRoom = LevelGeneration.Instance.nodeData[nodeX + x][nodeY][nodeZ + z].nodeRoom;

                        // Contains stops a room that spans several cells from being added more
                        // than once.
                        if (tempRoom != null && !_storeRooms.Contains(tempRoom))
                        {
                            tempRoom.fiendLightIDFrame = Time.frameCount;
                            _storeRooms.Add(tempRoom);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same circular search as SurroundingNodeRooms, but it appends every in-bounds cell with
        /// no duplicate check and no frame stamp, so two calls with one list give every entry
        /// twice.
        /// </summary>
        public static void SurroundingNodeData(int _radius, Vector3 _worldPosition, List<NodeData> _storeNodes)
        {
            node = RegionManager.Instance.ConvertPointToRegionNode(_worldPosition);
            tempNode = null;
            nodeX = (int)node.x;
            nodeY = (int)node.y;
            nodeZ = (int)node.z;
            var square = Mathf.Pow(_radius, 2);
            Vector3 position = Vector3.zero;

            for (int x = -_radius; x < _radius; x++)
            {
                for (int z = -_radius; z < _radius; z++)
                {
                    position.x = nodeX + x;
                    position.y = nodeY;
                    position.z = nodeZ + z;

                    if (CheckBoundariesLG.NodeWithinShipBounds(position) &&
                        Mathf.Pow(x, 2) + Mathf.Pow(z, 2) < square)
                    {
                        tempNode = LevelGeneration.Instance.nodeData[nodeX + x][nodeY][nodeZ + z];                        
                        _storeNodes.Add(tempNode);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a connection index to its unit vector, filling the lookup table on first use; an
        /// index outside 0 to 5 throws from the list indexer.
        /// </summary>
        public static Vector3 CanSeeToDirection(int _canSeeIndex)
        {
            if (directions.Count == 0)
            {
                directions.Add(Vector3.up);
                directions.Add(Vector3.down);
                directions.Add(Vector3.left);
                directions.Add(Vector3.right);
                directions.Add(Vector3.forward);
                directions.Add(Vector3.back);
            }
            return directions[_canSeeIndex];
        }

        /// <summary>
        /// Inverse of CanSeeToDirection; any vector other than the six axis units, such as a
        /// diagonal, returns -1.
        /// </summary>
        public static int DirectionToCanSee(Vector3 _direction)
        {
            if (_direction == Vector3.up)
            {
                return 0;
            }
            else if (_direction == Vector3.down)
            {
                return 1;
            }
            else if (_direction == Vector3.left)
            {
                return 2;
            }
            else if (_direction == Vector3.right)
            {
                return 3;
            }
            else if (_direction == Vector3.forward)
            {
                return 4;
            }
            else if (_direction == Vector3.back)
            {
                return 5;
            }
            return -1;
        }

        /// <summary>
        /// Maps an index to the index of the reverse direction, pairing 0-1, 2-3 and 4-5; an
        /// invalid index is logged and returns 0.
        /// </summary>
        public static int GetOppositeDirection(int _canSeeDirection)
        {
            switch (_canSeeDirection)
            {
                case 0:
                    return 1;
                case 1:
                    return 0;
                case 2:
                    return 3;
                case 3:
                    return 2;
                case 4:
                    return 5;
                case 5:
                    return 4;
                default:
                    Debug.Log("Invalid can see");
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Marks the link on both cells: if data1 lies below data2, data1 gets its up flag (0) and
        /// data2 its down flag (1). Two cells with the same coordinate give -1, and nothing
        /// changes.
        /// </summary>
        public static void Connect(NodeData _data1, NodeData _data2)
        {
            var dir = GetNodeDirection(_data1, _data2);

            if (dir != -1)
            {
                _data1.connectedNodesUDLRFB[dir] = true;
                _data2.connectedNodesUDLRFB[GetOppositeDirection(dir)] = true;
            }
        }

        public static void Disconnect(NodeData _data1, NodeData _data2)
        {
            var dir = GetNodeDirection(_data1, _data2);

            if (dir != -1)
            {
                _data1.connectedNodesUDLRFB[dir] = false;
                _data2.connectedNodesUDLRFB[GetOppositeDirection(dir)] = false;
            }
        }

        /// <summary>
        /// Axes are tested in the order y, x, z, so cells that differ on several axes get the y
        /// direction; for example (3,0,2) against (1,0,2) returns 2 (left) because the second cell
        /// has the lower x.
        /// </summary>
        public static int GetNodeDirection(NodeData _data1, NodeData _data2)
        {
            if (_data1.regionNode.y < _data2.regionNode.y)
            {
                return 0;
            }
            else if (_data1.regionNode.y > _data2.regionNode.y)
            {
                return 1;
            }
            else if (_data1.regionNode.x > _data2.regionNode.x)
            {
                return 2;
            }
            else if (_data1.regionNode.x < _data2.regionNode.x)
            {
                return 3;
            }
            else if (_data1.regionNode.z < _data2.regionNode.z)
            {
                return 4;
            }
            else if (_data1.regionNode.z > _data2.regionNode.z)
            {
                return 5;
            }
            return -1;
        }
    }
}
