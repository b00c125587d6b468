/*
 * Connector piece shapes, such as straights, corners, turns, T-junctions and four-ways, plus
 * variants with walls, doors, platforms or single exits.
 */
namespace Solnelix.LevelGenerationTool
{
	public enum ConnectorType
	{
		Straight,
		StraightWall,
		StraightDoor,
		Corner,
		CornerPlatform,
		CornerDoorL,
		CornerDoorR,
		CornerDoorPlatformL,
		CornerDoorPlatformR,
		CornerWallL,
		CornerWallR,
		CornerWallPlatL,
		CornerWallPlatR,
		End,
		LTurn,
		TJunction,
		TJunctionWall,
		TJunctionDoor,
		TJunctionPlatform,
		TJunctionOneExitR,
		TJunctionOneExitL,
		FourWay,
		FourWayCrossroad,
		FourWayOneExit,
		FourWayTwoExit,
		FourWayOppositeRails,
		Room,
		TJOpen,
		RTurn
	}
}
