/*
 * Builds a level at runtime as a coroutine: after a short delay it seeds Unity's random generator,
 * rebuilds every working list and a three-dimensional grid of NodeData sized by the ship's cube
 * counts, then spawns stairs, rooms, corridors, joints and doors in that order. Rooms are placed
 * in rounds of ascending priority up to their minimum counts, then extra copies are drawn at
 * random, each gated by per-category quotas rolled in SetupLists. Corridor pieces are chosen by
 * how many neighbouring corridor nodes each node has, and joints and doors come from the recorded
 * door connections. A final pass over the grid marks inaccessible cells, assigns cells to rooms,
 * sets connection flags and can draw them as cubes; post-processing components then run one by one
 * and the scene's FeasibilityCheck is enabled. The shared grid, corridor node lists, corridor
 * lengths and room lists are exposed through the Instance singleton, and CancelPath and RemoveRoom
 * undo a placement by popping those shared stacks.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Solnelix.LevelGenerationTool.Generation;
using Solnelix.LevelGenerationTool.LevelSettings;
using Solnelix.LevelGenerationTool.NavMesh;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.RoomBuilding;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

#endregion

namespace Solnelix.LevelGenerationTool
{
    /// <summary>
    /// Main script for level generation automation
    /// </summary>
    public sealed class LevelGeneration : MonoBehaviour
    {
        // deals with the level creation and visualising the level
        #region VARIABLES

        private static LevelGeneration levelGen = null;

        /// <summary>
        /// When set, SpawnRooms skips SpawnRandomRooms entirely, so only stairs, corridors, joints
        /// and doors are built.
        /// </summary>
        public bool removeRooms;

        /// <summary>
        /// When false, GenerateLevel builds nothing but still marks generation finished and enables
        /// the feasibility check.
        /// </summary>
        public bool generateLevel = true;
        public bool debugMessages;

        /// <summary>
        /// Zero means no fixed seed: Awake then seeds from a freshly drawn random number instead.
        /// </summary>
        public int
            levelSeed; // allows you to set the level to generate the same layout repeatedly. Keeping the number the same ensures the same level is brought out

        public float generationFPS = 30;

        // roomPrefabs is a list of all the different rooms that are useful for level generation (The Starting Room being a good example of a redundant room to put here)
        public List<Room> roomPrefabs;
        /// <summary>
        /// Rebuilt in SetupLists from the untagged roomPrefabs, sorted by priority, and also used
        /// to hold per-run spawn state such as ceaseSpawning.
        /// </summary>
        public List<Room> levelRooms;
        public List<Room> stairPrefabs;

        // corridorPrefabs works similarly to roomPrefabs.
        public List<Room> corridorPrefabs;
        /// <summary>
        /// Filled in SetupLists from corridorPrefabs by door count: one door goes to end pieces,
        /// three to T-junctions, four to four-ways, and two to straights or corners depending on
        /// door orientation.
        /// </summary>
        private List<Room> corridor4Ways; // All corridor parts get split up into their individual lists depending on the amount of doors they have
        private List<Room> corridorCorners;
        private List<Room> corridorEndPieces;
        private List<Room> corridorStraights;
        private List<Room> corridorTJunctions;

        /// <summary>
        /// Only used when non-empty: SpawnJointsAndDoors skips joint placement entirely if this
        /// list has no entries.
        /// </summary>
        public List<DoorJoint> jointPrefabs; // Joints prefabs
        public List<DoorSpawnInfo> doorPrefabs; // doorways that are ready to place

        /// <summary>
        /// Each entry must carry a LevelGenerationPP component; GenerateLevel runs their
        /// OnGenerationComplete coroutines in list order.
        /// </summary>
        public List<GameObject> postProcessingPrefabs;
        /// <summary>
        /// Used as a stack of corridor lengths: CancelPath reads the last entry to know how many
        /// corridor nodes to pop for each door it undoes.
        /// </summary>
        private List<int> corridorMagnitudes;

        /// <summary>
        /// Indexed [x][y][z] in region-node coordinates and sized by LevelSettings ShipCubesCount;
        /// null until SetupLists has run.
        /// </summary>
        public List<List<List<NodeData>>>
            nodeData; // data that keeps track of various information such as: is a node occupied, does the node have a pipe

        // The prefabs, fully instantiated with colliders and pipes et cetera.
        private List<Room> roomsInUse;
        /// <summary>
        /// Joints and doors placed this run; the spawn helpers receive these lists and add to them.
        /// </summary>
        private List<DoorJoint> jointsInUse;
        private List<DoorSpawnInfo> doorsInUse;
        private List<Room> corridorsInUse;

        // The nodes belonging to each corridor GameObject. This should be a direct relationship
        private List<List<Vector3>> corridorNodes;

        // List of door data 
        private List<DoorData> doorConnections;

        // Allows you to create a category of rooms and set the min and max amount of times they can be used
        public List<RoomCategoryData> categoryData;

        // Generating parents for re-parenting
        public GameObject levelGenObj;
        /// <summary>
        /// Parents that spawned rooms, corridors, joints and doors are attached to, keeping each
        /// kind grouped in the hierarchy.
        /// </summary>
        public GameObject roomsParent;
        public GameObject corridorParent;
        public GameObject jointParent;
        public GameObject doorParent;

        public GameObject player;

        // Every nav mesh is added to this list.
        private List<GameObject> navMeshes;

        /// <summary>
        /// When set, the final grid pass in SpawnRooms draws a thin cube for every true connection
        /// flag of every node.
        /// </summary>
        public bool showConnectionGrid;

        /// <summary>
        /// Checked in Start so generation is only scheduled when it has not already completed; set
        /// at the end of GenerateLevel.
        /// </summary>
        public bool finishedGenerating;

        [SerializeField] private RegionSkipIDsList regionSkipIDsList;

        #region ERROR CHECKING

        /// <summary>
        /// Reset to zero at the start of every run in SetupLists and otherwise only changed through
        /// the BrokenRoomCount property.
        /// </summary>
        private int brokenRoomCount = 0;
        #endregion

        #endregion

        // Use this for initialization
        private void Awake()
        {
            // This number is drawn before any seed is applied, so with a fixed levelSeed the first
            // log line shows an unused value while the second shows the seed actually in effect.
            var randomNum = Random.Range(0, int.MaxValue);

            // A fixed non-zero seed makes every later Random call, and therefore the whole layout,
            // repeat between runs.
            if (levelSeed != 0)
                Random.seed = levelSeed;
            else
                Random.seed = randomNum;

            Debug.Log("Test Seed: " + randomNum);
            Debug.Log("Level Test: " + Random.seed);
        }

        private void Start()
        {
            // Invoke looks the method up by its string name, so renaming Begin would silently stop
            // generation from starting; the 0.2 second delay defers it past the first frame.
            if (!finishedGenerating)
                Invoke("Begin", 0.2f);
            // Generate our level
        }

        /// <summary>
        /// SetupLists must run first because GenerateLevel and every spawn step read the lists and
        /// grid it creates.
        /// </summary>
        private void Begin()
        {
            // Get all start data set and ready to go
            SetupLists();
            // The shared model-count dictionary on Room is replaced with an empty one before each
            // run, so counts from an earlier run are discarded.
            Room.roomModelCountDictionary = new Dictionary<GameObject, int>();
            StartCoroutine(GenerateLevel());
        }

        /// <summary>
        /// Lazily finds the scene's LevelGeneration on first access; this getter is the only place
        /// levelGen is assigned, so GetNodeDataAtPosition returns null until Instance has been read
        /// at least once.
        /// </summary>
        public static LevelGeneration Instance
        {
            get
            {
                if (levelGen == null)
                    levelGen = FindObjectOfType<LevelGeneration>();
                return levelGen;
            }
        }

        /// <summary>
        /// These accessors hand out the live lists, not copies; they are null before SetupLists
        /// runs and are replaced with new lists on each run.
        /// </summary>
        public List<DoorData> DoorConnections
        {
            get { return doorConnections; }
        }

        public List<Room> RoomsInUse
        {
            get { return roomsInUse; }
        }

        public List<List<Vector3>> CorridorNodes
        {
            get { return corridorNodes; }
        }

        public List<GameObject> NavMeshes
        {
            get { return navMeshes; }
        }

        public List<Room> LevelRooms
        {
            get { return levelRooms; }
        }

        public List<int> CorridorMagnitudes
        {
            get { return corridorMagnitudes; }
        }

        public GameObject RoomsParent
        {
            get { return roomsParent; }
        }

        public bool DebugMessages
        {
            get { return debugMessages; }
        }

        public RegionSkipIDsList RSIDL
        {
            get { return regionSkipIDsList; }
            set { regionSkipIDsList = value; }
        }

        public int BrokenRoomCount
        {
            get { return brokenRoomCount; }
            set { brokenRoomCount = value; }
        }

        /// <summary>
        /// Instantiates each list so we can fill it with the data that we need. A lot of this could be moved to the inspector level
        /// But if you fancy saving some time have at it. A few of these are constant but the rest is variation thanks to the randomness
        /// </summary>
        private void SetupLists()
        {
            // The error counter is cleared so each generation counts its own broken rooms.
            brokenRoomCount = 0;

            // Corridor prefabs that are not of type Corridor are filtered out before they are
            // sorted into piece lists.
            CheckLists();
            // This is a list of the rooms that will be "in play" at one time. It determines the state of the level as it comes together.
            levelRooms = new List<Room>();
            // Null prefab slots are skipped; every other prefab gets its RoomArea recalculated,
            // but only rooms without tags are eligible for random placement.
            for (var i = 0; i < roomPrefabs.Count; i++)
            {
                if (roomPrefabs[i] != null)
                {
                    // Area is the product of the grid size, for example a 2 by 1 by 3 room gives
                    // 6; the cast truncates any fractional grid size.
                    roomPrefabs[i].RoomArea = (int) (roomPrefabs[i].GridSize.x * roomPrefabs[i].GridSize.y *
                                                     roomPrefabs[i].GridSize.z);

                    if (roomPrefabs[i].roomTags.Count == 0)
                        levelRooms.Add(roomPrefabs[i]);
                }
            }
            
            // Lower priority values come first, and within one priority larger rooms come first,
            // so a priority 0 room of area 6 precedes a priority 0 room of area 2, and both
            // precede any priority 1 room.
            levelRooms = levelRooms
                .OrderBy(x => x.RoomPriority)
                .ThenByDescending(y => y.RoomArea).ToList();

            // Each of the rooms and corridors generated by the script depending on the amount of doors they have. This is especially useful for corridors
            // Because it allows you to position the corridor objects depending on the amount of doors it has.
            corridor4Ways = new List<Room>();
            corridorCorners = new List<Room>();
            corridorEndPieces = new List<Room>();
            corridorStraights = new List<Room>();
            corridorTJunctions = new List<Room>();
            corridorMagnitudes = new List<int>();
            for (var i = 0; i < corridorPrefabs.Count; i++)
            {
                // Prefabs with zero or more than four doors fall through the switch and are never
                // used for corridors.
                switch (corridorPrefabs[i].roomDoorData.Count)
                {
                    case 1:
                        corridorEndPieces.Add(corridorPrefabs[i]);
                        break;
                    case 2:
                        // Two doors sharing an initial orientation are treated as a straight
                        // piece; a vertical and a horizontal door make a corner.
                        if ((corridorPrefabs[i].roomDoorData[0].initialOrientation == Orientation.Vertical &&
                             corridorPrefabs[i].roomDoorData[1].initialOrientation == Orientation.Vertical)
                            || (corridorPrefabs[i].roomDoorData[0].initialOrientation == Orientation.Horizontal &&
                                corridorPrefabs[i].roomDoorData[1].initialOrientation == Orientation.Horizontal))
                            corridorStraights.Add(corridorPrefabs[i]);
                        else
                            corridorCorners.Add(corridorPrefabs[i]);
                        break;
                    case 3:
                        corridorTJunctions.Add(corridorPrefabs[i]);
                        break;
                    case 4:
                        corridor4Ways.Add(corridorPrefabs[i]);
                        break;
                }
            }

            // This is a new addition to settings for regions, instantiate a list for each y value specified in the settings file.
            // It then needs to be cleared and re-initialised each time the level generation is carried out.
            // if done in inspector mode it can be set easily in the settings file.
            corridorNodes = new List<List<Vector3>>();
            // One corridor node list per vertical layer; CancelPath and SpawnCorridors index these
            // by a node's y value.
            for (var i = 0; i < LevelSettings.Settings.ShipDim.y; i++)
            {
                corridorNodes.Add(new List<Vector3>());
            }

            doorConnections = new List<DoorData>();

            // The grid is rebuilt from scratch each run so occupancy, room ownership and
            // connection flags from a previous run cannot leak into this one.
            nodeData = new List<List<List<NodeData>>>();
            var regionIndex = 0;
            for (var x = 0; x < LevelSettings.Settings.ShipCubesCount.x; x++)
            {
                nodeData.Add(new List<List<NodeData>>());
                for (var y = 0; y < LevelSettings.Settings.ShipCubesCount.y; y++)
                {
                    nodeData[x].Add(new List<NodeData>());
                    for (var z = 0; z < LevelSettings.Settings.ShipCubesCount.z; z++)
                    {
                        nodeData[x][y].Add(new NodeData());

                        // Each cell takes the first non-zero region ID listed for its region node;
                        // if every ID is zero the index stays 0 and the cell falls back to the
                        // first region in RegionManager.
                        regionIndex = 0;
                        for (var i = 0; i < RegionManager.Instance.regionData[x].regionDataY[y].regionDataZ[z].regionID.Count;
                            i++)
                        {
                            if (RegionManager.Instance.regionData[x].regionDataY[y].regionDataZ[z].regionID[i] != 0)
                            {
                                regionIndex = RegionManager.Instance.IDToIndex(
                                    RegionManager.Instance.regionData[x].regionDataY[y].regionDataZ[z].regionID[i]);
                                break;
                            }
                        }
                        // The cell inherits its primary region from the chosen region, which later
                        // decides whether the final grid pass sets its connection flags.
                        nodeData[x][y][z].primaryRegion =
                            RegionManager.Instance.regions[regionIndex].primaryRegion;
                        nodeData[x][y][z].nodeType = RoomStructure.None;
                        nodeData[x][y][z].occupied = false;
                        nodeData[x][y][z].hasPipe = false;
                        nodeData[x][y][z].nodeRoom = null;
                        nodeData[x][y][z].regionNode = new Vector3(x, y, z);

                        // Flags are ordered up, down, left, right, front, back, matching the face
                        // indices used when drawing the connection grid.
                        nodeData[x][y][z].connectedNodesUDLRFB = new[] {false, false, false, false, false, false};
                    }
                }
            }

            // Clearing ceaseSpawning lets every room take part again in a new run.
            for (var i = 0; i < levelRooms.Count; i++) levelRooms[i].ceaseSpawning = false;

            // Random categories iteration
            for (var i = 0; i < categoryData.Count; i++)
                categoryData[i].chosenAmount = Random.Range(categoryData[i].minAmount, categoryData[i].maxAmount + 1);

            // Here we store every prefab we create to make sure we have access to every object.
            roomsInUse = new List<Room>();
            corridorsInUse = new List<Room>();
            doorsInUse = new List<DoorSpawnInfo>();
            jointsInUse = new List<DoorJoint>();
            navMeshes = new List<GameObject>();

            // External placement helpers are reset here so they start each run with empty state.
            SeparateObjectsManager.Instance.InitialiseLists();

            PathfindingLG.initNodeY = false;
            PathfindingLG.nodeYAccess = new bool[(int) LevelSettings.Settings.ShipCubesCount.x,
                (int) LevelSettings.Settings.ShipCubesCount.y, (int) LevelSettings.Settings.ShipCubesCount.z];
        }
        
        /// <summary>
        /// Walks the list forward and steps the index back after each removal so the element that
        /// slides into the removed slot is still checked.
        /// </summary>
        private void CheckLists()
        {
            var passesTest = false;

            for (var i = 0; i < corridorPrefabs.Count; i++)
            {
                passesTest = false;

                if (corridorPrefabs[i].RoomType == RoomStructure.Corridor)
                    passesTest = true;

                if (!passesTest)
                {
                    corridorPrefabs.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Generates the level by running through various algorithms
        /// </summary>
        private IEnumerator GenerateLevel()
        {
            // Each step is awaited as a nested coroutine, so rooms, corridors, joints and doors
            // are finished before any post-processing starts.
            if (generateLevel)
            {
                Debug.Log(DateTime.Now.ToString() + "--------------------------------------");

                // Start by resetting our critical room data, in case this is a second run.
                ResetRoomList(levelRooms);

                // Category usage counters are reset alongside the room counters so quotas apply
                // per run.
                for (var i = 0; i < categoryData.Count; i++)
                    categoryData[i].currentAmount = 0;

                // Spawn our rooms and corridors, including joints and doors
                yield return StartCoroutine(SpawnRooms());

                Debug.Log(DateTime.Now.ToString() + "--------------------------------------");

                Debug.Log("Started Post Processes");
                
                // Null entries are skipped; after each step one extra frame is yielded before the
                // next post-process starts.
                for (var i = 0; i < postProcessingPrefabs.Count; i++)
                {
                    if (postProcessingPrefabs[i] != null)
                    {
                        Debug.Log("Attempting: " + postProcessingPrefabs[i].name);
                        yield return StartCoroutine(postProcessingPrefabs[i].GetComponent<LevelGenerationPP>()
                            .OnGenerationComplete());
                        yield return null;
                    }
                }

                if (DoBreak())
                    yield return null;
            }

            finishedGenerating = true;

            // Requires an active GameObject named FeasibilityCheck with a FeasibilityCheck
            // component; GameObject.Find returns null otherwise and this line throws.
            GameObject.Find("FeasibilityCheck").GetComponent<FeasibilityCheck>().enabled = true;

            Debug.Log(DateTime.Now.ToString() + "--------------------------------------");
        }
        
        #region BASIC LEVEL GENERATION

        private IEnumerator SpawnRooms()
        {
            // Stairs are spawned first, even when removeRooms is set, so rooms are placed around
            // an already occupied stair stack.
            SpawnStairsLG.SpawnStairStack(RoomsInUse, stairPrefabs, roomsParent);

            if (!removeRooms)
            {
                yield return StartCoroutine(SpawnRandomRooms());
            }

            // Corridors are spawned after rooms because they follow the corridor nodes recorded
            // while rooms were positioned.
            yield return StartCoroutine(SpawnCorridors());

            // Joints and doors come last since they are built from the door connections gathered
            // during room and corridor placement.
            yield return StartCoroutine(SpawnJointsAndDoors());

            // A single parent collects every connection-grid cube, even when showConnectionGrid is
            // off and none are drawn.
            var connectParent = new GameObject("Connect Parent");
            for (var x = 0; x < nodeData.Count; x++)
            for (var y = 0; y < nodeData[x].Count; y++)
            for (var z = 0; z < nodeData[x][y].Count; z++)
            {
                var tempNode = nodeData[x][y][z];

                // Cells that nothing occupies and no room owns become Inaccessible, so any cell
                // still of type None below is occupied or owned by a room.
                if (!tempNode.occupied && tempNode.nodeRoom == null) tempNode.nodeType = RoomStructure.Inaccessible;

                // Every owned cell is appended to its room's node list, giving each room the full
                // set of grid cells it covers.
                if (tempNode.nodeRoom != null) tempNode.nodeRoom.RoomNodes.Add(new Vector3(x, y, z));

                // Only None-type cells in the Standard region above layer 5 get connection flags;
                // all other cells keep the all-false array set in SetupLists.
                if(tempNode.nodeType == RoomStructure.None && tempNode.primaryRegion == PrimaryRegionType.Standard && y > 5)
                {
                    
                    // A face is left unconnected where a NoCullingAppendage sits on its boundary:
                    // left and back are checked at the cell itself, right and front at the
                    // neighbouring cell one step along x or z.
                    for (var faceTest = 0; faceTest < 6; faceTest++)
                    {
                        if (faceTest == (int) Faces.Left && RoomAppendageData.CheckAppendageList<NoCullingAppendage>(
                            tempNode.regionNode, Orientation.Vertical))
                            continue;
                        if (faceTest == (int) Faces.Right && RoomAppendageData.CheckAppendageList<NoCullingAppendage>(
                            tempNode.regionNode + Vector3.right, Orientation.Vertical))
                            continue;
                        if (faceTest == (int) Faces.Front && RoomAppendageData.CheckAppendageList<NoCullingAppendage>(
                            tempNode.regionNode + Vector3.forward, Orientation.Horizontal))
                            continue;
                        if (faceTest == (int) Faces.Back && RoomAppendageData.CheckAppendageList<NoCullingAppendage>(
                            tempNode.regionNode, Orientation.Horizontal))
                            continue;
                        tempNode.connectedNodesUDLRFB[faceTest] = true;
                    }
                    
                }
                
                if (showConnectionGrid)
                {
                    for (var i = 0; i < tempNode.connectedNodesUDLRFB.Length; i++)
                    {
                        if (tempNode.connectedNodesUDLRFB[i])
                        {
                            // Each flag is drawn as a primitive cube whose collider is removed so
                            // the debug geometry cannot block movement or raycasts.
                            var temp = GameObject.CreatePrimitive(PrimitiveType.Cube);
                            temp.transform.parent = connectParent.transform;
                            // The cube starts at the cell's world-space origin and each case below
                            // shifts it to the cell's centre in x and z and lifts it 0.2 in y.
                            temp.transform.position = RegionManager.Instance.ConvertRegionNodeToShipWorldSpace(new Vector3(x, y, z));
                            Destroy(temp.GetComponent<Collider>());

                            switch (i)
                            {
                                case 0: // up
                                    // Vertical bars are half the cell height tall and shifted up
                                    // or down by a quarter height, so they run from the cell's
                                    // middle to its top or bottom face.
                                    temp.transform.localScale = new Vector3(0.5f, LevelSettings.Settings.CuboidDim.y * 0.5f,
                                        0.5f);
                                    temp.transform.position = new Vector3(temp.transform.position.x + LevelSettings.Settings.CuboidDim.x * 0.5f,
                                        temp.transform.position.y + LevelSettings.Settings.CuboidDim.y * 0.25f + 0.2f,
                                        temp.transform.position.z + LevelSettings.Settings.CuboidDim.z * 0.5f);
                                    break;

                                case 1: // down
                                    temp.transform.localScale = new Vector3(0.5f, LevelSettings.Settings.CuboidDim.y * 0.5f,
                                        0.5f);
                                    temp.transform.position = new Vector3(temp.transform.position.x + LevelSettings.Settings.CuboidDim.x * 0.5f,
                                        temp.transform.position.y - LevelSettings.Settings.CuboidDim.y * 0.25f + 0.2f,
                                        temp.transform.position.z + LevelSettings.Settings.CuboidDim.z * 0.5f);
                                    break;

                                case 2: // left
                                    temp.transform.localScale = new Vector3(LevelSettings.Settings.CuboidDim.x * 0.5f, 0.5f,
                                        0.5f);
                                    // The left bar ends at the cell centre: with CuboidDim.x of 4
                                    // it is 2 long and centred 1 from the origin, spanning 0 to 2,
                                    // while the right bar below is centred at 3 and spans 2 to 4.
                                    temp.transform.position = new Vector3(temp.transform.position.x - LevelSettings.Settings.CuboidDim.x * 0.25f +
                                                                          LevelSettings.Settings.CuboidDim.x * 0.5f, temp.transform.position.y + 0.2f,
                                        temp.transform.position.z + LevelSettings.Settings.CuboidDim.z * 0.5f);
                                    break;

                                case 3: // right
                                    temp.transform.localScale = new Vector3(LevelSettings.Settings.CuboidDim.x * 0.5f, 0.5f,
                                        0.5f);
                                    temp.transform.position = new Vector3(temp.transform.position.x + LevelSettings.Settings.CuboidDim.x * 0.25f +
                                                                          LevelSettings.Settings.CuboidDim.x * 0.5f, temp.transform.position.y + 0.2f,
                                        temp.transform.position.z + LevelSettings.Settings.CuboidDim.z * 0.5f);
                                    break;

                                case 4: // front
                                    temp.transform.localScale = new Vector3(0.5f, 0.5f,
                                        LevelSettings.Settings.CuboidDim.z * 0.5f);
                                    temp.transform.position = new Vector3(temp.transform.position.x + LevelSettings.Settings.CuboidDim.x * 0.5f,
                                        temp.transform.position.y + 0.2f,
                                        temp.transform.position.z + LevelSettings.Settings.CuboidDim.z * 0.25f +
                                        LevelSettings.Settings.CuboidDim.z * 0.5f);
                                    break;
                                case 5: // back
                                    temp.transform.localScale = new Vector3(0.5f, 0.5f,
                                        LevelSettings.Settings.CuboidDim.z * 0.5f);
                                    temp.transform.position = new Vector3(temp.transform.position.x + LevelSettings.Settings.CuboidDim.x * 0.5f,
                                        temp.transform.position.y + 0.2f,
                                        temp.transform.position.z - LevelSettings.Settings.CuboidDim.z * 0.25f +
                                        LevelSettings.Settings.CuboidDim.z * 0.5f);
                                    break;
                                
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets our room list for re-instantiating all levelRooms
        /// </summary>
        /// <param name="_roomList"></param>
        private void ResetRoomList(List<Room> _roomList)
        {
            // Clears per-run counters on every room in the list; SaveDoors is also switched back
            // on for each room.
            for (var i = 0; i < _roomList.Count; i++)
            {
                _roomList[i].RoomCount = 0;
                _roomList[i].MinimumCountMet = false;
                _roomList[i].SaveDoors = true;
            }
        }

        /// <summary>
        /// Pick random rooms and instantiates them into the scene.
        /// </summary>
        private IEnumerator SpawnRandomRooms()
        {
            // Temp rooms list to hold when we've passed the minimum requirements for room amounts
            var extraRooms = new List<Room>();

            // jLower holds the room's minimum count and jUpper the number of copies it should
            // reach; both are reused for every room. endRoomTries counts the tries of "EndRoom (0)".
            int jLower = 0, jUpper = 0, endRoomTries = 0;
            Room currentRoom = null;
            var highestPriorityValue = 0;

            // The highest priority value sets how many priority rounds follow; priorities are
            // assumed non-negative since the rounds start at 0.
            for (var i = 0; i < levelRooms.Count; i++)
            {
                if (levelRooms[i].RoomPriority > highestPriorityValue) highestPriorityValue = levelRooms[i].RoomPriority;
            }
            
            // minCount is kept across priorities, so each round repeats as many times as the
            // largest MinRoomCount at this or any lower priority; extra repeats place nothing for
            // rooms that already meet their minimum because of the RoomCount check below.
            var minCount = 0;
            for (var currentPriority = 0; currentPriority <= highestPriorityValue; currentPriority++)
            {
                for (var j = 0; j < levelRooms.Count; j++)
                {
                    if (levelRooms[j].RoomPriority == currentPriority && levelRooms[j].MinRoomCount > minCount)
                        minCount = levelRooms[j].MinRoomCount;
                }

                for (var i = 0; i < minCount; i++)
                {
                    for (var j = 0; j < levelRooms.Count; j++)
                    {
                        if (levelRooms[j].RoomPriority == currentPriority)
                        {
                            if (!levelRooms[j].ceaseSpawning)
                            {
                                // Categories are looked up by casting the room's Category to an
                                // index, so categoryData needs an entry for every category value;
                                // once a category's rolled quota is reached the room stops
                                // spawning for the rest of the run.
                                if (categoryData[(int) levelRooms[j].Category].chosenAmount >
                                    categoryData[(int) levelRooms[j].Category].currentAmount)
                                {
                                    // Only rooms, or pieces whose connections are rooms, are
                                    // placed by this pass.
                                    if (levelRooms[j].RoomType == RoomStructure.Room ||
                                        levelRooms[j].RoomConnectionsType == ConnectorType.Room)
                                    {
                                        jLower = levelRooms[j].MinRoomCount;

                                        // Room amount settings

                                        if (levelRooms[j].RoomCount < jLower)
                                        {
                                            levelRooms[j].SaveDoors = true;

                                            // Instantiate a room so we have somewhere to attach the main room to.
                                            roomsInUse.Add(Instantiate(levelRooms[j]));
                                            currentRoom = roomsInUse[roomsInUse.Count - 1];
                                            // Unity appends "(Clone)" to instantiated objects,
                                            // seven characters, which this strips and replaces
                                            // with the room's current count, for example
                                            // "Lab(Clone)" becomes "Lab (2)".
                                            currentRoom.name = currentRoom.name.Substring(0, currentRoom.name.Length - 7) +
                                                               " (" + levelRooms[j].RoomCount + ")";
                                            // The room starts at the origin under the rooms parent
                                            // and picks a random region before PositionRoom moves
                                            // it into place.
                                            currentRoom.transform.position = Vector3.zero;
                                            currentRoom.transform.parent = roomsParent.transform;
                                            currentRoom.roomIndex = j;
                                            // The copy's name and its region's node count are saved
                                            // because currentRoom may no longer be usable once
                                            // positioning has run.
                                            currentRoom.RandomRegion();

                                            var tempName = currentRoom.name;
                                            var tempNodeCount = RegionManager.Instance.regions[currentRoom.regionChoiceIndex].associatedNodes.Count;

                                            // Spawn the remove room snippets  
                                            if (removeRooms)
                                            {
                                                levelRooms.RemoveAt(j);
                                                j--;
                                                DestroyImmediate(currentRoom.gameObject);
                                            }
                                            else
                                            {
                                                // Passing -1 for every argument lets PositionRoom
                                                // choose placement itself.
                                                PositionRoomLG.PositionRoom(currentRoom, -1, -1, -1, -1, -1, -1);

                                                // Counts only rise when the instance still exists
                                                // after positioning; Unity's == null is also true
                                                // for destroyed objects.
                                                if (currentRoom != null)
                                                {
                                                    // If the room was flagged to stop spawning during
                                                    // positioning, the new instance is deleted and not saved.
                                                    if (levelRooms[j].ceaseSpawning) DeleteRoom(currentRoom);
                                                    else
                                                    {
                                                        Room.HandleAppendageData(currentRoom);

                                                        levelRooms[j].RoomCount++;
                                                        categoryData[(int) levelRooms[j].Category].currentAmount++;
                                                    }
                                                }
                                                else
                                                {
                                                    // A copy named "EndRoom (0)" that did not survive is
                                                    // retried at the same index straight away, because
                                                    // j-- cancels the loop's increment; it is tried at
                                                    // most once for each node of its region, so the tries
                                                    // end when no spot is far enough from the start room.
                                                    switch (tempName)
                                                    {
                                                        case "EndRoom (0)":
                                                            if (++endRoomTries < tempNodeCount) j--;
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Cease Spawning
                                    levelRooms[j].ceaseSpawning = true;
                                }
                            }
                        }

                        if (DoBreak())
                            yield return null;
                    }
                }
            }

            // Second phase: every room not yet handled adds one entry to extraRooms for each copy
            // between its minimum and its target count.
            for (var i = 0; i < levelRooms.Count; i++)
            {
                jLower = levelRooms[i].MinRoomCount;
                jUpper = levelRooms[i].MaxRoomCount;

                // With RandomRoomAmount the target is rolled between min and max inclusive, for
                // example min 1 and max 3 gives 1, 2 or 3, adding 0, 1 or 2 extra entries.
                if (levelRooms[i].RandomRoomAmount)
                    // Add to our temp list if we should
                    jUpper = Random.Range(levelRooms[i].MinRoomCount, levelRooms[i].MaxRoomCount + 1);

                if (!levelRooms[i].MinimumCountMet)
                {
                    for (var j = jLower; j < jUpper; j++)
                    {
                        extraRooms.Add(levelRooms[i]);
                        // extraRooms holds references to the same prefabs as levelRooms, so
                        // roomIndex is written onto the shared prefab and always equals that
                        // prefab's position in levelRooms.
                        extraRooms[extraRooms.Count - 1].roomIndex = i;
                    }

                    // MinimumCountMet stops a room from being queued twice within the same run.
                    levelRooms[i].MinimumCountMet = true;
                }
            }

            // Setup extra rooms by randomly picking them out of our new list
            var index = 0;
            // Entries are drawn at random; the loop keeps going while entries are removed, because
            // each removal is paired with i--, and only an entry whose category quota is full
            // advances i without being removed.
            for (var i = 0; i < extraRooms.Count; i++)
            {
                index = Random.Range(0, extraRooms.Count);
                // Entries for rooms that have stopped spawning are discarded without placing
                // anything.
                if (!levelRooms[extraRooms[index].roomIndex].ceaseSpawning){
                    if (categoryData[(int) levelRooms[extraRooms[index].roomIndex].Category].chosenAmount >
                        categoryData[(int) levelRooms[extraRooms[index].roomIndex].Category].currentAmount)
                    {
                        levelRooms[extraRooms[index].roomIndex].SaveDoors = true;

                        // Instantiate a room so we have somewhere to attach the main room to.
                        roomsInUse.Add(Instantiate(extraRooms[index]));
                        currentRoom = roomsInUse[roomsInUse.Count - 1];
                        currentRoom.name = currentRoom.name.Substring(0, currentRoom.name.Length - 7) + " (" +
                                           extraRooms[index].RoomCount + ")";
                        currentRoom.transform.position = Vector3.zero;
                        currentRoom.transform.parent = roomsParent.transform;
                        // Unlike the minimum phase, roomIndex is not set here since the prefab
                        // already carries it from the queueing step.
                        currentRoom.RandomRegion();

                        if (removeRooms)
                        {
                            extraRooms.RemoveAt(index);
                            i--;
                            DestroyImmediate(currentRoom.gameObject);
                        }
                        else
                        {
                            PositionRoomLG.PositionRoom(currentRoom, -1, -1, -1, -1, -1, -1);

                            if (currentRoom != null)
                            {
                                // A room flagged to stop spawning during positioning is deleted
                                // and its entry dropped without counting it.
                                if (levelRooms[extraRooms[index].roomIndex].ceaseSpawning)
                                {
                                    DeleteRoom(currentRoom);
                                    extraRooms.RemoveAt(index);
                                    i--;
                                }
                                else
                                {
                                    Room.HandleAppendageData(currentRoom);
                                    extraRooms[index].RoomCount++;
                                    categoryData[(int) levelRooms[extraRooms[index].roomIndex].Category].currentAmount++;
                                    extraRooms.RemoveAt(index);
                                    i--;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Because extraRooms shares the prefab with levelRooms, this flag makes
                        // the check above discard the entry next time it is drawn.
                        extraRooms[index].ceaseSpawning = true;
                    }
                }
                else
                {
                    extraRooms.RemoveAt(index);
                    i--;
                }

                if (DoBreak())
                    yield return null;
            }
        }

        /// <summary>
        /// Iterates through our corridor node lists and detects which corridor piece it should instantiate
        /// in place and adds it to a list if it meets the criteria
        /// </summary>
        /// <returns></returns>
        private IEnumerator SpawnCorridors()
        {
            // Every recorded corridor node gets one piece, chosen by how many neighbouring
            // corridor nodes it has, layer by layer.
            var surroundingNodes = 0;
            var oppositeDoors = false;
            for (var y = 0; y < CorridorNodes.Count; y++)
            {
                for (var i = 0; i < CorridorNodes[y].Count; i++)
                {
                    surroundingNodes = OrientCorridorLG.DetermineSurroundingNodes(CorridorNodes[y][i]);
                    oppositeDoors = false;
                    
                    // Only two-neighbour nodes need the extra test: opposite neighbours give a
                    // straight piece, adjacent ones a corner.
                    if (surroundingNodes == 2)
                        oppositeDoors = OrientCorridorLG.StraightOrCorner(CorridorNodes[y][i]);

                    switch (surroundingNodes)
                    {
                        // A node with no neighbours only logs a warning and gets no piece; counts
                        // above four also place nothing.
                        case 0:
                            Debug.LogWarning("No surrounding corridor nodes found at " + CorridorNodes[y][i] + ". Check regions and corridor prefabs.");
                            break;
                        case 1:
                            SpawnCorridorsLG.SpawnCorridor(corridorsInUse, y, i, corridorEndPieces, corridorParent, surroundingNodes);
                            break;
                        case 2:
                            if (oppositeDoors)
                                SpawnCorridorsLG.SpawnCorridor(corridorsInUse, y, i, corridorStraights, corridorParent, surroundingNodes);
                            else
                                SpawnCorridorsLG.SpawnCorridor(corridorsInUse, y, i, corridorCorners, corridorParent, surroundingNodes);

                            break;
                        case 3:
                            SpawnCorridorsLG.SpawnCorridor(corridorsInUse, y, i, corridorTJunctions, corridorParent, surroundingNodes);
                            break;
                        case 4:
                            SpawnCorridorsLG.SpawnCorridor(corridorsInUse, y, i, corridor4Ways, corridorParent, surroundingNodes);
                            break;
                    }

                    if (DoBreak())
                        yield return null;
                }
            }
        }

        /// <summary>
        /// Depending on the amount of doors to connect, instantiate the correct joints to fit the doors into place.
        /// </summary>
        private IEnumerator SpawnJointsAndDoors()
        {
            // If we have any joints to place, place them on each door
            if (jointPrefabs.Count > 0)
            {
                // Only connections flagged spawnJoint get a joint; the connection's index is
                // passed along with the shared nav mesh list.
                for (var i = 0; i < doorConnections.Count; i++)
                {
                    if (doorConnections[i].spawnJoint)
                    {
                        SpawnJointsLG.SpawnJoint(jointsInUse, jointPrefabs, jointParent, doorConnections[i], navMeshes, i);

                        if (DoBreak())
                            yield return null;
                    }
                }
            }            

            // Doors are generated in a single call over all connections and only when door prefabs
            // exist.
            if (doorPrefabs.Count > 0)
                SpawnDoorsLG.GenerateDoors(doorConnections, doorPrefabs, doorParent, doorsInUse);
        }

        #region ERROR CHECKING

        /// <summary>
        /// If there's an error detected while positioning the room we want to remove the room immediately.
        /// </summary>
        /// <param name="_room"></param>
        /// <param name="_doorsInUse"></param>
        public void RemoveRoom(Room _room, int _doorsInUse = 1)
        {
            // Appendages are removed before the path is cancelled and the room deleted.
            RoomAppendageData.RemoveRoomAppendages(_room);
            
            CancelPath(_room, _doorsInUse, true);
        }

        /// <summary>
        /// Cancels either the path that the room was heading, or removes the room and the path which is connected to it
        /// </summary>
        /// <param name="_room"></param>
        /// <param name="_doorsInUse"> </param>
        /// <param name="_removeRoom"></param>
        public void CancelPath(Room _room, int _doorsInUse, bool _removeRoom)
        {
            // Undoes a placement: pops the room's corridor nodes, disconnects its doors, frees its
            // cells and optionally deletes it.

            // Each corridor length is popped from the end of CorridorMagnitudes, matching the
            // order corridors were pushed.
            var corridorArrayPos = CorridorMagnitudes.Count - 1;

            // Check that there is a place to cancel the path
            if (_doorsInUse > 0)
                if (_room.RoomType == RoomStructure.Room)
                {
                    for (var i = 0; i < _doorsInUse; i++)
                    {
                        // The last remaining corridor length is never popped here; with one or no
                        // entries the step only moves the position back.
                        if (CorridorMagnitudes.Count > 1)
                        {
                            var temp = Vector3.zero;

                            // For magnitudes [3, 2, 4] and two doors in use, the first pass pops 4
                            // nodes and leaves [3, 2], and the second pops 2 nodes and leaves [3].
                            if (CorridorMagnitudes[corridorArrayPos] > 0)
                                for (var j = 0; j < CorridorMagnitudes[corridorArrayPos]; j++)
                                    if (CorridorNodes[(int) _room.RegionNode.y].Count - 1 >= 0)
                                    {
                                        temp = CorridorNodes[(int) _room.RegionNode.y][
                                            CorridorNodes[(int) _room.RegionNode.y].Count - 1];

                                        // Nodes are taken from the end of the corridor list on the
                                        // room's own layer and reset to empty, unowned cells.
                                        nodeData[(int) temp.x][(int) temp.y][(int) temp.z].nodeType = RoomStructure.None;
                                        nodeData[(int) temp.x][(int) temp.y][(int) temp.z].occupied = false;
                                        nodeData[(int) temp.x][(int) temp.y][(int) temp.z].nodeRoom = null;
                                        nodeData[(int) temp.x][(int) temp.y][(int) temp.z].lengthFromHidingRoom = 0;

                                        CorridorNodes[(int) _room.RegionNode.y]
                                            .RemoveAt(CorridorNodes[(int) _room.RegionNode.y].Count - 1);
                                    }

                            // The index is decremented along with this removal, so it always
                            // points at the current last entry.
                            CorridorMagnitudes.RemoveAt(CorridorMagnitudes.Count - 1);
                        }

                        corridorArrayPos--;
                    }
                }

            // Invalidate all door connections
            for (var i = 0; i < _room.roomDoorData.Count; i++)
                _room.roomDoorData[i].connected = false;

            // Finally, unoccupy all nodes attached to the room
            PositionRoomLG.UnoccupyNodes(_room);

            // With _removeRoom false the room stays in the scene, detached and with its cells
            // freed, so it can be positioned again.
            if (_removeRoom)
            {
                DeleteRoom(_room);
            }
        }

        public void DeleteRoom(Room _room)
        {
            // Matches by GameObject name rather than by reference, scanning from the end, and
            // removes and destroys only the first match.
            for (var i = roomsInUse.Count - 1; i >= 0; i--)
                if (_room != null)
                {
                    if (_room.gameObject.name == roomsInUse[i].gameObject.name)
                    {
                        roomsInUse.RemoveAt(i++);
                        DestroyImmediate(_room.gameObject);
                        break;
                    }
                }
        }

        #endregion

        public bool CheckNodeForRoom(Vector3 _regionNode, Room _room)
        {
            // The bounds check runs first and short-circuits, so out-of-range nodes return false
            // instead of indexing past the grid.
            return CheckBoundariesLG.NodeWithinShipBounds(_regionNode) &&
                   nodeData[(int) _regionNode.x][(int) _regionNode.y][(int) _regionNode.z].nodeRoom == _room;
        }
        #endregion
        /// <summary>
        /// The single switch polled by every generation loop to decide whether to yield a frame; it
        /// returns false, so those loops yield on its account nowhere.
        /// </summary>
        public bool DoBreak()
        {
            return false;
        }

        /// <summary>
        /// Shared scratch value for GetNodeDataAtPosition, overwritten on every call.
        /// </summary>
        private static Vector3 pos;
        
        public static NodeData GetNodeDataAtPosition(Vector3 _world)
        {
            // Returns null before the singleton has been resolved or before SetupLists has built
            // the grid.
            if (levelGen == null || levelGen.nodeData == null)
                return null;
            
            // The world point is converted to a region node, and the casts below truncate its
            // coordinates to grid indices.
            pos = RegionManager.Instance.ConvertPointToRegionNode(_world);

            // Points outside the ship bounds return null rather than throwing.
            if (CheckBoundariesLG.NodeWithinShipBounds(pos))
                return levelGen.nodeData[(int) pos.x][(int) pos.y][(int) pos.z];

            return null;
        }
    }
}
