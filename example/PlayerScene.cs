// The game scene's player, with its spawn point in the start room's cell, the UI texts it writes to, the end room's
// trigger, the instant gravity switch, the power-ups and the camera that looks at the end room. Sounds are blank clips.
using Solnelix.LevelGenerationTool;
using Solnelix.LevelGenerationTool.LevelSettings;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The grid cell that only the start room may take.</summary>
        static readonly Vector3 StartCell = new Vector3(4, 0, 7);

        static void AddPlayerScene()
        {
            foreach (string text in new[] { "EndGameText", "DistanceToEnd", "FloorText" }) Make(text).AddComponent<Text>();
            var controller = Player().GetComponent<PlayerController>();
            controller.specifySpawn = true;
            controller.spawnPosition = Settings.ShipPos + Vector3.Scale(StartCell + new Vector3(0.5f, 0, 0.5f), Settings.CuboidDim) + new Vector3(0, 1.5f, 0);
            Make("GravitySwitch1").AddComponent<GravitySwitch1>();
            GameObject powerUps = Make("PowerUps");
            powerUps.AddComponent<PowerUpManager>();
            foreach (string name in new[] { "room_powerup", "distance_powerup", "floor_powerup" })
                Make(name, powerUps.transform).AddComponent<BoxCollider>().isTrigger = true;
            Make("endRoomCamera").AddComponent<Camera>();
        }

        /// <summary>The end room's trigger, which completes the level when the player enters it, and its exit waypoint.</summary>
        static void EndRoomTrigger(Room room)
        {
            Make("ExitWaypoint", room.transform, new Vector3(5, 5, 5)).AddComponent<Waypoint>();
            var trigger = room.gameObject.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.center = new Vector3(5, 5, 5);
            trigger.size = new Vector3(10, 10, 10);
        }

        /// <summary>The player: a first-person rigidbody with its gravity switch, power-ups, sounds and camera.</summary>
        public static GameObject Player()
        {
            GameObject player = Make("Player");
            player.tag = "Player";
            player.AddComponent<Rigidbody>();
            player.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
            var controller = player.AddComponent<PlayerController>();
            controller.mouseSensitivity = 2f;
            controller.cursorLock = CursorLockMode.Locked;
            controller.cursorVisible = false;
            player.AddComponent<GravitySwitch>();
            player.AddComponent<PowerUpHandler>();
            player.AddComponent<SFXScript>();
            // fall, switch, pick-up, footsteps, metal footsteps, end room
            foreach (string sound in new[] { "Fall", "Switch", "PickUp", "Footsteps", "MetalFootsteps", "EndRoom" })
                player.AddComponent<AudioSource>().clip = new AudioClip { name = sound };
            GameObject camera = Make("Camera", player.transform, new Vector3(0, 0.8f, 0));
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            return player;
        }
    }
}
