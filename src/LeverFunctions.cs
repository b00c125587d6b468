/*
 * Class whose only member is an empty constructor.
 */
using UnityEngine;
using GatewayMisc;

public sealed class LeverFunctions {
	
	public LeverFunctions()
	{
	}
}
