/*
 * Connection kinds between pieces; Corridor is the only one declared.
 */
namespace Solnelix.LevelGenerationTool.RoomBuilding
{
	/// <summary>
	/// Connection type.
	/// </summary>
	public enum ConnectionType
	{
		Corridor
	}
}
