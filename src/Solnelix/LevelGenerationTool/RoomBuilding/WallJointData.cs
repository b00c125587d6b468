/*
 * Validates a room's wall joints and records them on the node grid. CheckWallJoints places each
 * joint in region space and fixes its final rotation quadrant. A joint passes when the node it
 * tests lies outside the ship or belongs to a different primary region than the room.
 * SaveWallJointData then stores world-space copies on the joints' nodes. Save reads the regionNode
 * and quadrant values that Check writes back, so Check has to run first.
 */
using UnityEngine;
using LG = Solnelix.LevelGenerationTool;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    [System.Serializable]
    public class WallJointData : RoomAppendageData
    {
        #region Public methods

        /// <summary>
        /// Each copy keeps the original's grid fields but takes truncated world coordinates for x,
        /// z and floor; copies outside the ship bounds are skipped.
        /// </summary>
        public static void SaveWallJointData(Room _room)
        {
            if (_room != null)
            {
                Vector3 nodePos = Vector3.zero;

                for (int i = 0; i < _room.wallJointData.Count; i++)
                {
                    WallJointData data = new WallJointData();

                    WallJointData origData = _room.wallJointData[i];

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

        /// <summary>
        /// Returns true only if every wall joint passes; an empty list returns true. The joints'
        /// regionNode, orientation and quadrant fields are updated even when the result is false.
        /// </summary>
        public static bool CheckWallJoints(Room _room)
        {
            Vector3 currRegion = Vector3.zero;
            Vector3 adjRegion = Vector3.zero;

            int rotQuad = 0;
            int index = 0;

            bool[] checks = new bool[_room.wallJointData.Count];
            
            for (int i = 0; i < checks.Length; i++)
            {
                checks[i] = false;
            }

            foreach (WallJointData t in _room.wallJointData)
            {
                // Conversion also sets rotationQuadrant from the joint's edge, and the sum below
                // uses that value.
                t.regionNode = ConvertAppendageToRegionSpace(_room, t);
                
                // Wraps the sum into 0–3: room quadrant 3 plus joint quadrant 1 gives 4, then 0.
                rotQuad = t.rotationQuadrant + _room.rotationQuadrant;

                if (rotQuad >= 4)
                {
                    rotQuad -= 4;
                }

                currRegion = t.regionNode;

                t.finalRotationQuadrant = rotQuad;

                // The tested node depends on the final quadrant: one step back in z for 0, one
                // step back in x for 1, and the joint's own converted node for 2 and 3.
                switch (rotQuad)
                {
                    case 0:
                        {
                            // North - positive
                            adjRegion = new Vector3(currRegion.x, currRegion.y, currRegion.z - 1);

                            // A neighbour outside the ship counts as a pass, and the inner break
                            // ends the switch before nodeData would be indexed out of range.
                            if (!LG.Generation.CheckBoundariesLG.NodeWithinShipBounds(adjRegion))
                            {
                                checks[index] = true;

                                break;
                            }

                            // A neighbour in the room's own primary region fails the joint; any
                            // other region passes.
                            if (LevelGeneration.Instance.nodeData[(int)adjRegion.x][(int)adjRegion.y][(int)adjRegion.z].primaryRegion != _room.PrimaryRegion)
                            {
                                checks[index] = true;
                            }

                            break;
                        }

                    case 1:
                        {
                            // West - positive
                            adjRegion = new Vector3(currRegion.x - 1, currRegion.y, currRegion.z);

                            if (!LG.Generation.CheckBoundariesLG.NodeWithinShipBounds(adjRegion))
                            {
                                checks[index] = true;

                                break;
                            }

                            if (LevelGeneration.Instance.nodeData[(int)adjRegion.x][(int)adjRegion.y][(int)adjRegion.z].primaryRegion != _room.PrimaryRegion)
                            {
                                checks[index] = true;
                            }

                            break;
                        }

                    case 2:
                        {
                            // North - negative
                            adjRegion = t.regionNode;

                            if (!LG.Generation.CheckBoundariesLG.NodeWithinShipBounds(adjRegion))
                            {
                                checks[index] = true;

                                break;
                            }

                            if (LevelGeneration.Instance.nodeData[(int)adjRegion.x][(int)adjRegion.y][(int)adjRegion.z].primaryRegion != _room.PrimaryRegion)
                            {
                                checks[index] = true;
                            }

                            break;
                        }

                    case 3:
                        {
                            // West - negative
                            adjRegion = t.regionNode;

                            if (!LG.Generation.CheckBoundariesLG.NodeWithinShipBounds(adjRegion))
                            {
                                checks[index] = true;

                                break;
                            }

                            if (LevelGeneration.Instance.nodeData[(int)adjRegion.x][(int)adjRegion.y][(int)adjRegion.z].primaryRegion != _room.PrimaryRegion)
                            {
                                checks[index] = true;
                            }

                            break;
                        }

                    // Any other value leaves this joint's entry false.
                    default:
                        break;
                }

                index++;
            }

            // One failing joint makes the whole result false.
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
