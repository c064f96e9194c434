using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor.Graphics
{
    /// <summary>
    /// Specifies how ZenneTor should render the game to the screen.
    /// </summary>
    public class HorizontalSpanRenderWindow : RenderWindow
    {
        #region Protected Fields

        /// <summary>
        /// Specifies the location and size of the viewport use for rendering to the left eye display.
        /// </summary>
        protected Viewport m_leftViewport;
        /// <summary>
        /// Specifies the location and size of the viewport use for rendering to the right eye display.
        /// </summary>
        protected Viewport m_rightViewport;

        #endregion // Protected Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the HorizontalSpanRenderWindow class.
        /// </summary>
        /// <param name="game">Specifies the game client interface.</param>
        public HorizontalSpanRenderWindow(IVRApp game)
            : base(game)
        {
            // The game window takes the back buffer size, which the game sets from m_width and
            // m_height.
            m_game.Window.Position = new Point(0, 0);
            // Each eye sees half the window width, so the aspect ratio uses half of m_width;
            // 1920x1080 gives 960/1080, about 0.89.
            m_game.Camera.AspectRatio = this.m_width * 0.5f / this.m_height;
        }

        #endregion

        /// <summary>
        /// Initializes the rendering window and its viewports.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The device viewport is read after base.Initialize so the two halves are split from
            // the current full size.
            m_defaultViewport = m_game.GraphicsDevice.Viewport;

            // Set main window attributes (borderless and at 0,0)
            m_game.Window.Position = new Point(0, 0);

            m_game.Window.IsBorderless = true;

            // Setup the default viewports
            m_leftViewport = m_defaultViewport;
            m_rightViewport = m_defaultViewport;

            // With an odd width the integer division drops one pixel, so the rightmost column is
            // left undrawn.
            int halfWidth = m_leftViewport.Width / 2;

            m_leftViewport.Width = halfWidth;
            m_rightViewport.Width = halfWidth;
            // The right viewport starts where the left one ends, so the two halves never overlap.
            m_rightViewport.X = halfWidth;


            // Setup the graphic device
            this.GraphicsDeviceReset(null, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the client needs to update the the graphic device, perhaps because the display
        /// mode changed.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">The event arguements.</param>
        public override void GraphicsDeviceReset(object sender, EventArgs e)
        {
            // After a reset the device viewport spans the whole window, so each eye gets half of
            // it; a 2560x800 backbuffer gives m_width 1280 and aspect 1280/800 = 1.6.
            this.m_width = m_game.GraphicsDevice.Viewport.Width / 2;
            this.m_height = m_game.GraphicsDevice.Viewport.Height;

            m_game.Camera.AspectRatio = (float)this.m_width / (float)this.m_height;
            m_game.Camera.UpdateProjectionMatrix();

            // Each eye's viewport is split again from the new size.
            m_leftViewport = new Viewport(0, 0, this.m_width, this.m_height);
            m_rightViewport = new Viewport(this.m_width, 0, this.m_width, this.m_height);

            // Depth test and write on, textures wrapped in U and V. The device has no alpha test
            // state; the window already covers the whole back buffer.
            m_game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            m_game.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
        }

        /// <summary>
        /// Called by the client to update the internal viewport, used for stereoscopic rendering.
        /// </summary>
        public override void UpdateStereo()
        {
            base.UpdateStereo();
            // When m_switchLeftRight is true the test inverts, so the left-eye pass draws into the
            // right half and the right-eye pass into the left, swapping the eyes on screen.
            if (m_isLeft != m_switchLeftRight)
            {
                m_game.GraphicsDevice.Viewport = m_leftViewport;
                m_game.GraphicsDevice.Viewport = m_leftViewport;
            }
            else
            {
                m_game.GraphicsDevice.Viewport = m_rightViewport;
                m_game.GraphicsDevice.Viewport = m_rightViewport;
            }
        }

        public override void Draw()
        {
            // The left eye must be set before UpdateStereo, since UpdateStereo picks the viewport
            // from m_isLeft.
            this.m_isLeft = true;
            this.UpdateStereo();

            m_game.DrawScene();

            this.m_isLeft = false;
            this.UpdateStereo();
            m_game.DrawScene();
        }
    }
}
