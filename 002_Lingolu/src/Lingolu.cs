/*
 * Runs the game. The constructor loads the level list from XML, fits the world box to the camera's
 * view and publishes global properties. Initialize registers the shader effects by name, creates
 * the fish tank sized to that box and pushes the opening states. Each UpdateGame turns a fresh
 * Escape or Back press into deactivating the top state, saves rankings and exits once the state
 * stack is empty, and in stereo mode rocks the global transform slightly. DrawScene draws the
 * scene, the effect events and the optional background cube while holding the factory's graphics
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Zennetor;
using Zennetor.Graphics;
using Camera=Zennetor.Graphics.Camera;

namespace Lingolu
{
    public class Lingolu : VRGame
    {
        /// <summary>
        /// Created from the factory in Initialize, scaled to the world box and updated every frame.
        /// </summary>
        private Dynob m_fishTank;
        protected MatrixProperty m_globalTransform;
        private Zennetor.Navigation.ViewerControls viewerControls;
        private GamePadCamera m_gamePadCamera;
        private BoolProperty m_inEditModeProp;
        private BoolProperty m_stereoModeProp;
        private BoolProperty m_renderBackGroundCubeProp;
        private List<LevelDesc> m_levels=new List<LevelDesc>();

        /// <summary>
        /// Recomputed each frame only while stereo mode is not Mono.
        /// </summary>
        private Quaternion m_globalWaver = Quaternion.Identity;
        private float m_previousGameTime;
        private BackGroundCube m_backGroundCube=new BackGroundCube();

        public Lingolu()
        {
            string levelFileName = "lingolu.xml";

            GameDataLoader gameDataLoader = new GameDataLoader();
            // Fills m_levels, which Initialize later hands to the main menu.
            gameDataLoader.LoadGameData(levelFileName, m_levels);

            InitializeViewSettings();

            m_renderBackGroundCubeProp = new BoolProperty();
            m_renderBackGroundCubeProp.InitialValue = false;
            m_renderBackGroundCubeProp.Value = false;
            m_renderBackGroundCubeProp.Name = "renderBackGroundCube";
            GlobalProperties.Instance.AddProperty(m_renderBackGroundCubeProp);

            m_inEditModeProp = (BoolProperty)GlobalProperties.Instance.GetPropertyByName("inEditMode");


            // The factory needs content and graphics before any Create call, such as the fish tank
            // in Initialize.
            DynobFactory.Instance.ContentManager = Content;
            DynobFactory.Instance.GraphicsManager = m_graphicsManager;


            // Updates run at a variable rate, and presentation is tied to the vertical retrace.
            IsFixedTimeStep = false; 
            m_graphicsManager.SynchronizeWithVerticalRetrace = true;
        }

        public void InitializeViewSettings()
        {
            m_stereoModeProp = (BoolProperty)GlobalProperties.Instance.GetPropertyByName("stereoMode");

            // The eye sits only 0.6 from the origin, so the near plane is kept very small.
            m_camera.NearPlaneDistance = 0.001f;

            m_stereoModeProp.Value = false;
            m_stereoModeProp.InitialValue = false;
            m_camera.EyePosition = new Vector3(0, 0, 0.6f);
            m_camera.FieldOfView = 0.6f;
            m_camera.UpdateProjectionMatrix();

            Vector3Property worldMinProp = (Vector3Property)GlobalProperties.Instance.GetPropertyByName("worldMin");
            Vector3Property worldMaxProp = (Vector3Property)GlobalProperties.Instance.GetPropertyByName("worldMax");

            // Half-height of the visible area at the back of the world: tan(fov/2) times the
            // distance from the eye. With fov 0.6, tan(0.3) ≈ 0.309. If worldMin.Z were -0.5, the
            // distance would be |0.6 - 0.005 - 0.5| = 0.095, giving a half-height of about 0.029.
            float halfHeight = (float)Math.Tan(m_camera.FieldOfView/2)*(Math.Abs(m_camera.EyePosition.Z-0.005f +  worldMinProp.Value.Z));

            // With a 16:9 aspect ratio, a half-height of 0.029 gives a half-width of about 0.052.
            float halfWidth = halfHeight * m_camera.AspectRatio;

            // Only X and Y take the fitted extents; the Z range comes from the existing
            // properties.
            Vector3 worldMin = new Vector3(-halfWidth, -halfHeight, worldMinProp.Value.Z);
            Vector3 worldMax = new Vector3(halfWidth, halfHeight, worldMaxProp.Value.Z);

            worldMinProp.Value = worldMin;
            worldMaxProp.Value = worldMax;
            worldMinProp.InitialValue = worldMin;
            worldMaxProp.InitialValue = worldMax;

            Vector3 size = worldMax - worldMin;

            // Scale is applied before the translation, so the unit cube maps onto the world box:
            // (0,0,0) goes to worldMin and (1,1,1) to worldMax.
            Matrix toRealWorldPosition = Matrix.CreateScale(size) * Matrix.CreateTranslation(worldMin);
            MatrixProperty globalTransform = new MatrixProperty(toRealWorldPosition);
            globalTransform.Name = "toRealWorldPosition";
            GlobalProperties.Instance.AddProperty(globalTransform);
            // This is a different property from the one just added; UpdateGame resets its value to
            // identity every frame.
            m_globalTransform = (MatrixProperty)GlobalProperties.Instance.GetPropertyByName("globalTransform");
        }

        protected override void Initialize()
        {
            viewerControls = new Zennetor.Navigation.ViewerControls(m_camera);
            m_gamePadCamera = new GamePadCamera(m_camera, this);
            // Added before base.Initialize so that it is among the components the base class
            // initializes.
            Components.Add(new GamerServicesComponent(this));
            base.Initialize();

            // Each effect goes through the same steps: build it, load its shader, set an identity
            // model matrix, and register it under a key equal to its Id. Other code finds effects
            // by that key; CounterShape, for one, fetches "CounterEffect".
            RayLineEffect rayLineEffect = new RayLineEffect();
            rayLineEffect.Id = "RayLine";
            rayLineEffect.SetupShader(Content, m_graphicsManager);
            rayLineEffect.SetModelMatrix(Matrix.Identity);
            SceneManager.Instance.Effects.Add("RayLine", rayLineEffect);

            GridEffect gridEffect = new GridEffect();
            gridEffect.Id = "Grid";
            gridEffect.SetupShader(Content, m_graphicsManager);
            gridEffect.SetModelMatrix(Matrix.Identity);
            SceneManager.Instance.Effects.Add("Grid", gridEffect);

            DoubleFlatTextureEffect doubleFlatTextureEffect = new DoubleFlatTextureEffect();
            doubleFlatTextureEffect.Id = "CounterEffect";
            doubleFlatTextureEffect.SetupShader(Content, m_graphicsManager);
            doubleFlatTextureEffect.SetModelMatrix(Matrix.Identity);
            SceneManager.Instance.Effects.Add("CounterEffect", doubleFlatTextureEffect);

            NeonEffect neonEffect = new NeonEffect();
            neonEffect.Id = "Neon";
            neonEffect.SetupShader(Content, m_graphicsManager);
            neonEffect.SetModelMatrix(Matrix.Identity);
            SceneManager.Instance.Effects.Add("Neon", neonEffect);

            LightningEffect lightningEffect = new LightningEffect();
            lightningEffect.Id = "Lightning";
            lightningEffect.SetupShader(Content, m_graphicsManager);
            lightningEffect.SetModelMatrix(Matrix.Identity);
            SceneManager.Instance.Effects.Add("Lightning", lightningEffect);

            FlatTextureEffect flatTextureEffect = new FlatTextureEffect();
            flatTextureEffect.Id = "FlatTexture";
            flatTextureEffect.SetupShader(Content, m_graphicsManager);
            flatTextureEffect.SetModelMatrix(Matrix.Identity);
            SceneManager.Instance.Effects.Add("FlatTexture", flatTextureEffect);

            GlowEffect glowEffect = new GlowEffect();
            glowEffect.Id = "Glow";
            glowEffect.SetupShader(Content, m_graphicsManager);
            glowEffect.SetModelMatrix(Matrix.Identity);
            SceneManager.Instance.Effects.Add("Glow", glowEffect);

            LightningGlowEffect lightningGlowEffect = new LightningGlowEffect();
            lightningGlowEffect.Id = "LightningGlow";
            lightningGlowEffect.SetupShader(Content, m_graphicsManager);
            lightningGlowEffect.SetModelMatrix(Matrix.Identity);
            SceneManager.Instance.Effects.Add("LightningGlow", lightningGlowEffect);

            ParticleEffect particleEffect = new ParticleEffect();
            particleEffect.Id = "ParticleEffect";
            particleEffect.SetupShader(Content, m_graphicsManager);
            particleEffect.SetModelMatrix(Matrix.Identity);
            SceneManager.Instance.Effects.Add("ParticleEffect", particleEffect);


            ReflectionEffect reflectionEffect = new ReflectionEffect();
            reflectionEffect.Id = "Reflection";
             reflectionEffect.SetupShader(Content, m_graphicsManager);
             reflectionEffect.SetModelMatrix(Matrix.Identity);
             SceneManager.Instance.Effects.Add("Reflection", reflectionEffect);

            // Text textures must be ready before any CounterShape builds its digits.
            TextToTexture.Instance.Initialize(Content, m_graphicsManager);

            // Global properties are reset before the fish tank is made, and the world extents are
            // read only after that.
            GlobalProperties.Instance.Reset();

            m_fishTank = DynobFactory.Instance.Create("fishTank");
            m_fishTank.Initialize();
            m_fishTank.OnStart();

            Vector3 worldMin = ((Vector3Property) GlobalProperties.Instance.GetPropertyByName("worldMin")).Value;
            Vector3 worldMax = ((Vector3Property)GlobalProperties.Instance.GetPropertyByName("worldMax")).Value;
            Vector3 worldSize=worldMax-worldMin;
            Vector3Property fishTankScaleProp = (Vector3Property) m_fishTank.GetPropertyByName("scale");
            // Stretches the tank to cover the whole world box.
            fishTankScaleProp.Value = worldSize;

            // States are pushed in reverse order: RalvoRioState, pushed last, is on top and is
            // what Peek returns, with the splash screen below it and the main menu at the bottom.
            MainMenuState mainMenuState = new MainMenuState();
            mainMenuState.Initialize(Content, m_gameState, m_levels,this);
            m_gameState.Push(mainMenuState);

            SplashScreenState splashScreenState = new SplashScreenState();
            m_gameState.Push(splashScreenState);

            RalvoRioState ralvorioState = new RalvoRioState();
            m_gameState.Push(ralvorioState);

            // Sound is set up after the states are pushed; SplashScreenState plays its logo sound
            // from OnStart, not from its constructor.
            SoundManager.Instance.Initialize(Content);

            m_backGroundCube.Initialize(Content,m_graphicsManager,m_camera);

        }

        protected override void LoadContent()
        {
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Set once Escape or Back has acted, so holding the key closes only one state; cleared
        /// when the key or button is seen released.
        /// </summary>
        private bool m_waitEscUp = false;
        private bool m_waitBackButtonUp = false;       

        protected override void UpdateGame(float gameTime)
        {
            bool quitInVRmode = false;

            KeyboardState keyboardState = Keyboard.GetState();
            if (keyboardState.IsKeyUp(Keys.Escape))
            {
                m_waitEscUp = false;
            }

            GamePadState gamePadState = GamePad.GetState(PlayerInfo.Instance.Index);
            GamePadButtons gamePadButtons = gamePadState.Buttons;

            if (gamePadButtons.Back!=ButtonState.Pressed)
            {
                m_waitBackButtonUp = false;
            }

            // An empty stack means every state has ended, so rankings are saved and the game
            // exits.
            if (m_gameState.Count == 0)
            {
                Advancement.Instance.SaveRankingData();
                Exit();
            }

            // A fresh press of Back or Escape deactivates the top state.
            if ((GamePad.GetState(PlayerInfo.Instance.Index).Buttons.Back == ButtonState.Pressed && !m_waitBackButtonUp) ||
                (Keyboard.GetState().IsKeyDown(Keys.Escape) && !m_waitEscUp))
            {
                if (!quitInVRmode)
                {
                    m_waitEscUp = true;
                    m_waitBackButtonUp = true;
                    // Only when more than one state remains, so Escape and Back never deactivate
                    // the bottom state.
                    if (m_gameState.Count > 1)
                    {
                        m_gameState.Peek().Active = false;
                    }
                }
            }

            // Reset every frame so that the waver below does not pile up across frames.
            m_globalTransform.Value = Matrix.Identity;

            viewerControls.Update(gameTime);
            m_gamePadCamera.Update(gameTime);

            if (m_stereoMode != StereoViewMode.Mono)
            {
                float strength = 0.02f;
                float speed = 1.7f;

                // gameTime is in milliseconds; t is in seconds. Each angle is a sum of two sines
                // in [-2, 2], so with strength 0.02 the tilt on each axis stays within ±0.04 rad.
                float t = gameTime / 1000.0f;
                // At t = 0, angleX = sin(0) + sin(1) ≈ 0.84 and angleY = sin(2) + sin(0.5) ≈ 1.39,
                // a tilt of about 0.017 rad around X and 0.028 rad around Y.
                float angleX = (float)(Math.Sin(t * speed) + Math.Sin(t * speed * 0.3 + 1));
                float angleY = (float)(Math.Sin(t * speed + 2.0f) + Math.Sin(t * speed * 0.3 + 0.5));

                m_globalWaver = Quaternion.CreateFromAxisAngle(Vector3.UnitX, angleX * strength) * Quaternion.CreateFromAxisAngle(Vector3.UnitY, angleY * strength);
                // Multiplied into the identity just set, so the global transform becomes exactly
                // this rotation.
                m_globalTransform.Value *= Matrix.CreateFromQuaternion(m_globalWaver);
            }

            EffectEventManager.Instance.Update(gameTime);
            m_fishTank.UpdateValue(gameTime);

            // The background cube is updated and drawn only while the renderBackGroundCube
            // property, false at start, is true.
            if (m_renderBackGroundCubeProp.Value)
            {
                m_backGroundCube.Update(gameTime);
            }

            m_previousGameTime = gameTime;
        }

        public override void DrawScene()
        {
            // Holds the factory's graphics lock for the whole draw, so code that takes the same
            // lock cannot run alongside it.
            lock (DynobFactory.Instance.GraphicLock)
            {
                base.DrawScene();
                EffectEventManager.Instance.Draw(m_graphicsManager, m_camera);

                if (m_renderBackGroundCubeProp.Value)
                {
                    m_backGroundCube.Draw(m_graphicsManager, m_camera, (float)m_gameTime);
                }
            }
        }
    }

}
