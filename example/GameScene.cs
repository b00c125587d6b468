// Scene 1, the game level: the level generator and what it looks up, its region grid and its prefabs.
using System.Collections.Generic;
using Solnelix.LevelGenerationTool;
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
            gen.categoryData = new List<RoomCategoryData>();
            RoomCategoryData.InitCategoryData(gen.categoryData);
            Set(gen, "regionSkipIDsList", ScriptableObject.CreateInstance<RegionSkipIDsList>());
            gen.roomPrefabs = new List<Room>();
            gen.stairPrefabs = new List<Room>();
            gen.corridorPrefabs = new List<Room>();
            gen.jointPrefabs = new List<DoorJoint>();
            gen.doorPrefabs = new List<DoorSpawnInfo>();
            gen.postProcessingPrefabs = new List<GameObject>();

            Make("RegionManager").AddComponent<RegionManager>();
            Make("SeparateObjectsManager").AddComponent<SeparateObjectsManager>();
            Make("noFrictionMaterial").AddComponent<noFrictionMaterial>().noFrictionMat = new PhysicMaterial();
            Make("FeasibilityCheck").AddComponent<FeasibilityCheck>().enabled = false;
            AddGameExtras();
        }
    }
}
