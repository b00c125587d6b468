/*
 * Six signed axis directions, plus Null for no direction.
 */
namespace GatewayMisc
{
	// Global direction 
	public enum Orient
	{
		PosX,
		NegX,
		PosY,
		NegY,
		PosZ,
		NegZ,
		Null
	}
}
