/*
 * Finds exit objects by name at start. Each frame it logs where "EndRoom (0)" appears on the main
 * camera's screen.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    GameObject exitObj;
    GameObject exitWaypoint;
    bool searchForExit = true;

    // Use this for initialization
    void Start()
    {
        exitObj = GameObject.Find("EndRoom (0)");
        exitWaypoint = GameObject.Find("ExitWaypoint");
    }

    // Update is called once per frame
    void Update()
    {
        // The z of the point is its depth in front of the camera, in world units.
        Debug.Log(Camera.main.WorldToScreenPoint(exitObj.transform.position));        
    }
}
