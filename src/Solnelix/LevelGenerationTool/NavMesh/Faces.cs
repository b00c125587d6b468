namespace Solnelix.LevelGenerationTool.NavMesh
{
	/// <summary>
	/// The six faces of a grid cell, in the order of NodeData.connectedNodesUDLRFB.
	/// </summary>
	public enum Faces
	{
		Up,
		Down,
		Left,
		Right,
		Front,
		Back
	}
}
