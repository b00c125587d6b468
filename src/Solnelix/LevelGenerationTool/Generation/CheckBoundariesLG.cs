/*
 * Bounds checks for the generation grid. FindMinInitBounds and FindMaxInitBounds turn a room's
 * grid size and pivot cell into offsets from that pivot for the rotated room. NodeOutwithRoom
 * tests a cell against the box those offsets describe around the room's RegionNode. The other
 * checks compare grid cells with the ship's cell counts, and world positions with the ship's
 * position and dimensions from LevelSettings.
 */
using Solnelix.LevelGenerationTool.LevelSettings;
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Generation {
    public sealed class CheckBoundariesLG
    {
        // this is the furthest -x/-y/-z north east south west relative to world position of this room
        // if room is at world's origin and the north-/west-/east-/southmost point is 2 away, this returns (-2, 0, -2)
        public static Vector3 FindMinInitBounds(Room _room, Vector3 _roomNode)
        {
            // At rotation 0 the minimum is the negated pivot, and y never changes with rotation.
            // Example: GridSize (4,1,3) and pivot (1,0,2) give (-1,0,-2) at rotation 0, (-2,0,-3)
            // at 1, (-3,0,-1) at 2 and (-1,0,-1) at 3.
            int minX = (int)-_roomNode.x;
            int minY = (int)-_roomNode.y;
            int minZ = (int)-_roomNode.z;

            switch (_room.rotationQuadrant)
            {
                // 0 = original rotation (0 degrees/north)
                // 1 = 90 degrees/east
                // 2 = 180 degrees/south
                // 3 = 270 degrees/west
                // the switch statement transforms the grid to match the rotation and
                // find which spot on this transformed grid is at the most -x/-z
                case 0:
                    break;
                case 1:
                    minX = (int)-_roomNode.z;
                    minZ = (int)(_roomNode.x - _room.GridSize.x);
                    break;
                case 2:
                    minX = (int)(_roomNode.x - _room.GridSize.x);
                    minZ = (int)(_roomNode.z - _room.GridSize.z);
                    break;
                case 3:
                    minX = (int)(_roomNode.z - _room.GridSize.z);
                    minZ = (int)-_roomNode.x;
                    break;
                // An unknown quadrant logs a message, deletes the room and still returns the
                // unrotated offsets computed above.
                default:
                    Debug.Log("MinInitBounds: " + _room.name + " has an invalid rotation.");
                    LevelGeneration.Instance.DeleteRoom(_room);
                    break;
            }

            return new Vector3(minX, minY, minZ);
        }

        // this is the furthest +x/+y/+z north east south west relative to world position of this room
        // this is the same as before, except we want to return a positive value
        public static Vector3 FindMaxInitBounds(Room _room, Vector3 _roomNode)
        {
            // Together with the minimum, the span on each axis equals the grid size, with x and z
            // swapped at rotations 1 and 3. The example pivot gives (3,1,1) at rotation 0, (1,1,1)
            // at 1, (1,1,2) at 2 and (2,1,3) at 3. These maxima are exclusive, as NodeOutwithRoom
            // treats them.
            int maxX = (int)(_room.GridSize.x - _roomNode.x);
            int maxY = (int)(_room.GridSize.y - _roomNode.y);
            int maxZ = (int)(_room.GridSize.z - _roomNode.z);

            switch (_room.rotationQuadrant)
            {
                // 0 = original rotation (0 degrees/north)
                // 1 = 90 degrees/east
                // 2 = 180 degrees/south
                // 3 = 270 degrees/west
                // the switch statement transforms the grid to match the rotation and
                // find which spot on this transformed grid is at the most +x/+z
                case 0:
                    break;
                case 1:
                    maxX = (int)(_room.GridSize.z - _roomNode.z);
                    maxZ = (int)_roomNode.x;
                    break;
                case 2:
                    maxX = (int)_roomNode.x;
                    maxZ = (int)_roomNode.z;
                    break;
                case 3:
                    maxX = (int)_roomNode.z;
                    maxZ = (int)(_room.GridSize.x - _roomNode.x);
                    break;
                default:
                    Debug.Log("MaxInitBounds: " + _room.name + " has an invalid rotation.");
                    LevelGeneration.Instance.DeleteRoom(_room);
                    break;
            }

            return new Vector3(maxX, maxY, maxZ);
        }

        /// <summary>
        /// A valid cell has 0 &lt;= c &lt; ShipCubesCount on every axis; with counts (10,3,10),
        /// (9,2,0) passes and (10,0,0) fails.
        /// </summary>
        public static bool NodeWithinShipBounds(Vector3 _node)
        {
            if (_node.x >= LevelSettings.Settings.ShipCubesCount.x)
            {
                return false;
            }
            if (_node.y >= LevelSettings.Settings.ShipCubesCount.y)
            {
                return false;
            }
            if (_node.z >= LevelSettings.Settings.ShipCubesCount.z)
            {
                return false;
            }
            if (_node.x < 0)
            {
                return false;
            }
            if (_node.y < 0)
            {
                return false;
            }
            if (_node.z < 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when x or z equals 0 or the ship's cell count on that axis; y is not checked.
        /// </summary>
        public static bool NodeAlongShipBounds(Vector3 _node)
        {
            if (_node.x == LevelSettings.Settings.ShipCubesCount.x)
            {
                return true;
            }
            if (_node.z == LevelSettings.Settings.ShipCubesCount.z)
            {
                return true;
            }
            if (_node.x == 0)
            {
                return true;
            }
            if (_node.z == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The room covers RegionNode + MinBoundaryNode up to but not including RegionNode +
        /// MaxBoundaryNode. With RegionNode (5,0,5), min (-1,0,-2) and max (3,1,1), it spans x 4-7,
        /// y 0 and z 3-5, so (8,0,4) is outside and (7,0,5) is inside.
        /// </summary>
        public static bool NodeOutwithRoom(Room _room, Vector3 _node)
        {
            Vector3 roomMin = _room.RegionNode + _room.MinBoundaryNode;
            Vector3 roomMax = _room.RegionNode + _room.MaxBoundaryNode;

            if (_node.x >= roomMax.x)
            {
                return true;
            }
            if (_node.z >= roomMax.z)
            {
                return true;
            }
            if (_node.y >= roomMax.y)
            {
                return true;
            }

            if (_node.x < roomMin.x)
            {
                return true;
            }
            if (_node.y < roomMin.y)
            {
                return true;
            }
            if (_node.z < roomMin.z)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every comparison is strict, so a position exactly on the ship's lower or upper face
        /// counts as outside.
        /// </summary>
        public static bool WorldPositionInShipBounds(Vector3 _position)
        {
            Vector3 max = 
                LevelSettings.Settings.ShipPos +
                LevelSettings.Settings.ShipDim;

            if (_position.x > LevelSettings.Settings.ShipPos.x)
            {
                if (_position.y > LevelSettings.Settings.ShipPos.y)
                {
                    if (_position.z > LevelSettings.Settings.ShipPos.z)
                    {
                        if (_position.x < max.x)
                        {
                            if (_position.y < max.y)
                            {
                                if (_position.z < max.z)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
