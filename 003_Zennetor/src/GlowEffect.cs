/*
 * Provides a BaseEffect that loads the NeonEffect shader and selects its Glow technique before the
 * base class updates shader variables each call.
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
    public class GlowEffect : Zennetor.BaseEffect
    {
        private string m_technique = "Glow";

        protected override void LoadShader(ContentManager content)
        {
            m_shader = content.Load<Effect>("NeonEffect");
        }

        public override void UpdateShaderVariables(Camera camera, float gameTime)
        {
            // Set on every call, so any technique chosen on the shared effect in between is
            // replaced.
            m_shader.CurrentTechnique = m_shader.Techniques[m_technique];
            
            base.UpdateShaderVariables(camera, gameTime);
        }
    }
}
