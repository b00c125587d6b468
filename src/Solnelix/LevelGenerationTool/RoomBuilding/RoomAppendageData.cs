/*
 * Common data and grid helpers for everything attached to a room's edges. Each entry records an
 * edge cell (x, z, floor), its orientation before and after room rotation, an edge-derived
 * rotation quadrant and the region node it maps to. The subclasses' Check methods fill these
 * fields through ConvertAppendageToRegionSpace, and their Save methods store world-space copies on
 * LevelGeneration's nodeData. The static lookups then find, test or remove entries on a node by
 * type and orientation, and RemoveRoomAppendages takes a room's entries off the grid again.
 */
using UnityEngine;
using System.Collections.Generic;
using Solnelix.LevelGenerationTool.Generation;
using Solnelix.LevelGenerationTool.LevelSettings;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    [System.Serializable]
    public class RoomAppendageData
    {
        #region Fields & properties

        /// <summary>
        /// Region-grid index of the node the entry belongs to; written by
        /// ConvertAppendageToRegionSpace.
        /// </summary>
        public Vector3 regionNode = Vector3.zero;

        /// <summary>
        /// initialOrientation is the edge direction in the unrotated room; currentOrientation is
        /// that direction after the room's rotation, reset and recomputed on every conversion.
        /// </summary>
        public Orientation initialOrientation;
        public Orientation currentOrientation;

        /// <summary>
        /// The room a stored copy came from; set by the Save methods.
        /// </summary>
        public Room joiningRoom;

        /// <summary>
        /// On a room's own entries these are room-grid cells; on the copies the Save methods store,
        /// they hold truncated world-space coordinates instead.
        /// </summary>
        public int x;
        public int z;
        public int floor;

        /// <summary>
        /// rotationQuadrant comes from which edge of the room grid the entry touches;
        /// finalRotationQuadrant adds the room's own quadrant, wrapped to 0–3.
        /// </summary>
        public int rotationQuadrant;
        public int finalRotationQuadrant;

        /// <summary>
        /// Scratch reference to the node list the static helpers are working on; nothing reads it
        /// between calls.
        /// </summary>
        private static List<RoomAppendageData> appData;

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the first entry on the node that is a T (subclasses count too) and, unless
        /// _orient is None, has that current orientation. Returns null when nothing matches or the
        /// node lies outside the ship.
        /// </summary>
        public static T FindAppendageAtNode<T>(Vector3 _regionNode, Orientation _orient = Orientation.None) where T : RoomAppendageData
        {
            if (CheckBoundariesLG.NodeWithinShipBounds(_regionNode))
            {
                appData = LevelGeneration.Instance.nodeData[(int)_regionNode.x][(int)_regionNode.y][(int)_regionNode.z].appendageData;

                for (int i = 0; i < appData.Count; i++)
                {
                    if (appData[i] is T)
                    {
                        if (_orient != Orientation.None)
                        {
                            if (appData[i].currentOrientation == _orient) { return appData[i] as T; }
                        }
                        else
                        {
                            return appData[i] as T;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same search as FindAppendageAtNode but reports only whether a match exists.
        /// </summary>
        public static bool CheckAppendageList<T>(Vector3 _regionNode, Orientation _orient = Orientation.None) where T : RoomAppendageData
        {
            if (CheckBoundariesLG.NodeWithinShipBounds(_regionNode))
            {
                appData = LevelGeneration.Instance.nodeData[(int)_regionNode.x][(int)_regionNode.y][(int)_regionNode.z].appendageData;

                for (int i = 0; i < appData.Count; i++)
                {
                    if (appData[i] is T)
                    {
                        if (_orient != Orientation.None)
                        {
                            if (appData[i].currentOrientation == _orient) { return true; }
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Takes the room's windows, external edges, doors, floor joints and line-of-sight joints
        /// off the grid; wall joints and no-culling entries are not touched here.
        /// </summary>
        public static void RemoveRoomAppendages(Room _currRoom)
        {
            if (_currRoom.roomWindowData.Count > 0)
            {
                RemoveAppendageData(_currRoom.roomWindowData);
            }

            if (_currRoom.roomExternalEdgeData.Count > 0)
            {
                RemoveAppendageData(_currRoom.roomExternalEdgeData);
            }

            if (_currRoom.roomDoorData.Count > 0)
            {
                RemoveAppendageData(_currRoom.roomDoorData);
            }

            if (_currRoom.roomFloorJointData.Count > 0)
            {
                RemoveAppendageData(_currRoom.roomFloorJointData);
            }

            if (_currRoom.LOSJointData.Count > 0)
            {
                RemoveAppendageData(_currRoom.LOSJointData);
            }
        }

        /// <summary>
        /// For each room entry, removes every stored T on its region node with the same current
        /// orientation, so matching is by type and orientation only, not by joiningRoom. Two rooms'
        /// entries that share a node and orientation are therefore both removed.
        /// </summary>
        public static void RemoveAppendageData<T>(List<T> _roomAppendages) where T : RoomAppendageData
        {
            Vector3 currRegionNode = Vector3.zero;

            for (int i = 0; i < _roomAppendages.Count; i++)
            {
                currRegionNode = _roomAppendages[i].regionNode;

                if (CheckBoundariesLG.NodeWithinShipBounds(currRegionNode))
                {
                    appData = LevelGeneration.Instance.nodeData[(int)currRegionNode.x][(int)currRegionNode.y][(int)currRegionNode.z].appendageData;

                    for (int j = 0; j < appData.Count; j++)
                    {
                        if (appData[j] is T)
                        {
                            if (appData[j].currentOrientation == _roomAppendages[i].currentOrientation)
                            {
                                appData.RemoveAt(j);
                                // Stepping j back keeps the loop on the item that shifted into the
                                // removed slot.
                                j--;
                            }
                        }
                    }
                }
            }

            // Door removal also drops one DoorConnections entry per door from the end of that
            // list, so it undoes this room's connections only when they were the last ones added.
            if (typeof(T) == typeof(DoorData))
            {
                for (int i = 0; i < _roomAppendages.Count; i++)
                {
                    LevelGeneration.Instance.DoorConnections.RemoveAt(LevelGeneration.Instance.DoorConnections.Count - 1);
                }
            }
        }

        /// <summary>
        /// Removes only the first matching entry and reports whether one was found.
        /// </summary>
        public static bool RemoveAppendageFromList<T>(Vector3 _regionNode, Orientation _orient) where T : RoomAppendageData
        {
            if (CheckBoundariesLG.NodeWithinShipBounds(_regionNode))
            {
                appData = LevelGeneration.Instance.nodeData[(int)_regionNode.x][(int)_regionNode.y][(int)_regionNode.z].appendageData;

                for (int i = 0; i < appData.Count; i++)
                {
                    if (appData[i] is T && (appData[i].currentOrientation == _orient))
                    {
                        appData.RemoveAt(i);

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Maps an entry's room-grid cell to a region node. As side effects it resets
        /// currentOrientation, sets rotationQuadrant from the edge the cell lies on, and swaps the
        /// orientation for room quadrants 1 and 3.
        /// </summary>
        public static Vector3 ConvertAppendageToRegionSpace(Room _room, RoomAppendageData _appendage)
        {
            Vector3 regionPosition = Vector3.zero;

            // Floor
            regionPosition.y = _appendage.floor;

            // Reset current orientation
            _appendage.currentOrientation = _appendage.initialOrientation;

            // The edge tests run in order and later ones win: z 0 gives 0, x 0 gives 1, z at
            // GridSize.z gives 2, x at GridSize.x gives 3, and the 0,0 corner is settled by
            // orientation. A cell on none of these edges keeps its previous quadrant.
            if (_appendage.z == 0)
            {
                if (_appendage.x != _room.GridSize.x)
                {
                    _appendage.rotationQuadrant = 0;
                }
            }

            if (_appendage.x == 0)
            {
                if (_appendage.z != _room.GridSize.z)
                {
                    _appendage.rotationQuadrant = 1;
                }
            }

            if (_appendage.z == _room.GridSize.z)
            {
                _appendage.rotationQuadrant = 2;
            }

            if (_appendage.x == _room.GridSize.x)
            {
                _appendage.rotationQuadrant = 3;
            }

            if (_appendage.x == 0 && _appendage.z == 0)
            {
                if (_appendage.initialOrientation == Orientation.Horizontal)
                {
                    _appendage.rotationQuadrant = 0;
                }
                else
                {
                    _appendage.rotationQuadrant = 1;
                }
            }

            // Room quadrants 1 and 3 turn the grid a quarter, so x and z swap and the orientation
            // flips; quadrant 2 mirrors both axes. Example: with GridSize x 4, a horizontal entry
            // at x 1, z 0 in room quadrant 1 gives region x 0, z 4-1-1 = 2, and becomes Vertical.
            switch (_room.rotationQuadrant)
            {
                case 0:
                    {
                        regionPosition.x = _appendage.x;
                        regionPosition.z = _appendage.z;

                        break;
                    }

                case 1:
                    {
                        if (_appendage.initialOrientation == Orientation.Horizontal)
                        {
                            regionPosition.x = _appendage.z;
                            regionPosition.z = _room.GridSize.x - _appendage.x - 1;

                            _appendage.currentOrientation = Orientation.Vertical;
                        }
                        else
                        {
                            regionPosition.x = _appendage.z;
                            regionPosition.z = _room.GridSize.x - _appendage.x;

                            _appendage.currentOrientation = Orientation.Horizontal;
                        }

                        break;
                    }

                case 2:
                    {
                        if (_appendage.initialOrientation == Orientation.Horizontal)
                        {
                            regionPosition.x = _room.GridSize.x - _appendage.x - 1;
                            regionPosition.z = _room.GridSize.z - _appendage.z;

                            _appendage.currentOrientation = Orientation.Horizontal;
                        }
                        else
                        {
                            regionPosition.x = _room.GridSize.x - _appendage.x;
                            regionPosition.z = _room.GridSize.z - _appendage.z - 1;

                            _appendage.currentOrientation = Orientation.Vertical;
                        }

                        break;
                    }

                case 3:
                    {
                        if (_appendage.initialOrientation == Orientation.Horizontal)
                        {
                            regionPosition.x = _room.GridSize.z - _appendage.z;
                            regionPosition.z = _appendage.x;

                            _appendage.currentOrientation = Orientation.Vertical;
                        }
                        else
                        {
                            regionPosition.x = _room.GridSize.z - _appendage.z - 1;
                            regionPosition.z = _appendage.x;

                            _appendage.currentOrientation = Orientation.Horizontal;
                        }

                        break;
                    }

                // Any other room quadrant leaves x and z at 0, so only the room offsets below
                // apply.
                default: { break; }
            }

            // The room's region node and its minimum boundary node shift the local result onto the
            // ship grid.
            regionPosition = _room.RegionNode + _room.MinBoundaryNode + regionPosition;

            return regionPosition;
        }

        /// <summary>
        /// Turns a stored world-space entry back into region coordinates: it subtracts the ship
        /// position and the half-cuboid offset along the edge, then divides by the cuboid size.
        /// Only y is rounded. Example with ShipPos 0 and CuboidDim (4,3,4): horizontal x 6, z 8,
        /// floor 4 gives x 1, z 2 and y round(0.83) = 1.
        /// </summary>
        public static Vector3 ConvertWorldAppendageToRegionNode(RoomAppendageData _appendage)
        {
            Vector3 result = Vector3.zero;

            if (_appendage.initialOrientation == Orientation.Horizontal)
            {
                if (_appendage.currentOrientation == Orientation.Horizontal)
                {
                    result.x = ((_appendage.x - Settings.ShipPos.x - ((Settings.CuboidDim.x) * 0.5f)) / Settings.CuboidDim.x);
                    result.z = ((_appendage.z - Settings.ShipPos.z) / Settings.CuboidDim.z);
                }
                else
                {
                    result.x = ((_appendage.x - Settings.ShipPos.x) / Settings.CuboidDim.x);
                    result.z = ((_appendage.z - Settings.ShipPos.z - ((Settings.CuboidDim.z) * 0.5f)) / Settings.CuboidDim.z);
                }
            }
            else
            {
                if (_appendage.currentOrientation == Orientation.Vertical)
                {
                    result.x = ((_appendage.x - Settings.ShipPos.x) / Settings.CuboidDim.x);
                    result.z = ((_appendage.z - Settings.ShipPos.z - ((Settings.CuboidDim.z) * 0.5f)) / Settings.CuboidDim.z);
                }
                else
                {
                    result.x = ((_appendage.x - Settings.ShipPos.x - ((Settings.CuboidDim.x) * 0.5f)) / Settings.CuboidDim.x);
                    result.z = ((_appendage.z - Settings.ShipPos.z) / Settings.CuboidDim.z);
                }
            }

            result.y = (Mathf.Round((_appendage.floor - Settings.ShipPos.y - ((Settings.CuboidDim.y) * 0.5f)) / Settings.CuboidDim.y));

            return result;
        }

        // Converts the object that has been saved to its world space for positioning purposes
        public static Vector3 ConvertLocalAppendageToWorldSpace(Room _room, RoomAppendageData _appendage)
        {
            // Puts the point at the middle of the edge and half a storey up: a horizontal edge is
            // centred in x and lies on a z boundary, and a vertical one the reverse. With
            // CuboidDim (4,3,4), horizontal x 1, z 0, floor 0 gives local (6, 1.5, 0) before the
            // room's transform.
            Vector3 floorPos = Vector3.zero;

            floorPos.y = ((_appendage.floor + 0.5f) * Settings.CuboidDim.y);

            if (_appendage.initialOrientation == Orientation.Horizontal)
            {
                floorPos.x = ((_appendage.x + 0.5f) * Settings.CuboidDim.x);
                floorPos.z = (_appendage.z) * Settings.CuboidDim.z;
            }
            else
            {
                floorPos.x = (_appendage.x) * Settings.CuboidDim.x;
                floorPos.z = ((_appendage.z + 0.5f) * Settings.CuboidDim.z);
            }

            // localToWorldMatrix applies the room's position, rotation and scale, so edge points
            // move with a rotated room.
            floorPos = _room.transform.localToWorldMatrix.MultiplyPoint(floorPos);

            return floorPos;
        }

        /// <summary>
        /// Door overload with the same edge-centre placement, but the cell and floor come from
        /// _appendagePosition rather than the entry's own fields.
        /// </summary>
        public static Vector3 ConvertLocalAppendageToWorldSpace(Room _room, DoorData _appendage, Vector3 _appendagePosition)
        {
            Vector3 floorPos = Vector3.zero;

            floorPos.y = ((_appendagePosition.y + 0.5f) * Settings.CuboidDim.y);

            if (_appendage.initialOrientation == Orientation.Horizontal)
            {
                floorPos.x = ((_appendagePosition.x + 0.5f) * Settings.CuboidDim.x);
                floorPos.z = (_appendagePosition.z) * Settings.CuboidDim.z;
            }
            else
            {
                floorPos.x = (_appendagePosition.x) * Settings.CuboidDim.x;
                floorPos.z = ((_appendagePosition.z + 0.5f) * Settings.CuboidDim.z);
            }

            floorPos = _room.transform.localToWorldMatrix.MultiplyPoint(floorPos);

            return floorPos;
        }

        #endregion
    }
}
