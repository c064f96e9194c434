/*
 * Feeds a ParticleSettings object into the particle shader's parameters. InitializeShader caches
 * the ViewportScale and CurrentTime parameters and writes every setting, plus the loaded texture,
 * once. UpdateShaderVariables writes the viewport scale and current time and then rewrites all the
 * same settings, so edits to Settings after initialization still reach the shader. Settings must
 * be assigned before InitializeShader, which dereferences it, and CurrentTime is sent as it stands
 * at each UpdateShaderVariables call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor
{
    /// <summary>
    /// A special material that describes how a particle sytem should be
    /// rendered and animated.
    /// </summary>
    public class ParticleSystemMaterial : BaseMaterial
    {
        private EffectParameter m_effectViewportScaleParameter;
        private EffectParameter m_effectTimeParameter;

        protected ParticleSettings m_settings;
        /// <summary>
        /// Passed straight to the shader's CurrentTime parameter; this class never advances it.
        /// </summary>
        protected float m_currentTime;

        /// <summary>
        /// Contains all the settings for this material
        /// </summary>
        public ParticleSettings Settings
        {
            get { return m_settings; }
            set { m_settings = value; }
        }

        public float CurrentTime
        {
            get { return m_currentTime; }
            set { m_currentTime = value; }
        }

        public override void InitializeShader()
        {
            EffectParameterCollection parameters =
                m_effect.Shader.Parameters;

            m_effectViewportScaleParameter =
                parameters["ViewportScale"];
            m_effectTimeParameter =
                parameters["CurrentTime"];

            // Duration is sent in seconds as a float, so TimeSpan.FromSeconds(1.5) becomes 1.5f.
            parameters["Duration"].SetValue(
                (float)m_settings.Duration.TotalSeconds);

            parameters["DurationRandomness"].SetValue(
                m_settings.DurationRandomness);

            parameters["Gravity"].SetValue(m_settings.Gravity);
            parameters["EndVelocity"].SetValue(m_settings.EndVelocity);

            parameters["MinColor"].SetValue(
                m_settings.MinColor.ToVector4());

            parameters["MaxColor"].SetValue(
                m_settings.MaxColor.ToVector4());

            // Each min and max pair is packed into one Vector2, with the minimum in X and the
            // maximum in Y.
            parameters["RotateSpeed"].SetValue(
                new Vector2(
                    m_settings.MinRotateSpeed,
                    m_settings.MaxRotateSpeed));

            parameters["StartSize"].SetValue(
                new Vector2(
                    m_settings.MinStartSize,
                    m_settings.MaxStartSize));

            parameters["EndSize"].SetValue(
                new Vector2(
                    m_settings.MinEndSize,
                    m_settings.MaxEndSize));

            // The texture is loaded by its asset name, such as texture/smoke, through the shared
            // content manager.
            Texture2D texture = DynobFactory.Instance.ContentManager
                .Load<Texture2D>(m_settings.TextureName);

            parameters["Texture"].SetValue(texture);
        }

        public override void UpdateShaderVariables()
        {
            // X is 0.5 divided by the aspect ratio and Y is -0.5; for a 16:9 viewport (aspect
            // about 1.78) this gives about (0.28, -0.5).
            m_effectViewportScaleParameter.SetValue(
                new Vector2(
                    0.5f / DynobFactory.Instance.GraphicsManager.GraphicsDevice.Viewport.AspectRatio,
                    -0.5f));

            m_effectTimeParameter.SetValue(m_currentTime);

            EffectParameterCollection parameters =
                m_effect.Shader.Parameters;

            parameters["Duration"].SetValue(
                (float)m_settings.Duration.TotalSeconds);

            parameters["DurationRandomness"].SetValue(
                m_settings.DurationRandomness);

            parameters["Gravity"].SetValue(m_settings.Gravity);
            parameters["EndVelocity"].SetValue(m_settings.EndVelocity);

            parameters["MinColor"].SetValue(
                m_settings.MinColor.ToVector4());

            parameters["MaxColor"].SetValue(
                m_settings.MaxColor.ToVector4());

            parameters["RotateSpeed"].SetValue(
                new Vector2(
                    m_settings.MinRotateSpeed,
                    m_settings.MaxRotateSpeed));

            parameters["StartSize"].SetValue(
                new Vector2(
                    m_settings.MinStartSize,
                    m_settings.MaxStartSize));

            parameters["EndSize"].SetValue(
                new Vector2(
                    m_settings.MinEndSize,
                    m_settings.MaxEndSize));

            // XNA's ContentManager returns its cached asset on repeated Load calls for the same
            // name, so loading here on every update does not read the file again.
            Texture2D texture = DynobFactory.Instance.ContentManager
                .Load<Texture2D>(m_settings.TextureName);

            parameters["Texture"].SetValue(texture);
        }
    }
}
