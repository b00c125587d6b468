/*
 * A scene component that adds a no-culling entry at whatever grid node its object sits in, using
 * the object's own position and rotation rather than a room's saved lists. With CheckOnStart set
 * it runs in Start; otherwise it waits for RoomInitialised. The check clears same-orientation
 * appendages and connections on the node in the same way CheckNoCullingJoints does, then stores a
 * new NoCullingAppendage there.
 */
using UnityEngine;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.LevelSettings;
using Solnelix.LevelGenerationTool.Generation;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    public sealed class RemoteAntiCulling : MonoBehaviour
    {
        #region Fields & properties

        /// <summary>
        /// Chooses whether the check runs in Start or in RoomInitialised; only one of the two runs
        /// it.
        /// </summary>
        public bool CheckOnStart;

        /// <summary>
        /// Edge direction before the object's rotation is applied; AntiCullCheck overwrites this
        /// field when it flips it.
        /// </summary>
        public Orientation orientation;

        #endregion

        #region Unity behaviour methods

        private void Start()
        {
            if (CheckOnStart)
            {
                AntiCullCheck();
            }
        }

        #endregion

        #region Normal methods

        /// <summary>
        /// Does nothing when CheckOnStart is set, so these two paths never both run the check.
        /// </summary>
        private void RoomInitialised()
        {
            if (!CheckOnStart)
            {
                AntiCullCheck();
            }
        }

        private void AntiCullCheck()
        {
            Vector3 currRegionNode = RegionManager.Instance.ConvertPointToRegionNode(transform.position);

            // Flip the orientation when the object is rotated by 90 or 270 degrees
            if ((transform.rotation.eulerAngles.y > 89f && transform.rotation.eulerAngles.y < 91f) || (transform.rotation.eulerAngles.y > 269f && transform.rotation.eulerAngles.y < 271f))
            {
                // The yaw window is one degree either side of 90 and 270, so at 0 or 180 the
                // orientation is kept. The flip is written into the field itself, so each call
                // flips it again.
                if (orientation == Orientation.Horizontal)
                {
                    orientation = Orientation.Vertical;
                }
                else
                {
                    orientation = Orientation.Horizontal;
                }
            }

            // No bounds test guards this lookup, so the object must sit inside the node grid.
            NodeData node = LevelGeneration.Instance.nodeData[(int)currRegionNode.x][(int)currRegionNode.y][(int)currRegionNode.z];

            // Remove appendages aligned with the object's orientation
            for (int i = 0; i < node.appendageData.Count; i++)
            {
                // Entries of every type are removed, including earlier no-culling entries; i--
                // keeps the index on the item that shifted down.
                if (node.appendageData[i].currentOrientation == orientation)
                {
                    node.appendageData.RemoveAt(i);
                    i--;

                    // Turn off connecitons
                    if (orientation == Orientation.Horizontal)
                    {
                        // Flag 5 on this node pairs with flag 4 on the node one step lower in z.
                        node.connectedNodesUDLRFB[5] = false;

                        LevelGeneration.Instance.nodeData[(int)currRegionNode.x][(int)currRegionNode.y][(int)currRegionNode.z - 1].connectedNodesUDLRFB[4] = false;
                    }

                    if (orientation == Orientation.Vertical)
                    {
                        // Flag 2 on this node pairs with flag 3 on the node one step lower in x.
                        node.connectedNodesUDLRFB[2] = false;

                        LevelGeneration.Instance.nodeData[(int)currRegionNode.x - 1][(int)currRegionNode.y][(int)currRegionNode.z].connectedNodesUDLRFB[3] = false;
                    }
                }
            }

            NoCullingAppendage noCulling;

            // Add the joint to our node
            Room currRoom = node.nodeRoom;
            noCulling = new NoCullingAppendage();

            // The offsets place the entry at the edge's centre, half a cuboid up. With region node
            // (2,1,5) and CuboidDim (4,3,4), a horizontal entry gets y 2.5, x 4 and z 9, stored
            // below as 4, 9 and 2 after truncation.
            Vector3 position = currRegionNode + new Vector3(0f, Settings.CuboidDim.y * 0.5f, 0f);

            if (orientation == Orientation.Horizontal)
            {
                position.x += Settings.CuboidDim.x * 0.5f;
                position.z += Settings.CuboidDim.z;
            }
            else
            {
                position.x += Settings.CuboidDim.x;
                position.z += Settings.CuboidDim.z * 0.5f;
            }

            noCulling.x = (int)position.x;
            noCulling.z = (int)position.z;
            noCulling.floor = (int)position.y;

            noCulling.joiningRoom = currRoom;
            noCulling.regionNode = currRegionNode;
            // Both quadrants stay zero because the orientation was already adjusted from the
            // object's rotation above.
            noCulling.rotationQuadrant = 0;
            noCulling.initialOrientation = orientation;
            noCulling.currentOrientation = orientation;
            noCulling.finalRotationQuadrant = 0;

            // The entry is stored only when its node lies within the ship bounds.
            if (CheckBoundariesLG.NodeWithinShipBounds(noCulling.regionNode))
            {
                LevelGeneration.Instance.nodeData[(int)noCulling.regionNode.x][(int)noCulling.regionNode.y][(int)noCulling.regionNode.z].appendageData.Add(noCulling);
            }
        }

        #endregion
    }
}
