/*
 * Waits until the end of the first frame, after other Awake and Start calls, then instantiates the
 * eventSystem prefab if no EventSystem exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class EventSystemChecker : MonoBehaviour
{
    public GameObject eventSystem;    // The prefab to instantiate if an EventSystem is not found.


    IEnumerator Start()
    {
        // after at least 1 frame any Awake()/Start() calls that create new EventSystems will have been called
        yield return new WaitForEndOfFrame();

        // if there is not an EventSystem in the scene instantiate the prefab
        if( !FindObjectOfType<EventSystem>() )
            Instantiate( eventSystem );
    }
} 
