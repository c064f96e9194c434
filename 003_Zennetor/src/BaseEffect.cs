/*
 * Wraps a loaded XNA Effect and keeps handles to its matrix and time parameters, so callers can
 * push camera, time and model values each frame. SetupShader must run first: it calls the
 * subclass's LoadShader to fill m_shader, then looks the parameters up by name.
 * UpdateShaderVariables and SetModelMatrix then write into those handles. The two subclasses
 * differ only in the asset they load and in selecting their "Default" technique before each
 * update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using Zennetor.Graphics;

namespace Zennetor
{
  public abstract class BaseEffect
  {
    protected Effect m_shader;
    protected EffectParameter m_modelMatrixParameter;
    protected EffectParameter m_viewMatrixParameter;
    protected EffectParameter m_projectionMatrixParameter;
    
    protected EffectParameter m_diffuseTextureParameter;
    protected EffectParameter m_timeParameter;
    
    protected VertexDeclaration m_vertexDeclaration;
    
    protected string m_id;
    protected bool m_used;

    public Effect Shader {
      get { return m_shader; }
    }
    
    public VertexDeclaration VertexDeclaration
    {
      get { return m_vertexDeclaration; }
      set { m_vertexDeclaration = value; }
    }
    
    public string Id
    {
      get { return m_id; }
      set { m_id = value; }
    }
    
    public bool Used
    {
      get { return m_used; }
      set { m_used = value; }
    }
    
    protected abstract void LoadShader( ContentManager content );
    
    public virtual void SetupShader( ContentManager content, GraphicsDeviceManager graphics )
    {
      // LoadShader must assign m_shader before the lookups below, because they dereference it.
      LoadShader( content );
      
      m_modelMatrixParameter = m_shader.Parameters["World"];
      m_projectionMatrixParameter = m_shader.Parameters["Projection"];
      m_viewMatrixParameter = m_shader.Parameters["View"];

      // XNA returns null for a name the shader lacks, and only this time handle is null-checked
      // later, so every loaded shader needs the three matrix parameters.
      m_timeParameter = m_shader.Parameters["GameTime"];
      
      // This is the default layout; callers can replace it through the VertexDeclaration property.
      m_vertexDeclaration = VertexNmTx.VertexDeclaration;
    }
  
    public virtual void UpdateShaderVariables ( Camera camera, float gameTime )
    {
      m_viewMatrixParameter.SetValue( camera.ViewMatrix );
      m_projectionMatrixParameter.SetValue( camera.ProjectionMatrix );
      
      if ( m_timeParameter != null )
      {
        m_timeParameter.SetValue(gameTime);
      }
    }
    
    public virtual void SetModelMatrix(Matrix model)
    {
      m_modelMatrixParameter.SetValue( model );
    }

  }
  
  public class ReflectionEffect : BaseEffect
  {
    
    protected override void LoadShader( ContentManager content )
    {
      m_shader = content.Load<Effect>( "shader/ReflectionEffect" );
    }
    
    private string m_technique = "Default";
    
    public override void UpdateShaderVariables ( Camera camera, float gameTime )
    {
      // The technique is reselected on every update, before the base writes the camera matrices
      // and time.
      m_shader.CurrentTechnique = m_shader.Techniques[ m_technique ];
      base.UpdateShaderVariables( camera, gameTime );
    }
  }
  
  public class NeonEffect : BaseEffect
  {
    
    protected override void LoadShader( ContentManager content )
    {
      // This asset is loaded from the content root, unlike ReflectionEffect's "shader/" folder.
      m_shader = content.Load<Effect>( "NeonEffect" );
    }
    
    private string m_technique = "Default";
    
    public override void UpdateShaderVariables ( Camera camera, float gameTime )
    {
      m_shader.CurrentTechnique = m_shader.Techniques[ m_technique ];
      base.UpdateShaderVariables( camera, gameTime );
    }

  }
}
