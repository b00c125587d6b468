/*
 * Draws an immediate-mode main menu and turns its input into menu states, volumes and screen
 * settings. OnGUI draws only the widgets of the current menuState, and each widget struct keeps
 * its result (a click, a slider value or a toggle) in its own fields. Update reads those fields to
 * change state, push the state Escape returns to, recompute volumes and apply a resolution. OnGUI
 * itself handles Escape and the credits slideshow. It uses the resolution list that only Update
 * fills, which works because Unity runs Update before OnGUI each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace GWSettings
{
    [ExecuteInEditMode]
    public class Menu : MonoBehaviour
    {
        /// <summary>
        /// Each submenu pushes the state Escape returns to; Menu entries are never popped, so
        /// Escape on the main menu keeps it shown.
        /// </summary>
        public Stack<state> stateStack = new Stack<state>();
        public state menuState;
        public Sounds sounds;
        public Slider sfxSlider;
        public Slider musicSlider;
        public Button playButton;
        public Button settingsButton;
        public Button creditsButton;
        public Button quitButton;
        public Button audioButton;
        public Button videoButton;
        public Button resButton;
        /// <summary>
        /// Slider position from 0 to resolutions.Length inclusive; Update truncates it into res.
        /// </summary>
        private float resSlider = 0;
        private int res;
        private string resString;
        private bool prevScreenToggle;
        public VideoMenu vidMenu;
        public CreditsMenu creditMenu;
        private Resolution[] resolutions;
        public GUIStyle customStyle;
        /// <summary>
        /// OnGUI wraps curSlide at 9, so all nine slots are indexed.
        /// </summary>
        public Texture2D[] slides = new Texture2D[9];
        private int curSlide;
        public float slideTransitionTime;
        private float timeVar;
        /// <summary>
        /// The frame whose time timeVar last counted, since OnGUI runs several times per frame.
        /// </summary>
        private int timeVarFrame;
        /// <summary>
        /// Set once Escape is handled, since OnGUI runs several times per frame and GetKeyDown
        /// stays true for all of them; it limits each press to one step back.
        /// </summary>
        private bool backOnce;


        [Serializable]
        public struct Slider//How I'm making the main menu's buttons/sliders/etc.
        {
            public float sliderWidth;
            public float sliderHeight;
            public float sliderVal;
            public float moveX;
            public float moveY;
            public float labelDistance;
            public float toggleDistance;
            public string textString;
            public string toggleText;
            public bool toggle;
			
            public void init()
            {
                sliderVal = GUI.HorizontalSlider(new Rect(Screen.width / 2 - (sliderWidth / 2) + moveX, Screen.height / 2 - (sliderHeight / 2) - moveY, sliderWidth, sliderHeight), sliderVal, 0, 10);
                GUI.Label(new Rect(Screen.width / 2 - (sliderWidth / 2) + moveX, Screen.height / 2 - (sliderHeight / 2) - moveY - labelDistance, sliderWidth, sliderHeight), textString);
                toggle = GUI.Toggle(new Rect(Screen.width / 2 - (sliderWidth / 2) + moveX, Screen.height / 2 - (sliderHeight / 2) - moveY + toggleDistance, sliderWidth, sliderHeight), toggle, toggleText);

                // E.g. 6.8 becomes 6, which Update turns into a volume of 0.6.
                sliderVal = (int)sliderVal;//We can't display typical floats so we're turning them into ints
            }
        }

        [Serializable]
        public struct Button//Look, duplicated code! That's normal! ;P
        {
            public float width;
            public float height;
            public float moveX;
            public float moveY;
            public string textString;
            [NonSerialized]
            public bool isClicked;

            public void init()
            {
                isClicked = GUI.Button(new Rect(Screen.width / 2 - (width / 2) + moveX, Screen.height / 2 - (height / 2) - moveY, width, height), textString);
            }
        }

        [Serializable]
        public struct VideoMenu//Look!Duplicated!Code!
        {
            public float width;
            public float height;
            public float moveX;
            public float moveY;
            public string textString;
            public bool isClicked;
            public bool windowedMode;

            public void init()
            {
                windowedMode = GUI.Toggle(new Rect(Screen.width / 2 - (width / 2) + moveX, Screen.height / 2 - (height / 2) - moveY, width, height), windowedMode, "Windowed");
            }
        }

        [Serializable]
        public struct CreditsMenu
        {
            public float width;
            public float height;
            public float moveX;
            public float moveY;
            public string[] names;
            private float wrapperX;
            private float wrapperY;
            public GUIStyle creditStyle;

            public void init()
            {
                // The box is 10 wider and 20 taller than the labels and starts 10 above them; e.g.
                // width 200, height 30 and 5 names give 210 by 170.
                wrapperX = width + 10;
                wrapperY = (height*names.Length) + 20;
                GUI.Box(new Rect(Screen.width / 2 - (width / 2) + moveX, Screen.height / 2 - (height / 2) - moveY - 10, wrapperX, wrapperY), string.Empty);
                for (int i = 0; i < names.Length; i++)
                { GUI.Label(new Rect(Screen.width / 2 - (width / 2) + moveX, Screen.height / 2 - (height / 2) - moveY + (height * i), width, height), names[i], creditStyle); }
            }
        }

        public struct Sounds
        {
            public float musicVolume;
            public float sfxVolume;
        }

        void OnGUI()//I know, way too much GUI, but I don't want to have an actual scene which is the main menu and have the level generation tool go beserk on it.
        {
            // Goes to the state on top of the stack and pops it unless it is Menu; e.g. Video
            // returns to Settings, and a second press returns to Menu.
            if (Input.GetKeyDown(KeyCode.Escape) && !backOnce && stateStack.Count > 0)//Backing the menu out
            {
                menuState = stateStack.Peek();
                if (menuState != state.Menu)
                    stateStack.Pop();
                backOnce = true;
            }

            // Cleared only on a frame without a new Escape press, ready for the next one.
            if (!Input.GetKeyDown(KeyCode.Escape))//Making sure it only happens once
                backOnce = false;

            // A button not drawn in this pass was not clicked, so Update acts on each click once.
            playButton.isClicked = settingsButton.isClicked = creditsButton.isClicked = quitButton.isClicked = videoButton.isClicked = audioButton.isClicked = resButton.isClicked = false;
            switch (menuState)//An extremely simple state machine for the menu
            {
                case (state.Menu)://The main menu
                    playButton.init();
                    settingsButton.init();
                    creditsButton.init();
                    quitButton.init();
                    break;
                case (state.Settings)://The settings menu
                    videoButton.init();
                    audioButton.init();
                    break;
                case (state.Video)://The video settings menu
                    vidMenu.init();//The Toggle for if we're windowed or not
                    resButton.init();//The "set resolution" button

                    // The upper bound is resolutions.Length, not Length - 1, so Update clamps the
                    // far right end.
                    resSlider = GUI.HorizontalSlider(new Rect(Screen.width / 2 - 100, Screen.height / 2, 200, 20), resSlider, 0, resolutions.Length);//Moving along resolutions
                    GUI.Label(new Rect(Screen.width / 2 - 20, Screen.height / 2 - 30, 100, 50), resString);//Displaying the resolution we're moving towards

                    break;
                case (state.Audio)://The audio settings menu
                    sfxSlider.init();//Two sliders for the two types of volume (sfx, music)
                    musicSlider.init();
                    break;
                case (state.Credits):
                    //CODE FOR DISPLAYING SLIDES
                    if (timeVarFrame != Time.frameCount)//Counting each frame's time once
                    {
                        timeVar += Time.deltaTime;
                        timeVarFrame = Time.frameCount;
                    }
                    // Advances one slide per slideTransitionTime seconds, wrapping after the
                    // ninth.
                    if (timeVar > slideTransitionTime)
                    {
                        curSlide++;
                        timeVar = 0;
                    }
                    if (curSlide == 9)
                        curSlide = 0;
                    
                    GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),slides[curSlide]);
                    creditMenu.init();
                    break;
                default:
                    break;
            }

            if (menuState != state.Menu)//Displaying that you can escape out of the menu that you're in
            {
                GUI.Label(new Rect(10, Screen.height - 50, Screen.width / 3, Screen.height / 5), "[Esc]Back", customStyle);
            }
        }
        void Start()
        {
            // Syncs the Windowed toggle with the real screen mode, so applying a resolution keeps
            // that mode unless the user changes it.
            if (Screen.fullScreen)//To make sure that the game is displaying the correct settings for the window
            { vidMenu.windowedMode = false; }
            else if (!Screen.fullScreen)
            { vidMenu.windowedMode = true; }

            menuState = state.Menu;
            curSlide = 0;
        }
        void Update()//To change states, so the menu is responsive
        {
            // Each click sets the new state and pushes the one Escape returns to; Play also loads
            // the scene at build index 1.
            if (playButton.isClicked)
            {
                menuState = state.Play;
                stateStack.Push(state.Menu);
                Application.LoadLevel(1);
            }
            if (settingsButton.isClicked)
            {
                menuState = state.Settings;
                stateStack.Push(state.Menu);
            }
            if (creditsButton.isClicked)
            {
                menuState = state.Credits;
                stateStack.Push(state.Menu);
            }
            if (quitButton.isClicked)
            {
                Application.Quit();
            }
            if (videoButton.isClicked)
            {
                menuState = state.Video;
                stateStack.Push(state.Settings);
            }
            if (audioButton.isClicked)
            {
                menuState = state.Audio;
                stateStack.Push(state.Settings);
            }
            //Getting all of our sounds and making sure that Music plays when it can, but also going straight to 0 when the mute toggle is checked, same as sfx
            sounds.sfxVolume = ((sfxSlider.sliderVal) / 10);
            sounds.musicVolume = ((musicSlider.sliderVal) / 10);
            // An unchecked toggle forces 0; otherwise the slider step maps to tenths, e.g. 7 gives
            // 0.7.
            if (!sfxSlider.toggle)
            { sounds.sfxVolume = 0; }
            if (!musicSlider.toggle)
            { sounds.musicVolume = 0; }

            //Getting all of the resolutions' names
            resolutions = Screen.resolutions;//A shorthand for all possible resolutions
            res = (int)resSlider;
            // At the slider's maximum, (int) gives Length, one past the last index; e.g. with 4
            // resolutions, 4 becomes 3.
            if (res == resolutions.Length)
            { res--; }
            // Rebuilt every frame so the label follows the slider; the button applies this size,
            // full screen when Windowed is unchecked.
            resString = resolutions[res].width.ToString() + " x " + resolutions[res].height.ToString();
            //The button which changes the resolution
            if (resButton.isClicked)
                Screen.SetResolution(resolutions[res].width, resolutions[res].height, !vidMenu.windowedMode);//The math isn't quite correct for ! because it works in the opposite way

        }
    }
}
