/*
 * Loads the LightningEffect shader asset and selects its Glow technique on every variable update,
 * before the base update runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Zennetor;
using Zennetor.Graphics;

namespace Zennetor
{
    public class LightningGlowEffect : BaseEffect
    {
        private string m_technique = "Glow";
        protected override void LoadShader(ContentManager content)
        {
            m_shader = content.Load<Effect>("LightningEffect");
        }

        public override void UpdateShaderVariables(Camera camera, float gameTime)
        {
            m_shader.CurrentTechnique = m_shader.Techniques[m_technique];
            base.UpdateShaderVariables(camera, gameTime);
        }
    }
}
