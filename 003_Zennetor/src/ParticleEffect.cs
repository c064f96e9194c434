/*
 * Loads the particle shader, switches it to its "Particles" technique and uses the particle vertex
 * layout; on each update it sets non-premultiplied blending and read-only depth on the device,
 * replacing the blend and depth states SceneManager.Draw set just before it calls
 * UpdateShaderVariables.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Zennetor.Graphics;

namespace Zennetor
{
    public class ParticleEffect : BaseEffect
    {
        private string m_technique = "Particles";

        protected override void LoadShader(ContentManager content)
        {
            m_shader = content.Load<Effect>("shader/ParticleEffect");

            // Content.Load hands back a shared cached effect, so cloning lets this instance pick
            // its technique without changing other users of that asset.
            m_shader = m_shader.Clone();
            m_shader.CurrentTechnique = m_shader.Techniques[m_technique];
        }

        /// <summary>
        /// inherited method
        /// </summary>
        /// <param name="content"></param>
        public override void SetupShader(ContentManager content, GraphicsDeviceManager graphics)
        {
            base.SetupShader(content, graphics);

            // Set after the base setup, so the particle layout is the value left in place.
            m_vertexDeclaration = ParticleVertex.VertexDeclaration;
        }

        public override void UpdateShaderVariables(Camera camera, float gameTime)
        {
            base.UpdateShaderVariables(camera, gameTime);

            m_shader.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            m_shader.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
        }
    }
}
