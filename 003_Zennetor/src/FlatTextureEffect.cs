/*
 * A BaseEffect subclass that loads the shader/FlatTextureEffect asset and, on each variable
 * update, selects the technique named in m_technique before the base class runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


using Zennetor.Graphics;

namespace Zennetor
{
    public class FlatTextureEffect : BaseEffect
    {
        private string m_technique = "Default";


        protected override void LoadShader(ContentManager content)
        {
            m_shader = content.Load<Effect>("shader/FlatTextureEffect");
        }//LoadShader
        
        public override void UpdateShaderVariables(Camera camera, float gameTime)
        {
            // Looked up by name, so the loaded effect must contain a technique called Default.
            m_shader.CurrentTechnique = m_shader.Techniques[m_technique];
            base.UpdateShaderVariables(camera, gameTime);
        }//UpdateShaderVariables
    

    }//FlatTextureEffect

}//namespace
