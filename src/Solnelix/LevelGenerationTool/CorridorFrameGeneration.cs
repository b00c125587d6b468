/*
 * Post-generation step that waits one frame, then tells corridorsGO and all its children that
 * generation is done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace Solnelix.LevelGenerationTool
{

	public class CorridorFrameGeneration : LevelGenerationPP {	
				
		//***********************//
		//External Declarations//
		//*********************//
		/// <summary>
		/// The corridors game object.
		/// </summary>
		public GameObject corridorsGO;
		
		/// <summary>
		/// Raises the generation complete event.
		/// </summary>
		public override IEnumerator OnGenerationComplete()
		{
			yield return null;
			// DontRequireReceiver means objects without an OnCorridorGeneration method raise no
			// error; corridorsGO must be assigned first.
			this.corridorsGO.BroadcastMessage("OnCorridorGeneration",SendMessageOptions.DontRequireReceiver);							
		}
	}
}
