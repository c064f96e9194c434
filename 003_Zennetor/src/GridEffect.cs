using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Zennetor.Graphics;


namespace Zennetor
{
    /// <summary>
    /// Shader effect for the grid, which always uses the "Default" technique.
    /// </summary>
    public class GridEffect : BaseEffect
    {
        private string m_technique = "Default";

        /// <summary>
        /// Loads the shader.
        /// </summary>
        protected override void LoadShader(ContentManager content)
        {
            m_shader = content.Load<Effect>("shader/GridEffect");
        }

      

        /// <summary>
        /// Update the shader variables according to actual values.
        /// </summary>
        /// <param name="camera">Actual active scene camera</param>
        /// <param name="gameTime">Actual time</param>
        public override void UpdateShaderVariables(Camera camera, float gameTime)
        {
            // The technique is chosen before the base class sets its variables, on every update.
            m_shader.CurrentTechnique = m_shader.Techniques[m_technique];
            base.UpdateShaderVariables(camera, gameTime);
        }
    }
}
