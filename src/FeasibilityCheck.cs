/*
 * Checks that a generated level has a route from the start room to the end room and adds levers
 * along it. OnEnable finds the start, end and parent objects by name. When doPathfinding is set,
 * it sorts every room and corridor into per-floor lists and runs FindPath. FindPath grows linked
 * GWPathNode objects from the start until one lands at the end room, then follows the links back
 * to fill finalRooms. finaliseFeasibility cuts that route at each entry into a shaft, and
 * ensurePath adds levers before each cut.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GatewayMisc;
using Solnelix.LevelGenerationTool;
using Solnelix.LevelGenerationTool.RoomBuilding;

public class FeasibilityCheck : MonoBehaviour
{
    public GameObject leverPrefab;

    private bool foundEndRoom = false;
    public bool doPathfinding;

    /// <summary>
    /// One List2D per floor, indexed by height divided by 10.
    /// </summary>
    private List<List2D> roomList = new List<List2D>();
    private GameObject startRoomObject;
    private GameObject endRoomObject;
    private List<GameObject> pathRooms = new List<GameObject>();
    private GameObject currentRoomObject;
    private Room startRoom;
    private Room endRoom;
    private Room currentRoom;
    private GameObject RoomParent;
    private GameObject CorridorParent;
    private GameObject PathCubeParent;
    private List<GameObject> finalRooms = new List<GameObject>();
    private GWPathNode currentNode;
    /// <summary>
    /// Every node reached; FindPath expands from it and isNodeInList checks it to skip repeats.
    /// </summary>
    private List<GWPathNode> pathNodes = new List<GWPathNode>();
    private GWPathNode Tb_node;

    private LeverValuesList leverValuesList;

    private GWPathNodeMethods pathMethods = new GWPathNodeMethods();
    private int failsafe = 0;
    /// <summary>
    /// Index in finalRooms where the next lever stretch starts; ensurePath and finaliseFeasibility
    /// move it forward.
    /// </summary>
    private int startIndex = 0;

    /// <summary>
    /// The start, end and parent objects are found by fixed names, so they must exist before this
    /// component is enabled.
    /// </summary>
    void OnEnable()
    {
        startRoomObject = GameObject.Find("StartRoom (0)");
        endRoomObject = GameObject.Find("EndRoom (0)");

        startRoom = startRoomObject.GetComponent<Room>();
        endRoom = endRoomObject.GetComponent<Room>();

        RoomParent = GameObject.Find("RoomParent");
        CorridorParent = GameObject.Find("CorridorParent");
        PathCubeParent = GameObject.Find("PathCubeParent");
        leverValuesList = new LeverValuesList();
        if (doPathfinding)
        {
            loadList();
            pathMethods.Initialise();
            FindPath();
        }
    }

    void loadList()
    {
        // Seven floors, 0 to 6, so only heights below 70 have a list.
        for (int z = 0; z < 7; z++)
        {
            roomList.Add(new List2D());
        }

        loadListFloors(RoomParent);
        loadListFloors(CorridorParent);
    }

    void loadListFloors(GameObject parent)
    {
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            GameObject child = parent.transform.GetChild(i).gameObject;
            // Height is truncated before dividing, e.g. y = 25.7 gives 25 / 10 = floor 2.
            int floorID = (int)child.transform.position.y / 10;
            roomList[floorID].roomObject.Add(child);
        }
    }

    void FindPath()
    {
        // The search starts one unit behind the start room's first node, against its forward axis.
        Vector3 startTemp = startRoom.RoomNodes[0];

        currentNode = new GWPathNode(startTemp, null);
        pathNodes.Add(currentNode);
        currentNode.Node -= startRoom.transform.forward;

        currentNode.PreviousNode = pathNodes[0];
        pathRooms.Add(startRoomObject);

        // If a non-start, non-end room owns this node, it becomes currentRoom and currentNode is
        // added to pathNodes a second time.
        findNextRoom(currentNode, (int)currentNode.Node.y);

        // Relinking to a node at the start room's unshifted first node gives traceback its stop,
        // since that loop ends on a node equal to RoomNodes[0].
        currentNode.PreviousNode = new GWPathNode(startTemp, null);
        nextRoomNode(currentNode, (int)currentNode.Node.y);

        failsafe = 0;
        foreach (GWPathNode n in pathNodes)
        {
            Debug.LogWarning("expanded: " + n.Expanded);
        }

        // Each pass expands unexpanded nodes, including ones appended mid-pass since Count is
        // reread, and stops at a node on the end room's first node or one unit behind it.
        do
        {
            for (int i = 0; i < pathNodes.Count; i++)
            {
                if (!pathNodes[i].Expanded)
                {
                    nextRoomNode(pathNodes[i], (int)pathNodes[i].Node.y);
                }

                if (pathNodes[i].Node == endRoom.RoomNodes[0] - endRoom.transform.forward || pathNodes[i].Node == endRoom.RoomNodes[0])
                {
                    Debug.LogWarning("THE END ROOM HAS BEEN REACHED");

                    foundEndRoom = true;
                    Tb_node = pathNodes[i];
                    break;
                }
            }

            // After 750 passes without reaching the end, a warning is logged and the loop is left.
            failsafe++;

            if (failsafe > 750)
            {
                if (this.failsafe > 5)
                {
                    Debug.LogWarning("Final failsafe reached... break out of the loop without finishing");
                    break;
                }

                break;
            }
        } while (!foundEndRoom);

        //Traceback Phase

        Debug.LogWarning("Start Room Orientation: " + startRoom.rotationQuadrant);
        // Traceback follows PreviousNode from the end node, marking and collecting each room. The
        // test comes after the step, so the node equal to the start room's first node is never
        // collected.
        // Without the end room there is no end node to follow, so the route stays empty.
        int failsafe2 = 0;
        if (foundEndRoom)
        do
        {
            placeTempCube(pathMethods.NodeToRoomObject(Tb_node.Node));
             finalRooms.Add(pathMethods.NodeToRoomObject(Tb_node.Node));

            Tb_node = Tb_node.PreviousNode;

            ++failsafe2;
            if (failsafe2 > 750)
            {
                Debug.LogWarning("Failsafe in traceback reached, exiting loop");
                break;
            }
        } while (Tb_node.Node != startRoom.RoomNodes[0]);

        PathCubeParent.SetActive(false);
        finalRooms.Reverse();

        finaliseFeasibility();
    }

    /// <summary>
    /// Walks finalRooms and calls ensurePath wherever the route enters a shaft room from a
    /// non-shaft room, passing that room's index.
    /// </summary>
    void finaliseFeasibility()
    {
        bool foundEnsure = false;
        Room lastRoom = null;

        for (int i = 0; i < finalRooms.Count; i++)
        {
            GameObject go = finalRooms[i];
            Room _room = go.GetComponent<Room>();

            if (isRoomShaft(_room) && lastRoom != null)
            {
                if (!isRoomShaft(lastRoom))
                {
                    //Are always sure a path exists starting from here
                    ensurePath(go, i);
                    foundEnsure = true;
                }

                // From then on each shaft room moves startIndex one further; e.g. shafts at 4 and
                // 5: ensurePath covers 0 to 3 and sets 4, increments make 6, and a later shaft at
                // 9 covers 6 to 8.
                if (foundEnsure)
                {
                    startIndex++;
                }
            }

            lastRoom = _room;
        }
    }

    /// <summary>
    /// Takes rooms from startIndex up to but not including index and records their existing lever
    /// orientations. It then gives each Null pair an 80% chance of a new lever at a preset spot.
    /// </summary>
    void ensurePath(GameObject _roomObj, int index)
    {
        List<GameObject> remainingObjects = new List<GameObject>();
        for (int i = startIndex; i < index; i++)
        {
            remainingObjects.Add(finalRooms[i]);
        }

        Debug.LogWarning("Number of rooms in shortened path: " + remainingObjects.Count);

        List<GameObject> activeLevers = new List<GameObject>();
        List<OrientVector> levelVectors = new List<OrientVector>();

        foreach(GameObject go in remainingObjects)
        {
            Room _roomTemp = go.GetComponent<Room>();
            int entries = levelVectors.Count;

            // A lever-capable room with HasLever set and a child tagged Lever adds that lever's
            // Switcher orientations, or a Null pair without a Switcher; without a lever it adds a
            // Null pair, so each room has the entry at its own index.
            if (_roomTemp.CanHaveLever)
            {
                if (_roomTemp.HasLever)
                {
                    GameObject leverTemp = null;

                    for (int i = 0; i < go.transform.childCount; i++)
                    {
                        if (go.transform.GetChild(i).tag == "Lever")
                        {
                            leverTemp = go.transform.GetChild(i).gameObject;
                            break;
                        }
                    }

                    if (leverTemp != null)
                    {
                        activeLevers.Add(leverTemp);

                        if (leverTemp.GetComponent<Switcher>() != null)
                        {
                            levelVectors.Add(new OrientVector(leverTemp.GetComponent<Switcher>().orientA, leverTemp.GetComponent<Switcher>().orientB));
                        }
                        else
                        {
                            levelVectors.Add(new OrientVector(Orient.Null, Orient.Null));
                        }
                    }
                }

                if (levelVectors.Count == entries)
                    levelVectors.Add(new OrientVector(Orient.Null, Orient.Null));
            }
            else
            {
                // Rooms that cannot hold a lever get a new empty GameObject and a Null pair, so
                // the next loop treats them as lever-less.
                activeLevers.Add(new GameObject());
                levelVectors.Add(new OrientVector(Orient.Null, Orient.Null));
            }
        }

        for (int i = 0; i < remainingObjects.Count; i++)
        {
            GameObject go = remainingObjects[i];
            Room _roomTemp = go.GetComponent<Room>();

            if (levelVectors[i].OrientA == Orient.Null && levelVectors[i].OrientB == Orient.Null)
            {
                // Float Random.Range gives 0 to 100, so below 80 is an 80% chance.
                float chance = Random.Range(0f, 100f);

                if (chance < 80f)
                {
                    GameObject temp = null;
                    int choice;
                    bool success = true;

                    // Straight picks one of four spots (int Random.Range excludes its upper
                    // bound), TJunction one of two, Corner the first; spots are placed through the
                    // room's transform and rotation.
                    switch (_roomTemp.RoomConnectionsType)
                    {
                        case ConnectorType.Straight:
                            choice = Random.Range(0, 4);
                            temp = Instantiate(leverPrefab, go.transform.TransformPoint(leverValuesList.StraightCorridorLevers[choice].Position), Quaternion.Euler(leverValuesList.StraightCorridorLevers[choice].Rotation + go.transform.rotation.eulerAngles));
                            break;
                        case ConnectorType.TJunction:
                            choice = Random.Range(0, 2);
                            temp = Instantiate(leverPrefab, go.transform.TransformPoint(leverValuesList.T_JunctionCorridorLevers[choice].Position), Quaternion.Euler(leverValuesList.T_JunctionCorridorLevers[choice].Rotation + go.transform.rotation.eulerAngles));
                            break;
                        case ConnectorType.Corner:
                            choice = 0;
                            temp = Instantiate(leverPrefab, go.transform.TransformPoint(leverValuesList.CornerCorridorLevers[choice].Position), Quaternion.Euler(leverValuesList.CornerCorridorLevers[choice].Rotation + go.transform.rotation.eulerAngles));
                            break;
                        default:
                            success = false;
                            break;
                    }

                    if (success)
                    {
                        // The lever becomes a child of the room before DetermineOrientation is
                        // called and is named after the room.
                        temp.transform.parent = go.transform;
                        temp.GetComponent<Switcher>().DetermineOrientation();
                        temp.name = "Lever_" + go.name + "_added";
                    }
                    else
                    {
                        Destroy(temp);
                    }
                }
            }
        }

        startIndex = index;
    }

    /// <summary>
    /// Gets the nodes around this node's room, drops those already in pathNodes, and tries up to
    /// three as children; marking it expanded stops FindPath expanding it again.
    /// </summary>
    void nextRoomNode(GWPathNode node, int floor)
    {
        List<Vector3> nodeOptions = pathMethods.surroundingNodeList(pathMethods.NodeToRoom(node.Node));

        for (int j = 0; j < nodeOptions.Count; j++)
        {
            bool nodeInList = false;
            isNodeInList(nodeOptions[j], ref nodeInList);
            if (nodeInList)
            {
                nodeOptions.RemoveAt(j);
                j--;
            }
        }

        if (nodeOptions.Count == 1)
        {
            GWPathNode tempNode1 = new GWPathNode(nodeOptions[0], node);
            findNextRoomLoop(tempNode1, (int)tempNode1.Node.y);
        }
        else if (nodeOptions.Count >= 2)
        {
            GWPathNode tempNode1 = new GWPathNode(nodeOptions[0], node);
            GWPathNode tempNode2 = new GWPathNode(nodeOptions[1], node);

            findNextRoomLoop(tempNode1, (int)tempNode1.Node.y);
            findNextRoomLoop(tempNode2, (int)tempNode2.Node.y);

            if (nodeOptions.Count > 2)
            {
                GWPathNode tempNode3 = new GWPathNode(nodeOptions[2], node);
                findNextRoomLoop(tempNode3, (int)tempNode3.Node.y);
            }
        }

        node.Expanded = true;
    }

    /// <summary>
    /// inList ends true on the first match, otherwise false; with an empty pathNodes the loop never
    /// runs and the caller's false stands.
    /// </summary>
    void isNodeInList(Vector3 node, ref bool inList)
    {
        foreach(GWPathNode n in pathNodes)
        {
            if(node == n.Node)
            {
                inList = true;
                break;
            }

            inList = false;
        }
    }

    /// <summary>
    /// Finds the first room on this floor, other than start and end by name, whose RoomNodes
    /// include the node's position. It sets that room as current and adds currentNode, not the
    /// argument, to pathNodes.
    /// </summary>
    void findNextRoom(GWPathNode node, int floor)
    {
        for (int i = 0; i < roomList[floor].roomObject.Count; i++)
        {
            if (roomList[floor].roomObject[i].GetComponent<Room>() != null)
            {
                for (int j = 0; j < roomList[floor].roomObject[i].GetComponent<Room>().RoomNodes.Count; j++)
                {
                    if (node.Node == roomList[floor].roomObject[i].GetComponent<Room>().RoomNodes[j] && roomList[floor].roomObject[i].GetComponent<Room>().name != "StartRoom (0)" && roomList[floor].roomObject[i].GetComponent<Room>().name != "EndRoom (0)")
                    {
                        Debug.LogWarning("found room: " + roomList[floor].roomObject[i].name);
                        currentRoomObject = roomList[floor].roomObject[i];
                        currentRoom = currentRoomObject.GetComponent<Room>();
                        pathRooms.Add(currentRoomObject);
                        pathNodes.Add(currentNode);
                        return;
                    }
                }
            }
        }

        Debug.LogWarning("Room using node: " + node.Node + " was not found");
    }

    /// <summary>
    /// Like findNextRoom but matches RegionNode and adds the argument; a node with no matching room
    /// is dropped and never expanded.
    /// </summary>
    void findNextRoomLoop(GWPathNode node, int floor)
    {
        for (int i = 0; i < roomList[floor].roomObject.Count; i++)
        {
            if (roomList[floor].roomObject[i].GetComponent<Room>() != null)
            {
                if (node.Node == roomList[floor].roomObject[i].GetComponent<Room>().RegionNode && roomList[floor].roomObject[i].GetComponent<Room>().name != "StartRoom (0)" && roomList[floor].roomObject[i].GetComponent<Room>().name != "EndRoom (0)")
                {
                    currentRoomObject = roomList[floor].roomObject[i];
                    currentRoom = currentRoomObject.GetComponent<Room>();
                    pathRooms.Add(currentRoomObject);
                    pathNodes.Add(node);
                    return;
                }
            }
        }

        Debug.LogWarning("Room using node: " + node.Node + " was not found");
    }

    /// <summary>
    /// Marks a route room with a collider-less cube offset by (5, 2.5, 5) along the room's local
    /// axes, named by how many cubes PathCubeParent already holds.
    /// </summary>
    void placeTempCube(GameObject _room)
    {
        GameObject temp = GameObject.CreatePrimitive(PrimitiveType.Cube);
        temp.name = "PathCube (" + PathCubeParent.transform.childCount + ")";
        temp.transform.position = _room.transform.position;
        temp.transform.position += _room.transform.TransformDirection(new Vector3(5, 2.5f, 5));
        Destroy(temp.GetComponent<Collider>());
        temp.transform.parent = PathCubeParent.transform;
    }

    float GetEuclidianDistance(Vector3 current, Vector3 goal)
    {
        return Mathf.Sqrt(Mathf.Pow(goal.x - current.x, 2) + Mathf.Pow(goal.y - current.y, 2) + Mathf.Pow(goal.z - current.z, 2));
    }

    /// <summary>
    /// True only when RoomType is RoomStructure.Room and Category is RoomCategory.Shaft.
    /// </summary>
    bool isRoomShaft(Room _room)
    {
        if (_room.RoomType == RoomStructure.Room && _room.Category == RoomCategory.Shaft)
        {
            return true;
        }

        return false;
    }
    #region Accessors

    public GameObject roomParent
    {
        get { return RoomParent; }
    }

    public GameObject corridorParent
    {
        get { return CorridorParent; }
    }

    public List<List2D> RoomList
    {
        get { return roomList; }
    }

    #endregion
}

/// <summary>
/// Search node: a position plus the node it was reached from, which traceback follows; Expanded
/// marks nodes whose neighbours have been tried.
/// </summary>
[System.Serializable]
public sealed class GWPathNode
{
    private Vector3 node;
    private GWPathNode previousNode;
    private bool expanded;

    public GWPathNode()
    { }

    public GWPathNode(Vector3 nodePos, GWPathNode prevNode)
    {
        node = nodePos;
        previousNode = prevNode;
    }

    public Vector3 Node
    {
        get { return node; }
        set { node = value; }
    }

    public GWPathNode PreviousNode
    {
        get { return previousNode; }
        set { previousNode = value; }
    }

    public bool Expanded
    {
        get { return expanded; }
        set { expanded = value; }
    }
}
