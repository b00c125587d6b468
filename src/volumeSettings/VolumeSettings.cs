/*
 * Stays alive across scene loads. While the "Menu" scene is loaded, it copies the sfx and music
 * volumes from the Menu component on "MenuSprite" every frame, so later scenes see the last
 * values.
 */
using UnityEngine;

namespace volumeSettings{
	public class VolumeSettings : MonoBehaviour {
		public float sfxVolume;
		public float musicVolume;
		// Use this for initialization
		void Start () {
		}
		void Awake(){
			DontDestroyOnLoad(this);
		}
		// Update is called once per frame
		void Update () {
			if(Application.loadedLevelName == "Menu"){
				sfxVolume = GameObject.Find("MenuSprite").GetComponent<GWSettings.Menu>().sounds.sfxVolume;
				musicVolume = GameObject.Find("MenuSprite").GetComponent<GWSettings.Menu>().sounds.musicVolume;
			}
		}
	}

}
