/*
 * Drives a ray-line shader with a speed and a distance value. The parameter handles are looked up
 * once when the shader loads. Each update then reselects the "Default" technique and pushes the
 * current Speed and Distance before the base class sets its camera and time variables.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

using Zennetor.Graphics;


namespace Zennetor
{
    /// <summary>
    /// RayLineEffect represents a hlsl effect for ray line rendering.
    /// </summary>
    public class RayLineEffect : BaseEffect
    {
        protected float m_speed = 1;
        public float Speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }

        protected float m_distance = 0;
        public float Distance
        {
            get { return m_distance; }
            set { m_distance = value; }
        }

        private string m_technique = "Default";

        protected EffectParameter m_speedParameter;
        protected EffectParameter m_distanceParameter;

        /// <summary>
        /// inherited method
        /// </summary>
        /// <param name="content"></param>
        protected override void LoadShader(ContentManager content)
        {
            m_shader = content.Load<Effect>("shader/RayLineEffect");

            // The handles are cached here so that per-frame updates skip the name lookup, which
            // means LoadShader must run before UpdateShaderVariables.
            m_speedParameter = m_shader.Parameters["Speed"];
            m_distanceParameter = m_shader.Parameters["Distance"];
        }

        /// <summary>
        /// inherited method
        /// </summary>
        /// <param name="camera"></param>
        public override void UpdateShaderVariables(Camera camera, float gameTime)
        {
            // Changes made through the Speed and Distance properties reach the shader only at this
            // call, which SceneManager.Draw makes for each used effect before applying its passes.
            m_shader.CurrentTechnique = m_shader.Techniques[m_technique];
            m_speedParameter.SetValue(m_speed);
            m_distanceParameter.SetValue(m_distance);
            base.UpdateShaderVariables(camera, gameTime);
        }
    }
}
