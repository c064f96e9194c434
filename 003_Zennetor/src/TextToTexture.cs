/*
 * Renders a string into a new texture with a chosen font, an optional background texture and a
 * border, through one shared instance. Initialize must be called first to create the SpriteBatch
 * and load both fonts; the font and size settings then persist across calls until changed.
 * CreateDefaultGui sizes the target from the measured text or the fixed size, shrinks it to fit
 * the back buffer, draws into it, and restores the previous render target and blend state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Zennetor
{
  public class TextToTexture
  {
  
    /// <summary>
    /// The border serves both as padding added to each side of the measured size and as the draw
    /// position of the text.
    /// </summary>
    protected Vector2 m_border = Vector2.Zero;
    public Vector2 Border
    {
      get { return m_border; }
      set { m_border = value; }
    }
    
    private SpriteFont m_defaultGuiSpriteFont;
    private SpriteFont m_bigDigitSpriteFont;
    private SpriteFont m_activeSpriteFont;
    private SpriteBatch m_spriteBatch;
    private GraphicsDeviceManager m_graphicsManager;
    
    private TextToTexture()
    {
    }
    
    #region "singleton"
    private static readonly TextToTexture instance = new TextToTexture();

    public static TextToTexture Instance
    {
      get {
        return instance;
      }
    }
    #endregion
  
    public void Initialize( ContentManager content, GraphicsDeviceManager  graphicsManager )
    {
      m_graphicsManager = graphicsManager;
      m_spriteBatch = new SpriteBatch( graphicsManager.GraphicsDevice );
      m_defaultGuiSpriteFont = content.Load<SpriteFont>("font\\DefaultGuiFont");
      m_bigDigitSpriteFont = content.Load<SpriteFont>("font\\BigDigitFont");
      m_activeSpriteFont = m_defaultGuiSpriteFont;
    }
    
    public void SetDefaultFont()
    {
      m_activeSpriteFont = m_defaultGuiSpriteFont;
    }
    
    public void SetFontByName( string fontName )
    {
      // An unknown name leaves the active font unchanged.
      switch (fontName)
      {
        case "DefaultGui":
          m_activeSpriteFont = m_defaultGuiSpriteFont;
          break;
        case "BigDigit":
          m_activeSpriteFont = m_bigDigitSpriteFont;
          break;
      }
    }
    
    public void SetFont( SpriteFont spriteFont )
    {
      m_activeSpriteFont = spriteFont;
    }
    
    private int m_fixedHeight;
    private int m_fixedWidth;
    private bool m_fixedSize;
    
    public void SetFixedSize( int width, int height )
    {
      // The fixed size stays in effect for every later call until SetDynamicSize.
      m_fixedSize = true;
      m_fixedHeight = height;
      m_fixedWidth = width;
    }
    
    public void SetDynamicSize()
    {
      m_fixedSize = false;
    }
    
    public Texture2D CreateDefaultGui( string text, Color textColor, Color bgColor )
    {
      return this.CreateDefaultGui( text, textColor, bgColor, null );
    }
    
    public Texture2D CreateDefaultGui( string text, Color textColor, Color bgColor, Texture2D bgTexture )
    {
      Vector2 requiredSize = m_activeSpriteFont.MeasureString( text );
      GraphicsDevice device = m_graphicsManager.GraphicsDevice;

      int textureWidth, textureHeight;

      if ( m_fixedSize )
      {
        textureWidth = m_fixedWidth;
        textureHeight = m_fixedHeight;
      }
      else
      {
        // Measured text plus the border on both sides. For example, text 100x20 with border (4,2)
        // gives 108x24, with fractions truncated; empty text without a border still gives 1x1.
        textureWidth = System.Math.Max( (int)( requiredSize.X + m_border.X*2 ), 1 );
        textureHeight = System.Math.Max( (int)( requiredSize.Y + m_border.Y*2 ), 1 );
      }

      // Scaling keeps the aspect ratio: with an 800-pixel-wide back buffer, 1000x50 becomes
      // 800x40. The height check then runs on the already reduced size. Only the target shrinks;
      // the text is still drawn at the font's own size.
      if ( device.PresentationParameters.BackBufferWidth < textureWidth )
      {
        float proportion = (float)( device.PresentationParameters.BackBufferWidth ) / textureWidth;
        textureWidth = (int)( textureWidth*proportion );
        textureHeight = (int)( textureHeight*proportion );
      }

      if ( device.PresentationParameters.BackBufferHeight < textureHeight )
      {
        float proportion = (float)( device.PresentationParameters.BackBufferHeight ) / textureHeight;
        textureWidth = (int)( textureWidth*proportion );
        textureHeight = (int)( textureHeight*proportion );
      }

      // This is the new target that is returned. A new one is created on each
      // call, and the caller owns it.
      RenderTarget2D renderTarget = new RenderTarget2D( device, textureWidth, textureHeight, true, device.DisplayMode.Format, device.PresentationParameters.DepthStencilFormat );
      RenderTarget2D previousRenderTarget = null;
      // Only the first bound target is saved. When none is bound, null is restored below, which in
      // XNA means the back buffer.
      if ( device.GetRenderTargets().Length > 0)
      {
        previousRenderTarget =
          (RenderTarget2D) device.GetRenderTargets()[0].RenderTarget;
      }
      device.SetRenderTarget( renderTarget );

      BlendState previousBlendState = device.BlendState;
      device.BlendState = BlendState.AlphaBlend;

      // An alpha of 0 makes the background colour transparent while keeping its RGB values.
      device.Clear( ClearOptions.Target, new Vector4( bgColor.ToVector3(), 0 ), 1.0f, 0 );
      
      // Immediate mode draws each sprite as it is submitted, so the background lands beneath the
      // text drawn after it.
      m_spriteBatch.Begin( SpriteSortMode.Immediate, BlendState.AlphaBlend );
      if ( bgTexture != null )
      {
        Rectangle dstRect = new Rectangle( 0, 0, textureWidth, textureHeight );
        // The background is stretched over the whole target and tinted with the text colour.
        m_spriteBatch.Draw( bgTexture, dstRect, textColor );
      }
      m_spriteBatch.DrawString( m_activeSpriteFont, text, m_border, textColor );
      m_spriteBatch.End();
      
      device.SetRenderTarget( previousRenderTarget );

      if ( previousBlendState != null )
      {
        device.BlendState = previousBlendState;
      }

      return renderTarget;
    }
  }
}
