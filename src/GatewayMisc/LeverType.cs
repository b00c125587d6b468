namespace GatewayMisc
{
	/// <summary>
	/// Lever positions: four named corners plus a separate corner value.
	/// </summary>
	public enum LeverType
	{
		bottomLeft,
		bottomRight,
		topLeft,
		topRight,
		corner
	}
}
