/*
 * Works out which grid cells are visible from the camera cell with a breadth-first flood fill over
 * the baked VisibilityData. Find seeds the fill; Expand takes cells from expandList in order and
 * queues the neighbours a cell can see into, filtered by AllowExpansion, AllowNewDirection and
 * AllowNewPoint. Path state (cameFrom, allowed directions, linch counters, sideID) is written onto
 * the shared VisibilityData objects and is meaningful only for the current searchID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Occlusion
{
    public sealed class RealtimeOcclusion2 : MonoBehaviour
    {

        public bool enable = true;
        public bool generateRays = false;
        List<VisibilityData> expandList = new List<VisibilityData>();
        Vector3 startPos = Vector3.zero;
        VisibilityData startData;
        /// <summary>
        /// Bumped on every Find; a cell whose searchID differs has not been reached in this search,
        /// so cell state never needs clearing between searches.
        /// </summary>
        int searchID = 0;
        List<Ray> rays;
        List<VisibilityData> seenData;
        VisibilityData saveCamData;
        public Camera playerCamera;
        public float cullCamDistance;

        public float tolerance = 25f;
        public int tolerance2 = 4;

        public float tolerance3 = 1f;
        bool escape = false;
        int total = 0;
        static float sqrFarClip = 0;
        /// <summary>
        /// Read index into expandList, so the list acts as a FIFO queue without removing entries.
        /// </summary>
        int expands = 0;
        Camera cullCam;
        /// <summary>
        /// Direction index of the cull camera's forward vector; a step along it counts as straight,
        /// and any other step counts as a turn.
        /// </summary>
        int defaultID = 0; // Default look at
        VisibilityData data;
        VisibilityData newData;
        private static BakedOcclusion occlusion;
        private static RealtimeOcclusion2 rtOcclusion = null;

        public static RealtimeOcclusion2 Instance
        {
            get
            {
                if (rtOcclusion == null)
                {
                    rtOcclusion = FindObjectOfType<RealtimeOcclusion2>();
                }
                return rtOcclusion;
            }
        }
        private static BakedOcclusion Occlusion
        {
            get
            {
                if (occlusion == null)
                {
                    occlusion = FindObjectOfType<BakedOcclusion>();
                }
                return occlusion;
            }
        }

        public int SearchID
        {
            get { return searchID; }
        }

        void Start()
        {
            expandList.Capacity = 6000;
            cullCam = References.CullCam;
        }

        /// <summary>
        /// Appends every visible cell to _seenData and returns that same list. CamData points at
        /// the start cell only during the search and is restored before returning.
        /// </summary>
        public List<VisibilityData> Find(Vector3 _point, List<VisibilityData> _seenData)
        {
            searchID++;
            seenData = _seenData;
            saveCamData = Occlusion.CamData;
            startData = Occlusion.GetData(Solnelix.LevelGenerationTool.Helper.MathHelper.RoundToNearest(_point, LevelSettings.Settings.CuboidDim));
            sqrFarClip = playerCamera.farClipPlane * playerCamera.farClipPlane;
            expands = 0;

            // The cull camera sits cullCamDistance behind the player camera with the same
            // rotation, so its frustum in AllowExpansion covers more of the area around the
            // player.
            cullCam.transform.position = References.Cam.transform.position - References.Cam.transform.forward * cullCamDistance;
            cullCam.transform.rotation = References.Cam.transform.rotation;
            defaultID = VisibilityData.RoundToID(cullCam.transform.forward);
            if (startData != null)
            {
                startData.reasonRays.Clear();
                startData.searchID = searchID;
                startPos = startData.position;
                // The camera cell and its six neighbours are reported visible without any frustum
                // or distance test.
                seenData.Add(startData);
                for (int x = 0; x < 6; x++)
                {
                    VisibilityData side = startData.GetNodeSide(x);
                    if (side != null)
                    {
                        seenData.Add(side);
                    }
                }
                Occlusion.CamData = startData;

                expandList.Clear();

                expandList.Add(startData);
                startData.cameFrom = null;
                startData.cameFromID = -1;
                startData.highestLinch = 0;
                startData.isLinch = true;
                startData.linchDistance = 0;
                startData.sideID = -1;
                for (int x = 0; x < 6; x++)
                {
                    startData.allowedDirections[x] = true;
                }
                escape = false;
                total = 0;
                while (expandList.Count > expands && !escape)
                {
                    total++;
                    Expand();
                }

            }

            Occlusion.CamData = saveCamData;
            return seenData;
        }

        /// <summary>
        /// Cells that fail AllowExpansion are neither reported nor expanded. The start cell is
        /// skipped when reporting because Find already added it, and a cell expands only if it is
        /// the start or can see back toward its parent.
        /// </summary>
        private void Expand()
        {
            data = expandList[expands];
            expands++;
            if (AllowExpansion(data))
            {
                if (expands > 1)
                {
                    seenData.Add(data);
                }
                if (data.cameFromID < 0 || data.canSeeUDLRFB[VisibilityData.GetOppositeDirection(data.cameFromID)])
                {
                    newData = null;
                    for (int i = 0; i < 6; i++)
                    {
                        newData = data.GetNodeSide(i);
                        if (newData != null && AllowNewDirection(data, newData, i) == 0 && AllowNewPoint(data))
                        {
                            AddPointToExpandList(data, newData, i);
                        }
                    }
                }
            }

        }


        /// <summary>
        /// From the fifth dequeued cell on, a cell whose centre projects left of, right of or
        /// behind the cull camera is rejected; vertical position is not tested. Cells beyond the
        /// far clip distance and paths with out-of-range linch counters are also rejected, e.g.
        /// highestLinch 3 and currentLinch 1 give 3 - 1 = 2 and are rejected.
        /// </summary>
        private bool AllowExpansion(VisibilityData _data)
        {
            if (expands >= 5)
            {
                Vector3 a = cullCam.WorldToViewportPoint(_data.position + LevelSettings.Settings.HalfCuboidDim);
                if (a.x < 0f)
                {
                    return false;
                }
                else if (a.x > 1f)
                {
                    return false;
                }
                if (a.z < 0f)
                {
                    return false;
                }
            }
            if ((startPos - _data.position).sqrMagnitude > sqrFarClip)
            {
                return false;
            }
            if (_data.highestLinch - _data.currentLinch >= 2)
            {
                return false;
            }
            if (_data.highestLinch != 0 && _data.currentLinch - _data.highestLinch > _data.highestLinch + 2)
            {
                return false;
            }
            return true;
        }

        private bool IsOccludeNode(VisibilityData _data, int _sideID)
        {
            if (_data == null)
            {
                return false;
            }
            if (!_data.canSeeUDLRFB[_sideID])
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A cell is queued only on its first visit in a search, copying its parent's allowed
        /// directions; later visits just update its path data. The direction back toward the parent
        /// is then disallowed so the fill does not step straight back.
        /// </summary>
        private void AddPointToExpandList(VisibilityData _cameFrom, VisibilityData _newData, int _cameFromDirection)
        {
            if (_newData != null)
            {
                bool firstTime = false;
                if (_newData.searchID != searchID)
                {
                    firstTime = true;
                    _newData.cameFrom = null;
                    _newData.sideID = -1;
                }
                // A parent reached straight along defaultID is kept over any later parent;
                // otherwise the current one is used.
                _newData.cameFrom = GetCameFrom(_newData, _cameFrom);
                if (_newData.cameFrom == _cameFrom)
                {
                    _newData.cameFromID = _cameFromDirection;
                }
                _newData.linchDistance = (_newData.cameFrom.linchDistance + 1);
                if (firstTime)
                {
                    _newData.searchID = searchID;
                    for (int i = 0; i < 6; i++)
                    {
                        _newData.allowedDirections[i] = _cameFrom.allowedDirections[i];
                    }

                    expandList.Add(_newData);
                }

                if (_cameFrom != null)
                {
                    _newData.allowedDirections[VisibilityData.GetOppositeDirection(_cameFromDirection)] = false;
                }

                // A cell is marked isLinch when it was not reached along defaultID or cannot see
                // back against it. Example: a parent with linchDistance 2, reached sideways, gives
                // linchDistance 3, then currentLinch 3, linchDistance 0 and highestLinch
                // max(parent's, 3).
                _newData.isLinch = false;
                if (!_newData.canSeeUDLRFB[VisibilityData.GetOppositeDirection(defaultID)])
                {
                    _newData.isLinch = true;
                }
                if (_newData.cameFromID != defaultID)
                {
                    _newData.isLinch = true;
                }
                if (_newData.isLinch)
                {
                    _newData.currentLinch = _newData.linchDistance;
                    _newData.linchDistance = 0;
                    _newData.highestLinch = Mathf.Max(_newData.cameFrom.highestLinch, _newData.currentLinch);
                }
                else
                {
                    _newData.currentLinch = _newData.cameFrom.currentLinch;
                    _newData.highestLinch = _newData.cameFrom.highestLinch;
                }


                // sideID holds the direction of the first step along the path that left defaultID
                // and is then inherited unchanged.
                if (_newData.cameFrom.sideID >= 0)
                {
                    _newData.sideID = _newData.cameFrom.sideID;
                }
                else if (_newData.cameFromID != defaultID)
                {
                    _newData.sideID = _newData.cameFromID;
                }
            }
        }

        /// <summary>
        /// Returns 0 when the step is open, 1 when the cell cannot see that way and 2 when this
        /// path has disallowed it; callers only test for 0.
        /// </summary>
        private int AllowNewDirection(VisibilityData _data, VisibilityData _newData, int _canSeeDirection)
        {
            if (!_data.canSeeUDLRFB[_canSeeDirection])
            {
                return 1;
            }
            if (!_data.allowedDirections[_canSeeDirection])
            {
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// After the path has turned and the cell lies more than one cuboid from the start on both
        /// x and z, expansion stops if the neighbour opposite sideID and the cell behind it against
        /// defaultID both block sight toward sideID. Otherwise only cells with NearRenderers set
        /// spread further.
        /// </summary>
        private bool AllowNewPoint(VisibilityData _data)
        {
            if (_data.sideID >= 0)
            {

                if (Mathf.Abs(startData.position.x - _data.position.x) > LevelSettings.Settings.CuboidDim.x * 1f)
                {
                    if (Mathf.Abs(startData.position.z - _data.position.z) > LevelSettings.Settings.CuboidDim.z * 1f)
                    {
                        VisibilityData side = _data.GetNodeSide(VisibilityData.GetOppositeDirection(_data.sideID));
                        if (IsOccludeNode(side, _data.sideID))
                        {
                            VisibilityData def = side.GetNodeSide(VisibilityData.GetOppositeDirection(defaultID));
                            if (IsOccludeNode(def, _data.sideID))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            if (_data.NearRenderers)
            {
                return true;
            }
            return false;
        }

        private VisibilityData GetCameFrom(VisibilityData _data, VisibilityData _default)
        {
            if (_data.cameFrom != null)
            {
                if (_data.cameFromID == defaultID)
                {
                    return _data.cameFrom;
                }
            }
            return _default;
        }
    }
}
