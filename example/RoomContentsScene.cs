// What the room prefabs hold beside their model, as their prefab files held it: item spawners and the props they
// spawn, key item placeholders, separated lamps, prefab proxies and culling markers; and the key item system that
// places the key items once the level is built. Props are blank boxes; only the start room's crates are loose
// bodies (the stand-in's box physics costs per body and collider).
using System.Collections.Generic;
using Solnelix.LevelGenerationTool;
using Solnelix.LevelGenerationTool.Helper;
using Solnelix.LevelGenerationTool.Items;
using Solnelix.LevelGenerationTool.KeyItem;
using Solnelix.LevelGenerationTool.PhysicsHelp;
using Solnelix.LevelGenerationTool.RoomBuilding;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>Separation groups of the SeparateObjectsManager: 0 the lamps of the general rooms.</summary>
        static void SeparationGroups(SeparateObjectsManager manager)
        {
            manager.objectNames = new List<string> { "Lamps" };
            manager.separatedObjects = new List<SeparateObjectListWrapper> { new SeparateObjectListWrapper() };
        }

        /// <summary>The key item system, last of the post-processing jobs, with its two key items.</summary>
        static void AddKeyItemSystem(LevelGeneration gen)
        {
            var system = Engine.Asset(Make("KeyItemSystem")).AddComponent<KeyItemSystem>();
            system.keyItems = new List<KeyItem> { Key("Keycard", KeyItem.KeyItemCategory.Small, 0, 2, 3), Key("Generator", KeyItem.KeyItemCategory.Medium, 1, 1, 1) };
            gen.postProcessingPrefabs.Add(system.gameObject);
        }

        static KeyItem Key(string name, KeyItem.KeyItemCategory category, int priority, int min, int max)
        {
            KeyItem item = Prop(name).AddComponent<KeyItem>();
            item.category = category;
            item.priority = priority;
            item.minCount = min;
            item.maxCount = max;
            item.keyItemRegionSpawnInfo.Add(new KeyItem.ItemRegionSpawnInfo { regionName = PrimaryRegionType.None, maxSpawnCount = 10 });
            item.keyItemRegionSpawnInfo.Add(new KeyItem.ItemRegionSpawnInfo { regionName = PrimaryRegionType.Standard, maxSpawnCount = 0 });
            return item;
        }

        static partial void FurnishRoom(Room room)
        {
            Transform t = room.transform;
            switch (room.name)
            {
                case "StartRoom":
                    // The lever, spawned once the room is placed; two loose crates in a sphere or on a strip by the wall.
                    var spawner = room.gameObject.AddComponent<SpawnPrefabs>();
                    spawner.autoSpawn = false;
                    ItemCollection lever = Collection("Lever", 1, 1, Zone(SpawnZoneType.Point, new Vector3(5, 1, 8), Vector3.one));
                    lever.items.Add(Item(Prop("Lever", "Lever"), 1, forceMin: 1));
                    ItemCollection crates = Collection("Crates", 2, 2, Zone(SpawnZoneType.Sphere, new Vector3(3, 2, 3), new Vector3(2, 2, 2)),
                        Zone(SpawnZoneType.Rectangle, new Vector3(5, 2, 1.5f), new Vector3(8, 0, 1)));
                    crates.settings.priority = 2;
                    GameObject crate = Prop("Crate");
                    crate.AddComponent<BoxCollider>();
                    crate.AddComponent<Rigidbody>();
                    crate.AddComponent<ColliderCheck>();
                    crates.items.Add(Item(crate, 1));
                    spawner.itemCollections = new List<ItemCollection> { crates, lever };
                    break;
                case "EndRoom":
                    room.allowKeyItemSpawning = false;
                    Make("KeySlot", t, new Vector3(5, 0.5f, 5)).AddComponent<KeyItemPlaceholder>().category = KeyItem.KeyItemCategory.Any;
                    break;
                case "SpecialRoom":
                    Make("KeySlot", t, new Vector3(8, 0.5f, 2)).AddComponent<KeyItemPlaceholder>().category = KeyItem.KeyItemCategory.Large;
                    Set(Make("ConsoleProxy", t, new Vector3(5, 0.5f, 5)).AddComponent<PrefabProxy>(), "prefab", Prop("Console"));
                    Set(Make("PlantProxy", t, new Vector3(2, 0.5f, 8)).AddComponent<NRRPrefabProxy>(), "prefab", Prop("Plant"));
                    // A second model with its own lamp, not to be placed near a kept lamp of the general rooms.
                    GameObject lampModel = Model("SpecialRoomLampModel", Vector3.one, room.roomDoorData);
                    var lampModelSeparation = lampModel.AddComponent<SeparateObjects>();
                    Set(lampModelSeparation, "checkOnStart", false);
                    lampModelSeparation.ListIndices.Add(0);
                    lampModelSeparation.separationDistances.Add(3);
                    room.roomModels.Add(new ModelData { model = lampModel, spawnChance = 1 });
                    break;
                case "GeneralRoom":
                    // Boxes (at least one) and at most one barrel, spawned as the room is made; kept 1.5 apart.
                    var props = room.gameObject.AddComponent<SpawnPrefabs>();
                    ItemCollection boxes = Collection("Props", 2, 4, Zone(SpawnZoneType.Box, new Vector3(10, 0, 10), new Vector3(8, 1, 8)),
                        Zone(SpawnZoneType.Circle, new Vector3(5, 0, 15), new Vector3(4, 0, 4)));
                    boxes.settings.equalSpawnChance = false;
                    boxes.settings.itemTimeout = 5;
                    boxes.generalItemSettings.randomisePosition = true;
                    boxes.generalItemSettings.minPosition = new Vector3(-3, 1, -3);
                    boxes.generalItemSettings.maxPosition = new Vector3(3, 1, 3);
                    boxes.generalItemSettings.randomiseRotation = true;
                    boxes.generalItemSettings.maxRotation = new Vector3(0, 360, 0);
                    boxes.generalItemSettings.separationRadius = 1.5f;
                    boxes.items.Add(Item(Prop("Box"), 3, forceMin: 1));
                    SpawnItem barrel = Item(Prop("Barrel"), 1);
                    barrel.itemSettings.forceMaxSpawnCount = true;
                    barrel.itemSettings.maxSpawnCount = 1;
                    boxes.items.Add(barrel);
                    props.itemCollections = new List<ItemCollection> { boxes };
                    // One lamp kept within six cells; the others go.
                    var lamp = Make("LampSpot", t, new Vector3(10, 0.5f, 10)).AddComponent<SeparateObjects>();
                    lamp.ListIndices.Add(0);
                    lamp.separationDistances.Add(6);
                    GameObject lampPrefab = Prop("Lamp");
                    lampPrefab.AddComponent<Light>();
                    Set(lamp, "spawnObject", new List<GameObject> { lampPrefab });
                    Make("KeySlot", t, new Vector3(15, 0.5f, 5)).AddComponent<KeyItemPlaceholder>().category = KeyItem.KeyItemCategory.Medium;
                    // The face between the room's two rows of cells stays closed to occlusion, from the room's
                    // data and from a marker in its far cell.
                    room.noCullingData.Add(new NoCullingAppendage { x = 0, z = 1, initialOrientation = Orientation.Horizontal, currentOrientation = Orientation.Horizontal });
                    Make("AntiCull", t, new Vector3(15, 2, 15)).AddComponent<RemoteAntiCulling>().orientation = Orientation.Horizontal;
                    break;
            }
        }

        /// <summary>A blank prop prefab: a one-metre box.</summary>
        static GameObject Prop(string name, string tag = "Untagged")
        {
            GameObject prop = Make(name);
            prop.tag = tag;
            prop.AddComponent<MeshFilter>().sharedMesh = Mesh.Box(Vector3.one);
            prop.AddComponent<MeshRenderer>();
            return Engine.Asset(prop);
        }

        static ItemCollection Collection(string name, int min, int max, params ItemSpawnZone[] zones)
        {
            var collection = new ItemCollection { generalItemSettings = new DefaultItemSettings(), spawnZones = new List<ItemSpawnZone>(zones) };
            collection.settings.name = name;
            collection.settings.minCount = min;
            collection.settings.maxCount = max;
            return collection;
        }

        static ItemSpawnZone Zone(SpawnZoneType type, Vector3 position, Vector3 scale)
        {
            return new ItemSpawnZone { zoneType = type, chance = 1, localPosition = position, localScale = scale };
        }

        static SpawnItem Item(GameObject prefab, float chance, int forceMin = 0)
        {
            var item = new SpawnItem { prefab = prefab };
            item.itemSettings.chance = chance;
            item.itemSettings.forceMinSpawnCount = forceMin > 0;
            item.itemSettings.minSpawnCount = forceMin;
            return item;
        }
    }
}
