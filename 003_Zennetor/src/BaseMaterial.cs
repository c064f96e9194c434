/*
 * Binds per-material values such as colour, texture and noise settings onto a BaseEffect's shader.
 * Initialize stores the effect and then calls InitializeShader, which caches parameter handles and
 * pushes the current values once. UpdateShaderVariables writes them again whenever a caller asks.
 * The values live on the Effect object, so they stay there until the next write.
 * FlatTextureMaterial is the one concrete material and defaults to opaque green.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using Zennetor.Graphics;

namespace Zennetor
{
  public abstract class BaseMaterial
  {
    
    protected string m_id;
    protected bool m_used;
    protected BaseEffect m_effect;
    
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
    
    public BaseEffect Effect
    {
      get { return m_effect; }
      set { m_effect = value; }
    }

    public abstract void UpdateShaderVariables();
    
    public virtual void Initialize( BaseEffect effect )
    {
      // The effect must already have had SetupShader run, since InitializeShader reads its Shader.
      m_effect = effect;
      InitializeShader();
    }

    public abstract void InitializeShader();
  }

  public class FlatTextureMaterial : BaseMaterial
  {
    protected Vector4 m_color;
    
    protected EffectParameter m_ColorParameter;
    protected EffectParameter m_textureParameter;
    protected EffectParameter m_hasNoiseParameter;
    protected EffectParameter m_noiseSpeedParameter;
    protected EffectParameter m_noiseOffsetParameter;
    
    protected Texture2D m_texture;
    private bool m_hasNoise = false;
    private float m_noiseSpeed = 1f;
    private float m_noiseOffset = 0f;
    
    public Vector4 Color
    {
      get { return m_color; }
      set { m_color = value; }
    }

    public Texture2D Texture
    {
      get { return m_texture; }
      set { m_texture = value; }
    }
    
    public bool HasNoise
    {
      get { return m_hasNoise; }
      set { m_hasNoise = value; }
    }
    
    public float NoiseSpeed
    {
      get { return m_noiseSpeed; }
      set { m_noiseSpeed = value; }
    }
    
    public float NoiseOffset
    {
      get { return m_noiseOffset; }
      set { m_noiseOffset = value; }
    }

    public FlatTextureMaterial()
    {
      // Components are in RGBA order, so (0,1,0,1) is fully opaque green.
      m_color = new Vector4( 0f, 1f, 0f, 1f );
    }

    public override void InitializeShader()
    {
      Effect shader = m_effect.Shader;
      m_ColorParameter = shader.Parameters[ "Color" ];
      m_textureParameter = shader.Parameters[ "BasicTexture" ];
      // The noise texture is loaded through the factory's content manager and handed to the shader
      // once here; it is not kept in a field, and UpdateShaderVariables never rewrites it.
      Texture2D noiseTexture = DynobFactory.Instance.ContentManager.Load<Texture2D>( "texture/noise" );

      EffectParameter noiseParam = shader.Parameters["NoiseTexture"];
      if (noiseParam != null)
      {
        noiseParam.SetValue(noiseTexture);
      }

      m_hasNoiseParameter = shader.Parameters["HasNoise"];
      m_noiseSpeedParameter = shader.Parameters["NoiseSpeed"];
      m_noiseOffsetParameter = shader.Parameters["NoiseOffset"];

      // Pushes any values set before Initialize, so the shader starts in step with the properties.
      UpdateShaderVariables();
    }

    public override void UpdateShaderVariables()
    {
      // The shader must have a Color parameter; the other parameters are null-checked because XNA
      // gives null for names the shader lacks.
      m_ColorParameter.SetValue( m_color );
      // With no texture set, the shader keeps whatever texture was last written to BasicTexture.
      if ( m_texture != null )
      {
        m_textureParameter.SetValue( m_texture );
      }
      if (m_hasNoiseParameter!=null)
      {
        m_hasNoiseParameter.SetValue( m_hasNoise );
      }
      if (m_noiseSpeedParameter!=null)
      {
        m_noiseSpeedParameter.SetValue( m_noiseSpeed );
      }
      if ( m_noiseOffsetParameter != null)
      {
        m_noiseOffsetParameter.SetValue(m_noiseOffset);
      }
    }
  }
}
