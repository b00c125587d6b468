/*
 * Marks grid edges across which rooms are kept connected for culling. CheckNoCullingJoints places
 * each of the room's no-culling entries in region space, strips every stored appendage of the same
 * orientation from that node, and cuts the grid connection across that edge in both nodes.
 * SaveNoCullingData then stores world-space copies of the entries on those nodes. Check must come
 * first: it removes any matching-orientation appendage whatever its type, so entries saved before
 * it would be removed again.
 */
using UnityEngine;
using Solnelix.LevelGenerationTool.Regions;
using LG = Solnelix.LevelGenerationTool;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    [System.Serializable]
    public sealed class NoCullingAppendage : RoomAppendageData
    {
        #region Public methods

        /// <summary>
        /// Copies take truncated world coordinates for x, z and floor, and copies on nodes outside
        /// the ship bounds are skipped.
        /// </summary>
        public static void SaveNoCullingData(Room _room)
        {
            if (_room != null)
            {
                Vector3 nodePos = Vector3.zero;

                for (int i = 0; i < _room.noCullingData.Count; i++)
                {
                    NoCullingAppendage data = new NoCullingAppendage();

                    NoCullingAppendage origData = _room.noCullingData[i];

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

        public static void CheckNoCullingJoints(Room _room)
        {
            int rotQuad = 0;

            NodeData nd = null;

            foreach (NoCullingAppendage s in _room.noCullingData)
            {
                s.regionNode = ConvertAppendageToRegionSpace(_room, s);

                rotQuad = s.rotationQuadrant + _room.rotationQuadrant;

                if (rotQuad >= 4)
                {
                    rotQuad -= 4;
                }

                s.finalRotationQuadrant = rotQuad;

                // This lookup has no bounds test, so each entry's region node must lie inside
                // nodeData.
                nd = LevelGeneration.Instance.nodeData[(int)s.regionNode.x][(int)s.regionNode.y][(int)s.regionNode.z];

                // Every appendage with the same current orientation is removed, whatever its type;
                // stepping i back after RemoveAt keeps the item that shifted down from being
                // skipped.
                for (int i = 0; i < nd.appendageData.Count; i++)
                {
                    if (nd.appendageData[i].currentOrientation == s.currentOrientation)
                    {
                        nd.appendageData.RemoveAt(i);
                        i--;
                        
                        // A horizontal edge clears flag 5 on this node and flag 4 on the node one
                        // step lower in z, so the link is cut from both sides.
                        if (s.currentOrientation == Orientation.Horizontal)
                        {
                            nd.connectedNodesUDLRFB[5] = false;
                            LevelGeneration.Instance.nodeData[(int)s.regionNode.x][(int)s.regionNode.y][(int)s.regionNode.z - 1].connectedNodesUDLRFB[4] = false;
                        }

                        // A vertical edge does the same with flag 2 here and flag 3 on the node
                        // one step lower in x.
                        if (s.currentOrientation == Orientation.Vertical)
                        {
                            nd.connectedNodesUDLRFB[2] = false;
                            LevelGeneration.Instance.nodeData[(int)s.regionNode.x - 1][(int)s.regionNode.y][(int)s.regionNode.z].connectedNodesUDLRFB[3] = false;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
