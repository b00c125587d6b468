/*
 * Every frame, while an object named Settings exists, sets each AudioSource on this object to
 * the sfxVolume of its VolumeSettings.
 */
using UnityEngine;

public class SFXScript : MonoBehaviour {
    AudioSource[] audioSources;
	void Start ()
    {
	}
	
	void Update ()
    {
        if (GameObject.Find("Settings") == null) return;
        audioSources = gameObject.GetComponents<AudioSource>();
        for(int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].volume = GameObject.Find("Settings").GetComponent<volumeSettings.VolumeSettings>().sfxVolume;
        }
	}
}
