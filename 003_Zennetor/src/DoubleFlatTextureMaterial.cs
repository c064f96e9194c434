/*
 * Feeds one colour and two textures, a left and a right one, to the shader of its effect.
 * InitializeShader looks the three shader parameters up once and then pushes the current values;
 * UpdateShaderVariables pushes them again later, so InitializeShader must run first or the
 * parameter fields are still null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor
{
    public class DoubleFlatTextureMaterial : BaseMaterial
    {
        protected Vector4 m_color;

        protected EffectParameter m_ColorParameter;

        protected EffectParameter m_leftTextureParameter;

        protected EffectParameter m_rightTextureParameter;

        protected Texture2D m_leftTexture;
        protected Texture2D m_rightTexture;

        public Vector4 Color { get { return m_color; } set { m_color = value; } }

        public Texture2D LeftTexture { get { return m_leftTexture; } set { m_leftTexture = value; } }

        public Texture2D RightTexture { get { return m_rightTexture; } set { m_rightTexture = value; } }

        public DoubleFlatTextureMaterial()
        {
            // Opaque green by default: red 0, green 1, blue 0, alpha 1.
            m_color = new Vector4(0, 1, 0, 1);
        }

        /// <summary>
        /// Initialize the shader variables
        /// </summary>
        public override void InitializeShader()
        {
            Effect shader = m_effect.Shader;

            m_ColorParameter = shader.Parameters["Color"];
            m_leftTextureParameter = shader.Parameters["LeftTexture"];
            m_rightTextureParameter = shader.Parameters["RightTexture"];


            UpdateShaderVariables();
        }

        public override void UpdateShaderVariables()
        {
            m_ColorParameter.SetValue(m_color);

            // A null texture is skipped, so that shader parameter is left unchanged rather than
            // cleared.
            if (m_leftTexture != null)
            {
                m_leftTextureParameter.SetValue(m_leftTexture);
            }
            if (m_rightTexture != null)
                m_rightTextureParameter.SetValue(m_rightTexture);
        }

    }
}
