/*
 * Checks the power-up pick-ups from start to finish. A generated level (seed 4) must place each
 * pick-up inside its special room. Walking onto each pick-up must remove it and switch on its hint
 * in the handler, the UI texts and the highlight layer. The second test builds a bare player with
 * only the named objects the floor hint reads, so the floor comparison is checked apart from
 * generation.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Host = Example.Program;

namespace Game.Tests
{
    public class PowerUpTests
    {
        // After generation the three pick-ups stand in the special rooms; touching each sets its hint.
        [Fact]
        public void PickUps_LandInSpecialRooms_AndEachShowsItsHint()
        {
            PlayerTests.Level(4);
            Transform player = Object.FindObjectOfType<PlayerController>().transform;
            var handler = player.GetComponent<PowerUpHandler>();
            GameObject endRoom = GameObject.Find("EndRoom (0)");
            string[] names = { "room_powerup", "distance_powerup", "floor_powerup" };
            for (int i = 0; i < 3; i++)
            {
                // Converting the pick-up's position into the room's local space lets one 0 to 10
                // box test cover every axis, whatever the room's position or turn.
                Vector3 inRoom = GameObject.Find("SpecialRoom (" + i + ")").transform.InverseTransformPoint(GameObject.Find(names[i]).transform.position);
                Assert.True(inRoom.x > 0 && inRoom.x < 10 && inRoom.y > 0 && inRoom.y < 10 && inRoom.z > 0 && inRoom.z < 10, names[i] + " at " + inRoom);
            }

            foreach (string name in names)
            {
                player.position = GameObject.Find(name).transform.position;
                // The two frames give the trigger time to fire. GameObject.Find then returns null
                // once the pick-up is destroyed or inactive.
                Host.Run("frames 2");
                Assert.Null(GameObject.Find(name));
            }
            Assert.True(handler.roomPowerUp && handler.distancePowerUp && handler.floorPowerUp);
            float distance = float.Parse(GameObject.Find("DistanceToEnd").GetComponent<Text>().text);
            // The precision argument of 1 compares the shown distance with the real one to one
            // decimal place.
            Assert.Equal(Vector3.Distance(player.position, endRoom.transform.position), distance, 1);
            Assert.Contains("The End", GameObject.Find("FloorText").GetComponent<Text>().text);
            int highlight = LayerMask.NameToLayer("Highlight");
            Assert.Equal(highlight, endRoom.transform.Find("Corridor1_End/Corridor1").gameObject.layer);
            Assert.Equal(highlight, endRoom.transform.Find("Corridor1_End/door1").gameObject.layer);
            // GUI.drawn records draw calls, and at least one entry must be a Texture.
            Assert.Contains(GUI.drawn, w => w.kind == "Texture");
        }

        // The floor hint, once its pickup is touched, counts floors of CuboidDim.y between the player and the end room.
        [Theory]
        [InlineData(0f, "is located 1 floors up")]
        [InlineData(10f, "is located on this floor")]
        [InlineData(20f, "is located 1 floors down")]
        public void FloorHint_ComparesFloors(float height, string expected)
        {
            GameObject player = PlayerTests.BarePlayer(height, () =>
            {
                new GameObject("EndRoom (0)").transform.position = new Vector3(50, 10, 0);
                new GameObject("FloorText").AddComponent<Text>();
                new GameObject("DistanceToEnd").AddComponent<Text>();
                var pickUp = new GameObject("floor_powerup");
                pickUp.AddComponent<BoxCollider>().isTrigger = true;
                // The pick-up sits one unit above the given height, so each case reaches it. With
                // the end room at y 10, height 0 expects the end one floor up and height 20 one
                // floor down.
                pickUp.transform.position = new Vector3(0, height + 1, 0);
            });
            Host.Run("frames 2");
            Assert.EndsWith(expected, GameObject.Find("FloorText").GetComponent<Text>().text);
        }
    }
}
