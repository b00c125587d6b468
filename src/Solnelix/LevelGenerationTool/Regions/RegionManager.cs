/*
 * Keeps a three-dimensional grid of ship nodes in which every node holds one region-ID slot per
 * region entry, and answers whether a node belongs to given regions. InitialiseRegionData builds
 * the grid, and AddNewRegions keeps each node's slot list the same length as regions when entries
 * are added or one is removed, so one of them must run after regions changes and before any node
 * query. Name, ID and index lookups scan regions linearly and return the first match.
 * ConvertPointToRegionNode and ConvertRegionNodeToShipWorldSpace map between world positions and
 * node coordinates relative to LevelSettings.Settings.ShipPos, and Instance hands other code the
 * scene's single manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Solnelix.LevelGenerationTool.Helper;
using Solnelix.LevelGenerationTool.Generation;


namespace Solnelix.LevelGenerationTool.Regions
{
    public class RegionManager : MonoBehaviour
    {
        /// <summary>
        /// Cached by Instance after the first scene search; while no RegionManager exists it stays
        /// null and the search repeats on every access.
        /// </summary>
        private static RegionManager manager;

        /// <summary>
        /// Index 0 is the grey Inaccessible entry whenever the list was null or empty when
        /// PrepareInaccessibleRegion ran; every node carries one regionID slot per entry in this
        /// list.
        /// </summary>
        public List<RegionEntry> regions;
        /// <summary>
        /// Indexed as regionData[x].regionDataY[y].regionDataZ[z] and sized from
        /// LevelSettings.Settings.ShipCubesCount; each leaf's regionID list holds region IDs and
        /// starts filled with 0.
        /// </summary>
        public List<RegionNodeDataX> regionData;

        /// <summary>
        /// Last ID handed out by AddRegion; serialized so IDs keep rising after the scene is saved
        /// and reloaded.
        /// </summary>
        [SerializeField]
        int currentRegionID;
        [SerializeField]
        int stairsRegionID;

        /// <summary>
        /// Read by AddNewRegions, which drops slot removeRegionIndex from every node when
        /// removeRegion is true and then clears the flag, so each request removes one slot.
        /// </summary>
        public int removeRegionIndex;
        public bool removeRegion;

        /// <summary>
        /// Per-axis factor that ConvertPointToRegionNode multiplies ship-local positions by; being
        /// static, it is shared by every manager.
        /// </summary>
        static Vector3 oneOverCuboidDim = new Vector3(1f / LevelSettings.Settings.CuboidDim.x, 1f / LevelSettings.Settings.CuboidDim.y, 1f / LevelSettings.Settings.CuboidDim.z);

        #region Editor Gen and Setup
        /// <summary>
        /// Rebuilds the grid from scratch and discards every existing assignment. Each node gets a
        /// regionID list of zeros, one per region, and is recorded in regions[0].associatedNodes;
        /// ShipCubesCount (2,1,3) with three regions gives six nodes each holding [0,0,0] and six
        /// positions in entry 0.
        /// </summary>
        public void InitialiseRegionData()
        {

            // Guarantees regions[0] exists before the loops below index it.
            PrepareInaccessibleRegion();

            regionData = new List<RegionNodeDataX>();

            for (int i = 0; i < regions.Count; i++)
            {
                // Emptying every entry's node list first means entry 0 ends up holding every node
                // and the others hold none.
                regions[i].associatedNodes = new List<Vector3>();
            }


            for (int x = 0; x < LevelSettings.Settings.ShipCubesCount.x; x++)
            {
                regionData.Add(new RegionNodeDataX());

                regionData[x].regionDataY = new List<RegionNodeDataY>();

                for (int y = 0; y < LevelSettings.Settings.ShipCubesCount.y; y++)
                {

                    regionData[x].regionDataY.Add(new RegionNodeDataY());

                    regionData[x].regionDataY[y].regionDataZ = new List<RegionNodeDataZ>();

                    for (int z = 0; z < LevelSettings.Settings.ShipCubesCount.z; z++)
                    {
                        regionData[x].regionDataY[y].regionDataZ.Add(new RegionNodeDataZ());

                        regionData[x].regionDataY[y].regionDataZ[z].regionID = new List<int>();

                        // One zero per region keeps the slot count equal to regions.Count, which
                        // AddNewRegions and the slot-index loops in the checks rely on.
                        for (int i = 0; i < regions.Count; i++)
                        {
                            regionData[x].regionDataY[y].regionDataZ[z].regionID.Add(0);
                        }
                        regions[0].associatedNodes.Add(new Vector3(x, y, z));

                    }
                }
            }
        }

        /// <summary>
        /// Resizes the existing grid after regions changed while keeping existing assignments;
        /// regionData must already be built to ShipCubesCount, since it is indexed without checks.
        /// </summary>
        public void AddNewRegions()
        {

            PrepareInaccessibleRegion();

            for (int x = 0; x < LevelSettings.Settings.ShipCubesCount.x; x++)
            {
                for (int y = 0; y < LevelSettings.Settings.ShipCubesCount.y; y++)
                {
                    for (int z = 0; z < LevelSettings.Settings.ShipCubesCount.z; z++)
                    {
                        // Pads nodes with zero slots up to regions.Count and leaves longer lists
                        // alone; a node with two slots when regions has four gets two zeros
                        // appended.
                        if (regionData[x].regionDataY[y].regionDataZ[z].regionID.Count < regions.Count)
                        {
                            for (int i = regionData[x].regionDataY[y].regionDataZ[z].regionID.Count; i < regions.Count; i++)
                            {
                                regionData[x].regionDataY[y].regionDataZ[z].regionID.Add(0);
                            }
                        }


                    }
                }
            }

            if (removeRegion)
            {
                // Shifts every slot from removeRegionIndex onward down by one across the whole
                // grid, overwriting the removed slot; the trailing duplicate is dropped by the
                // next loop.
                for (int i = removeRegionIndex; i < regions.Count; i++)
                {
                    for (int x = 0; x < LevelSettings.Settings.ShipCubesCount.x; x++)
                    {
                        for (int y = 0; y < LevelSettings.Settings.ShipCubesCount.y; y++)
                        {
                            for (int z = 0; z < LevelSettings.Settings.ShipCubesCount.z; z++)
                            {
                                regionData[x].regionDataY[y].regionDataZ[z].regionID[i] = regionData[x].regionDataY[y].regionDataZ[z].regionID[i + 1];
                                
                            }
                        }
                    }
                }

                for (int x = 0; x < LevelSettings.Settings.ShipCubesCount.x; x++)
                {
                    for (int y = 0; y < LevelSettings.Settings.ShipCubesCount.y; y++)
                    {
                        for (int z = 0; z < LevelSettings.Settings.ShipCubesCount.z; z++)
                        {
                            // Drops the last slot of each node so every list shrinks by exactly
                            // one after the shift.
                            regionData[x].regionDataY[y].regionDataZ[z].regionID.RemoveAt(regionData[x].regionDataY[y].regionDataZ[z].regionID.Count - 1);
                        }
                    }
                }

                // Clearing the flag stops the next call from removing another slot.
                removeRegion = false;
            }

        }

        /// <summary>
        /// Only acts when regions is null or empty; an existing list is left untouched even if its
        /// first entry is not Inaccessible.
        /// </summary>
        void PrepareInaccessibleRegion()
        {
            if (regions == null || regions.Count == 0)
            {
                regions = new List<RegionEntry>();
                regions.Add(new RegionEntry());
                regions[0].regionColour = Color.grey;
                regions[0].regionName = "Inaccessible";
                regions[0].regionID = 0;
                regions[0].oldRegionColour = Color.grey;
            }

        }

        /// <summary>
        /// Gives every entry a fresh texture through CreateTexture(64) and copies its current
        /// colour into oldRegionColour before applying the texture.
        /// </summary>
        public void InitRegionEntries()
        {

            for (int i = 0; i < regions.Count; i++)
            {
                regions[i].CreateTexture(64);

                regions[i].oldRegionColour = regions[i].regionColour;

                regions[i].regionTexture.Apply();
            }
        }

        /// <summary>
        /// Counts up from currentRegionID until CheckRegionValidity reports the ID unused, so IDs
        /// only grow and gaps are never refilled; with currentRegionID 3 and IDs 0 and 4 taken it
        /// tries 4, then settles on 5. regionData is not touched, so AddNewRegions must run to give
        /// nodes the new slot.
        /// </summary>
        public void AddRegion()
        {
            RegionEntry newRegion = new RegionEntry();
            do
            {
               currentRegionID++;
            }
            while (CheckRegionValidity(currentRegionID));

            newRegion.regionID = currentRegionID;
            regions.Add(newRegion);
        }

        /// <summary>
        /// Returns true when some entry already uses _ID, which keeps AddRegion's loop going.
        /// </summary>
        bool CheckRegionValidity(int _ID)
        {
            for (int i = 0; i < regions.Count; i++)
            {
                if(regions[i].regionID == _ID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the list index of the first entry with this name; a missing name logs an error
        /// and returns -1, which callers must check before indexing regions.
        /// </summary>
        public int StringToRegionIndex(string _name)
        {
            for (int i = 0; i < regions.Count; i++)
            {
                if (regions[i].regionName == _name)
                {
                    return i;
                }
            }

            Debug.LogError("Region name not found: " + _name);
            return -1;
        }

        /// <summary>
        /// Same name search as StringToRegionIndex but yields the entry's regionID, logging an
        /// error and returning -1 on a miss.
        /// </summary>
        public int StringToRegionID(string _name)
        {
            for (int i = 0; i < regions.Count; i++)
            {
                if (regions[i].regionName == _name)
                {
                    return regions[i].regionID;
                }
            }

            Debug.LogError("Region name not found: " + _name);
            return -1;
        }

        /// <summary>
        /// A missing ID yields a message string rather than null, so the result can always be
        /// shown.
        /// </summary>
        public string IDToName(int _ID)
        {
            for (int i = 0; i < regions.Count; i++)
            {
                if (regions[i].regionID == _ID)
                {
                    return regions[i].regionName;
                }
            }
            return "No Region has ID: " + _ID;
        }

        /// <summary>
        /// A missing ID only logs and returns 0, the same result as a match on the first entry.
        /// </summary>
        public int IDToIndex(int _ID)
        {
            for (int i = 0; i < regions.Count; i++)
            {
                if (regions[i].regionID == _ID)
                {
                    return i;
                }
            }

            Debug.Log("No Region has ID: " + _ID);
            return 0;
        }
        #endregion

        #region Region Verification
        /// <summary>
        /// True as soon as any ID in _regionID is found at the node, so an empty list gives false;
        /// _startingIndex is passed through to the single-ID overload.
        /// </summary>
        public bool CheckNodeForRegion(Vector3 _node, List<int> _regionID, int _startingIndex = -1)
        {
            for (int i = 0; i < _regionID.Count; i++)
            {
                if(CheckNodeForRegion(_node, _regionID[i], _startingIndex))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The first entry with a matching ID decides; PrimaryRegionType.None is returned when none
        /// matches.
        /// </summary>
        public PrimaryRegionType FindPrimaryRegionByID(int _ID)
        {
            for (int i = 0; i < regions.Count; i++)
            {
                if (regions[i].regionID == _ID)
                    return regions[i].primaryRegion;
            }
            Debug.Log("No Primary Region found.");
            return PrimaryRegionType.None;
        }

        /// <summary>
        /// Subtracts ShipPos, scales each axis by oneOverCuboidDim and floors, so positions below
        /// ShipPos give negative coordinates; the result is not bounds-checked.
        /// </summary>
        public Vector3 ConvertPointToRegionNode(Vector3 _position)
        {
            Vector3 LocalBasedPos = _position - LevelSettings.Settings.ShipPos;

            LocalBasedPos = new Vector3(Mathf.Floor(LocalBasedPos.x * oneOverCuboidDim.x), Mathf.Floor(LocalBasedPos.y * oneOverCuboidDim.y), Mathf.Floor(LocalBasedPos.z * oneOverCuboidDim.z));
            return LocalBasedPos;
        }

        /// <summary>
        /// Scales node coordinates by CuboidDim and adds ShipPos, giving the node's lower corner;
        /// node (2,1,0) with CuboidDim (4,3,4) and ShipPos (10,0,0) yields (18,3,0).
        /// </summary>
        public Vector3 ConvertRegionNodeToShipWorldSpace(Vector3 _regionNode)
        {
            Vector3 newVector = Vector3.zero;

            newVector = new Vector3(_regionNode.x * LevelSettings.Settings.CuboidDim.x, _regionNode.y * LevelSettings.Settings.CuboidDim.y, _regionNode.z * LevelSettings.Settings.CuboidDim.z);

            newVector += LevelSettings.Settings.ShipPos;

            return newVector;
        }

        /// <summary>
        /// True when the node's slots contain _regionID; a negative _startingIndex searches every
        /// slot, otherwise only slots from that index on. Nodes outside the ship bounds return
        /// false.
        /// </summary>
        public bool CheckNodeForRegion(Vector3 _node, int _regionID, int _startingIndex = -1)
        {
            Vector3 _tempNode = _node;

            RegionNodeDataZ regionData = null;

            if(CheckBoundariesLG.NodeWithinShipBounds(new Vector3(_tempNode.x, _tempNode.y, _tempNode.z)))
            {
                // The int casts truncate, so whole node coordinates such as those from
                // ConvertPointToRegionNode are expected.
                regionData = this.regionData[(int)_tempNode.x].regionDataY[(int)_tempNode.y].regionDataZ[(int)_tempNode.z];

                if (_startingIndex < 0)
                {
                    for (int i = 0; i < regionData.regionID.Count; i++)
                    {
                        if (regionData.regionID[i] == _regionID)
                        {
                            
                            return true;
                        }
                    }

                }
                else
                {
                    for (int i = _startingIndex; i < regionData.regionID.Count; i++)
                    {
                        if (regionData.regionID[i] == _regionID)
                        {
                            return true;
                        }
                    }

                    
                }
            }
            return false;
        }

        
        #endregion

        public int StairsRegionID
        {
            get
            {
                return stairsRegionID;
            }
        }

        /// <summary>
        /// Finds and caches the scene's RegionManager on first use; returns null while none exists.
        /// </summary>
        public static RegionManager Instance
        {
            get
            {
                if (manager == null)
                {
                    manager = GameObject.FindObjectOfType<RegionManager>();
                }
                return manager;
            }
        }

        /// <summary>
        /// True when the checked slots hold nothing but _regionID. A negative _startingIndex checks
        /// every slot, otherwise slots from that index on; they must all be 0 when _regionID is 0
        /// and otherwise may be _regionID or 0. Slots [3,0,3] with _regionID 3 pass, and
        /// [3,0,4] fail. Out-of-bounds nodes return true.
        /// </summary>
        public bool CheckNodeForRegionExclusive(Vector3 _node, int _regionID, int _startingIndex = -1)
        {
            Vector3 _tempnode = _node;
           
            RegionNodeDataZ regionData = null;

            if (CheckBoundariesLG.NodeWithinShipBounds(new Vector3(_tempnode.x, _tempnode.y, _tempnode.z)))
            {
                regionData = this.regionData[(int)_tempnode.x].regionDataY[(int)_tempnode.y].regionDataZ[(int)_tempnode.z];

                if (_startingIndex < 0)
                {
                    for (int i = 0; i < regionData.regionID.Count; i++)
                    {
                        // As with a starting index: any non-zero slot fails region 0, and a slot
                        // other than _regionID or 0 fails any other region.
                        if ((_regionID == 0 && regionData.regionID[i] != _regionID) || (_regionID > 0 && regionData.regionID[i] != _regionID && regionData.regionID[i] != 0))
                        {

                            return false;
                        }
                    }

                }
                else
                {
                    for (int i = _startingIndex; i < regionData.regionID.Count; i++)
                    {
                        if (_regionID == 0)
                        {
                            if (regionData.regionID[i] != _regionID)
                            {
                                return false;


                            }
                        }
                        else
                        {
                            if (_regionID > 0 && regionData.regionID[i] != _regionID && regionData.regionID[i] != 0)
                            {
                                return false;
                            }

                        }
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// True when the checked slots contain at least one of the listed IDs and no other
        /// non-zero ID, when the node lies outside the ship bounds, or when _regionID is empty.
        /// Every row of matrix is filled by the same scan, marking the first listed ID equal to
        /// each slot value, so exclusiveFlag ends up all true or all false.
        /// </summary>
        public bool CheckNodeForRegionExclusive(Vector3 _node, List<int> _regionID, int _startingIndex = -1)
        {
            Vector3 tempNode = _node;

            RegionNodeDataZ regionData = null;

            int size = _regionID.Count;
            bool[] exclusiveFlag = new bool[size];
            bool success = true;

            if (CheckBoundariesLG.NodeWithinShipBounds(new Vector3(tempNode.x, tempNode.y, tempNode.z)))
            {
                regionData = this.regionData[(int)tempNode.x].regionDataY[(int)tempNode.y].regionDataZ[(int)tempNode.z];

                bool[,] matrix = new bool[size, size];

                for (int i = 0; i < size; i++)
                {
                    exclusiveFlag[i] = false;
                    for (int j = 0; j < size; j++)
                    {
                        matrix[i, j] = false;
                    }
                }

                for (int i = 0; i < size; i++)
                {
                    if (_startingIndex < 0)
                    {
                        for (int j = 0; j < regionData.regionID.Count; j++)
                        {
                            for (int k = 0; k < size; k++)
                            {
                                if (regionData.regionID[j] == _regionID[k])
                                {
                                    matrix[i, k] = true;
                                    break;
                                }
                            }

                            if (regionData.regionID[j] != 0 && !_regionID.Contains(regionData.regionID[j]))
                                return false;
                        }

                    }
                    else
                    {
                        for (int j = _startingIndex; j < regionData.regionID.Count; j++)
                        {
                            for (int k = 0; k < size; k++)
                            {
                                if (regionData.regionID[j] == _regionID[k])
                                {
                                    matrix[i, k] = true;
                                    break;
                                }
                            }

                            if (regionData.regionID[j] != 0 && !_regionID.Contains(regionData.regionID[j]))
                                return false;
                        }
                    }
                }

                for (int i = 0; i < size; i++)
                {
                    for (int j = 0; j < size; j++)
                    {
                        if (matrix[i,j])
                        {
                            exclusiveFlag[i] = true;
                        }
                    }
                }

                for (int i = 0; i < size; i++)
                {
                    if(!exclusiveFlag[i])
                        success = false;
                }
            }
            return success;
        }
    }
}
