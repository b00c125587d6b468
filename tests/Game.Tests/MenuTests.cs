using System.Linq;
using GWSettings;
using UnityEngine;
using Xunit;
using Host = Example.Program;

namespace Game.Tests
{
    public class MenuTests
    {
        static Menu StartMenu()
        {
            Example.Scenes.Start("Menu");
            Host.Run("frames 2");
            return GameObject.Find("MenuSprite").GetComponent<Menu>();
        }

        // Clicks a widget drawn in the last frame at a fraction of its width (screen origin bottom left), then runs a frame.
        static GUI.Widget Click(GUI.Widget w, float along = 0.5f)
        {
            Host.Run("click " + (int)(w.rect.x + w.rect.width * along) + " " + (int)(Screen.height - w.rect.y - w.rect.height / 2));
            Host.Run("frames 1");
            return w;
        }
        static GUI.Widget Drawn(string text) { return GUI.drawn.Single(w => w.text == text); }
        static GUI.Widget Slider(int i) { return GUI.drawn.Where(w => w.kind == "Slider").ElementAt(i); }
        static void Escape() { Host.Run("press Escape"); Host.Run("frames 1"); }

        // The player's path: set both volumes in Audio, back out, Play; the game scene's music starts after
        // 2.5 s at the music volume (the slider's whole number over ten) and the SFX sources take the sfx volume.
        // Needs the game scene to call Scenes.AddAudio() (example/MenuScene.cs).
        [Fact]
        public void VolumesSetInMenu_ReachGameSceneAudio()
        {
            StartMenu();
            Click(Drawn("Settings"));
            Click(Drawn("Audio"));
            Click(Slider(0), 0.7f);
            float sfx = Mathf.Floor((float)Slider(0).value) / 10;
            Click(Slider(1), 0.3f);
            float music = Mathf.Floor((float)Slider(1).value) / 10;
            Assert.NotEqual(sfx, music);
            Escape();
            Escape();
            Click(Drawn("Play"));

            Host.Run("frames 120");
            AudioSource source = GameObject.Find("Music").GetComponent<AudioSource>();
            Assert.False(source.isPlaying);
            Host.Run("frames 10");
            Assert.Equal(Example.Scenes.GameName, Application.loadedLevelName);
            Assert.True(source.isPlaying);
            Assert.Equal(music, source.volume, 4);
            Assert.All(GameObject.Find("Player").GetComponents<AudioSource>(), s => Assert.Equal(sfx, s.volume, 4));
        }

        // Each submenu pushes the state Escape returns to, once per click; Menu is never popped.
        [Fact]
        public void Escape_StepsBackOneStateAndStaysOnMenu()
        {
            Menu menu = StartMenu();
            Click(Drawn("Settings"));
            Click(Drawn("Video"));
            Host.Run("frames 3");
            Assert.Equal(new[] { state.Settings, state.Menu }, menu.stateStack.ToArray());
            Escape();
            Assert.Equal(state.Settings, menu.menuState);
            Escape();
            Assert.Equal(state.Menu, menu.menuState);
            Escape();
            Assert.Equal(state.Menu, menu.menuState);
            Assert.Equal(new[] { state.Menu }, menu.stateStack.ToArray());
        }

        // Unity runs OnGUI more than once a frame (layout, then repaint); the credits slides still change once per
        // slideTransitionTime (3 s): after 4 s, the second slide shows.
        [Fact]
        public void CreditsSlides_ChangeOncePerTransitionTime_WhenOnGUIRunsTwiceAFrame()
        {
            Menu menu = StartMenu();
            Click(Drawn("Credits"));
            var onGUI = typeof(Menu).GetMethod("OnGUI", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            for (int i = 0; i < 200; i++)
            {
                Host.Run("frames 1");
                onGUI.Invoke(menu, null);
            }
            Host.Run("frames 1");
            Assert.Equal("Slide2", GUI.drawn.Single(w => w.kind == "Texture").text);
        }

        // An unchecked toggle forces its volume to zero whatever the slider holds; checking it again restores it.
        [Fact]
        public void VolumeToggleOff_ForcesZero()
        {
            Menu menu = StartMenu();
            Click(Drawn("Settings"));
            Click(Drawn("Audio"));
            Click(Drawn("Music On"));
            Host.Run("frames 1");
            Assert.Equal(10f, menu.musicSlider.sliderVal);
            Assert.Equal(0f, menu.sounds.musicVolume);
            Assert.Equal(1f, menu.sounds.sfxVolume);
            Click(Drawn("Music On"));
            Host.Run("frames 1");
            Assert.Equal(1f, menu.sounds.musicVolume);
        }

        // The resolution slider's far right end (its value = resolutions.Length) clamps to the last resolution;
        // Set Resolution applies it, windowed when the Windowed toggle is checked.
        [Fact]
        public void ResolutionSliderFarRight_AppliesLastResolution()
        {
            int width = Screen.width, height = Screen.height;
            bool full = Screen.fullScreen;
            try
            {
                StartMenu();
                Click(Drawn("Settings"));
                Click(Drawn("Video"));
                Click(Slider(0), 0.999f);
                Assert.Equal((float)Screen.resolutions.Length, (float)Slider(0).value);
                Click(Drawn("Windowed"));
                Click(Drawn("Set Resolution"));
                Host.Run("frames 1");
                Resolution last = Screen.resolutions[Screen.resolutions.Length - 1];
                Assert.Equal((last.width, last.height, false), (Screen.width, Screen.height, Screen.fullScreen));
            }
            finally { Screen.width = width; Screen.height = height; Screen.fullScreen = full; }
        }
    }
}
