/*
 * Renders stereo by drawing the scene once per eye into two off-screen targets of viewport size.
 * It then draws a full-screen quad with the stereo effect, which combines both targets and reads
 * an anaglyph flag from settings. Initialize takes the size through GraphicsDeviceReset, creates
 * the targets, loads the effect and builds the quad. Later device resets rebuild the targets at
 * the new size. SwitchLeftRight swaps which target each eye is drawn into.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Zennetor.Graphics
{
    public class FieldInterlacedRenderWindow : RenderWindow
    {
		protected RenderTarget2D m_leftSceneRenderTarget;
        protected RenderTarget2D m_rightSceneRenderTarget;

		protected Texture2D m_leftSceneTexture;
        protected Texture2D m_rightSceneTexture;

		protected Effect m_stereoShader;
        protected EffectParameter m_leftSceneTexturePar;
        protected EffectParameter m_rightSceneTexturePar;
        protected EffectParameter m_heightPar;
        protected EffectParameter m_isAnaglyphPar;
        private VertexBuffer m_vbScreen;        
        private VertexDeclaration m_vertexDeclaration;


        public FieldInterlacedRenderWindow(IVRApp game)
			: base(game)
        {
		}

		public override void Initialize()
		{
            base.Initialize();

			m_refreshRate = 120;
			m_fullscreen = true;		

			m_defaultViewport = m_game.GraphicsDevice.Viewport;
			// The reset handler is called directly to read the viewport size and set the camera
			// aspect. m_heightPar is still null here, so its rebuild branch is skipped, which is
			// why the targets are created just below.
			GraphicsDeviceReset(null, EventArgs.Empty);

			m_leftSceneRenderTarget = CreateRenderTarget();
			m_rightSceneRenderTarget = CreateRenderTarget();


            m_stereoShader = m_game.Content.Load<Effect>("shader/stereo");
            m_leftSceneTexturePar = m_stereoShader.Parameters["txLeft"];
            m_rightSceneTexturePar = m_stereoShader.Parameters["txRight"];
            m_heightPar = m_stereoShader.Parameters["ySize"];
            m_isAnaglyphPar = m_stereoShader.Parameters["anaglyph"];
            // The shader gets the height here; a later reset sends it again.
            m_heightPar.SetValue(this.m_height);
            m_isAnaglyphPar.SetValue(m_game.GameSettings.anaglyph);

			// The corners are in clip space at depth 0.5 and ordered for a triangle strip. V is
			// flipped, so the bottom-left corner (-1,-1) samples v = 1.
			VertexPositionTexture[] screen = new VertexPositionTexture[] {
				new VertexPositionTexture(new Vector3(-1.0f, -1.0f, 0.5f), new Vector2(0,1)),
                new VertexPositionTexture(new Vector3(-1.0f,  1.0f, 0.5f), new Vector2(0,0)),
                new VertexPositionTexture(new Vector3(1.0f, -1.0f, 0.5f), new Vector2(1,1)),
                new VertexPositionTexture(new Vector3(1.0f,  1.0f, 0.5f), new Vector2(1,0))};

			m_vbScreen = new VertexBuffer(m_game.GraphicsDevice, typeof(VertexPositionTexture), screen.Length, BufferUsage.WriteOnly);
			m_vbScreen.SetData(screen);
			m_vertexDeclaration = VertexPositionTexture.VertexDeclaration;
		}

        public override void GraphicsDeviceReset(object sender, EventArgs e)
        {
            m_width = m_game.GraphicsDevice.Viewport.Width;
            m_height = m_game.GraphicsDevice.Viewport.Height;
			m_game.Camera.AspectRatio = (float)m_width / (float)m_height;
            m_game.Camera.UpdateProjectionMatrix();
			// Depth test and write on, textures wrapped in U and V.
			m_game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			m_game.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
			// A reset after Initialize rebuilds the eye targets and the shader height at the new
			// size.
			if (m_heightPar != null)
			{
				// The old targets are disposed before new ones replace them, so their GPU surfaces
				// are released.
				m_leftSceneRenderTarget.Dispose();
				m_rightSceneRenderTarget.Dispose();
				m_leftSceneRenderTarget = CreateRenderTarget();
				m_rightSceneRenderTarget = CreateRenderTarget();
				m_heightPar.SetValue(m_height);
			}
        }
		public override void UpdateStereo()
		{
            base.UpdateStereo();
            // The left eye uses the left target unless switched. For example, left eye with
            // switching on gives m_isLeft != m_switchLeftRight = false, so it draws into the right
            // target.
            if (m_isLeft != m_switchLeftRight)
            { 
                SetRenderTarget(m_leftSceneRenderTarget);
            }
            else
            {
                SetRenderTarget(m_rightSceneRenderTarget);
            }
		}
        

		/// <summary>
		/// This uses the same eye-to-target choice as UpdateStereo, returned as a texture because
		/// RenderTarget2D derives from Texture2D.
		/// </summary>
		private Texture2D GetRenderTexture()
		{
			if (m_isLeft != m_switchLeftRight)
			{
				return m_leftSceneRenderTarget;
			}
			else
			{
				return m_rightSceneRenderTarget;
			}
		}

		/// <summary>
		/// Order matters: left eye, right eye, then restore the back buffer. The targets must be
		/// unbound as outputs before they are bound as effect textures.
		/// </summary>
		public override void Draw()
        {
            m_isLeft = true;
            UpdateStereo();
            m_game.DrawScene();

            m_isLeft = false;
            UpdateStereo();
            m_game.DrawScene();

			ResetRenderTarget();

			m_leftSceneTexturePar.SetValue(m_leftSceneRenderTarget);
            m_rightSceneTexturePar.SetValue(m_rightSceneRenderTarget);            
            m_stereoShader.CurrentTechnique = m_stereoShader.Techniques["Render"];
            // Each effect pass is applied and then draws the two triangles of the quad strip.
            for (int pass = 0; pass < m_stereoShader.CurrentTechnique.Passes.Count; ++pass)
            {
                EffectPass effectPass = m_stereoShader.CurrentTechnique.Passes[pass];
                effectPass.Apply();
                m_game.GraphicsDevice.SetVertexBuffer(m_vbScreen);
                m_game.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
            }    
        }

        private RenderTarget2D CreateRenderTarget()
		{
			// Targets take the current width and height and the back buffer's depth format and
			// multisample count, so scene drawing into them matches the screen setup.
			return new RenderTarget2D(m_game.GraphicsDevice,
				m_width,
				m_height,
				false,
				SurfaceFormat.Color,
				m_game.GraphicsDevice.PresentationParameters.DepthStencilFormat,
				m_game.GraphicsDevice.PresentationParameters.MultiSampleCount,
                RenderTargetUsage.PlatformContents);
		}
	}
}
