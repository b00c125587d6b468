/*
 * Stair piece variants: bottom, middle, top, or a middle without exit.
 */
namespace Solnelix.LevelGenerationTool
{
	/// <summary>
	/// Stair structure. Determines what is within the stair gameobject.
	/// </summary>
	public enum StairStructure
	{
		None,
		Bottom,
		Middle,
		Top,
		NoExitMiddle
	}
}
