// Scene 0, "Menu": the main menu drawn by GWSettings.Menu on "MenuSprite", and the volume settings that live on.
using GWSettings;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Fills the Menu component on "MenuSprite" with its widgets; each button's moveY is its
        /// vertical offset, and some offsets are shared (Settings and Video at 30, Credits and
        /// Audio at -30).
        /// </summary>
        static void BuildMenu()
        {
            var menu = Make("MenuSprite").AddComponent<Menu>();
            menu.playButton = MenuButton("Play", 90);
            menu.settingsButton = MenuButton("Settings", 30);
            menu.creditsButton = MenuButton("Credits", -30);
            menu.quitButton = MenuButton("Quit", -90);
            menu.videoButton = MenuButton("Video", 30);
            menu.audioButton = MenuButton("Audio", -30);
            menu.resButton = MenuButton("Set Resolution", -60);
            menu.sfxSlider = VolumeSlider("SFX Volume", "SFX On", 60);
            menu.musicSlider = VolumeSlider("Music Volume", "Music On", -40);
            // The video and credits menus use the same 200 by 30 size and 60 step.
            menu.vidMenu = new Menu.VideoMenu { width = 200, height = 30, moveY = 60, textString = "Windowed" };
            menu.creditMenu = new Menu.CreditsMenu
            {
                width = 200, height = 30, moveY = 60,
                names = new[] { "Design", "Programming", "Art", "Sound" },
                creditStyle = new GUIStyle { alignment = TextAnchor.UpperCenter }
            };
            menu.customStyle = new GUIStyle { fontStyle = FontStyle.Bold };
            // The loop fills the slides array the Menu already holds, and its length sets the
            // count; with three slots the textures are named Slide1, Slide2 and Slide3.
            for (int i = 0; i < menu.slides.Length; i++) menu.slides[i] = new Texture2D(1, 1) { name = "Slide" + (i + 1) };
            menu.slideTransitionTime = 3f;
            Make("Settings").AddComponent<volumeSettings.VolumeSettings>();
            AddMenuExtras();
        }

        /// <summary>The game scene's music (looping, started by MusicScript) and sound effects (SFXScript sets their volume).</summary>
        static void AddAudio()
        {
            // The music source loops but does not start on awake.
            var music = Make("Music");
            var source = music.AddComponent<AudioSource>();
            source.loop = true;
            source.playOnAwake = false;
            source.clip = new AudioClip();
            music.AddComponent<MusicScript>();
        }

        /// <summary>
        /// Every menu button is 200 by 40; only its offset and label differ.
        /// </summary>
        static Menu.Button MenuButton(string text, float moveY)
        {
            return new Menu.Button { width = 200, height = 40, moveY = moveY, textString = text };
        }

        static Menu.Slider VolumeSlider(string text, string toggleText, float moveY)
        {
            // Each volume slider starts at 10 with its on toggle set, and its label and toggle sit
            // 25 from it.
            return new Menu.Slider
            {
                sliderWidth = 200, sliderHeight = 20, sliderVal = 10, moveY = moveY,
                labelDistance = 25, toggleDistance = 25, textString = text, toggleText = toggleText, toggle = true
            };
        }
    }
}
