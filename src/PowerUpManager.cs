/*
 * Waits until the level generator reports finishedGenerating. It then places its first three child
 * objects once, one in each "SpecialRoom (i)", offset by posVector in that room's own orientation.
 */
using Solnelix.LevelGenerationTool;
using UnityEngine;

public class PowerUpManager : MonoBehaviour
{
    //Variables
    LevelGeneration levelGen;
    bool itemsPlaced = false;
    public GameObject[] powerUps = new GameObject[3];
    GameObject[] specialRooms = new GameObject[3];
    /// <summary>
    /// Turned by each room's rotation only, not its scale. A room rotated 90° about y gets the
    /// offset (5, 2.5, -5).
    /// </summary>
    Vector3 posVector = new Vector3(5, 2.5f, 5);

    // Use this for initialization
    void Start()
    {
        levelGen = GameObject.Find("LevelGenerationExample").GetComponent<LevelGeneration>();
    }

    // Update is called once per frame
    void Update()
    {
        // itemsPlaced makes the placement happen only once after generation.
        if (levelGen.finishedGenerating && (itemsPlaced == false))
        {
            for (int i = 0; i < 3; i++)
            {                
                // Child i goes to SpecialRoom (i), so at least three children are needed, in that
                // order.
                powerUps[i] = transform.GetChild(i).gameObject;
                specialRooms[i] = GameObject.Find("SpecialRoom (" + i.ToString() + ")");
            }
            for(int i =0; i < 3; i++)
            {
                powerUps[i].transform.position = specialRooms[i].transform.position;
                powerUps[i].transform.position += specialRooms[i].transform.TransformDirection(posVector);
            }
            itemsPlaced = true;
        }
    }
}
