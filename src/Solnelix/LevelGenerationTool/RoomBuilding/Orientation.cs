/*
 * Horizontal or vertical alignment, with None when neither applies.
 */
namespace Solnelix.LevelGenerationTool.RoomBuilding
{
	/// <summary>
	/// Orientation.
	/// </summary>
	public enum Orientation
	{
		Horizontal,
		Vertical,
		None
	}
}
