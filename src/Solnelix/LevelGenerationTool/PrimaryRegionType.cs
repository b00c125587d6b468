/*
 * Region type: None, or Standard for the cells whose faces get connection flags.
 */
namespace Solnelix.LevelGenerationTool
{
	/// <summary>
	/// Primary region types.
	/// </summary>
	public enum PrimaryRegionType
	{
		None,
		Standard
	}
}
