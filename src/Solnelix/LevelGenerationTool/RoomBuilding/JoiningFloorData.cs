/*
 * Validates a room's floor joints against the regions beside them, then records them on the
 * level's node grid. CheckFloorJoints converts each joint from room-grid cells to a region node,
 * fixes its final rotation quadrant and tests a nearby node against the room's custom region IDs.
 * SaveFloorJoints then stores a world-space copy of each joint on the node that check found. Check
 * must run first, because Save reads the regionNode and finalRotationQuadrant values that Check
 * writes back onto the room's own joint objects.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    [System.Serializable]
    public class JoiningFloorData : RoomAppendageData
    {
        #region Public methods

        /// <summary>
        /// Stores a copy of every floor joint of the room on the node at its regionNode; the room's
        /// own list is left unchanged, and a null room does nothing.
        /// </summary>
        public static void SaveFloorJoints(Room _room)
        {
            if (_room != null)
            {
                Vector3 nodePos = Vector3.zero;

                for (int i = 0; i < _room.roomFloorJointData.Count; i++)
                {
                    JoiningFloorData data = new JoiningFloorData();

                    JoiningFloorData origData = _room.roomFloorJointData[i];

                    nodePos = ConvertLocalAppendageToWorldSpace(_room, origData);
                    
                    // The copy's x, z and floor hold world-space units, not room-grid cells; the
                    // int cast truncates toward zero, so 6.9 becomes 6 and -0.5 becomes 0.
                    data.x = (int)nodePos.x;
                    data.z = (int)nodePos.z;
                    data.floor = (int)nodePos.y;

                    data.joiningRoom = _room;
                    data.regionNode = origData.regionNode;
                    data.rotationQuadrant = origData.rotationQuadrant;
                    data.initialOrientation = origData.initialOrientation;
                    data.currentOrientation = origData.currentOrientation;
                    data.finalRotationQuadrant = origData.finalRotationQuadrant;

                    // No bounds test is made here, so every joint's regionNode must index inside
                    // nodeData.
                    LevelGeneration.Instance.nodeData[(int)data.regionNode.x][(int)data.regionNode.y][(int)data.regionNode.z].appendageData.Add(data);

                }
            }
        }

        /// <summary>
        /// Returns true only when every tested joint's node carries one of the room's custom region
        /// IDs; an empty joint list yields true. When _jfd is given, only that joint is converted
        /// and tested, and the loop stops after one pass.
        /// </summary>
        public static bool CheckFloorJoints(Room _room, JoiningFloorData _jfd = null)
        {
            Vector3 currRegion = Vector3.zero;
            Vector3 adjRegion = Vector3.zero;

            bool[] checks = new bool[_room.roomFloorJointData.Count];

            int rotQuad = 0;
            int index = 0;

            // A joint passes when the node it tests holds any one of these IDs.
            List<int> regIDs = _room.regionsCustomIDs;

            for (int i = 0; i < checks.Length; i++)
            {
                checks[i] = false;
            }

            JoiningFloorData f;

            foreach (JoiningFloorData e in _room.roomFloorJointData)
            {
                f = e;

                if (_jfd != null)
                {
                    f = _jfd;
                }

                // Conversion also rewrites the joint's rotationQuadrant and currentOrientation, so
                // the sum below uses the edge-derived quadrant.
                f.regionNode = ConvertAppendageToRegionSpace(_room, f);

                // Both terms run 0 to 3, so one subtraction keeps the sum in range: joint quadrant
                // 3 plus room quadrant 2 gives 5, then 1.
                rotQuad = f.rotationQuadrant + _room.rotationQuadrant;

                if (rotQuad >= 4)
                {
                    rotQuad -= 4;
                }

                currRegion = f.regionNode;

                f.finalRotationQuadrant = rotQuad;

                // Quadrant 0 tests the node one step back in z, quadrant 1 the node one step back
                // in x, and quadrants 2 and 3 the joint's own converted node.
                switch (rotQuad)
                {
                    case 0:
                        adjRegion = new Vector3(currRegion.x, currRegion.y, currRegion.z - 1);

                        if (Regions.RegionManager.Instance.CheckNodeForRegion(adjRegion, regIDs))
                        {
                            checks[index] = true;
                        }

                        break;

                    case 1:
                        adjRegion = new Vector3(currRegion.x - 1, currRegion.y, currRegion.z);
                        
                        if (Regions.RegionManager.Instance.CheckNodeForRegion(adjRegion, regIDs))
                        {
                            checks[index] = true;
                        }

                        break;

                    case 2:
                        adjRegion = f.regionNode;
                        
                        if (Regions.RegionManager.Instance.CheckNodeForRegion(adjRegion, regIDs))
                        {
                            checks[index] = true;
                        }

                        break;

                    case 3:
                        adjRegion = f.regionNode;
                        
                        if (Regions.RegionManager.Instance.CheckNodeForRegion(adjRegion, regIDs))
                        {
                            checks[index] = true;
                        }

                        break;

                    default:
                        break;
                }

                index++;

                if (_jfd != null) { break; }
            }

            // A single false entry among the joints tested (the first index entries) makes the
            // whole result false.
            bool result = true;

            for (int i = 0; i < index; i++)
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
