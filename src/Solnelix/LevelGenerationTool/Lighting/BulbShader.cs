/*
 * Switches a bulb renderer between a lit and an unlit look according to an intensity value. Awake
 * resolves the on and off materials; where none is assigned, it falls back to the renderer's
 * material with the Self-Illumin/Diffuse or Diffuse shader, and it records the base colours.
 * SetFromIntensity is the entry point. It ignores a value equal to the previous one, treats any
 * nonzero value as on (material swap and halo shown) and zero as off, then writes _Color through a
 * MaterialPropertyBlock.
 */
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Lighting
{
	/// <summary>
	/// Specific shader that is only applied to the bulb of the lightbulb.
	/// </summary>
	public class BulbShader : MonoBehaviour
	{
		// holds the shaders for the two certain lights
		Shader onShader;
		Shader offShader;
		/// <summary>
		/// The object to render to.
		/// </summary>
		public Renderer render;
		/// <summary>
		/// The material to use for the 'off' condition.
		/// </summary>
		public Material offMaterial;
		/// <summary>
		/// The material to use for the 'on' condition.
		/// </summary>
		public Material onMaterial;
		/// <summary>
		/// The halo.
		/// </summary>
		public GameObject halo;

		/// <summary>
		/// If the diffuse should always be rendered for the off bulbs.
		/// </summary>
		public bool forceOffDiffuse = false;
		// original diffuse colors
		Color originalOnColor;
		Color originalOffColor;
		// the value of the off material
		Color color;

		private	MaterialPropertyBlock block;
		/// <summary>
		/// Starts at -1, so the first call with any non-negative intensity always applies.
		/// </summary>
		private float previousIntensity = -1f;

		/// <summary>
		/// render must be assigned in the inspector, since its material is read here before
		/// anything else.
		/// </summary>
		void Awake()
		{
			// set up internal variables
			block = new MaterialPropertyBlock();
			// also set it's color to the renderer's color
			if (render.material == null)
			{
				render.material = GetComponentInChildren<MeshRenderer>().material;
			}

			originalOnColor = render.material.color;

			if (onMaterial != null)
			{
				// if this object's renderer has an onMaterial, set the color
				originalOnColor = onMaterial.color;
			}
			else
			{
				// else, make the onMaterial the object's material
				onMaterial = render.material;
				// finally, set its shader to the on shader
				onMaterial.shader = OnShader;
			}

			originalOffColor = originalOnColor;
			if (offMaterial != null)
			{
				// if this object's renderer has an offMaterial, set the color
				originalOffColor = offMaterial.color;
			}
			else
			{
				// else, make the offMaterial a copy of the object's material, so the off shader
				// leaves the onMaterial's alone
				offMaterial = new Material(render.material);
				// finally, set its shader to the off shader
				offMaterial.shader = OffShader;
			}
		}

		/// <summary>
		/// Lights this object's material and renderer's material.
		/// </summary>
		void LightOn()
		{
			if (render != null)
			{
				// if there is no onMaterial
				if (onMaterial == null)
				{
					// set up the shader of this material
					render.material.shader = OnShader;
				}
				// otherwise, set it to the onMaterial
				else
				{
					render.material = onMaterial;
				}
			}

			// if there is halo, do something similar to the shader
			if (halo != null)
			{
				halo.SetActive(true);
			}
		}

		/// <summary>
		/// Darkens this object's material and renderer's material.
		/// </summary>
		void LightOff()
		{
			if (render != null)
			{
				// if there is no offMaterial
				if (offMaterial == null)
				{
					// set up the shader of this material
					render.material.shader = OffShader;
				}
				// otherwise, set it to the offMaterial
				else
				{
					// assign the off material first
					render.material = offMaterial;
					// force the diffuse shader if requested
					if (forceOffDiffuse == true)
					{
						render.material.shader = OffShader;
					}
				}
			}

			// if there is halo, do something similar to the shader
			if (halo != null)
			{
				halo.SetActive(false);
			}
		}
		/// <summary>
		/// Returns the local <see cref="Solnelix.LevelGenerationTool.Lighting.BulbShader"/> <see cref="UnityEngine.Shader">shader</see>.
		/// </summary>
		/// <value>The on shader.</value>
		public Shader OnShader
		{
			get
			{
				if (onShader == null)
				{
					// Shader.Find returns null for a shader that is not available, so the lookup
					// repeats on later reads until it succeeds.
					onShader = Shader.Find("Self-Illumin/Diffuse");
				}
				return onShader;
			}
		}
		/// <summary>
		/// Returns the local <see cref="Solnelix.LevelGenerationTool.Lighting.BulbShader"/> <see cref="UnityEngine.Shader">shader</see>.
		/// </summary>
		/// <value>The off shader.</value>
		private Shader OffShader
		{
			get
			{
				if (offShader == null)
				{
					offShader = Shader.Find("Diffuse");
				}
				return offShader;
			}
		}

		/// <summary>
		/// Sets from intensity.
		/// </summary>
		/// <param name="_intensity">Intensity.</param>
		public void SetFromIntensity(float _intensity)
		{
			// as a safety check
			if (previousIntensity != _intensity)
			{
				// store the value
				previousIntensity = _intensity;

				if (_intensity != 0)
				{
					// set the bulb's state to be 'on'
					LightOn();
					// Scales the RGB by intensity but keeps the original alpha: (1,0.8,0.6,1) at
					// 0.5 gives (0.5,0.4,0.3,1).
					color = originalOnColor * _intensity;
					color.a = originalOnColor.a;
					SetOnMaterial(color);
				}
				else
				{
					// set the bulb's state to be 'off'
					LightOff();
					color = originalOffColor;
					SetOnMaterial(color);
				}
			}
		}

		/// <summary>
		/// Reads the renderer's current block first so other overrides survive, then sets _Color on
		/// this renderer alone without editing the material asset.
		/// </summary>
		void SetOnMaterial(Color _color)
		{
			render.GetPropertyBlock(block);
			block.SetColor("_Color", color);
			render.SetPropertyBlock(block);
		}
	}
}
