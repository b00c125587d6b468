namespace Solnelix.LevelGenerationTool.RoomBuilding
{
	/// <summary>
	/// Room categories: general, fancy, Shaft for the stairwell shafts, or None when a room is uncategorised.
	/// </summary>
	public enum RoomCategory
	{
		None,
		GeneralCategory,
		FancyCategory,
		Shaft
	}
}
