/*
 * Drives the player through the host's text commands ("frames", "press", "axis") and checks
 * walking, jumping, gravity switching, fall damage and reaching the end of a level. Bare resets
 * the engine and loads one scene whose contents a callback builds. BarePlayer uses Bare to stand
 * the player prefab above a wide floor. Level starts the game scene from a seed and runs frames
 * until the generator reports it has finished. The post-processing tests reuse Bare and Level.
 */
using System.Linq;
using GatewayMisc;
using UnityEngine;
using Xunit;
using Host = Example.Program;

namespace Game.Tests
{
    public class PlayerTests
    {
        // A scene holding only what the test builds, loaded as the host loads one.
        internal static void Bare(System.Action build)
        {
            Engine.Reset();
            Engine.RegisterScene("Test", build);
            Engine.LoadScene(0);
        }

        // The game scene with its level built from the seed; setUp runs on the loaded scene before the generator begins.
        internal static void Level(int seed, System.Action setUp = null)
        {
            // Seed is set before Start so the generated level comes from it; setUp then runs on
            // the started scene before any frame is waited for.
            Example.Scenes.Seed = seed;
            Example.Scenes.Start(Example.Scenes.GameName);
            setUp?.Invoke();
            // Waits one frame at a time, at most 2000 frames, for the generator's singleton to
            // report it has finished; past the cap the method goes on anyway, and five more frames
            // run after the wait.
            for (int i = 0; i < 2000 && !Solnelix.LevelGenerationTool.LevelGeneration.Instance.finishedGenerating; i++) Host.Run("frames 1");
            Host.Run("frames 5");
        }

        // The player prefab on a wide floor whose top is at the given height.
        internal static GameObject BarePlayer(float height = 0, System.Action build = null)
        {
            // Assigned inside the callback, so it holds the player only once the scene has loaded;
            // two frames then run before it is returned.
            GameObject player = null;
            Bare(() =>
            {
                new GameObject("endRoomCamera").AddComponent<Camera>();
                GameObject floor = new GameObject("Floor");
                floor.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
                // A box one unit tall centred half a unit below height puts its top at height: for
                // height 0 the centre is at -0.5 and the top at 0, and the player starts one unit
                // above that.
                floor.transform.position = new Vector3(0, height - 0.5f, 0);
                build?.Invoke();
                player = Example.Scenes.Player();
                player.transform.position = new Vector3(0, height + 1, 0);
            });
            Host.Run("frames 2");
            return player;
        }

        // The player's path through a generated level: walk, jump and land, switch gravity at a lever, reach the end.
        [Fact]
        public void Player_WalksJumpsSwitchesGravityAtLeverAndCompletesLevel()
        {
            Level(4);
            Transform player = Object.FindObjectOfType<PlayerController>().transform;
            Vector3 start = player.position;

            // Only the distance along the player's facing is checked, so sideways drift does not
            // count; 25 frames of full forward input must cover 4 to 5.1 units.
            Host.Run("axis Vertical 1");
            Host.Run("frames 25");
            Host.Run("axis Vertical 0");
            Assert.InRange(Vector3.Dot(player.position - start, player.forward), 4f, 5.1f);
            float ground = player.position.y;
            Host.Run("press Space");
            Host.Run("frames 5");
            Assert.True(player.position.y > ground + 0.3f);
            Host.Run("frames 60");
            Assert.Equal(ground, player.position.y, 2);

            // Takes a lever added to the level with NegY as one of its two orientations; target is
            // orientB when the player is in orientA, and orientA otherwise.
            Switcher lever = Object.FindObjectsOfType<Switcher>().First(s => s.name.EndsWith("_added") && (s.orientA == Orient.NegY || s.orientB == Orient.NegY));
            player.position = lever.transform.position;
            Host.Run("frames 2");
            var gravity = player.GetComponent<GravitySwitch>();
            Assert.True(gravity.standingOnSwitcher);
            Orient target = gravity.playerOrient == lever.orientA ? lever.orientB : lever.orientA;
            // The turn must be unfinished after 15 frames and done after 31, when the stored
            // orientation, the player's down and gravity, at 9.81, all match the target.
            Host.Run("press Q");
            Host.Run("frames 15");
            Assert.NotEqual(OrientTools.OrientToVector(target), player.TransformDirection(Vector3.down));
            Host.Run("frames 16");
            Assert.Equal(target, gravity.playerOrient);
            Assert.Equal(OrientTools.OrientToVector(target) * 9.81f, Physics.gravity);
            Assert.Equal(OrientTools.OrientToVector(target), player.TransformDirection(Vector3.down));
            Assert.Contains("pulled", lever.GetComponent<Animator>().triggers);
            // The player lands on the wall of the lever's piece and stays there.
            Host.Run("frames 30");
            Vector3 landed = player.position;
            Host.Run("frames 20");
            Assert.Equal(landed, player.position);
            Assert.True(Physics.Raycast(player.position, player.TransformDirection(Vector3.down), out RaycastHit wall, 1.6f));
            Assert.Same(lever.transform.parent, wall.transform.parent.parent);

            // Moves the player to local point (5, 5, 5) of the first end room; the game scene must
            // still be loaded 240 frames after the completion text and the menu 20 frames later.
            player.position = GameObject.Find("EndRoom (0)").transform.TransformPoint(new Vector3(5, 5, 5));
            Host.Run("frames 2");
            Assert.Equal("LEVEL COMPLETE!", GameObject.Find("EndGameText").GetComponent<UnityEngine.UI.Text>().text);
            Host.Run("frames 240");
            Assert.Equal(Example.Scenes.GameName, Application.loadedLevelName);
            Host.Run("frames 20");
            Assert.Equal(Example.Scenes.MenuName, Application.loadedLevelName);
        }

        // Input moves the player at 10 units a second across the floor of each orientation, while the
        // rigidbody keeps its own speed along gravity.
        [Theory]
        [InlineData(Orient.NegY)] [InlineData(Orient.PosY)] [InlineData(Orient.NegX)]
        [InlineData(Orient.PosX)] [InlineData(Orient.NegZ)] [InlineData(Orient.PosZ)]
        public void Velocity_StaysInTheFloorPlane(Orient orient)
        {
            GameObject player = BarePlayer();
            player.GetComponent<GravitySwitch>().Reorient(orient);
            Host.Run("frames 31");
            var body = player.GetComponent<Rigidbody>();
            Vector3 down = OrientTools.OrientToVector(orient);
            Host.Run("axis Horizontal 1");
            Host.Run("frames 2");
            // Removing the velocity's part along down leaves the in-plane part, which must be 10
            // long and along the player's right in every orientation.
            Vector3 planar = body.velocity - Vector3.Dot(body.velocity, down) * down;
            Assert.Equal(10f, planar.magnitude, 3);
            Assert.Equal(player.transform.right * 10f, planar);
        }

        // A fall of more than a second landing faster than 10 along gravity costs twice the whole speed.
        [Fact]
        public void LongFall_CostsHealthFromTheSpeedAlongGravity()
        {
            GameObject player = BarePlayer();
            player.transform.position = new Vector3(0, 20, 0);
            Host.Run("frames 2");
            var body = player.GetComponent<Rigidbody>();
            float landing = 0;
            // Records the vertical speed each frame until the player is within 0.01 of its resting
            // height of 1, for at most 200 frames, so landing keeps the last speed before contact.
            for (int i = 0; i < 200 && player.transform.position.y > 1.01f; i++)
            {
                landing = body.velocity.y;
                Host.Run("frames 1");
            }
            Host.Run("frames 2");
            int health = (int)typeof(PlayerController).GetField("health", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(player.GetComponent<PlayerController>());
            Assert.True(landing < -10f);
            // For example, landing at -15.7 truncates to -15, costs 30, and health must lie
            // between 68 and 72.
            Assert.InRange(health, 100 - Mathf.Abs((int)landing * 2) - 2, 100 - Mathf.Abs((int)landing * 2) + 2);
        }

        // The instant switch: each keypad key sets gravity along its axis and snaps the object's rotation.
        [Theory]
        [InlineData("Keypad4", Orient.PosX, 0, 0, 90)]
        [InlineData("Keypad6", Orient.NegX, 0, 0, 270)]
        [InlineData("Keypad2", Orient.NegY, 0, 0, 0)]
        [InlineData("Keypad8", Orient.PosY, 0, 0, 180)]
        [InlineData("Keypad1", Orient.NegZ, 90, 0, 0)]
        [InlineData("Keypad3", Orient.PosZ, 270, 0, 0)]
        public void GravitySwitch1_KeypadPicksOrient(string key, Orient orient, float x, float y, float z)
        {
            GravitySwitch1 instant = null;
            Bare(() => instant = new GameObject("GravitySwitch1").AddComponent<GravitySwitch1>());
            Host.Run("press " + key);
            Assert.Equal(orient, instant.playerOrient);
            Assert.Equal(OrientTools.OrientToVector(orient) * 9.81f, Physics.gravity);
            Assert.Equal(OrientTools.OrientToVector(orient), instant.transform.TransformDirection(Vector3.down));
            Assert.Equal(new Vector3(x, y, z), instant.transform.eulerAngles);
        }
    }
}
