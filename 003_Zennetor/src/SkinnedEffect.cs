/*
 * Effect for skinned models that loads the SkinnedBasicEffect shader and pairs it with the skinned
 * vertex layout.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Zennetor.Graphics;

namespace Zennetor
{
  public class SkinnedEffect : BaseEffect
  {
    protected override void LoadShader(ContentManager content)
    {
      m_shader = content.Load<Effect>("SkinnedBasicEffect");
    }

    public override void SetupShader(ContentManager content, GraphicsDeviceManager graphics)
    {
      base.SetupShader(content, graphics);
      // Set after base.SetupShader, so this skinned declaration is the one left in place.
      m_vertexDeclaration = VertexNmTxSkin.VertexDeclaration;
    }

    public override void UpdateShaderVariables(Camera camera, float gameTime)
    {
      // The "BasicEffect" technique is selected before the base call sets the shader variables.
      m_shader.CurrentTechnique = m_shader.Techniques["BasicEffect"];      
     
      base.UpdateShaderVariables(camera, gameTime);
    }
  }
}
