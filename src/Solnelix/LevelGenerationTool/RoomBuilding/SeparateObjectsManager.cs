/*
 * Holds wrapped lists of separated objects next to a list of names, and exposes the scene's single
 * manager through a lazily cached Instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    public sealed class SeparateObjectsManager : MonoBehaviour
    {
        public List<SeparateObjectListWrapper> separatedObjects;
        public List<string> objectNames;

        static SeparateObjectsManager manager = null;

        /// <summary>
        /// Creates both lists only when separatedObjects is null, then gives every existing wrapper
        /// a new empty wrappedList, discarding its contents.
        /// </summary>
        public void InitialiseLists()
        {
            if (separatedObjects == null)
            {
                separatedObjects = new List<SeparateObjectListWrapper>();
                objectNames = new List<string>();

            }

            for (int i = 0; i <separatedObjects.Count; i++)
            {
                separatedObjects[i].wrappedList = new List<SeparateObjects>();
            }
        }

        public static SeparateObjectsManager Instance
        {
            get
            {
                if (manager == null)
                {
                    manager = FindObjectOfType<SeparateObjectsManager>();
                }
                return manager;
            }
        }

    }
}
