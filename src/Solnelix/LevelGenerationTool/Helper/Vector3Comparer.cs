/*
 * Equality comparer for Vector3 dictionary keys that uses Unity's approximate == operator. Keys
 * that == calls equal may differ in their bits, so every key shares one hash code and a lookup
 * compares the keys one by one.
 */
#region Namespaces

using System.Collections.Generic;
using UnityEngine;

#endregion

namespace Solnelix.LevelGenerationTool.Helper
{
    public class Vector3Comparer : IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 _one, Vector3 _two)
        {
            return _one == _two;
        }

        public int GetHashCode(Vector3 _one)
        {
            return 0;
        }
    }
}
