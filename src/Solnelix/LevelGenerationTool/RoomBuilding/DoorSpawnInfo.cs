/*
 * Holds the list of region names linked to this door spawn point.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    public sealed class DoorSpawnInfo : MonoBehaviour
    {
        public List<string> connectedRegions;
    }
}
