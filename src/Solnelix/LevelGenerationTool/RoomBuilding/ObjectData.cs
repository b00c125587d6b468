/*
 * Serializable pair linking a prefab to the instance created from it.
 */
using UnityEngine;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    [System.Serializable]
    public sealed class ObjectData
    {
        public GameObject prefab;
        public GameObject instance;
    }
}
