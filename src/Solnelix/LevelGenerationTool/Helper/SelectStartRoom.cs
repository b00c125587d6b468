/*
 * Exposes a sealed WeightedSelection subclass through a static instance field that is set when
 * Awake runs.
 */
using Solnelix.LevelGenerationTool;
using System.Linq;

namespace Solnelix.LevelGenerationTool.Helper
{
    /// <summary>
    /// Class for selecting the start room from all available start room prefabs according to their weights
    /// </summary>
    public sealed class SelectStartRoom : WeightedSelection
    {
        /// <summary>
        /// Singleton instance of SelectStartRoom
        /// </summary>
        public static SelectStartRoom instance;

        public SelectStartRoom() : base()
        {

        }

        private void Awake()
        {
            // Each call overwrites the field, so the last object to wake wins, and the field stays
            // null until one does.
            instance = this;
        }
    }
}
