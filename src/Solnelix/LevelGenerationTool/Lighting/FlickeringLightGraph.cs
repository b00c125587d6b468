/*
 * Holds the inner and outer flicker curves and exposes the last instance to wake through a static
 * field. Awake sets each duration to the time of its curve's last key, for example 2.5 for a final
 * key at 2.5, replacing the inspector value. Each curve needs at least one key.
 */
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Lighting
{
	/// <summary>
	/// Allow for varying amounts of flicker animations on a light.
	/// </summary>
	public class FlickeringLightGraph : MonoBehaviour
	{
		/// <summary>
		/// The flicker inner.
		/// </summary>
		public AnimationCurve flickerInner;
		/// <summary>
		/// The flicker outer.
		/// </summary>
		public AnimationCurve flickerOuter;
		/// <summary>
		/// a static variables for the internal intances
		/// </summary>
		public static FlickeringLightGraph instance;
		/// <summary>
		/// The length of the animation curve of the inner flicker.
		/// </summary>
		public float innerTime = 1.0f;
		/// <summary>
		/// The length of the animation curve of the outer flicker.
		/// </summary>
		public float outerTime = 1.0f;


		/// <summary>
		/// Stores the instance and the length of each flicker curve.
		/// </summary>
		void Awake()
		{
			instance = this;

			innerTime = flickerInner.keys[flickerInner.keys.Length - 1].time;
			outerTime = flickerOuter.keys[flickerOuter.keys.Length - 1].time;
		}
	}
}
