/*
 * A BaseEffect subclass that loads the BasicEffect content asset and selects its technique of the
 * same name before the base class updates variables.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


using Zennetor.Graphics;

namespace Zennetor
{
    public class PhongEffect : BaseEffect
    {


        protected override void LoadShader(ContentManager content)
        {
            m_shader = content.Load<Effect>("BasicEffect");
        }//LoadShader
        
        public override void UpdateShaderVariables(Camera camera, float gameTime)
        {
            // The loaded effect must define a technique named BasicEffect.
            m_shader.CurrentTechnique = m_shader.Techniques["BasicEffect"];
            base.UpdateShaderVariables(camera, gameTime);
        }//UpdateShaderVariables
    

    }//PhongEffect

}//namespace
