using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Zennetor.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Zennetor
{
    /// <summary>
    /// Loads the "LightningEffect" shader asset and switches to the technique named in m_technique
    /// before each variable update. The shared parameter updates are then left to the base class.
    /// The shader must define a technique with that name.
    /// </summary>
    public class LightningEffect : BaseEffect
    {
        string m_technique = "Default";

        #region Constructors
        public LightningEffect()
        {
        }
        #endregion


        #region Load
        protected override void LoadShader(ContentManager content)
        {
            m_shader = content.Load<Effect>("LightningEffect");
        }
        #endregion

        #region Update

        public override void UpdateShaderVariables(Camera camera, float gameTime)
        {
            // The technique is chosen here, before the base update, on every call.
            m_shader.CurrentTechnique = m_shader.Techniques[m_technique];
            base.UpdateShaderVariables(camera, gameTime);
        }
        #endregion
    }
}
