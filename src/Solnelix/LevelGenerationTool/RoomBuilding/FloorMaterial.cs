/*
 * Tags a floor object with a FloorType, currently only Default, and pairs a Material with a chance
 * value.
 */
using UnityEngine;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    public class FloorMaterial : MonoBehaviour
    {
        public FloorType floorType;
        
        public enum FloorType
        {
            Default = 0
        }
    }

    [System.Serializable]
    public sealed class MaterialData
    {
        public float chance;
        public Material mat;
    }
}
