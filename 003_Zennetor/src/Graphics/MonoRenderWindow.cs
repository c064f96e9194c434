/*
 * Single-view render window. Draw renders the scene, runs any offscreen passes between two clears
 * of colour and depth, then presents to the device. GraphicsDeviceReset sizes the viewport and
 * camera from the game settings and restores default device state.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Zennetor.Graphics
{
  public class MonoRenderWindow : RenderWindow
  {

    /// <summary>
    /// Constructor.
    /// </summary>
    public MonoRenderWindow(IVRApp game) : base(game)
    {

    }

    public override void Initialize()
    {
      base.Initialize();
      // The reset routine is called directly here so that the viewport and camera are configured
      // before the first frame.
      GraphicsDeviceReset(null, EventArgs.Empty);
    }

    /// <summary>
    /// Left empty: a single view has no stereo state to update.
    /// </summary>
    public override void UpdateStereo()
    {
    }


    public override void Draw()
    {
      m_game.DrawScene();

      // The offscreen pass is wrapped in clears so that it neither starts from nor leaves behind
      // the previous frame's colour and depth.
      if (SceneManager.Instance.HasOffscreenRenderTargets())
      {
        m_game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Color(0, 0, 0), 1f, 0);
        m_game.OffscreenRender();
        m_game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Color(0, 0, 0), 1f, 0);
      }

      m_game.RenderToDevice();
    }

    public override void GraphicsDeviceReset(object sender, EventArgs e)
    {
      m_width = m_game.GameSettings.windowWidth;
      m_height = m_game.GameSettings.windowHeight;
      m_game.GraphicsDevice.Viewport = new Viewport(0, 0, m_width, m_height);

      // The aspect ratio comes from the settings size; for example, 1280 × 720 gives 1.777…, and
      // the projection is rebuilt from it.
      m_game.Camera.AspectRatio = (float)m_width / m_height;
      m_game.Camera.UpdateProjectionMatrix();
      m_game.Camera.UpdateViewMatrix();

      m_game.GraphicsDevice.PresentationParameters.BackBufferFormat = SurfaceFormat.Color;
      m_game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
      m_game.GraphicsDevice.BlendState = BlendState.Opaque;

      m_game.GraphicsDevice.PresentationParameters.MultiSampleCount = 4;
  
    }
  }
}
