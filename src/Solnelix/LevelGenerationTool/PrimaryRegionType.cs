/*
 * Region type whose only declared value is None, so all values compare equal.
 */
namespace Solnelix.LevelGenerationTool
{
	/// <summary>
	/// Primary region types.
	/// </summary>
	public enum PrimaryRegionType
	{
		None
	}
}
