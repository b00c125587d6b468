namespace Solnelix.LevelGenerationTool
{
	/// <summary>
	/// Tags a room can carry: Select or Stairs.
	/// </summary>
	public enum RoomTags
	{
		Select,
		Stairs
	}
}
