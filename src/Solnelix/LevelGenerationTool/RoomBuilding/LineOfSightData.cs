/*
 * Handles a room's line-of-sight joints. CheckLOSSides works out each joint's region node and
 * final rotation quadrant without testing any neighbour. SaveLOSJoints then places world-space
 * copies of the joints on those nodes. Save relies on the values Check writes back, so Check must
 * run first.
 */
using UnityEngine;
using LG = Solnelix.LevelGenerationTool;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    [System.Serializable]
    public sealed class LineOfSightData : RoomAppendageData
    {
        #region Public methods

        /// <summary>
        /// Each copy takes truncated world coordinates for x, z and floor; copies whose regionNode
        /// lies outside the ship bounds are dropped rather than stored.
        /// </summary>
        public static void SaveLOSJoints(Room _room)
        {
            if (_room != null)
            {
                Vector3 nodePos = Vector3.zero;

                for (int i = 0; i < _room.LOSJointData.Count; i++)
                {
                    LineOfSightData data = new LineOfSightData();

                    LineOfSightData origData = _room.LOSJointData[i];

                    nodePos = ConvertLocalAppendageToWorldSpace(_room, origData);

                    data.x = (int)nodePos.x;
                    data.z = (int)nodePos.z;
                    data.floor = (int)nodePos.y;

                    data.joiningRoom = _room;
                    data.regionNode = origData.regionNode;
                    data.rotationQuadrant = origData.rotationQuadrant;
                    data.initialOrientation = origData.initialOrientation;
                    data.currentOrientation = origData.currentOrientation;
                    data.finalRotationQuadrant = origData.finalRotationQuadrant;

                    if (LG.Generation.CheckBoundariesLG.NodeWithinShipBounds(data.regionNode))
                    {
                        LevelGeneration.Instance.nodeData[(int)data.regionNode.x][(int)data.regionNode.y][(int)data.regionNode.z].appendageData.Add(data);
                    }
                }
            }
        }

        public static void CheckLOSSides(Room _room)
        {
            int rotQuad = 0;

            foreach (LineOfSightData s in _room.LOSJointData)
            {
                // Nothing is tested here; the method only writes regionNode, currentOrientation,
                // rotationQuadrant and finalRotationQuadrant back onto each joint.
                s.regionNode = ConvertAppendageToRegionSpace(_room, s);

                rotQuad = s.rotationQuadrant + _room.rotationQuadrant;

                if (rotQuad >= 4)
                {
                    rotQuad -= 4;
                }

                s.finalRotationQuadrant = rotQuad;
            }
        }

        #endregion
    }
}
