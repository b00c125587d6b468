// Scene 1, the game level: the level generator and what it looks up, its painted region grid and its prefabs.
// Room models are blank placeholders: floor, ceiling and wall slabs, named so that Room.SpawnRoomModel gives each a collider.
using System.Collections.Generic;
using System.Linq;
using Solnelix.LevelGenerationTool;
using Solnelix.LevelGenerationTool.LevelSettings;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.RoomBuilding;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void BuildGame()
        {
            var levelGenObj = Make("LevelGenerationExample");
            var gen = levelGenObj.AddComponent<LevelGeneration>();
            gen.levelSeed = Seed;
            gen.levelGenObj = levelGenObj;
            gen.roomsParent = Make("RoomParent", levelGenObj.transform);
            gen.corridorParent = Make("CorridorParent", levelGenObj.transform);
            gen.jointParent = Make("JointParent", levelGenObj.transform);
            gen.doorParent = Make("DoorParent", levelGenObj.transform);
            RoomCategoryData.InitCategoryData(ref gen.categoryData);
            foreach (RoomCategoryData data in gen.categoryData) data.maxAmount = data.minAmount = 100;
            var skip = ScriptableObject.CreateInstance<RegionSkipIDsList>();
            Set(gen, "regionSkipIDsList", skip);

            RegionManager regions = Make("RegionManager").AddComponent<RegionManager>();
            PaintRegions(regions, out int stairs, out int corridors, out int rooms, out int start);
            skip.regionSkipIds.Add(stairs);

            gen.roomPrefabs = new List<Room>
            {
                RoomPrefab("StartRoom", start, new Vector3(1, 1, 1), 0, 1, Door(0, 0, Orientation.Horizontal)),
                RoomPrefab("EndRoom", rooms, new Vector3(1, 1, 1), 1, 1, Door(0, 0, Orientation.Horizontal)),
                RoomPrefab("SpecialRoom", rooms, new Vector3(1, 1, 1), 2, 3, Door(0, 0, Orientation.Horizontal)),
                RoomPrefab("GeneralRoom", rooms, new Vector3(2, 1, 2), 3, 6, Door(0, 0, Orientation.Horizontal), Door(2, 1, Orientation.Vertical)),
            };
            gen.stairPrefabs = new List<Room>
            {
                Shaft("ShaftBottom", stairs, StairStructure.Bottom, true),
                Shaft("ShaftMiddle", stairs, StairStructure.Middle, true),
                Shaft("ShaftNoExitMiddle", stairs, StairStructure.NoExitMiddle, false),
                Shaft("ShaftTop", stairs, StairStructure.Top, true),
            };
            gen.corridorPrefabs = new List<Room>
            {
                Corridor("CorridorEnd", corridors, ConnectorType.End, Door(0, 0, Orientation.Horizontal)),
                Corridor("CorridorStraight", corridors, ConnectorType.Straight, Door(0, 0, Orientation.Horizontal), Door(0, 1, Orientation.Horizontal)),
                Corridor("CorridorCorner", corridors, ConnectorType.Corner, Door(0, 0, Orientation.Horizontal), Door(0, 0, Orientation.Vertical)),
                Corridor("CorridorTJunction", corridors, ConnectorType.TJunction, Door(0, 0, Orientation.Horizontal), Door(0, 0, Orientation.Vertical), Door(1, 0, Orientation.Vertical)),
                Corridor("CorridorFourWay", corridors, ConnectorType.FourWay, Door(0, 0, Orientation.Horizontal), Door(0, 1, Orientation.Horizontal), Door(0, 0, Orientation.Vertical), Door(1, 0, Orientation.Vertical)),
            };
            // Paths from room doors cross the rooms' region to the corridor band, so corridor pieces are laid there too.
            foreach (Room corridor in gen.corridorPrefabs) corridor.regionsCustomIDs.Add(rooms);
            gen.jointPrefabs = new List<DoorJoint> { Engine.Asset(Make("DoorJoint")).AddComponent<DoorJoint>() };
            gen.doorPrefabs = new List<DoorSpawnInfo> { Engine.Asset(Make("Door")).AddComponent<DoorSpawnInfo>() };
            gen.postProcessingPrefabs = new List<GameObject>();
            AddPlayerScene();
            AddKeyItemSystem(gen);
            AddPostProcessing(gen);

            SeparationGroups(Make("SeparateObjectsManager").AddComponent<SeparateObjectsManager>());
            Make("noFrictionMaterial").AddComponent<noFrictionMaterial>().noFrictionMat = new PhysicMaterial();
            var feasibility = Make("FeasibilityCheck").AddComponent<FeasibilityCheck>();
            feasibility.enabled = false;
            feasibility.doPathfinding = true;
            feasibility.leverPrefab = Lever();
            Make("PathCubeParent");
            AddAudio();
            AddGameExtras();
        }

        /// <summary>
        /// The ship's grid painted as the region painter would: ten two-storey stair columns along the middle row,
        /// a corridor band around them, and rooms on both sides, on the two lowest floors; the start room has a cell
        /// of its own, where the player's spawn point lies.
        /// </summary>
        static void PaintRegions(RegionManager manager, out int stairs, out int corridors, out int rooms, out int start)
        {
            manager.regions = new List<RegionEntry>();
            manager.InitialiseRegionData();
            foreach (string name in new[] { "Stairs", "Corridors", "Rooms", "Start" })
            {
                manager.AddRegion();
                manager.regions[manager.regions.Count - 1].regionName = name;
            }
            manager.InitialiseRegionData();
            stairs = manager.regions[1].regionID;
            corridors = manager.regions[2].regionID;
            rooms = manager.regions[3].regionID;
            start = manager.regions[4].regionID;
            Set(manager, "stairsRegionID", stairs);
            for (int x = 0; x < Settings.ShipCubesCount.x; x++)
                for (int y = 0; y < 2; y++)
                    for (int z = 0; z < Settings.ShipCubesCount.z; z++)
                    {
                        int index = z == 4 && x % 5 == 2 ? 1 : z >= 3 && z <= 5 ? 2 : new Vector3(x, y, z) == StartCell ? 4 : 3;
                        var node = new Vector3(x, y, z);
                        manager.regionData[x].regionDataY[y].regionDataZ[z].regionID[index] = manager.regions[index].regionID;
                        manager.regions[0].associatedNodes.Remove(node);
                        manager.regions[index].associatedNodes.Add(node);
                    }
        }

        static DoorData Door(int x, int z, Orientation orientation, int floor = 0)
        {
            return new DoorData { x = x, z = z, floor = floor, initialOrientation = orientation, currentOrientation = orientation };
        }

        /// <summary>A room prefab: its grid, type and counts as the Inspector held them, and a blank model.</summary>
        static Room Piece(string name, int region, Vector3 grid, RoomStructure type, DoorData[] doors, GameObject model = null)
        {
            var room = Make(name).AddComponent<Room>();
            Set(room, "gridSize", grid);
            Set(room, "roomType", type);
            room.regionsCustomIDs = new List<int> { region };
            room.roomDoorData = new List<DoorData>(doors);
            room.roomModels = new List<ModelData> { new ModelData { model = model ?? Model(name + "Model", grid, doors), spawnChance = 1 } };
            Engine.Asset(room.gameObject);
            return room;
        }

        static Room RoomPrefab(string name, int region, Vector3 grid, int priority, int count, params DoorData[] doors)
        {
            GameObject model = null;
            if (name == "EndRoom")
            {
                // The end room's corridor and door, which the room power-up moves to the Highlight layer.
                model = Make("Corridor1_End");
                Slabs(Make("Corridor1", model.transform).transform, grid, doors);
                Make("door1", model.transform, new Vector3(5, 0, 0));
                Engine.Asset(model);
            }
            Room room = Piece(name, region, grid, RoomStructure.Room, doors, model);
            Set(room, "roomPriority", priority);
            Set(room, "roomAmountMin", count);
            Set(room, "roomAmountMax", count);
            Set(room, "category", RoomCategory.GeneralCategory);
            Set(room, "canHaveLever", true);
            FurnishRoom(room);
            if (name == "EndRoom") EndRoomTrigger(room);
            return room;
        }

        static Room Shaft(string name, int region, StairStructure part, bool door)
        {
            DoorData[] doors = door ? new[] { Door(0, 0, Orientation.Horizontal) } : new DoorData[0];
            // A shaft is open from bottom to top: only its bottom has a floor and only its top a ceiling.
            GameObject model = Model(name + "Model", Vector3.one, doors, part == StairStructure.Bottom, part == StairStructure.Top);
            Room room = Piece(name, region, Vector3.one, RoomStructure.Room, doors, model);
            Set(room, "stairsType", part);
            Set(room, "category", RoomCategory.Shaft);
            room.roomTags = new List<string> { RoomTags.Stairs.ToString() };
            return room;
        }

        static Room Corridor(string name, int region, ConnectorType shape, params DoorData[] doors)
        {
            Room room = Piece(name, region, Vector3.one, RoomStructure.Corridor, doors);
            // A line-of-sight joint at each opening, so the visibility search sees along the corridor.
            foreach (DoorData door in doors)
                room.LOSJointData.Add(new LineOfSightData { x = door.x, z = door.z, floor = door.floor, initialOrientation = door.initialOrientation, currentOrientation = door.currentOrientation });
            Set(room, "roomConnectionsType", shape);
            Set(room, "canHaveLever", true);
            return room;
        }

        /// <summary>The lever prefab: a trigger the player stands in to switch gravity, with its animator.</summary>
        static GameObject Lever()
        {
            GameObject lever = Make("Lever");
            lever.tag = "Lever";
            lever.AddComponent<Switcher>();
            lever.AddComponent<BoxCollider>().isTrigger = true;
            lever.AddComponent<Animator>();
            return Engine.Asset(lever);
        }

        /// <summary>A blank model of a piece: its slabs (see Slabs).</summary>
        static GameObject Model(string name, Vector3 grid, IList<DoorData> doors, bool floor = true, bool ceiling = true)
        {
            GameObject model = Make(name);
            Slabs(model.transform, grid, doors, floor, ceiling);
            return Engine.Asset(model);
        }

        /// <summary>
        /// Half a unit thick, inside the piece's cells: a floor and a ceiling on each storey, and a wall on each outer face
        /// of a cell that has no door. Levers and spawn zones stand clear of them, a unit or more from each face.
        /// </summary>
        static void Slabs(Transform parent, Vector3 grid, IList<DoorData> doors, bool floor = true, bool ceiling = true)
        {
            Vector3 d = Settings.CuboidDim, size = Vector3.Scale(grid, d);
            for (int y = 0; y < grid.y; y++)
            {
                string storey = y > 0 ? y.ToString() : "";
                float bottom = y * d.y;
                if (floor) Slab("Floor" + storey, parent, new Vector3(size.x / 2, bottom + 0.25f, size.z / 2), new Vector3(size.x, 0.5f, size.z));
                if (ceiling) Slab("Ceiling" + storey, parent, new Vector3(size.x / 2, bottom + d.y - 0.25f, size.z / 2), new Vector3(size.x, 0.5f, size.z));
                for (int x = 0; x < grid.x; x++)
                    foreach (int z in new[] { 0, (int)grid.z })
                        if (!doors.Any(o => o.x == x && o.z == z && o.floor == y && o.initialOrientation == Orientation.Horizontal))
                            Slab("Wall" + storey, parent, new Vector3((x + 0.5f) * d.x, bottom + d.y / 2, z == 0 ? 0.25f : size.z - 0.25f), new Vector3(d.x, d.y, 0.5f));
                for (int z = 0; z < grid.z; z++)
                    foreach (int x in new[] { 0, (int)grid.x })
                        if (!doors.Any(o => o.x == x && o.z == z && o.floor == y && o.initialOrientation == Orientation.Vertical))
                            Slab("Wall" + storey, parent, new Vector3(x == 0 ? 0.25f : size.x - 0.25f, bottom + d.y / 2, (z + 0.5f) * d.z), new Vector3(0.5f, d.y, d.z));
            }
        }

        static void Slab(string name, Transform parent, Vector3 centre, Vector3 size)
        {
            GameObject slab = Make(name + "_COLLISION", parent, centre);
            slab.AddComponent<MeshFilter>().sharedMesh = Mesh.Box(size);
            slab.AddComponent<MeshRenderer>();
        }
    }
}
