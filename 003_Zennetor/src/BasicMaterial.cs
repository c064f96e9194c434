/*
 * Keeps a set of lighting colors, an alpha value, a specular power and a texture, and copies them
 * into the matching parameters of the effect's shader. InitializeShader looks up each parameter by
 * name once and stores it, then pushes the current values. After that, UpdateShaderVariables can
 * be called again to send changed property values. It relies on the stored parameters, so it
 * cannot run before InitializeShader.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zennetor.Graphics;

namespace Zennetor
{
	public class BasicMaterial : BaseMaterial
	{
		/// <summary>
		/// Only ever read and written through AmbientColor; no shader parameter is looked up for
		/// it.
		/// </summary>
		protected Vector3 m_ambientColor;
		protected Vector3 m_diffuseColor;
		protected float m_alpha;
		protected Vector3 m_emissiveColor;
		protected Vector3 m_specularColor;
		protected float m_specularPower;
		protected Texture2D m_basicTexture;

		/// <summary>
		/// Each parameter is null until InitializeShader fills it from the shader's parameter
		/// table.
		/// </summary>
		protected EffectParameter m_diffuseColorParameter;
		protected EffectParameter m_alphaParameter;
		protected EffectParameter m_emissiveColorParameter;
		protected EffectParameter m_specularColorParameter;
		protected EffectParameter m_specularPowerParameter;
		protected EffectParameter m_basicTextureParameter;

		public Vector3 AmbientColor
		{
			get { return m_ambientColor; }
			set { m_ambientColor = value; }
		}
		public Vector3 DiffuseColor
		{
			get { return m_diffuseColor; }
			set { m_diffuseColor = value; }
		}
		public float Alpha
		{
			get { return m_alpha; }
			set { m_alpha = value; }
		}
		public Vector3 EmissiveColor
		{
			get { return m_emissiveColor; }
			set { m_emissiveColor = value; }
		}
		public Vector3 SpecularColor
		{
			get { return m_specularColor; }
			set { m_specularColor = value; }
		}
		public float SpecularPower
		{
			get { return m_specularPower; }
			set { m_specularPower = value; }
		}
		public Texture2D BasicTexture
		{
			get { return m_basicTexture; }
			set { m_basicTexture = value; }
		}

		/// <summary>
		/// Sets the defaults: mid-grey diffuse and emissive, fully opaque, white specular with
		/// power 128. AmbientColor stays at the zero vector and BasicTexture stays null until they
		/// are assigned.
		/// </summary>
		public BasicMaterial()
		{
			m_diffuseColor = new Vector3(0.3f, 0.3f, 0.3f);
			m_alpha = 1.0f;
			m_emissiveColor = new Vector3(0.3f, 0.3f, 0.3f);
			m_specularColor = new Vector3(1f, 1f, 1f);
			m_specularPower = 128;
		}

		public override void InitializeShader()
		{
			Effect shader = m_effect.Shader;
			
			// The lookups are by name, so the shader must declare a parameter with each of these
			// names.
			m_diffuseColorParameter = shader.Parameters["DiffuseColor"];
			m_alphaParameter = shader.Parameters["Alpha"];
			m_emissiveColorParameter = shader.Parameters["EmissiveColor"];
			m_specularColorParameter = shader.Parameters["SpecularColor"];
			m_specularPowerParameter = shader.Parameters["SpecularPower"];
			m_basicTextureParameter = shader.Parameters["BasicTexture"];

			// Sends the current values right away, so the shader starts with the constructor
			// defaults or any values set before initialization.
			UpdateShaderVariables();
		}

		public override void UpdateShaderVariables()
		{
			// Copies all six values on every call; setting a property changes nothing in the
			// shader until this runs again.
			m_diffuseColorParameter.SetValue(m_diffuseColor);
			m_alphaParameter.SetValue(m_alpha);
			m_emissiveColorParameter.SetValue(m_emissiveColor);
			m_specularColorParameter.SetValue(m_specularColor);
			m_specularPowerParameter.SetValue(m_specularPower);
			m_basicTextureParameter.SetValue(m_basicTexture);
		}
	}
}
