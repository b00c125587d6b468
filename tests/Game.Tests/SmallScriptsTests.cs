/*
 * The example's menu scripts are exercised end to end: each test starts a scene, drives it through
 * text commands passed to Program.Run ("frames n" advances frames, "click x y" clicks a screen
 * point), then inspects objects, Time, Cursor or console output. Menu and the two Click helpers
 * give the usual entry path, with the named-object Click resolving a GameObject to its world
 * position first. Output captures what a command writes so tests can search it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.SceneUtils;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // The small scripts as the example's scenes hold them, driven by the host's typed commands.
    public class SmallScriptsTests
    {
        // The Menu scene after its first frame, at whose end EventSystemChecker has added the event system clicks need.
        static void Menu()
        {
            Scenes.Start(Scenes.MenuName);
            Program.Run("frames 1");
        }

        /// <summary>
        /// The world point is projected through the main camera into screen pixels.
        /// InvariantCulture keeps a dot as the decimal separator in the command text, whatever the
        /// machine's culture.
        /// </summary>
        static void Click(Vector3 world)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(world);
            Program.Run(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", p.x, p.y));
        }

        static void Click(string name) { Click(GameObject.Find(name).transform.position); }

        /// <summary>
        /// Console.Out is swapped for a StringWriter only while run executes. The finally block
        /// puts the real writer back even if run throws, so later tests still write to the console.
        /// </summary>
        static string Output(Action run)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { run(); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        [Fact]
        public void CameraSwitch_ButtonClickShowsTheNextObjectAsTheOnlyActiveOne()
        {
            Menu();
            var cameraSwitch = Object.FindObjectOfType<CameraSwitch>();
            Assert.Equal("Camera 1", cameraSwitch.text.text);

            Click("CameraSwitch");

            Assert.Equal("Camera 2", cameraSwitch.text.text);
            Assert.Equal(new[] { false, true, false }, cameraSwitch.objects.Select(o => o.activeSelf));
        }

        [Fact]
        public void CameraSwitch_WrapsToTheFirstAfterTheLast()
        {
            Menu();
            var cameraSwitch = Object.FindObjectOfType<CameraSwitch>();

            // With three objects, three clicks step from Camera 1 through 2 and 3 and back to 1.
            for (int i = 0; i < 3; i++) Click("CameraSwitch");

            Assert.Equal("Camera 1", cameraSwitch.text.text);
            Assert.Equal(new[] { true, false, false }, cameraSwitch.objects.Select(o => o.activeSelf));
        }

        [Fact]
        public void SceneLoad_TurnsThePauseMenuOffSoTheGameRunsAndLoadsTheScene()
        {
            Menu();
            var pauseMenu = Object.FindObjectOfType<PauseMenu>();
            // A paused clock is set first, so the later check for 1 shows that the click restored
            // it.
            Time.timeScale = 0f;

            Click("PlayButton");

            Assert.False(pauseMenu.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(Scenes.GameName, Application.loadedLevelName);
        }

        [Fact]
        public void LoadURL_OpensTheButtonsAddress()
        {
            Menu();
            string url = Object.FindObjectOfType<LoadURLButton>().url;

            Assert.Contains("OpenURL: " + url, Output(() => Click("URLButton")));
        }

        [Fact]
        public void LevelReset_AClickOnItReloadsTheScene_AClickBesideItDoesNot()
        {
            Menu();
            GameObject reset = GameObject.Find("LevelReset");

            // This screen point hits nothing in the Menu scene;
            // PlaceTargetWithMouse_AClickOnNothingMovesNothing relies on the same point.
            Program.Run("click 1200 700");
            Assert.True(reset != null);

            Click("LevelReset");
            // UnityEngine.Object overloads ==, so a destroyed object compares equal to null. The
            // old reference being null while a fresh "LevelReset" exists shows the scene was
            // reloaded.
            Assert.True(reset == null);
            Assert.NotNull(GameObject.Find("LevelReset"));
            Assert.Equal(Scenes.MenuName, Application.loadedLevelName);
        }

        [Fact]
        public void EventSystemChecker_AddsTheEventSystemPrefabInTheFirstFrame()
        {
            Scenes.Start(Scenes.MenuName);
            // No frame has run yet, so no event system exists until the checker acts at the end of
            // frame one.
            Assert.Empty(Object.FindObjectsOfType<EventSystem>());

            Program.Run("frames 1");

            Assert.Single(Object.FindObjectsOfType<EventSystem>());
        }

        [Fact]
        public void EventSystemChecker_AddsNoneWhenOneExists()
        {
            Scenes.Start(Scenes.MenuName);
            var own = new GameObject("EventSystem").AddComponent<EventSystem>();

            // Two frames show the checker adds nothing later either.
            Program.Run("frames 2");

            Assert.Same(own, Assert.Single(Object.FindObjectsOfType<EventSystem>()));
        }

        [Fact]
        public void MenuSceneLoader_InstantiatesTheMenuUIOnceOnAwake()
        {
            Scenes.Start(Scenes.MenuName);
            Assert.Equal("MenuUI(Clone)", Assert.Single(Object.FindObjectsOfType<SceneAndURLLoader>()).name);

            // Extra frames confirm no second menu UI appears after Awake.
            Program.Run("frames 2");

            Assert.Single(Object.FindObjectsOfType<SceneAndURLLoader>());
        }

        [Fact]
        public void SceneManager_FreesTheCursorAtStart()
        {
            Scenes.Start(Scenes.MenuName);
            Cursor.lockState = CursorLockMode.Locked; // as the game's player leaves it
            Cursor.visible = false;

            Program.Run("frames 1");

            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Cursor.visible);
        }

        [Fact]
        public void Waypoint_LogsWhereTheEndRoomIsOnTheMainCamerasScreen()
        {
            PlayerTests.Level(4);

            string log = Output(() => Program.Run("frames 1"));

            // The logged position is matched by Vector3.ToString of the same projection, so both
            // sides use the same formatting.
            Assert.Contains(Camera.main.WorldToScreenPoint(GameObject.Find("EndRoom (0)").transform.position).ToString(), log);
        }

        [Fact]
        public void PlaceTargetWithMouse_AClickOnTheFloorPlacesTheTargetAboveItAndSendsIt()
        {
            Menu();
            var place = Object.FindObjectOfType<PlaceTargetWithMouse>();
            Bounds floor = GameObject.Find("Floor").GetComponent<BoxCollider>().bounds;
            var top = new Vector3(floor.center.x, floor.max.y, floor.center.z);

            Click(top);

            // The 0.01 tolerance absorbs float error between the click's screen projection and the
            // resulting hit point.
            Assert.True(Vector3.Distance(top + Vector3.up * place.surfaceOffset, place.transform.position) < 0.01f);
            Assert.Same(place.transform, Object.FindObjectOfType<SetTargetReceiver>().target);
        }

        [Fact]
        public void PlaceTargetWithMouse_AClickOnNothingMovesNothing()
        {
            Menu();
            var place = Object.FindObjectOfType<PlaceTargetWithMouse>();
            Vector3 before = place.transform.position;

            Program.Run("click 1200 700");

            Assert.Equal(before, place.transform.position);
            // A still-null target means nothing was sent to the receiver.
            Assert.Null(Object.FindObjectOfType<SetTargetReceiver>().target);
        }
    }
}
