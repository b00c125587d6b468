/*
 * Plays this object's AudioSource 2.5 seconds after Start, and each frame, while an object named
 * Settings exists, copies its VolumeSettings musicVolume onto it.
 */
using UnityEngine;
using System.Collections;

public class MusicScript : MonoBehaviour
{

    void Start () 
    {
        StartCoroutine(startMusic());
	}
	
    IEnumerator startMusic()
    {
        yield return new WaitForSeconds(2.5f);
        gameObject.GetComponent<AudioSource>().Play();
    }
	void Update () 
    {
        if(GameObject.Find("Settings") != null)
        {
            gameObject.GetComponent<AudioSource>().volume = GameObject.Find("Settings").GetComponent<volumeSettings.VolumeSettings>().musicVolume;
        }
    }
}
