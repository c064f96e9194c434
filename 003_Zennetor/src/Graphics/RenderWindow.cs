/*
 * Base for output windows. It holds the game, the output size, stereo and display settings copied
 * from game settings at construction, and the flag for the current eye. UpdateStereo points the
 * camera at that eye and rebuilds its view matrix. Subclasses set the eye flag, choose render
 * targets, and supply Draw and the device reset handler.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Zennetor.Graphics
{
	public abstract class RenderWindow
    {
		protected IVRApp m_game;

        protected Viewport m_defaultViewport;

        protected bool m_switchLeftRight;
        protected bool m_antiAlias;
        protected int m_multiSampleQuality;
        protected int m_width;
        protected int m_height;
        protected bool m_fullscreen;
        protected int m_refreshRate;

        public bool SwitchLeftRight
        {
            get { return m_switchLeftRight; }
            set { m_switchLeftRight = value; }
        }

        public bool AntiAlias
        {
            get { return m_antiAlias; }
        }

        public int MultiSampleQuality
        {
            get { return m_multiSampleQuality; }
            set { m_multiSampleQuality = value; }
        }

        public int Width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        public int Height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        public bool Fullscreen
        {
            get { return m_fullscreen; }
            set { m_fullscreen = value; }
        }

        public int RefreshRate
        {
            get { return m_refreshRate; }
            set { m_refreshRate = value; }
        }
        /// <summary>
        /// This starts on the left eye. UpdateStereo reads it to pick which eye the camera renders.
        /// </summary>
        protected bool m_isLeft=true;

		public RenderWindow(IVRApp game)
		{
			this.m_game = game;
            // Display1080 is a local set to true, so the display mode alone decides. Exactly
            // 1920x1080 is used as is, and any other mode falls back to 1280x720.
            bool Display1080 = true;
            DisplayMode currentDisplayMode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
            if (Display1080 && currentDisplayMode.Height == 1080 && currentDisplayMode.Width == 1920)
            {
                m_height = 1080;
                m_width = 1920;
            }
            else
            {
                m_height = 720;
                m_width = 1280;
            }

            m_fullscreen = m_game.GameSettings.fullscreen;
            m_antiAlias = m_game.GameSettings.antiAlias;
            m_multiSampleQuality = m_game.GameSettings.multiSampleQuality;
            m_switchLeftRight = m_game.GameSettings.switchLeftRight;
			// The aspect comes from the chosen size, for example 1280 / 720 ≈ 1.778. Subclasses
			// may replace it once they read the real viewport.
			m_game.Camera.AspectRatio = (float)m_width / (float)m_height;
		}

		public virtual void Initialize()
		{
		}

		public virtual void UpdateStereo()
		{
			if (m_isLeft)
			{
				m_game.Camera.CurrentEye = Camera.Eye.Left;
				m_game.Camera.UpdateViewMatrix();
			}
			else
			{
				m_game.Camera.CurrentEye = Camera.Eye.Right;
				m_game.Camera.UpdateViewMatrix();
			}
        }

		public virtual void SetRenderTarget(RenderTarget2D renderTarget)
		{
			m_game.GraphicsDevice.SetRenderTarget(renderTarget);
		}

        public virtual void ResetRenderTarget()
		{
			// Passing null sends drawing back to the back buffer.
			m_game.GraphicsDevice.SetRenderTarget(null);
		}

		public abstract void GraphicsDeviceReset(object sender, EventArgs e);

		public abstract void Draw();
	}
}
