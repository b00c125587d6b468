/*
 * Serializable wrapper that holds a list of SeparateObjects as one field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    [System.Serializable]
    public sealed class SeparateObjectListWrapper
    {
        public List<SeparateObjects> wrappedList;
    }
}
