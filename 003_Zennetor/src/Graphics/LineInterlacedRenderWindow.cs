using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor.Graphics
{
	/// <summary>
	/// A stereo window which uses Line Interlacing to create a 3D image.
	/// </summary>
	public class LineInterlacedRenderWindow : RenderWindow
	{
		/// <summary>
		/// Both eye targets are recreated on every device reset at the window size. Each eye pass
		/// draws into one of them, and the shader then samples both.
		/// </summary>
		protected RenderTarget2D m_leftSceneRenderTarget;
		//The right eye texture.
		protected RenderTarget2D m_rightSceneRenderTarget;
		protected Texture2D m_leftSceneTexture;
		protected Texture2D m_rightSceneTexture;
		//The Effect for the shader.
		protected Effect m_stereoShader;
		//The Effect parameter for the left eye texture.
		protected EffectParameter m_leftSceneTexturePar;
		//The Effect parameter for the right eye texture.
		protected EffectParameter m_rightSceneTexturePar;
		//The Effect parameter for the height.
		protected EffectParameter m_heightPar;
		//The Effect parameter for anaglyph mode.
		protected EffectParameter m_isAnaglyphPar;
		//The Effect parameter for stereo mode.
		protected EffectParameter m_isStereoPar;
		//The Effect parameter for side by side mode.
		protected EffectParameter m_isSideBySidePar;

		/// <summary>
		/// Full-screen quad that carries the two eye images through the stereo shader.
		/// </summary>
		private VertexBuffer m_vbScreen;
		private VertexDeclaration m_vertexDeclaration;


		public LineInterlacedRenderWindow(IVRApp game) : base(game)
		{
		}

		public override void Initialize ()
		{
			base.Initialize();

			// This runs before the shader is loaded, so the size and render targets exist first.
			// The height parameter is still null at this point and is set after the shader loads instead.
			this.GraphicsDeviceReset(null, EventArgs.Empty);

			//Loads the shader.			
			m_stereoShader = m_game.Content.Load<Effect>("shader/stereo");
			m_leftSceneTexturePar = m_stereoShader.Parameters["txLeft"];
			m_rightSceneTexturePar = m_stereoShader.Parameters["txRight"];			
			m_heightPar = m_stereoShader.Parameters["ySize"];
            m_isAnaglyphPar = m_stereoShader.Parameters["anaglyph"];
			m_isStereoPar = m_stereoShader.Parameters["stereo"];
			m_isSideBySidePar = m_stereoShader.Parameters["sideBySide"];

			// The shader needs the pixel height of the output, and it is sent again on every
			// reset.
			m_heightPar.SetValue(m_height);
            m_isAnaglyphPar.SetValue(m_game.StereoMode == StereoViewMode.Anaglyph);
			m_isSideBySidePar.SetValue(m_game.StereoMode == StereoViewMode.HorizontalSpan );

			// Device specific initializations
			VertexPositionTexture[] vertices = new VertexPositionTexture[]
            {
            	new VertexPositionTexture(new Vector3(-1, -1, 0.5f), new Vector2(0, 1)),
            	new VertexPositionTexture(new Vector3(-1, 1, 0.5f), new Vector2(0, 0)),
            	new VertexPositionTexture(new Vector3(1, -1, 0.5f), new Vector2(1, 1)),
            	new VertexPositionTexture(new Vector3(1, 1, 0.5f), new Vector2(1, 0))
            };
			
			// Four corners drawn as a triangle strip cover clip space from -1 to 1. The texture v
			// is flipped so the top of the screen (y = 1) samples v = 0.
			m_vbScreen = new VertexBuffer(m_game.GraphicsDevice,typeof(VertexPositionTexture),vertices.Length, BufferUsage.WriteOnly);
			m_vbScreen.SetData(vertices);
			m_vertexDeclaration = VertexPositionTexture.VertexDeclaration;
		}
		
		//Any changes to graphics parameters (e.g. resizing) must be done inside this function.
		public override void GraphicsDeviceReset(object sender, EventArgs e)
		{
			//The window is always fullscreen, so the width and height will change whenever you switch resolution,
			//aspect ratio, exit and reenter fullscreen, etc.
			m_width = m_game.GameSettings.windowWidth;
			m_height = m_game.GameSettings.windowHeight;
			
			// Set the new viewport, and update the aspect ratio in the camera since the aspect ratio has changed.
			m_game.GraphicsDevice.Viewport = new Viewport(0, 0, m_width, m_height);
			m_defaultViewport = m_game.GraphicsDevice.Viewport;
			// The float casts prevent integer division. For example, 1920/1080 gives about 1.78
			// rather than 1.
			m_game.Camera.AspectRatio = (float) m_width / (float) m_height;
			m_game.Camera.UpdateViewMatrix();
			m_game.Camera.UpdateProjectionMatrix();
			
			//Reset render states usually changed as performance enhancements by Mercury.Particle.		
			m_game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			m_game.GraphicsDevice.BlendState = BlendState.AlphaBlend;
			
			//Create render targets based the new width and height, releasing the previous ones.
			m_leftSceneRenderTarget?.Dispose();
			m_rightSceneRenderTarget?.Dispose();
			m_leftSceneRenderTarget = CreateRenderTarget();
			m_rightSceneRenderTarget = CreateRenderTarget();
			
			//Updates the shader's height parameter.
			if (m_heightPar != null)
			{
				// This is null on the first call from Initialize, because the effect is loaded
				// afterwards.
				m_heightPar.SetValue(m_height);
			}
		}
		
		public override void UpdateStereo ()
		{
			base.UpdateStereo();
			
			//Sets the render target to the left or right eye texture, depending on the current state.
			if (m_isLeft != m_switchLeftRight)
			{
				// When m_switchLeftRight is true the eyes swap, so the left pass draws into the
				// right target.
				this.SetRenderTarget(m_leftSceneRenderTarget);
			}
			else
			{
				this.SetRenderTarget(m_rightSceneRenderTarget);
			}
		}
		
		//Returns the current texture to draw on.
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
		
		//Executes the render.
		public override void Draw()
		{
			// Two-pass rendering to take full advantage of alpha blending.
			// First, draws objects onto the render targets.
			this.m_game.DrawScene();

			// Ping-pong rendering
			m_game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Color(0, 0, 0), 1.0f, 0);
			// This runs once before the per-eye passes, so it is not repeated for each eye.
			m_game.OffscreenRender();
			
			// The order is left eye, right eye, then unbind. The targets must be released before
			// they are bound as shader textures.
			m_isLeft = true;
			UpdateStereo();
			
            m_game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Color(0, 0, 0), 1.0f, 0);
            m_game.RenderToDevice();

            m_isLeft = false;
			UpdateStereo();
			
			m_game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Color(0, 0, 0), 1.0f, 0);
			m_game.RenderToDevice();			
            // Returns drawing to the back buffer for the final composite.
            ResetRenderTarget();

            m_game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Color(0, 0, 0), 1.0f, 0);
            
			m_leftSceneTexturePar.SetValue(m_leftSceneRenderTarget);
			m_rightSceneTexturePar.SetValue(m_rightSceneRenderTarget);
			
			m_isStereoPar.SetValue(m_game.Camera.StereoMode != StereoViewMode.None);
			// The stereo effect must define a technique named "Render".
			m_stereoShader.CurrentTechnique = m_stereoShader.Techniques["Render"];
			
			//Draws the screen quad to be rendered to the screen with the stereo shader applied.
            for (int i = 0; i < m_stereoShader.CurrentTechnique.Passes.Count; ++i)
            {
                EffectPass pass = m_stereoShader.CurrentTechnique.Passes[i];
                pass.Apply();
                m_game.GraphicsDevice.SetVertexBuffer(m_vbScreen);
                // Four strip vertices make two triangles, which form the whole screen.
                m_game.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
            }
		}
		
		//Creates a render target based on the window size.
		private RenderTarget2D CreateRenderTarget()
		{
			// The target matches the back buffer format, depth format and multisample count, so
			// the scene renders as it would to the screen. PreserveContents keeps each eye image
			// intact while the other target is bound.
			return new RenderTarget2D(m_game.GraphicsDevice, m_width, m_height, false, m_game.GraphicsDevice.PresentationParameters.BackBufferFormat, m_game.GraphicsDevice.PresentationParameters.DepthStencilFormat, m_game.GraphicsDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.PreserveContents);
		}
	}
}
