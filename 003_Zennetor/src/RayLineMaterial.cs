using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zennetor.Graphics;

namespace Zennetor
{
	/// <summary>
	/// Sends a color and an optional texture to the shader's "Color" and "BasicTexture" parameters.
	/// InitializeShader caches those parameters and pushes the values. The default color is opaque
	/// green.
	/// </summary>
	public class RayLineMaterial : BaseMaterial
	{
		protected Vector4 m_color;
		protected EffectParameter m_ColorParameter;
		protected EffectParameter m_textureParameter;
		protected Texture2D m_texture;

		public Vector4 Color
		{
			get { return m_color; }
			set { m_color = value; }
		}
		public Texture2D Texture
		{
			get { return m_texture; }
			set { m_texture = value; }
		}

		public RayLineMaterial()
		{
			m_color = new Vector4(0, 1, 0, 1);
		}

		public override void InitializeShader()
		{
			Effect shader = m_effect.Shader;
			
			m_ColorParameter = shader.Parameters["Color"];
			m_textureParameter = shader.Parameters["BasicTexture"];

			UpdateShaderVariables();
		}

		public override void UpdateShaderVariables()
		{
			m_ColorParameter.SetValue(m_color);
			// A null texture is skipped, so whatever texture the parameter already holds stays
			// bound.
			if (m_texture != null)
			{
				m_textureParameter.SetValue(m_texture);
			}
		}
	}
}
