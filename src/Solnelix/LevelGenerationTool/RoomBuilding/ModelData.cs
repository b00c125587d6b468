/*
 * Serializable spawn settings for one model: the prefab and its spawned instance, an overall spawn
 * chance plus three further chances, linked theme IDs, and an optional spawn box between two limit
 * positions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    [System.Serializable]
    public sealed class ModelData
    {
        public GameObject model;
        public GameObject instance;
        public float spawnChance;
        public float bruteChance;
        public float hunterChance;
        public float fiendChance;

        public List<int> associatedThemeIDs;

        public Vector3 lowerSpawnPosLimit;
        public Vector3 upperSpawnPosLimit;

        public bool defineSpawnArea;

        public ModelData()
        {
            associatedThemeIDs = new List<int>();
        }
    }
}
