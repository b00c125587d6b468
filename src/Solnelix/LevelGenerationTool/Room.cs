/*
 * Picks one room model for a level slot, instantiates it under this object and builds a collider
 * child for each collision renderer. It also picks a region, hands the room's connection data to
 * the appendage classes for checking and saving, and draws the editor grid and icons. Init drives
 * the spawn by calling ChooseRandomRoomID and then SpawnRoomModel. The static
 * roomModelCountDictionary holds per-model spawn counts shared by every Room. When Init has added
 * a kinematic Rigidbody, the colliders stay convex only during the spawn and are made non-convex
 * once that Rigidbody is removed.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix.LevelGenerationTool.Generation;
using Solnelix.LevelGenerationTool.Helper;
using Solnelix.LevelGenerationTool.Lighting;
using Solnelix.LevelGenerationTool.Occlusion;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.RoomBuilding;

namespace Solnelix.LevelGenerationTool
{
	/// <summary>
	/// Defines a room (or corridor/stairs) and contains custom attributes defining structure and connections.
	/// </summary>
	public sealed class Room : MonoBehaviour
	{
        /// <summary>
        /// Plain serialized flag, read and written through CanHaveLever and HasLever; nothing in
        /// this class acts on it.
        /// </summary>
        [SerializeField]
	    private bool canHaveLever;
        [SerializeField]
	    private bool hasLever;

        /// <summary>
        /// Filled from the scene object named noFrictionMaterial each time a collider child is
        /// built, so that object must exist when SpawnRoomModel runs.
        /// </summary>
        private PhysicMaterial noFrictionMaterial;

        [SerializeField]
		private int cargoConDataLength;
        
		/// <summary>
		/// Size in grid cells; OnDrawGizmos truncates each component to a whole number and writes
		/// it back, so the value GridSize returns can change in the editor.
		/// </summary>
		[SerializeField]
	    private Vector3 gridSize;

		[SerializeField]
		private bool showGrid;
		/// <summary>
		/// When true, model choice ignores spawnChance and every eligible model has the same
		/// chance.
		/// </summary>
		[SerializeField]
		private bool equalChance;

		[SerializeField]
	    private RoomStructure roomType;
		[SerializeField]
		private StairStructure stairsType;
		[SerializeField]
		private ConnectorType roomConnectionsType;

		[SerializeField]
		private bool customRegions;
		[SerializeField]
		private bool customPath;
		[SerializeField]
		private bool openRoom;
		[SerializeField]
		private bool showDoors = true;
		[SerializeField]
		private bool lightsOn = true;
		[SerializeField]
		private bool spawnDoors = true;
		[SerializeField]
		private bool spawnJoints = true;
		[SerializeField]
		private FloorMaterial.FloorType floorMaterial;

		/// <summary>
		/// Exposed only through RoomCount; unlike the min and max it is not serialized, so it
		/// resets when the object is reloaded.
		/// </summary>
		private int roomAmount;
		[SerializeField]
		private int roomAmountMax;
		[SerializeField]
		private int roomAmountMin;

		[SerializeField]
		private bool randomRoomAmount;
		private int randomRoomCount;

		[SerializeField]
		public bool allowKeyItemSpawning = true;

		private int currentRoomID;

		/// <summary>
		/// Turns on the minCount and maxCount rules from each model's ModelSpawnCountData in
		/// ChooseRandomRoomID.
		/// </summary>
		[SerializeField]
		private bool roomModelMinMaxCounts;
		private bool minimumCountMet;
		public bool ceaseSpawning;

		private Vector3 minBoundaryNode = Vector3.zero;
		private Vector3 maxBoundaryNode = Vector3.zero;
		/// <summary>
		/// Read by ChooseRandomRoomID to test each model's spawn area; it must be set through
		/// RegionNode before Init for that test to mean anything.
		/// </summary>
		private Vector3 regionNode = Vector3.zero;
		private Vector3 primaryRoomNode = Vector3.zero;

		private bool saveDoors = true;

		/// <summary>
		/// Shared through the RoomNodes property, whose setter swaps the whole list rather than
		/// copying it.
		/// </summary>
		private List<Vector3> roomNodes = new List<Vector3>();

		public int regionChoice;
		public int rotationQuadrant;

		public int fiendLightIDFrame = -1;
		public int roomIndex;
		public int regionChoiceIndex;

		[SerializeField]
		private int roomPriority;

		[SerializeField]
		private float roomRotation;
		[SerializeField]
		private bool presetRotation;

		[SerializeField]
		private int customPathLength = 10;
		[SerializeField]
		private RoomCategory category;

		private int roomFloor;
		private int roomArea;
		[SerializeField]
		private int separationRadius;

		/// <summary>
		/// Candidate models. ChooseRandomRoomID removes entries from this list when it has more
		/// than one entry, so its count and order can change between calls and between rooms.
		/// </summary>
		public List<ModelData> roomModels = new List<ModelData>();
		public List<ObjectData> roomObjects = new List<ObjectData>();

		public List<DoorData> roomDoorData = new List<DoorData>();
		public List<WindowData> roomWindowData = new List<WindowData>();
		public List<string> roomTags = new List<string>();
		/// <summary>
		/// Rebuilt from scratch on every ChooseRandomRoomID call; it lines up one to one with
		/// roomModels at the time of the draw.
		/// </summary>
		public List<float> roomChances = new List<float>();
		/// <summary>
		/// If empty when RandomRegion runs, it is filled with every region ID except the first, and
		/// later calls then reuse that list.
		/// </summary>
		public List<int> regionsCustomIDs = new List<int>();
		public List<ExternalEdgeData> roomExternalEdgeData = new List<ExternalEdgeData>();
		public List<JoiningFloorData> roomFloorJointData = new List<JoiningFloorData>();
		public List<WallJointData> wallJointData = new List<WallJointData>();
		public List<LineOfSightData> LOSJointData = new List<LineOfSightData>();
		public List<NoCullingAppendage> noCullingData = new List<NoCullingAppendage>();
		public List<GameObject> patrolPoints = new List<GameObject>();
		public List<Color> gridFloorColors = new List<Color>();

		public Color upLinesColor = Color.white;

		// room model info
		private GameObject activeModel;
		/// <summary>
		/// Set on the instance SpawnRoomModel runs on, while activeModel is written to the _room
		/// argument instead.
		/// </summary>
		private Bounds roomBounds;

		// region info
		private PrimaryRegionType primaryRegion;

		// generation stuff
		public List<MeshCollider> navMeshes;
		public List<MeshCollider> collisionMeshes;

		/// <summary>
		/// Stays null until OnGenerationComplete runs.
		/// </summary>
		private GenericLight[] roomLights;

        /// <summary>
        /// A room of structure Room gets a kinematic Rigidbody for the duration of the spawn, which
        /// makes SpawnRoomModel add its colliders as convex to roomColls. The Rigidbody is then
        /// removed and those colliders are made non-convex again. If there are no models, a log
        /// line is written and no model is spawned.
        /// </summary>
        public void Init(Room _room, Vector3 _sepObjNode = new Vector3())
        {
            if (roomType == RoomStructure.Room)
            {
                var addedRigidBody = gameObject.AddComponent<Rigidbody>();
                addedRigidBody.isKinematic = true;
                addedRigidBody.inertiaTensor = Vector3.one;
                addedRigidBody.inertiaTensorRotation = Quaternion.identity;
            }

			if (roomModels.Count > 0)
				SpawnRoomModel(ChooseRandomRoomID(), _room, _sepObjNode);
			else
			{
				Debug.Log(name + " has no room models.");
			}

            // The check is on the component, not on roomType, so any Rigidbody on this object is
            // removed here as well.
            if (gameObject.GetComponent<Rigidbody>() != null)
            {
                DestroyImmediate(gameObject.GetComponent<Rigidbody>());
                foreach (MeshCollider mc in roomColls)
                {
                    mc.convex = false;
                }
            }
            // Sent to this object and all its children; DontRequireReceiver means no error is
            // raised when none of them handles it.
            BroadcastMessage("RoomInitialised", SendMessageOptions.DontRequireReceiver);
        }

		/// <summary>
		/// Runs only when a message with this name reaches the object, and it records the lights in
		/// the children at that moment.
		/// </summary>
		void OnGenerationComplete()
		{
			roomLights = GetComponentsInChildren<GenericLight>();
		}

		private List<MeshCollider> roomColls = new List<MeshCollider>();
		public int itemsSpawned;
		/// <summary>
		/// Static and shared by every Room; this class only adds keys and increments counts, so it
		/// must already hold a dictionary before ChooseRandomRoomID runs on a room with more than
		/// one model.
		/// </summary>
		public static Dictionary<GameObject, int> roomModelCountDictionary;

		/// <summary>
		/// Instantiates the model at _index and resets its local transform, then swaps it out until
		/// it passes the separation check. It builds collider children, sets the bounds and stores
		/// the final index in currentRoomID. The index may change inside this method, so callers
		/// should read CurrentRoomID instead of relying on _index. An index of -1, which
		/// ChooseRandomRoomID gives once every model has reached its maxCount, spawns no model.
		/// </summary>
		public void SpawnRoomModel(int _index, Room _room, Vector3 _sepObjNode = new Vector3())
		{
			roomColls = new List<MeshCollider>();
			navMeshes = new List<MeshCollider>();
			collisionMeshes = new List<MeshCollider>();

			var roomModelIndex = _index;

			if (roomModelIndex < 0)
				return;

			GameObject roomModelClone = null;

			roomModelClone = Instantiate(roomModels[roomModelIndex].model);

			Mesh roomMesh = null;

            roomModelClone.transform.parent = transform;
            roomModelClone.name = roomModels[roomModelIndex].model.name;

            roomModelClone.transform.localPosition = Vector3.zero;
            roomModelClone.transform.localRotation = Quaternion.identity;
            roomModelClone.transform.localScale = Vector3.one;
            bool roomIsApproved = false;
            SeparateObjects separateObjectsScript = null;
            // Repeats until either the clone has no SeparateObjects or the separation manager has
            // no entries, or until SeparateObjects.CheckNodeForObj accepts _room.RegionNode using
            // only the first index and distance in the script's lists. Each failure draws a new
            // model through ChooseRandomRoomID, which also updates the shared counts, and destroys
            // the rejected clone immediately.
            while(!roomIsApproved)
            {
                if (roomModelClone.GetComponent<SeparateObjects>() && SeparateObjectsManager.Instance.separatedObjects.Count > 0)
                {
                    separateObjectsScript = roomModelClone.GetComponent<SeparateObjects>();
                    separateObjectsScript.RegionNode = _sepObjNode;

                    if (SeparateObjectsManager.Instance.separatedObjects.Count > 0 &&
                       !SeparateObjects.CheckNodeForObj(_room.RegionNode, separateObjectsScript.ListIndices[0], separateObjectsScript.separationDistances[0],
                        separateObjectsScript.checkDoors, separateObjectsScript.DoorDistance))
                    {
                        GameObject objectToRemove = roomModelClone;
                        roomModelIndex = ChooseRandomRoomID();

                        if (roomModelIndex < 0)
                        {
                            DestroyImmediate(objectToRemove);
                            return;
                        }

                        roomModelClone = Instantiate(roomModels[roomModelIndex].model);

                        roomMesh = null;

                        roomModelClone.transform.parent = transform;
                        roomModelClone.name = roomModels[roomModelIndex].model.name;

                        roomModelClone.transform.localPosition = Vector3.zero;
                        roomModelClone.transform.localRotation = Quaternion.identity;
                        roomModelClone.transform.localScale = Vector3.one;
                        DestroyImmediate(objectToRemove);
                    }
                    else
                    {
                        roomIsApproved = true;
                        break;
                    }
                }
                else
                {
                    roomIsApproved = true;
                    break;
                }
            }
			
            // Taken after the loop, so bounds and colliders always come from the model that was
            // finally kept.
            Renderer[] rends = roomModelClone.GetComponentsInChildren<Renderer>();

			_room.activeModel = roomModelClone;

			if(rends.Length > 0)
			{
				// The bounds start from the first renderer even when that renderer is not used for
				// collision, and then grow to take in each renderer that is.
				roomBounds = rends[0].GetComponent<Renderer>().bounds;

				// If any renderer name contains COLLISION, only those renderers get colliders;
				// otherwise every renderer does. For example, with renderers Walls and
				// Floor_COLLISION, only Floor_COLLISION gets a collider, and its Renderer is then
				// destroyed so it is not drawn.
				bool hasCollisionChild = false;
				foreach(Renderer r in rends)
				{
				    if (r.name.Contains("COLLISION"))
				    {
						hasCollisionChild = true;
						break;
				    }
				}

				foreach(Renderer r in rends)
				{
					bool collisionChild = false;
				    if (r.name.Contains("COLLISION"))
				    {
						collisionChild = true;
				    }

				    if (!hasCollisionChild || collisionChild)
				    {
				        Destroy(roomModelClone.GetComponent<Animator>());

				        roomMesh = r.GetComponent<MeshFilter>().sharedMesh;

				        r.tag = "RoomModel";

                        roomBounds.Encapsulate(r.bounds);

                        // The collider lives on a new sibling with the same parent and local
                        // transform as the renderer, so it lines up with the mesh without changing
                        // the renderer's object.
                        var roomCollChild = new GameObject();
                        roomCollChild.transform.parent = r.transform.parent;
                        roomCollChild.transform.localPosition = r.transform.localPosition;
                        roomCollChild.transform.localRotation = r.transform.localRotation;
                        roomCollChild.transform.localScale = r.transform.localScale;

                        roomCollChild.name = roomModels[roomModelIndex].model.name + " (DefaultNavVision Mesh)";
                        roomCollChild.AddComponent<MeshCollider>();

                        noFrictionMaterial = GameObject.Find("noFrictionMaterial").GetComponent<noFrictionMaterial>().noFrictionMat;
                        roomCollChild.GetComponent<MeshCollider>().material = noFrictionMaterial;

                        // Convex only while Init's temporary Rigidbody exists; Init later uses
                        // roomColls to make these colliders non-convex again.
                        if (gameObject.GetComponent<Rigidbody>() != null)
				        {
				            roomColls.Add(roomCollChild.GetComponent<MeshCollider>());
				            roomCollChild.GetComponent<MeshCollider>().convex = true;
				        }

				        roomCollChild.GetComponent<MeshCollider>().sharedMesh = roomMesh;
				        roomCollChild.layer = LayerMask.NameToLayer("DefaultNavVision");
				        collisionMeshes.Add(roomCollChild.GetComponent<MeshCollider>());

				        roomCollChild.AddComponent<OcclusionAllower>();
				        roomCollChild.AddComponent<FloorMaterial>();

				        if (collisionChild)
				        {
				            // Destroy is deferred to the end of the frame; the collider already
				            // holds the shared mesh, so removing the renderer only hides the
				            // collision geometry.
				            Destroy(r);
				        }
					}
				}
			}
			else
			{
				// With no renderers, the bounds cover the grid in cell units, starting at the
				// local origin. For example, a grid of (3,1,3) gives a centre of (1.5,0.5,1.5) and
				// a size of (3,1,3).
				roomBounds = new Bounds(new Vector3(GridSize.x * 0.5f, GridSize.y * 0.5f, GridSize.z * 0.5f), GridSize); 
			}

			if(roomMesh == null)
			{
				Debug.Log(_room.name + " has a null room mesh.");
			}

			currentRoomID = roomModelIndex;
		}
	
		/// <summary>
		/// Picks a region ID at random and maps it to its position in RegionManager's list, then
		/// copies that region's primary type. The lookup loop does not stop at the first hit, so
		/// with duplicate IDs the last match wins. If no region matches, regionChoiceIndex keeps
		/// its earlier value; with no region to offer, an error is logged and nothing is picked.
		/// </summary>
		public void RandomRegion()
		{		
			if(regionsCustomIDs.Count > 0)
			{
				regionChoice = regionsCustomIDs[UnityEngine.Random.Range(0, regionsCustomIDs.Count)];
				
				for(int i = 0; i < RegionManager.Instance.regions.Count; i++)
				{
					if(regionChoice == RegionManager.Instance.regions[i].regionID)
					{
						regionChoiceIndex = i;
					}
				}
			}
			else
			{
				regionsCustomIDs = new List<int>();
				// Starts at index 1, so the first region in RegionManager is never offered by
				// default.
				for(int i = 1; i < RegionManager.Instance.regions.Count; i++)
				{
					regionsCustomIDs.Add(RegionManager.Instance.regions[i].regionID);
				}
				
				if(regionsCustomIDs.Count == 0)
				{
					Debug.LogError("No regions were found for " + name + ".");
					return;
				}

				regionChoice = regionsCustomIDs[UnityEngine.Random.Range(0, regionsCustomIDs.Count)];

				for(int i = 0; i < RegionManager.Instance.regions.Count; i++)
				{
					if(regionChoice == RegionManager.Instance.regions[i].regionID)
					{
						regionChoiceIndex = i;
					}
				}
			}

			primaryRegion = RegionManager.Instance.regions[regionChoiceIndex].primaryRegion;
		}

		/// <summary>
		/// Exact, case-sensitive string match against roomTags.
		/// </summary>
		public bool HasTag(string _tag)
		{
			for(int i = 0; i < roomTags.Count; i++)
			{
				if(roomTags[i] == _tag)	
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// With zero or one model it returns 0 and leaves the counts alone. Otherwise the first
		/// model whose spawn area contains regionNode is returned at once. After that, spawn-area
		/// models are removed and a random or weighted pick is made, or, with min/max counts on,
		/// the first model still under its minCount is taken; when every model has reached its
		/// maxCount it returns -1.
		/// </summary>
		public int ChooseRandomRoomID()
		{
			roomChances = new List<float>();

			int randomRoomIndex = 0;

			if(roomModels.Count > 1)
			{
				for(int i = 0; i < roomModels.Count; i++)
				{
					if(roomModels[i].defineSpawnArea)
					{
                        // The box is inclusive on every axis. For limits (0,0,0) to (4,2,4), a
                        // regionNode of (2,0,3) matches, and this index is returned before any
                        // count is recorded.
                        if (regionNode.x >= roomModels[i].lowerSpawnPosLimit.x && regionNode.x <= roomModels[i].upperSpawnPosLimit.x &&
                            regionNode.y >= roomModels[i].lowerSpawnPosLimit.y && regionNode.y <= roomModels[i].upperSpawnPosLimit.y &&
                            regionNode.z >= roomModels[i].lowerSpawnPosLimit.z && regionNode.z <= roomModels[i].upperSpawnPosLimit.z)
                        {
                            return i;
                        }
                    }
				}

				for(int i = 0; i < roomModels.Count; i++)
				{
					if(!roomModelCountDictionary.ContainsKey(roomModels[i].model))
					{
						roomModelCountDictionary.Add(roomModels[i].model, 0);
					}
				}

				// Removing while stepping back i keeps the loop from skipping the item that slides
				// into the freed slot. The removal lasts for this Room, so spawn-area models are
				// offered only on a call that returns them above.
				for(int i = 0; i < roomModels.Count; i++)
				{
					if(roomModels[i].defineSpawnArea)
					{
						roomModels.RemoveAt(i);
						i--;
					}
				}

				// Only this branch increments the shared counts; picks made without min/max counts
				// are not counted.
				if(!roomModelMinMaxCounts)
				{
					randomRoomIndex = UnityEngine.Random.Range(0, roomModels.Count);
					if(!equalChance)
					{
						for(int i = 0; i < roomModels.Count; i++)
						{
							roomChances.Add(roomModels[i].spawnChance);
						}
						randomRoomIndex = MathHelper.RandomSelection(roomChances);
					}
				}
				else
				{
					bool modelCountReroll = false;
					// Minimums are filled in list order and without any randomness. For example,
					// with A at 1 of a minimum 1 and B at 0 of a minimum 2, B is chosen.
					for(int i = 0; i < roomModels.Count; i++)
					{
						if(roomModelCountDictionary[roomModels[i].model] < roomModels[i].model.GetComponent<ModelSpawnCountData>().minCount)
						{
							randomRoomIndex = i;
							modelCountReroll = true;
							break;
						}
					}

					if(!modelCountReroll)
					{
						// This points to the same list as roomModels, not a copy, so every model
						// removed for reaching maxCount leaves this Room's candidate list for
						// good, and indices stay consistent between both names.
						List<ModelData> tempRoomModels = roomModels;

						while(!modelCountReroll)
						{
							randomRoomIndex = UnityEngine.Random.Range(0, tempRoomModels.Count);
							if(!equalChance)
							{
								roomChances = new List<float>();
								for(int i = 0; i < tempRoomModels.Count; i++)
								{
									roomChances.Add(tempRoomModels[i].spawnChance);
								}
								randomRoomIndex = MathHelper.RandomSelection(roomChances);
							}

							// A model is accepted only while its count is strictly below maxCount.
							// With a maxCount of 2, a model already spawned twice is removed and
							// the draw repeats.
							if(tempRoomModels[randomRoomIndex].model.GetComponent<ModelSpawnCountData>().maxCount > 
								roomModelCountDictionary[roomModels[randomRoomIndex].model])
							{
								break;
							}
						
							tempRoomModels.RemoveAt(randomRoomIndex);
							if(tempRoomModels.Count == 0)
							{
								Debug.LogError("No model to spawn - max models met.");
								return -1;
							}
						}
					}
					
					roomModelCountDictionary[roomModels[randomRoomIndex].model]++;
				}
			}
			
			return randomRoomIndex;
		}

		/// <summary>
		/// Each kind of connection data is first checked and then saved, and only when its list is
		/// not empty; doors also need SaveDoors to be true. Connected nodes are worked out last,
		/// whatever data the room has.
		/// </summary>
		public static void HandleAppendageData(Room _room)
		{
			if(_room.SaveDoors)
			{
				if(_room.roomDoorData.Count > 0)
				{
                    CheckDoorConnectionsLG.SaveDoors(_room);
				}
			}

			if(_room.roomWindowData.Count > 0)
			{
                WindowData.CheckWindowSides(_room);
                WindowData.SaveWindows(_room);
			}

			if(_room.roomExternalEdgeData.Count > 0)
			{
                ExternalEdgeData.CheckExternalEdges(_room);
                ExternalEdgeData.SaveExternalEdges(_room);
			}

			if(_room.wallJointData.Count > 0)
			{
                WallJointData.CheckWallJoints(_room);
                WallJointData.SaveWallJointData(_room);
			}

			if(_room.roomFloorJointData.Count > 0)
			{
                JoiningFloorData.CheckFloorJoints(_room, null);
                JoiningFloorData.SaveFloorJoints(_room);
			}

			if(_room.LOSJointData.Count > 0)
			{
                LineOfSightData.CheckLOSSides(_room);
                LineOfSightData.SaveLOSJoints(_room);
			}

			if(_room.noCullingData.Count > 0)
			{
				NoCullingAppendage.CheckNoCullingJoints(_room);
				NoCullingAppendage.SaveNoCullingData(_room);
			}

            PositionRoomLG.DetermineConnectedNodes(_room);
		}

		/// <summary>
		/// Draws the grid in the room's local space through Gizmos.matrix, scaling each cell by
		/// LevelSettings' CuboidDim. Each floor level takes its colour from gridFloorColors in
		/// turn. For example, with colours white and red, levels 0, 1 and 2 are white, red and
		/// white.
		/// </summary>
		void OnDrawGizmos()
		{
			if(showGrid)
			{
				// These writes change the serialized field, so drawing the gizmo in the editor
				// rounds the grid size down to whole cells.
				gridSize.x = (int)gridSize.x;
				gridSize.y = (int)gridSize.y;
				gridSize.z = (int)gridSize.z;

				if(gridSize == Vector3.zero)
				{
					gridSize = new Vector3(3, 1, 3);
				}

				if(gridFloorColors.Count == 0)
				{
					gridFloorColors.Add(Color.white);
				}

				Vector3 originalGridSize = gridSize;
				Gizmos.matrix = transform.localToWorldMatrix;

				Vector3 cuboidDim = LevelSettings.Settings.CuboidDim;

				// Despite the name z, this loop steps along x: one forward line per x position per
				// level. A (3,1,3) grid gives 4 times 2, or 8, such lines, and the next loop gives
				// 8 along x.
				for(int z = 0; z < gridSize.x + 1; z++)
				{
					for(int y = 0; y < gridSize.y + 1; y++)
					{
						Gizmos.color = gridFloorColors[y % gridFloorColors.Count];
						Gizmos.DrawRay(Vector3.right * z * cuboidDim.x + Vector3.up * y * cuboidDim.y, Vector3.forward * originalGridSize.z * cuboidDim.z);
					}
				}
				for(int x = 0; x < gridSize.z + 1; x++)
				{
					for(int y = 0; y < gridSize.y + 1; y++)
					{
						Gizmos.color = gridFloorColors[y % gridFloorColors.Count];
						Gizmos.DrawRay(Vector3.forward * x * cuboidDim.z + Vector3.up * y * cuboidDim.y, Vector3.right * originalGridSize.x * cuboidDim.x);
					}
				}

				// Vertical lines at every corner of the cell grid: (x+1) times (z+1), which is 16
				// for a 3 by 3 floor.
				for(int x = 0; x < gridSize.x + 1; x++)	
				{
					for(int z = 0; z < gridSize.z + 1; z++)
					{
						Gizmos.color = upLinesColor;
						Gizmos.DrawRay(Vector3.right * x * cuboidDim.x + Vector3.forward * z * cuboidDim.z, Vector3.up * originalGridSize.y * cuboidDim.y);
					}
				}
			}

			// Icons are drawn only in edit mode, and door icons also need showDoors.
			if(!Application.isPlaying)
			{
				if(showDoors)
				{
					DisplayAppendageGizmo(roomDoorData, "corridorGizmo.png");
				}
				DisplayAppendageGizmo(roomWindowData, "WindowGizmo.png");
				DisplayAppendageGizmo(roomExternalEdgeData, "EdgeGizmo.png");
				DisplayAppendageGizmo(roomFloorJointData, "FloorJointGizmo.png");
				DisplayAppendageGizmo(wallJointData, "wallGizmo.png");
				DisplayAppendageGizmo(LOSJointData, "LOSGizmo.png");
				DisplayAppendageGizmo(noCullingData, "NoCullingGizmo.png");
			}
		}

		/// <summary>
		/// Places each item's icon at its world position, worked out by RoomAppendageData from this
		/// room and the item's local data. Unity looks up the icon path under the project's Gizmos
		/// folder. A null list draws nothing.
		/// </summary>
		private void DisplayAppendageGizmo<T>(List<T> _data, string _gizmoName) where T : RoomAppendageData
		{
			Vector3 gizmoPos = Vector3.zero;

			Color gizmoCol = Color.white;
			gizmoCol.a = 0.3f;
			Gizmos.color = gizmoCol;

			if(_data != null)
			{
				for(int i = 0; i < _data.Count; i++)
				{
					gizmoPos = RoomAppendageData.ConvertLocalAppendageToWorldSpace(this, _data[i]);
					Gizmos.DrawIcon(gizmoPos, "Icon/Tools/" + _gizmoName);
				}
			}
		}

		public bool HasLever
		{
		    get
		    {
		        return hasLever;
		    }
		    set
		    {
		        hasLever = value;
		    }
		}

		public bool CanHaveLever
		{
		    get
		    {
		        return canHaveLever;
		    }
		    set
		    {
		        canHaveLever = value;
		    }
		}

		/// <summary>
		/// Read-only; it returns the value after any truncation done by OnDrawGizmos.
		/// </summary>
		public Vector3 GridSize
        {
            get
            {
                return gridSize;
            }
        }

        /// <summary>
        /// Empties the list passed in place, so any other reference to the same list sees it empty
        /// too.
        /// </summary>
        public void ClearAppendageData<T>(List<T> _list) where T : RoomAppendageData
		{
			_list.Clear();
		}

        /// <summary>
        /// Index into roomModels as it stood after the last ChooseRandomRoomID call; later removals
        /// from that list can make it point at a different model.
        /// </summary>
        public int CurrentRoomID
        {
            get
            {
                return currentRoomID;
            }
        }

		public RoomStructure RoomType
		{
			get
			{
				return roomType;
			}
		}

		public ConnectorType RoomConnectionsType
		{
			get
			{
				return roomConnectionsType;
			}
		}

		public StairStructure StairsType
		{
			get
			{
				return stairsType;
			}
		}

		public int MaxRoomCount
		{
			get
			{
				return roomAmountMax;
			}
		}

		public int MinRoomCount
		{
			get
			{
				return roomAmountMin;
			}
		}

		public int RandomRoomCount
		{
			get
			{
				return randomRoomCount;
			}
			set
			{
				randomRoomCount = value;
			}
		}

		public int RoomCount
		{
			get
			{
				return roomAmount;
			}
			set
			{
				roomAmount = value;
			}
		}

		public bool RandomRoomAmount
		{
			get
			{
				return randomRoomAmount;
			}
		}

		public bool ShowDoors
		{
			get
			{
				return showDoors;
			}
		}

		public bool LightsOn
		{
			get
			{
				return lightsOn;
			}
		}

		public bool SpawnDoors
		{
			get
			{
				return spawnDoors;
			}
		}

		public bool SpawnJoints
		{
			get
			{
				return spawnJoints;
			}
		}

		public Vector3 MinBoundaryNode
		{
			get
			{
				return minBoundaryNode;
			}
			set
			{
				minBoundaryNode = value;
			}
		}

		public Vector3 MaxBoundaryNode
		{
			get
			{
				return maxBoundaryNode;
			}
			set
			{
				maxBoundaryNode = value;
			}
		}

		public Vector3 RegionNode
		{
			get
			{
				return regionNode;
			}
			set
			{
				regionNode = value;
			}
		}

		public Vector3 PrimaryRoomNode
		{
			get
			{
				return primaryRoomNode;
			}
			set
			{
				primaryRoomNode = value;
			}
		}

		public List<Vector3> RoomNodes
		{
			get
			{
				return roomNodes;
			}
			set
			{
				roomNodes = value;
			}
		}

		public bool MinimumCountMet
		{
			get
			{
				return minimumCountMet;
			}
			set
			{
				minimumCountMet = value;
			}
		}

		public bool SaveDoors
		{
			get
			{
				return saveDoors;
			}
			set
			{
				saveDoors = value;
			}
		}
		public bool CustomRegions
		{
			get
			{
				return customRegions;
			}
			set
			{
				customRegions = value;
			}
		}

        /// <summary>
        /// Set only on the Room passed to SpawnRoomModel, which may differ from the instance that
        /// ran it.
        /// </summary>
        public GameObject ActiveModel
        {
            get
            {
                return activeModel;
            }
        }

		public int RoomFloor
		{
			get
			{
				return roomFloor;
			}
			set
			{
				roomFloor = value;
			}
		}

		public FloorMaterial.FloorType FloorMaterial
		{
			get
			{
				return floorMaterial;
			}
		}

		public int RoomArea
		{ 
			get
			{
				return roomArea;
			}
			set
			{
				roomArea = value;
			}
		}

		public int RoomPriority
		{
			get
			{
				return roomPriority;
			}
		}

		public RoomCategory Category
		{
			get
			{
				return category;
			}
		}

        public bool CustomPath
        {
            get
            {
                return customPath;
            }
        }

		public bool OpenRoom
		{
			get
			{
				return openRoom;
			}
		}

		public int CustomPathLength
		{
			get
			{
				return customPathLength;
			}
		}

		public bool PresetRotation
		{
			get
			{
				return presetRotation;
			}
		}

		/// <summary>
		/// Plain serialized angle; whether it is applied is decided elsewhere using PresetRotation.
		/// </summary>
		public float PresetRotationValue
		{
			get
			{
				return roomRotation;
			}
		}

		/// <summary>
		/// The start of the bounds is taken from renderers after the model is placed at the local
		/// origin.
		/// </summary>
		public Bounds RoomBounds
		{
			get
			{
				return roomBounds;
			}
		}

		public PrimaryRegionType PrimaryRegion
		{
			get
			{
				return primaryRegion;
			}
			set
			{
				primaryRegion = value;
			}
		}

		public int SeparationRadius
		{
			get
			{
				return separationRadius;
			}
		}

		public int CargoConDataLength
		{
		    get
		    {
		        return cargoConDataLength;
		    }
		}

		/// <summary>
		/// Null until OnGenerationComplete has run on this object.
		/// </summary>
		public GenericLight[] RoomLights
		{
			get
			{
				return roomLights;
			}
		}
	}
}
