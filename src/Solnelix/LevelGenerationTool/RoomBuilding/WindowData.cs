/*
 * Checks a room's windows against a designated window region and records them on the node grid.
 * CheckWindowSides looks up the region ID for the named window region and places each window in
 * region space with its final rotation quadrant. A window passes when the node it tests is in that
 * region. SaveWindows then stores world-space copies on those nodes. Save reads the regionNode and
 * quadrant values that Check writes, so Check runs first.
 */
using UnityEngine;
using Solnelix.LevelGenerationTool.Regions;
using LG = Solnelix.LevelGenerationTool;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    [System.Serializable]
    public class WindowData : RoomAppendageData
    {
        #region Fields & properties

        /// <summary>
        /// Name passed to RegionManager.StringToRegionID to find the region that windows must face.
        /// </summary>
        private const string window = "Inaccessible";

        #endregion

        #region Public methods

        /// <summary>
        /// Copies are built from the room's window list with truncated world-space x, z and floor;
        /// nodes outside the ship bounds get no copy.
        /// </summary>
        public static void SaveWindows(Room _room)
        {
            if (_room != null)
            {
                Vector3 nodePos = Vector3.zero;

                for (int i = 0; i < _room.roomWindowData.Count; i++)
                {
                    WindowData data = new WindowData();

                    nodePos = ConvertLocalAppendageToWorldSpace(_room, _room.roomWindowData[i]);

                    data.x = (int)nodePos.x;
                    data.z = (int)nodePos.z;
                    data.floor = (int)nodePos.y;

                    data.joiningRoom = _room;
                    data.regionNode = _room.roomWindowData[i].regionNode;
                    data.rotationQuadrant = _room.roomWindowData[i].rotationQuadrant;
                    data.initialOrientation = _room.roomWindowData[i].initialOrientation;
                    data.currentOrientation = _room.roomWindowData[i].currentOrientation;
                    data.finalRotationQuadrant = _room.roomWindowData[i].finalRotationQuadrant;

                    if (LG.Generation.CheckBoundariesLG.NodeWithinShipBounds(data.regionNode))
                    {
                        LevelGeneration.Instance.nodeData[(int)data.regionNode.x][(int)data.regionNode.y][(int)data.regionNode.z].appendageData.Add(data);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when every window passes; a room with no windows returns true.
        /// </summary>
        public static bool CheckWindowSides(Room _room)
        {
            bool[] checks = new bool[_room.roomWindowData.Count];

            Vector3 currRegion = Vector3.zero;
            Vector3 adjRegion = Vector3.zero;

            int regID = RegionManager.Instance.StringToRegionID(window);

            int index = 0;      // Loop index
            int rotQuad = 0;    // Rotational Quadrant
            
            // An ID of 0 is treated as an unset region: a warning is logged, but the check still
            // runs with it.
            if (regID == 0)
            {
                Debug.LogWarning("Window alignment region has not been set.");
            }

            for (int i = 0; i < checks.Length; i++)
            {
                checks[i] = false;
            }

            foreach (WindowData d in _room.roomWindowData)
            {
                d.regionNode = ConvertAppendageToRegionSpace(_room, d);

                // Wrapped into 0–3 by one subtraction, since both terms run 0 to 3.
                rotQuad = d.rotationQuadrant + _room.rotationQuadrant;

                if (rotQuad >= 4)
                {
                    rotQuad -= 4;
                }

                d.finalRotationQuadrant = rotQuad;

                currRegion = d.regionNode;

                // The pattern is the reverse of floor joints: quadrants 0 and 1 test the window's
                // own node, while 2 and 3 test the node one step back in z or x.
                switch (rotQuad)
                {
                    case 0:
                        {
                            adjRegion = currRegion;

                            if (RegionManager.Instance.CheckNodeForRegion(adjRegion, regID))
                            {
                                checks[index] = true;
                            }

                            break;
                        }

                    case 1:
                        {
                            adjRegion = currRegion;

                            if (RegionManager.Instance.CheckNodeForRegion(adjRegion, regID))
                            {
                                checks[index] = true;
                            }

                            break;
                        }

                    case 2:
                        {
                            // North - negative
                            adjRegion = new Vector3(currRegion.x, currRegion.y, currRegion.z - 1);

                            if (RegionManager.Instance.CheckNodeForRegion(adjRegion, regID))
                            {
                                checks[index] = true;
                            }

                            break;
                        }

                    case 3:
                        {
                            // West - negative
                            adjRegion = new Vector3(currRegion.x - 1, currRegion.y, currRegion.z);

                            if (RegionManager.Instance.CheckNodeForRegion(adjRegion, regID))
                            {
                                checks[index] = true;
                            }

                            break;
                        }

                    // Any other quadrant leaves the entry false, which fails the room.
                    default:
                        break;
                }

                index++;
            }

            // A single failed window makes the result false.
            bool result = true;

            for (int i = 0; i < checks.Length; i++)
            {
                if (checks[i] == false)
                {
                    result = false;
                }
            }

            return result;
        }

        #endregion
    }
}
