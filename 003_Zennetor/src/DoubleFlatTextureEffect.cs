/*
 * Shader effect that loads the DoubleFlatTextureEffect shader asset.
 */
using Microsoft.Xna.Framework.Graphics;
using Zennetor.Graphics;

namespace Zennetor
{
  public class DoubleFlatTextureEffect : BaseEffect
  {
    private string m_technique = "Default";

    protected override void LoadShader(Microsoft.Xna.Framework.Content.ContentManager content)
    {
      m_shader = content.Load<Effect>("shader/DoubleFlatTextureEffect");
    }

    public override void UpdateShaderVariables(Camera camera, float gameTime)
    {
      // The technique is chosen before base.UpdateShaderVariables so that the base call sets its
      // values with "Default" already active.
      m_shader.CurrentTechnique = m_shader.Techniques[m_technique];    
      base.UpdateShaderVariables(camera, gameTime);

    }
  }
}
