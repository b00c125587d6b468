/*
 * Every frame, sets each AudioSource on this object to the sfxVolume of the Settings object's
 * VolumeSettings.
 */
using UnityEngine;

public class SFXScript : MonoBehaviour {
    AudioSource[] audioSources;
	void Start ()
    {
	}
	
	void Update ()
    {
        audioSources = gameObject.GetComponents<AudioSource>();
        for(int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].volume = GameObject.Find("Settings").GetComponent<volumeSettings.VolumeSettings>().sfxVolume;
        }
	}
}
