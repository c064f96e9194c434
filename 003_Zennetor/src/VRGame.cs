using System;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Xna.Framework;


using Zennetor.Graphics;

using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;


using System.Xml.XPath;

using Microsoft.Xna.Framework.Input.Touch;


namespace Zennetor
{
    //------------------------------------------------------------------------------
    /// <summary>
    /// Base class for all games/apps that are going to run on the device.
    /// </summary>
    public class VRGame : Game, IVRApp
    {
        public static bool StereoGamePlay = false;

        private long m_playStartSystemTime;

        /// <summary>
        /// _gameTime represents the current game time in miliseconds
        /// With this onwe signals will be issued.
        /// </summary>
        protected double m_gameTime;

        /// <summary>
        /// _stopTime, allows to  stop time....
        /// </summary>
        protected bool m_stopTime;

        /// <summary>
        /// Stops time...allowing debugging....
        /// </summary>
        public bool StopTime
        {
            get { return m_stopTime; }
            set { m_stopTime = value; }
        }

        /// <summary>
        /// Synchronous events used to coordinate the game and render threads.
        /// </summary>
        private EventWaitHandle m_renderSync;
        private EventWaitHandle m_updateSync;
        public EventWaitHandle m_updateWaitRenderSync;

        /// <summary>
        /// The render target
        /// </summary>
        protected RenderWindow m_renderWindow;
        public RenderWindow RenderWindow
        {
            get { return m_renderWindow; }
            set { m_renderWindow = value; }
        }

        /// <summary>
        /// The game settings.
        /// </summary>
        private GameSettings m_gameSettings;
        public GameSettings GameSettings
        {
            get { return m_gameSettings; }
            set { m_gameSettings = value; }
        }

		/// <summary>
		/// Manage the graphics device...
		/// </summary>
        protected GraphicsDeviceManager m_graphicsManager;
        public GraphicsDeviceManager GraphicsManager
        {
            get { return m_graphicsManager; }
        }
		
        /// <summary>
        /// Determines which stereo viewing method will be used.
        /// </summary>
        protected StereoViewMode m_stereoMode;
        public StereoViewMode StereoMode
        {
            get { return m_stereoMode; }
            set { m_stereoMode = value; }
        }

        /// <summary>
        /// The camera manager.
        /// </summary>
        protected Camera m_camera;
        public Camera Camera
        {
            get { return m_camera; }
            set { m_camera = value; }
        }


        /// <summary>
        /// Handle of the game window..
        /// </summary>
        protected IntPtr m_wndHandle;
        public IntPtr WndHandle
        {
            get { return m_wndHandle; }
            set { m_wndHandle = value; }
        }

        /// <summary>
        /// Current state of the game.
        /// (same as currentProcedure, but just to differentiate between Wii or PC states)
        /// </summary>
        protected Stack<GameState> m_gameState;
        public Stack<GameState> GameState
        {
            get { return m_gameState; }
            set { m_gameState = value; }
        }

        /// <summary>
        /// The present parameters.
        /// </summary>
        protected PresentationParameters m_presentationParameters;
        public PresentationParameters PresentationParameters
        {
            get { return m_presentationParameters; }
            set { m_presentationParameters = value; }
        }

        private static VRGame instance;

        public static VRGame Instance
        {
            get { return instance; }
        }

        private int frameNr;

        public VRGame()
        {
                      
            // Settings are created first because the rest of the constructor reads stereo mode,
            // field of view and eye distance from them after ReadSettings.
            m_gameSettings = new GameSettings();
                                    
            m_gameState = new Stack<GameState>();

            // The static instance is set before any helper object is built, so code reached from
            // the constructor can already see this game through Instance.
            instance = this;

            m_camera = new Camera();
            m_camera.Initialize();

            Content.RootDirectory = "Content";

            m_wndHandle = this.Window.Handle;


            // Read the game and screen resolution settings
            m_gameSettings.ReadSettings();            

            // Setup the stereo viewing mode
            m_stereoMode = m_gameSettings.stereoMode;
            m_camera.StereoMode = m_stereoMode;
            m_camera.FieldOfView = m_gameSettings.fieldOfView;
            m_camera.EyeDistance = m_gameSettings.eyeDistance;

            // GraphicsDeviceManager must be built in the constructor, before Game.Initialize, so
            // that the event handlers and back buffer preferences below take effect when the
            // device is created.
            m_graphicsManager = new GraphicsDeviceManager(this);
            

            // HorizontalSpan, Anaglyph and LineInterlaced share one window type, as in SetViewMode.
            // Any other enum value leaves m_renderWindow null, and the back buffer setup below
            // then throws.
            switch (m_stereoMode)
            {
                case StereoViewMode.HorizontalSpan:                                        
                    m_renderWindow = new LineInterlacedRenderWindow(this);
                    break;
                case StereoViewMode.LineInterlaced:                    
                    m_renderWindow = new LineInterlacedRenderWindow(this);
                    break;
                case StereoViewMode.FieldInterlaced:
                    m_renderWindow = new FieldInterlacedRenderWindow(this);
                    break;
                case StereoViewMode.Anaglyph:                    
                    m_renderWindow = new LineInterlacedRenderWindow(this);
                    break;
                case StereoViewMode.None:                    
                    m_renderWindow = new MonoRenderWindow(this);
                    break;
            }
            m_camera.UpdateProjectionMatrix();
            m_camera.UpdateViewMatrix();

            //
            // Setup graphic manager and its event handler for..
            // ..resetting the device during runtime and
            // .. initializing the device before startup
            //      
            GraphicsManager.DeviceReset += new EventHandler<EventArgs>(GraphicsDeviceReset);
            // PreparingDeviceSettings fires during device creation, so GraphicsPrepareDevice can
            // still change the window size and multisampling before the device exists.
            GraphicsManager.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(GraphicsPrepareDevice);

            // Set the screen resolution for the graphics manager
            GraphicsManager.PreferredBackBufferWidth = m_renderWindow.Width;
            // These values are only preferences. GraphicsPrepareDevice later overwrites the window
            // size with 1920x1080 or 1280x720.
            GraphicsManager.PreferredBackBufferHeight = m_renderWindow.Height;
            GraphicsManager.IsFullScreen = m_renderWindow.Fullscreen;
            GraphicsManager.PreferMultiSampling = m_renderWindow.AntiAlias;
    
                   
                       
        }

        /// <summary>
        /// Set the view mode and correspondingly the camera StereoMode
        /// </summary>
        /// <param name="viewMode"></param>
        public void SetViewMode(StereoViewMode viewMode)
        {

            // The field is set directly, then again through StereoMode in each case. For a mode
            // without a case only this first assignment takes effect, and the window and camera
            // mode stay unchanged.
            m_stereoMode = viewMode;

            switch (viewMode)
            {
                case StereoViewMode.Anaglyph:                    
                    // Anaglyph renders through the line interlaced path, so the camera is given
                    // LineInterlaced while the game keeps reporting Anaglyph.
                    Camera.StereoMode = StereoViewMode.LineInterlaced;
                    RenderWindow = new LineInterlacedRenderWindow(this);
                    StereoMode = StereoViewMode.Anaglyph;
                    // A window created after startup misses the Initialize call in
                    // Game.Initialize, so each new window is initialized here.
                    RenderWindow.Initialize();
                    break;
                case StereoViewMode.None:                                        
                    Camera.StereoMode = StereoViewMode.None;
                    RenderWindow = new MonoRenderWindow(this);
                    StereoMode = StereoViewMode.None;
                    RenderWindow.Initialize();
                    break;
                case StereoViewMode.HorizontalSpan:
                    Camera.StereoMode = StereoViewMode.HorizontalSpan;
                    // HorizontalSpan uses the line interlaced window, whose shader draws the eyes
                    // side by side in this mode.
                    RenderWindow = new LineInterlacedRenderWindow(this);
                    StereoMode = StereoViewMode.HorizontalSpan;
                    RenderWindow.Initialize();
                    break;
                case StereoViewMode.FieldInterlaced:
                    Camera.StereoMode = StereoViewMode.FieldInterlaced;
                    RenderWindow = new FieldInterlacedRenderWindow(this);
                    StereoMode = StereoViewMode.FieldInterlaced;
                    RenderWindow.Initialize();
                    break;
                case StereoViewMode.LineInterlaced:
                    Camera.StereoMode = StereoViewMode.LineInterlaced;
                    RenderWindow = new LineInterlacedRenderWindow(this);
                    StereoMode = StereoViewMode.LineInterlaced;
                    RenderWindow.Initialize();
                    break;
                default:
                    break;
            }
            // Rebuilding the projection after a mode change means the camera's stereo mode and
            // matrices always agree.
            this.m_camera.UpdateProjectionMatrix();
            this.m_camera.UpdateViewMatrix();
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {                       

            // base.Initialize creates the graphics device, so RenderWindow.Initialize and the
            // PresentationParameters read below have to come after it.
            base.Initialize();


            RenderWindow.Initialize();
                       
            m_presentationParameters = this.GraphicsDevice.PresentationParameters;            

            // Ticks are 100 ns units of UTC wall time, unlike m_gameTime, which follows the Game
            // clock.
            m_playStartSystemTime = DateTime.UtcNow.Ticks;
        }


        public void GraphicsDeviceReset(object sender, EventArgs e)
        {
            // Device resets go to the current render window, so a window swapped in by SetViewMode
            // gets them too.
            RenderWindow.GraphicsDeviceReset(sender,e);           
        }

         /// <summary>
        /// Called when the graphics device settings are being prepared.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GraphicsPrepareDevice(object sender, PreparingDeviceSettingsEventArgs e)
        {

            // This is always true, so only the display mode decides between 1080p and 720p.
            bool highScreenResolution = true;
            
            // Check what kind of screen resolution is in use
            DisplayMode displayMode = e.GraphicsDeviceInformation.Adapter.CurrentDisplayMode;

            // If it is HD, the resolution 1920x1080 is used
            if (highScreenResolution && displayMode.Height == 1080 && displayMode.Width == 1920)
            {
                // PC version
                m_gameSettings.windowHeight = 1080;
                m_gameSettings.windowWidth = 1920;
               
                m_renderWindow.Height = 1080;
                m_renderWindow.Width = 1920;                
            }
            // everything else will have 720p resolution
            else
            {
                // PC version           
                m_gameSettings.windowHeight = 720;
                m_gameSettings.windowWidth = 1280;
                
                m_renderWindow.Height = 720;
                m_renderWindow.Width = 1280;
            }
            // The device's back buffer takes the same size.
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth = m_renderWindow.Width;
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight = m_renderWindow.Height;

            // If multisample buffer is requested, set the number of
            // multisamples and a quality level.
            if (m_renderWindow.AntiAlias)
            {
                PresentationParameters pp = e.GraphicsDeviceInformation.PresentationParameters;                

                // Only the count of 4 reaches the device parameters. The quality value is stored
                // on the render window only.
                pp.MultiSampleCount = 4;

                int quality = 4;

                GraphicsAdapter graphicsAdapter = e.GraphicsDeviceInformation.Adapter;
                SurfaceFormat format = graphicsAdapter.CurrentDisplayMode.Format;               

                m_renderWindow.MultiSampleQuality = quality;                
               
            }

            bool fullscreen = m_renderWindow.Fullscreen;

        }       

        /// <summary>
        /// Method that is executed by the thread that handles the game's state updates.
        /// </summary>
        private void UpdateThread()
        {
            // Sets the ProcessorAffinity for the thread - here we only have the num 5 affinity (not 0, which runs the taskbar interferes etc.. as well as game + render threads)
#if XBOX
            Thread.CurrentThread.SetProcessorAffinity(new[] { 5 });
#endif

            float gameTime = 0.0f;
            for (;;)
            {                                
                            
                // m_gameTime is written by Update on the main thread, so this loop reads whatever
                // value that thread last stored.
                gameTime = (float)m_gameTime;

                UpdateGame(gameTime);

                // Update the top-most game state in case there are any.
                if (this.m_gameState.Count > 0)
                {
                    // An inactive state is popped, and the state beneath it is restarted. If the
                    // popped state was the last one, Peek throws on the empty stack.
                    if (m_gameState.Peek().Active == false)
                    {
                        this.m_gameState.Pop().OnEnd();
                        this.m_gameState.Peek().OnStart(gameTime);
                    }
                    else
                        this.m_gameState.Peek().Update(gameTime);

                }              

                // We can now set the event to ensure the render thread knows that
                // the game state has been updated.
                m_updateSync.Set();

                // Make sure the rendering has finished before we start another update.
                m_renderSync.WaitOne();

                // This is only set here; nothing in this class waits on it.
                m_updateWaitRenderSync.Set();
            }
        }
        /// <summary>
        /// Method that is run by the render thread, take care of all rendering in the game.
        /// </summary>
        private void RenderThread()
        {
            

            for (; ; )
            {

                // base.BeginDraw and EndDraw call Game's own versions, because this class turns
                // its overrides into no-ops. A device that cannot draw skips the frame.
                if (base.BeginDraw())
                {
                    m_renderWindow.Draw();
                    base.EndDraw();
                }

              
                // We can now ensure that the game state has been updated..
                //..then flush the commands, so that the game state has been decided of this frame.
                m_updateSync.WaitOne();
                DynobFactory.Instance.FlushProperties();

                // We can now unlock the game state update thread as..
                // ..the rendering has finished.
                m_renderSync.Set();                
            }
        }


        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// Calling base.Update shall enumerate through any components and update them as well.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        protected override void Update(GameTime gameTime)
        {
            
                // Runs components first. While StopTime is set, m_gameTime stays frozen and every
                // update sees the same time.
                base.Update(gameTime);

                // m_gameTime is the update time from the Game class, which is set to pause on debug break.                
                if (!m_stopTime)
                    m_gameTime = gameTime.TotalGameTime.TotalMilliseconds;

                float gameUpdateTime = (float)m_gameTime;

                UpdateGame(gameUpdateTime);

                // Update the top-most game state in case there are any.
                if (this.m_gameState.Count > 0)
                {
                    // After popping an inactive state, this frame returns without updating or
                    // starting the next one. That differs from UpdateThread, which calls OnStart
                    // at once.
                    if (m_gameState.Peek().Active == false)
                    {
                        this.m_gameState.Pop().OnEnd();
                        return;
                    }
                    this.m_gameState.Peek().Update(gameUpdateTime);
                }
           
            
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        /// Draws the game.. and additionally the gui
        protected override void Draw(GameTime gameTime)
        {

            if (!base.BeginDraw())
                return;
            // Clears to black with depth 1.0 and stencil 0 before any state, GUI or window draws.
            m_graphicsManager.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Color(0, 0, 0), 1.0f, 0);

            // Renders..
            GuiManager.Instance.CreateWidgets(m_graphicsManager, m_camera);
            m_renderWindow.Draw();

            
            // Drawable components draw after the render window, on top of it.
            base.Draw(gameTime);

            // The scene manager is told the frame has ended before the frame is presented.
            SceneManager.Instance.FrameEnd();

            base.EndDraw();
        }

        /// <summary>
        /// Method for updating the game...
        /// Virtual method called at the Update function (refresh rate is settable in properties..)
        /// </summary>
        /// <param name="gameTime"></param>
        protected virtual void UpdateGame(float gameTime)
        {

        }

        //---------------------------------------------------------------------------

        /// <summary>
        /// Callback function for BeginDraw.
        /// </summary>
        /// <returns></returns>
        protected override bool BeginDraw()
        {
            // Always returns true and does nothing else. Game therefore never skips Draw, and
            // device begin/end is done explicitly through base.
            return true;
        }

        //---------------------------------------------------------------------------
        /// <summary>
        /// Callback function for EndDraw.
        /// </summary>
        protected override void EndDraw()
        {
        }

        //---------------------------------------------------------------------------

        /// <summary>
        /// Callback function for Dispose; the base releases the device, content and components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        //---------------------------------------------------------------------------

        /// <summary>
        /// Draws the top-most game state and the GUI.
        /// </summary>
        public virtual void DrawScene()
        {
            // With an empty state stack, only the GUI is drawn.
            if (m_gameState.Count > 0)
            {
                m_gameState.Peek().Draw(m_graphicsManager, m_camera);
            }

            GuiManager.Instance.Draw(m_graphicsManager, m_camera);

        }

        /// <summary>
        /// Draws the main scene to the device back buffer.
        /// </summary>
        public virtual void RenderToDevice()
        {            
            // The time is narrowed from double milliseconds to float, which loses sub-millisecond
            // precision after about 4.6 hours (2^24 ms).
            SceneManager.Instance.Draw(m_graphicsManager, m_camera, (float)m_gameTime);
        }

        /// <summary>
        /// Render all offscreen targets
        /// </summary>
        public virtual void OffscreenRender()
        {
            SceneManager.Instance.DrawOffscreenTargets(m_graphicsManager, (float)m_gameTime);            
        }

        //---------------------------------------------------------------------------

        #region IVRApp Members

        GraphicsDevice IVRApp.GraphicsDevice
        {
            get { return GraphicsDevice; }
        }

        Microsoft.Xna.Framework.Content.ContentManager IVRApp.Content
        {
            get { return Content; }
        }
        #endregion
    }
}
