/*
 * Holds the list of region names this door joint connects.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    public sealed class DoorJoint : MonoBehaviour
    {
        public List<string> connectedRegions;
    }
}
