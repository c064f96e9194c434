using Microsoft.Xna.Framework.Graphics;

namespace Zennetor
{
    /// <summary>
    /// A class that describes a material, which is used by cubes that are
    /// rendered as background elements of a playground. These cubes have
    /// the option to invert and to precompute all sizes since they are
    /// supposed to have the same form for all playgrounds.
    /// </summary>
    public class BackGroundCubeMaterial : FlatTextureMaterial
    {
        /// <summary>
        /// Every parameter is looked up by name, so the effect must declare speed, freqXFactor,
        /// freqYFactor, invertY and side.
        /// </summary>
        protected EffectParameter m_invertYParameter;
        protected EffectParameter m_sideParameter;

        protected EffectParameter m_speedParameter;
        protected EffectParameter m_freqXFactorParameter;
        protected EffectParameter m_freqYFactorParameter;

        private bool m_invertY = false;
        private bool m_side = false;

        public bool InvertY
        {
            get { return m_invertY; }
            set { m_invertY = value; }
        }

        public bool Side
        {
            get { return m_side; }
            set { m_side = value; }
        }

        /// <summary>
        /// Speed and frequency factors default to 1 so the shader runs at its base animation until
        /// they are set.
        /// </summary>
        private float m_speed = 1;
        public float Speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }

        private float m_freqXFactor = 1;
        public float FreqXFactor
        {
            get { return m_freqXFactor; }
            set { m_freqXFactor = value; }
        }

        private float m_freqYFactor = 1;
        public float FreqYFactor
        {
            get { return m_freqYFactor; }
            set { m_freqYFactor = value; }
        }

        public BackGroundCubeMaterial()
        {

        }

        public override void InitializeShader()
        {
            Effect shader = m_effect.Shader;

            // Parameter handles are fetched before base initialization, and UpdateShaderVariables
            // assumes InitializeShader ran first.
            m_speedParameter = shader.Parameters["speed"];
            m_freqXFactorParameter = shader.Parameters["freqXFactor"];
            m_freqYFactorParameter = shader.Parameters["freqYFactor"];
            m_invertYParameter = shader.Parameters["invertY"];
            m_sideParameter = shader.Parameters["side"];

            base.InitializeShader();
        }

        public override void UpdateShaderVariables()
        {
            m_speedParameter.SetValue(m_speed);
            m_freqXFactorParameter.SetValue(m_freqXFactor);
            m_freqYFactorParameter.SetValue(m_freqYFactor);
            m_invertYParameter.SetValue(m_invertY);
            m_sideParameter.SetValue(m_side);

            // Local values are set first and the base values last, so the base class sees the same
            // effect state.
            base.UpdateShaderVariables();
        }
    }
}
