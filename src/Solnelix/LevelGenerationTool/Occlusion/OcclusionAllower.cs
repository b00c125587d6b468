/*
 * A component with no fields or methods, usable only as a marker.
 */
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Occlusion
{
    public sealed class OcclusionAllower : MonoBehaviour
    {
    }
}
