/*
 * Component that stores a minimum and maximum spawn count on its GameObject.
 */
using UnityEngine;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    public sealed class ModelSpawnCountData : MonoBehaviour
    {
        public int minCount;
        public int maxCount;
    }
}
