// The game scene's player: the prefab that the start room's SpawnPrefabs places once the room is built, the UI texts
// it writes to, the end room's trigger, and the instant gravity switch. Sounds are blank clips.
using System.Collections.Generic;
using Solnelix.LevelGenerationTool;
using Solnelix.LevelGenerationTool.Items;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The player's texts and the instant gravity switch, in the game scene.</summary>
        static void AddPlayerScene()
        {
            foreach (string text in new[] { "EndGameText", "DistanceToEnd", "FloorText" }) Make(text).AddComponent<Text>();
            Make("GravitySwitch1").AddComponent<GravitySwitch1>();
            // The power-ups that PowerUpManager places in the special rooms, and the camera that looks at the end room.
            GameObject powerUps = Make("PowerUps");
            powerUps.AddComponent<PowerUpManager>();
            foreach (string name in new[] { "room_powerup", "distance_powerup", "floor_powerup" })
                Make(name, powerUps.transform).AddComponent<BoxCollider>().isTrigger = true;
            Make("endRoomCamera").AddComponent<Camera>();
        }

        /// <summary>What the start and end rooms hold for the player: the spawn and the trigger that completes the level.</summary>
        static void PlayerRooms(Room room)
        {
            if (room.name == "StartRoom")
            {
                var spawn = room.gameObject.AddComponent<SpawnPrefabs>();
                spawn.autoSpawn = false;
                var item = new SpawnItem { prefab = Player() };
                item.itemSettings.forcePosition = true;
                item.itemSettings.minPosition = new Vector3(5, 1.5f, 5);
                var collection = new ItemCollection { generalItemSettings = new DefaultItemSettings { childToThis = false } };
                collection.settings.name = "Player";
                collection.items.Add(item);
                collection.spawnZones.Add(new ItemSpawnZone { zoneType = SpawnZoneType.Point });
                spawn.itemCollections = new List<ItemCollection> { collection };
            }
            else if (room.name == "EndRoom")
            {
                var trigger = room.gameObject.AddComponent<BoxCollider>();
                trigger.isTrigger = true;
                trigger.center = new Vector3(5, 5, 5);
                trigger.size = new Vector3(10, 10, 10);
            }
        }

        /// <summary>The player prefab: a first-person rigidbody with its gravity switch, power-ups, sounds and camera.</summary>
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
            return Engine.Asset(player);
        }
    }
}
