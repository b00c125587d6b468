/*
 * Base hook for work after a level is built; subclasses override this coroutine, and the base
 * version ends at once.
 */
using UnityEngine;
using System.Collections;

namespace Solnelix.LevelGenerationTool
{
	/// <summary>
	/// Generation post processing.
	/// </summary>
	public class LevelGenerationPP : MonoBehaviour {	
		/// <summary>
		/// Raises the generation complete event.
		/// </summary>
		public virtual IEnumerator OnGenerationComplete()
		{
			yield break;
		}
	}
}
