/*
 * Shapes a spawn zone can take, from a single point to a sphere.
 */
namespace Solnelix.LevelGenerationTool.Items
{
	public enum SpawnZoneType
	{
		Point,
		Rectangle,
		Box,
		Sphere,
		Circle
	}
}
