/*
 * Classifies a space as corridor, room, inaccessible, or None.
 */
namespace Solnelix.LevelGenerationTool
{
	/// <summary>
	/// RoomStructure - Cooridor or Room
	/// </summary>
	public enum RoomStructure
	{
		Corridor,
		Room,
		Inaccessible,
		None
	}
}
