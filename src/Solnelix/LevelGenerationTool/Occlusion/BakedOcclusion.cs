#region NameSpaces

using System.Collections;
using System.Collections.Generic;
using Solnelix.LevelGenerationTool.LevelSettings;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.Helper;
using UnityEngine;

#endregion

namespace Solnelix.LevelGenerationTool.Occlusion
{
    public sealed class BakedOcclusion : LevelGenerationPP
    {
        #region Fields

        public static bool enabledLineDebug = false;
        private Vector3 camPos;
        private VisibilityData camVisiblityData;
        private Dictionary<Vector3, VisibilityData> occlusionData = new Dictionary<Vector3, VisibilityData>(new Vector3Comparer());
        private List<RenderCuller> allCullers = new List<RenderCuller>();
        private Vector3 previousCam;
        private Vector3 lastDirection = Vector3.up;
        private bool baked;
        private VisibilityData[][][] occlusionJagged;
        private int dimX, dimY, dimZ;

        private static readonly Vector3 resolution = LevelSettings.Settings.CuboidDim;
        private List<VisibilityData> previous;
        public bool forceUpdate = true;
        public List<VisibilityData> current = new List<VisibilityData>();
        private VisibilityData tempVisData;
        public float angleTolerance = 10f;
        private RealtimeOcclusion2 occ2;
        private static BakedOcclusion occlusion;

        #endregion
        
        public override IEnumerator OnGenerationComplete()
        {
            dimX = (int)LevelSettings.Settings.ShipCubesCount.x;
            dimY = (int)LevelSettings.Settings.ShipCubesCount.y;
            dimZ = (int)LevelSettings.Settings.ShipCubesCount.z;
            occlusionJagged = new VisibilityData[dimX][][];
            
            for (int x = 0; x < dimX; x++)
            {
                occlusionJagged[x] = new VisibilityData[dimY][];
                for (int y = 0; y < dimY; y++)
                {
                    occlusionJagged[x][y] = new VisibilityData[dimZ];
                }
                yield return null;
            }

            occlusion = this;
            
            
            yield return StartCoroutine(Bake());
        }

        private IEnumerator Bake()
        {
            if (enabled)
            {
                for (int x = 0; x < dimX; x++)
                {
                    for (int y = 0; y < dimY; y++)
                    {
                        for (int z = 0; z < dimZ; z++)
                        {
                            DeployPoint(x, y, z);
                        }
                    }
                }
                
                for (int x = 0; x < dimX; x++)
                {
                    for (int y = 0; y < dimY; y++)
                    {
                        for (int z = 0; z < dimZ; z++)
                        {
                            occlusionJagged[x][y][z].CalculateSides(x, y, z);
                            occlusionJagged[x][y][z].NearbyRenderer();
                        }
                    }
                    yield return null;
                }

                for (int i = 0; i < allCullers.Count; i++)
                {
                    PerformAdd(allCullers[i]);
                }

                forceUpdate = true;
                baked = true;
            }
        }

        private void DeployPoint(Vector3 _point)
        {
            Vector3 key = MathHelper.RoundToNearest(_point, resolution);
            VisibilityData newData = ScriptableObject.CreateInstance(typeof(VisibilityData)) as VisibilityData;
            this.occlusionData.Add(key, newData);
            newData.AddToVisible(newData);
            newData.position = _point;

            Vector3 roomPoint = _point + resolution * .5f;
            NodeData node = LevelGeneration.GetNodeDataAtPosition(roomPoint);
            newData.Node = node;
        }

        private void DeployPoint(int x, int y, int z)
        {
            VisibilityData newData = ScriptableObject.CreateInstance(typeof(VisibilityData)) as VisibilityData;
            newData.AddToVisible(newData);
            newData.position = RegionManager.Instance.ConvertRegionNodeToShipWorldSpace(new Vector3(x, y, z));
            newData.Node = LevelGeneration.Instance.nodeData[x][y][z];
            this.occlusionJagged[x][y][z] = newData;
        }

        private void BakePoint(Vector3 _point)
        {
            Vector3 key = MathHelper.RoundToNearest(_point, resolution);
            VisibilityData data = null;
            this.occlusionData.TryGetValue(key, out data);
        }

        public bool IsDataVisible(VisibilityData _data)
        {
            if (camVisiblityData != null)
            {
                return camVisiblityData.IsDataVisible(_data);
            }
            return false;
        }

        public void AddCuller(RenderCuller _culler)
        {
            if (baked)
            {
                PerformAdd(_culler);
            }
            else
            {
                allCullers.Add(_culler);
            }
        }

        public void RemoveCuller(RenderCuller _culler)
        {
            PerformRemove(_culler);
        }

        private void PerformRemove(RenderCuller _culler)
        {
            for (int i = 0; i < _culler.Assigned.Count; i++)
            {
                // Remove this culler from other visible datas
                VisibilityData data = _culler.Assigned[i];
                data.RemoveFromAssigned(_culler);
            }

            // Clear this culler from it's own list.
            _culler.Clear();
        }

        private void PerformAdd(RenderCuller _culler)
        {
            if (_culler.rend == null)
                return;
            
            Bounds bound = _culler.rend.bounds;
            bound.size += _culler.extraBounds;
            Vector3 closest = MathHelper.RoundToNearest(bound.center - bound.extents, resolution);
            Vector3 farthest = MathHelper.RoundToNearest(bound.center + bound.extents, resolution);

            Vector3 key = Vector3.zero;
            for (key.x = closest.x; key.x <= farthest.x; key.x += resolution.x * .5f)
            {
                for (key.y = closest.y; key.y <= farthest.y; key.y += resolution.y * .5f)
                {
                    for (key.z = closest.z; key.z <= farthest.z; key.z += resolution.z * .5f)
                    {
                        AssignToCuller(_culler, key);
                    }
                }
            }
            AssignToCuller(_culler, bound.center);
        }

        private void AssignToCuller(RenderCuller _culler, Vector3 _key)
        {
            _key = Regions.RegionManager.Instance.ConvertPointToRegionNode(_key);
            
            if(!Generation.CheckBoundariesLG.NodeWithinShipBounds(_key))
                return;
                
            VisibilityData data = null;

            data = occlusionJagged[(int)_key.x][(int)_key.y][(int)_key.z];
        
            if (data != null && !data.IsAssigned(_culler))
            {
                // Assign this data to this culler
                data.AddToAssigned(_culler);
                _culler.AssignTo(data);
            }
        }

        private void LateUpdate()
        {
            if (baked && LevelGeneration.Instance.finishedGenerating && References.Cam != null)
            {
                camPos = MathHelper.RoundToNearest(References.Cam.transform.position, resolution);

                // Force Update if camera has entered new room.
                NodeData data = null;
                data = LevelGeneration.GetNodeDataAtPosition(camPos);
            
                if (data != null && data.nodeRoom != null && data.nodeRoom.ActiveModel  != null && data.nodeRoom.ActiveModel.GetComponent<Renderer>() != null && !data.nodeRoom.ActiveModel.GetComponent<Renderer>().enabled)
                {
                    forceUpdate = true;
                }

                // Force Update if the cube root has changed.
                if (previousCam != camPos)
                {
                    forceUpdate = true;
                }

                if (Vector3.Angle(lastDirection, References.Cam.transform.forward) > angleTolerance)
                {
                    forceUpdate = true;
                }

                if (forceUpdate)
                {
                    UpdateCullers();
                    previousCam = camPos;
                    lastDirection = References.Cam.transform.forward;
                }
            }
        }

        public void UpdateCullers()
        {
            forceUpdate = false;
            camVisiblityData = GetData(camPos);

            if (camVisiblityData != null)
            {
                // Previously visible
                
                previous = current;

                LightCulling2.Instance.ClearCurrentLights();

                int size = previous.Count;
                int innerSize = 0;
                for (int i = 0; i < size; i++)
                {
                    tempVisData = previous[i];
                    innerSize = tempVisData.Assigned.Count;
                    for (int j = 0; j < innerSize; j++)
                    {
                        if (tempVisData.Assigned[j] != null)
                        {
                            tempVisData.Assigned[j].Hide();
                        }
                    }
                }


                current.Clear();
                camVisiblityData.Datas.Clear();
                current = RealtimeOcclusion2.Instance.Find(camVisiblityData.position, current);
                // Add to current, and record each cell as visible from the camera cell, where IsDataVisible looks.
                size = current.Count;
                for (int i = 0; i < size; i++)
                {
                    tempVisData = current[i];
                    camVisiblityData.AddToVisible(tempVisData);

                    foreach (LightCull2 cull in tempVisData.Lights)
                    {
                        LightCulling2.Instance.AddToCurrentLights(cull);
                    }

                    innerSize = tempVisData.Assigned.Count;
                    for (int j = 0; j < innerSize; j++)
                    {
                        if (tempVisData.Assigned[j] != null)
                        {
                            tempVisData.Assigned[j].Show();
                        }
                    }
                }
            }
        }

        public void AddPointToCurrentPos(Vector3 _pos, bool _fullTesting = false)
        {
            if (_fullTesting)
            {
                VisibilityData camData = camVisiblityData;
                if (camData != null)
                {
                    _pos = MathHelper.RoundToNearest(_pos, resolution);
                    VisibilityData vData = GetData(_pos);
                    if (!camData.IsDataVisible(vData))
                    {
                        camData.AddToVisible(vData);
                        if (vData != null)
                        {
                            for (int i = 0; i < vData.Assigned.Count; i++)
                            {
                                if (vData.Assigned[i] != null)
                                {
                                    vData.Assigned[i].OnUnculled();
                                }
                            }
                        }
                    }
                }
            }
            else if (camVisiblityData != null)
            {
                    camVisiblityData.AddToVisible(GetData(MathHelper.RoundToNearest(_pos, resolution)));
            }
        }

        public VisibilityData GetData(int x, int y, int z)
        {
            return occlusionJagged[x][y][z];
        }
        
        public VisibilityData GetData(Vector3 _worldPos)
        {
            Vector3 point = Solnelix.LevelGenerationTool.Regions.RegionManager.Instance.ConvertPointToRegionNode(_worldPos);
            
            if(!Generation.CheckBoundariesLG.NodeWithinShipBounds(point))
                return null;
            return occlusionJagged[(int)point.x][(int)point.y][(int)point.z];
        }

        public VisibilityData CamData
        {
            get { return this.camVisiblityData; }
            set { this.camVisiblityData = value; }
        }

        private RealtimeOcclusion2 RealTimeOcc
        {
            get
            {
                if (occ2 == null)
                {
                    occ2 = FindObjectOfType<RealtimeOcclusion2>();
                }
                return occ2;
            }
        }

        public Dictionary<Vector3, VisibilityData> OcclusionData
        {
            get { return occlusionData; }
        }

        public static BakedOcclusion Instance
        {
            get { return occlusion != null ? occlusion : (occlusion = FindObjectOfType<BakedOcclusion>());  }
        }
    }
}
