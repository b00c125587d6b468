/*
 * Keeps three one-way power-up flags, each set by touching an object with a given name, which is
 * then destroyed. Every frame, the hint for each set flag is shown: the straight-line distance to
 * "EndRoom (0)", how many floors up or down that room is, or the end room's corridor and door
 * moved to the "Highlight" layer. The room hint also draws the render texture of "endRoomCamera"
 * over the whole screen. Floors are found by dividing a y position by
 * LevelSettings.Settings.CuboidDim.y. Nothing here clears a flag once it is set.
 */
using UnityEngine;
using Solnelix.LevelGenerationTool;
using LevelSettings = Solnelix.LevelGenerationTool.LevelSettings;

public class PowerUpHandler : MonoBehaviour
{
    //flags
    public bool distancePowerUp;
    public bool floorPowerUp;
    public bool roomPowerUp;
    /// <summary>
    /// Makes the layer change in showRoom run only once, and gates the overlay in OnGUI.
    /// </summary>
    bool roomShowing;

    int floors;

    //floor related vars
    int endRoomFloor;
    /// <summary>
    /// Updated at the end of Update, so showFloor uses the value from the previous frame.
    /// </summary>
    int playerFloor;

    //distance related vars
    GameObject endRoom;

    float distanceFromEnd;
    public GameObject endDistanceText;

    public GameObject FloorText;

    public RenderTexture cameraTarget;
    public RenderTexture roomRenderTexture;
    public GameObject camera;
    AudioSource pickUpSound;

    // Use this for initialization
    void Start()
    {
        setEndDistanceText();
        setFloorText();

        //room showing initialisation
        // Create a new RenderTexture the size of the screen
        cameraTarget = new RenderTexture(UnityEngine.Screen.width, UnityEngine.Screen.height, 0);

        camera = GameObject.Find("endRoomCamera");
        camera.GetComponent<Camera>().targetTexture = cameraTarget;
        // This is the same texture object as cameraTarget; OnGUI draws it.
        roomRenderTexture = camera.GetComponent<Camera>().targetTexture;

        // Uses the third AudioSource on this object.
        pickUpSound = this.gameObject.GetComponents<AudioSource>()[2];
    }

    // Update is called once per frame
    void Update()
    {
        if (distancePowerUp)
        {
            showDistance();
        }
        else
        {
            endDistanceText.SetActive(false);
        }

        if (floorPowerUp)
        {
            showFloor();
        }
        else
        {
            FloorText.SetActive(false);
        }
        if (roomPowerUp)
        {
            showRoom();
        }

        // Divides and truncates toward zero. Example: y = 25 with a cube height of 10 gives floor
        // 2. Any y between -10 and 10 gives floor 0.
        playerFloor = (int)((transform.position.y) / LevelSettings.Settings.CuboidDim.y);        
    }

    void initFloors()
    {
        floors = (int)LevelSettings.Settings.ShipCubesCount.y;        

        if (endRoom != null)
        {
            // Uses the same formula as playerFloor. If the end room is missing, endRoomFloor stays
            // 0.
            endRoomFloor = (int)((endRoom.transform.position.y) / LevelSettings.Settings.CuboidDim.y);            
        }
    }

    void OnGUI()
    {
        if (roomShowing && roomPowerUp)
        {
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), roomRenderTexture);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        // The level is built by the time a pickup can be touched, so the end room is found here;
        // it must be found before initFloors, which reads its position.
        endRoom = GameObject.Find("EndRoom (0)");
        initFloors();

        // Names must match exactly. The pickup is destroyed on contact, so each one counts only
        // once.
        switch (collider.gameObject.name)
        {
            case "room_powerup":
                roomPowerUp = true;                
                Destroy(collider.gameObject);
                pickUpSound.Play();
                break;
            case "distance_powerup":
                distancePowerUp = true;                
                Destroy(collider.gameObject);
                pickUpSound.Play();
                break;
            case "floor_powerup":
                floorPowerUp = true;               
                Destroy(collider.gameObject);
                pickUpSound.Play();
                break;
            default:
                break;
        }
    }

    void showDistance()
    {
        activateObject(endDistanceText);
        if (endRoom != null)
        {
            // Straight-line distance, the same as Vector3.Distance, shown with the default float
            // formatting.
            distanceFromEnd = Mathf.Sqrt(Mathf.Pow(transform.position.x - endRoom.transform.position.x,2) + Mathf.Pow(transform.position.y - endRoom.transform.position.y,2) + Mathf.Pow(transform.position.z - endRoom.transform.position.z,2));
            endDistanceText.GetComponent<UnityEngine.UI.Text>().text = distanceFromEnd.ToString();
        }
        else
        {
            Debug.LogWarning("End room could not be found");
        }
    }

    void showFloor()
    {
        activateObject(FloorText);
        // Example: end room on floor 3 and player on floor 1 gives 2, shown as "2 floors up".
        // Negative values are shown as their absolute value, "down".
        int floorDiff = endRoomFloor - playerFloor;
        if (floorDiff > 0)
        {
            FloorText.GetComponent<UnityEngine.UI.Text>().text = "The End room \n is located " + Mathf.Abs(floorDiff).ToString() + " floors up";
        }
        else if(floorDiff < 0)
        {
            FloorText.GetComponent<UnityEngine.UI.Text>().text = "The End Room \n is located " + Mathf.Abs(floorDiff).ToString() + " floors down";
        }
        else
        {
            FloorText.GetComponent<UnityEngine.UI.Text>().text = "The End Room \n is located on this floor";
        }
    }

    void showRoom()
    {
        if (!roomShowing)
        {
            // Needs the end room to have the child path Corridor1_End/Corridor1 and
            // Corridor1_End/door1.
            GameObject endRoomCube = endRoom.transform.FindChild("Corridor1_End").FindChild("Corridor1").gameObject;
            GameObject endRoomDoor = endRoom.transform.FindChild("Corridor1_End").FindChild("door1").gameObject;

            endRoomCube.layer = LayerMask.NameToLayer("Highlight");
            endRoomDoor.layer = LayerMask.NameToLayer("Highlight");

            roomShowing = true;
        }

    }

    void setEndDistanceText()
    {
        if (GameObject.Find("DistanceToEnd") != null)
        {
            endDistanceText = GameObject.Find("DistanceToEnd");
            // distanceFromEnd is still 0 here, and the text stays hidden until showDistance runs.
            endDistanceText.GetComponent<UnityEngine.UI.Text>().text = distanceFromEnd.ToString();
            endDistanceText.SetActive(false);
        }
    }

    void setFloorText()
    {
        if (GameObject.Find("FloorText") != null)
        {
            FloorText = GameObject.Find("FloorText");
            FloorText.SetActive(false);
        }
    }

    /// <summary>
    /// Calls SetActive only when the object is inactive.
    /// </summary>
    void activateObject(GameObject _gameObject)
    {
        if (!_gameObject.activeSelf)
        {
            _gameObject.SetActive(true);
        }
    }
}
