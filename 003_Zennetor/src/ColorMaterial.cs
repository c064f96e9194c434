/*
 * Feeds a solid RGBA colour and a "wafting" flag to the shader effect that the base material
 * holds. InitializeShader must run first: it looks up the effect parameters once, binds a noise
 * texture if the shader declares one, and then pushes the current values. After that, changes to
 * Color or Wafting reach the shader only when UpdateShaderVariables is called again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Zennetor
{
    public class ColorMaterial : BaseMaterial
    {
        protected Vector4 m_color;

        protected EffectParameter m_ColorParameter;
        protected EffectParameter m_waftingParameter;

        protected bool m_wafting;

        public ColorMaterial()
        {
            // The default colour is opaque green: R 0, G 1, B 0, A 1.
            m_color = new Vector4(0, 1, 0, 1);
        }

        public Vector4 Color
        {
            get { return m_color; }
            set  { m_color = value; }
        }

        public bool Wafting
        {
            get { return m_wafting; }
            set { m_wafting = value; }
        }


        public override void InitializeShader()
        {
            Microsoft.Xna.Framework.Graphics.Effect effect = m_effect.Shader;

            // A shader may name its colour input either "Color" or "DiffuseColor"; the first name
            // found is used.
            m_ColorParameter = effect.Parameters["Color"];
            if (m_ColorParameter == null)
                m_ColorParameter = effect.Parameters["DiffuseColor"];

            // This parameter is optional. It stays null when the shader lacks it, and
            // UpdateShaderVariables then skips it.
            m_waftingParameter = effect.Parameters["wafting"];


            EffectParameter noiseTex = effect.Parameters["NoiseTexture"];
            if (noiseTex != null)
            {
                // The noise texture is loaded only for shaders that declare "NoiseTexture".
                Texture2D noiseTexture = DynobFactory.Instance.ContentManager.Load<Texture2D>("texture/noise");
                noiseTex.SetValue(noiseTexture);
            }

            UpdateShaderVariables();
        }

        public override void UpdateShaderVariables()
        {
            m_ColorParameter.SetValue(m_color);
            if (m_waftingParameter != null)
                m_waftingParameter.SetValue(m_wafting);
        }
    }

}
