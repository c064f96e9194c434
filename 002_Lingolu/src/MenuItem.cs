/*
 * Two classes live here: a menu entry drawn as a neon frame, a glow frame and a noisy textured
 * plane that share one transform, and a game state that runs a single level. The level state is
 * built with Initialize, which loads the player, ranking objects, rings and obstacles for the
 * level id already set on it. After that, Update steps a state machine that goes from a start
 * prompt through timed play to a won, lost or exploding result, and Draw queues the visible
 * shapes. Moving to the next level builds a new state and swaps it in on the game-state stack that
 * all levels share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zennetor;
using Zennetor.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Lingolu
{
    /// <summary>
    /// Initialize must run before ImageTexture is set or SelectionChanged, Update or Draw is
    /// called, because those dereference the shapes and materials that Initialize creates.
    /// </summary>
    public class MenuItem
    {
        protected XnaModelShape m_frameShape;
        protected XnaModelShape m_frameGlowShape;
        protected XnaModelShape m_planeShape;
        protected Vector3 m_color;
        /// <summary>
        /// Callback run by ItemSelect. Initialize stores it, and calling ItemSelect before that
        /// dereferences null.
        /// </summary>
        protected Action m_itemSelect;
        /// <summary>
        /// Alpha from the last Update call. It becomes the fourth component of all three material
        /// colors.
        /// </summary>
        private float m_alpha = 1.0f;

        private Vector3 m_center;
        /// <summary>
        /// Offset at zero angle that Update rotates around the Y axis to place the item.
        /// </summary>
        private Vector3 m_startPosition;

        protected string m_name;
        protected string m_description;
        protected string m_image;
        protected Texture2D m_imageTexture;

        protected Vector3 m_translation;
        protected Vector3 m_scale = Vector3.One;

        protected LevelDesc m_levelDesc;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        public string Image
        {
            get { return m_image; }
            set { m_image = value; }
        }

        /// <summary>
        /// The setter also pushes the texture into the plane's material, so the next draw shows it.
        /// It needs the plane shape from Initialize.
        /// </summary>
        public Texture2D ImageTexture
        {
            get { return m_imageTexture; }
            set 
            {
                m_imageTexture = value;
                (m_planeShape.Material as FlatTextureMaterial).Texture = value;
            }
        }

        public Vector3 Scale
        {
            get { return m_scale; }
            set { m_scale = value; }
        }

        public Vector3 Translation
        {
            get { return m_translation; }
            set { m_translation = value; }
        }

        public LevelDesc LevelDesc
        {
            get { return m_levelDesc; }
            set { m_levelDesc = value; }
        }

        /// <summary>
        /// The frame model is loaded twice, once with the Neon effect and once with the Glow
        /// effect, and the plane uses FlatTexture with noise on. All three share the same teal
        /// color. Shapes load through the DynobFactory content manager, not the content argument.
        /// </summary>
        public void Initialize(
            ContentManager content,
            Action itemSelect)
        {
            m_itemSelect = itemSelect;

            m_center = new Vector3(0, 0.075f, 0.15f);
            m_startPosition = new Vector3(0, 0, 0.1f);
            m_color = new Vector3(0, 0.55f, 0.55f);

            var material = new ColorMaterial();
            material.Color = new Vector4(m_color, 1.0f);
            material.Initialize(SceneManager.Instance.Effects["Neon"]);
            m_frameShape = new XnaModelShape();
            m_frameShape.Material = material;
            m_frameShape.Initialize(DynobFactory.Instance.ContentManager, DynobFactory.Instance.GraphicsManager, "menu_frame");

            var glowMaterial = new ColorMaterial();
            glowMaterial.Color = new Vector4(m_color, 1.0f);
            glowMaterial.Initialize(SceneManager.Instance.Effects["Glow"]);
            m_frameGlowShape = new XnaModelShape();
            m_frameGlowShape.Material = glowMaterial;
            m_frameGlowShape.Initialize(DynobFactory.Instance.ContentManager, DynobFactory.Instance.GraphicsManager, "menu_frame");

            var textureMaterial = new FlatTextureMaterial();
            textureMaterial.Color = new Vector4(m_color, 1.0f);
            textureMaterial.HasNoise = true;
            textureMaterial.Texture = m_imageTexture;
            textureMaterial.Initialize(SceneManager.Instance.Effects["FlatTexture"]);
            m_planeShape = new XnaModelShape();
            m_planeShape.Material = textureMaterial;
            m_planeShape.Initialize(DynobFactory.Instance.ContentManager, DynobFactory.Instance.GraphicsManager, "menu_plane");
        }

        /// <summary>
        /// A single static generator shared by every menu item.
        /// </summary>
        private static Random m_random = new Random();

        /// <summary>
        /// A selected item gets noise speed 1 and an unselected one a value from
        /// m_random.Between(7f, 10f). Then, with a 50% chance, the sign is flipped, so a selected
        /// item ends at 1 or -1.
        /// </summary>
        public void SelectionChanged(bool selected)
        {
            if (selected)
            {
                (m_planeShape.Material as FlatTextureMaterial).NoiseSpeed = 1.0f;
            }
            else
            {
                (m_planeShape.Material as FlatTextureMaterial).NoiseSpeed = 
                    m_random.Between(7f, 10f);
            }

            if (m_random.NextDouble() > 0.5)
            {
                (m_planeShape.Material as FlatTextureMaterial).NoiseSpeed =
                    (m_planeShape.Material as FlatTextureMaterial).NoiseSpeed * -1;
            }
        }

        /// <summary>
        /// Rotates (0, 0, 0.1) about Y by angle, then stretches X by 1.3, so items trace an
        /// ellipse. For example, angle 0 gives (0, 0, 0.1), and angle π/2 gives (0.1, 0, 0) scaled
        /// to (0.13, 0, 0). Alpha is written into all three materials on each call.
        /// </summary>
        public void Update(float angle, float alpha)
        {
            m_translation = Vector3.Transform(m_startPosition,
                Matrix.CreateFromAxisAngle(Vector3.UnitY, angle) * Matrix.CreateScale(1.3f, 1f, 1f));
            m_alpha = alpha;

            (m_planeShape.Material as FlatTextureMaterial).Color = new Vector4(m_color, m_alpha);
            (m_frameShape.Material as ColorMaterial).Color = new Vector4(m_color, m_alpha);
            (m_frameGlowShape.Material as ColorMaterial).Color = new Vector4(m_color, m_alpha);
        }

        /// <summary>
        /// Sets the translation directly. The next Update call overwrites it with the elliptical
        /// position.
        /// </summary>
        public void UpdatePosition(Vector3 position)
        {
            m_translation = position;
        }

        /// <summary>
        /// Scale is multiplied by 0.01 before translation, so the default Vector3.One draws the
        /// models at one hundredth of their size. The frame, glow and plane get the same matrix and
        /// are queued in that order.
        /// </summary>
        public void Draw(GraphicsDeviceManager graphics, Zennetor.Graphics.Camera camera)
        {
            var transform = Matrix.CreateScale(m_scale * 0.01f);
            transform *= Matrix.CreateTranslation(m_translation);
            m_frameShape.Transform = transform;
            m_frameGlowShape.Transform = transform;
            m_planeShape.Transform = transform;
            SceneManager.Instance.EnqueShape(m_frameShape);
            SceneManager.Instance.EnqueShape(m_frameGlowShape);
            SceneManager.Instance.EnqueShape(m_planeShape);
        }

        public void ItemSelect()
        {
            m_itemSelect.Invoke();
        }
    }

    /// <summary>
    /// Drives one level. The countdown, the input wait flags and the PlayState decide what Update
    /// and Draw do each frame.
    /// </summary>
    public class LingoluLevelState : GameState
    {
        private BoolProperty m_renderBackGroundCubeProp;

        /// <summary>
        /// -1 means no dialog is open. ShowModalDialog and HideModalDialog keep it in step with the
        /// GuiManager.
        /// </summary>
        private int m_dialogId = -1;

        private Dynob m_player;
        private BoolProperty m_isPlaying;
        private BoolProperty m_playerBurning;
        private Dynob m_rankingA;
        private Dynob m_rankingB;
        private Dynob m_rankingC;
        /// <summary>
        /// At most one of these is set, when the level is won. OnStartLevel clears them, and they
        /// control both updating and drawing of the ranking objects.
        /// </summary>
        private bool m_showRankingA = false;
        private bool m_showRankingB = false;
        private bool m_showRankingC = false;

        private TorusManager m_torus = new TorusManager();
        private ObstacleManager m_obstacleManager = new ObstacleManager();

        private List<LevelDesc> m_levels;
        private Stack<Zennetor.GameState> m_gameState;
        private ContentManager m_content;

        /// <summary>
        /// Update moves between these states: Unstarted to Playing on a start press, Playing to Won
        /// when all rings are done, to Exploding when the player dies, or to Lost when time runs
        /// out, Exploding to Lost after 3000 ms, and Lost back to Playing on retry.
        /// </summary>
        private enum PlayState
        {
            Unstarted = 0,
            Playing,
            Exploding,
            Won,
            Lost,
            Pause
        }

        private BoolProperty m_inEditModeProp;
        /// <summary>
        /// Each wait flag is set when a transition happens while its key or button is held, so that
        /// one press is not read twice. Update clears it once the key or button is up.
        /// </summary>
        private bool m_waitKeyUp;
        private bool m_waitButtonUp;
        /// <summary>
        /// Starts true, so a B press still held from an earlier screen is not taken as leaving from
        /// the Lost state.
        /// </summary>
        protected bool m_waitBButtonUp = true;

        private PlayState m_playState;

        private Model m_planeModel;
        private Effect m_planeEffect;
        private Matrix[] m_planeBoneTransforms;

        private CounterShape m_counterShape;

        /// <summary>
        /// Passed to the counter shape when drawing. It is only ever reset to 0 here.
        /// </summary>
        private float m_colorFactor;

        /// <summary>
        /// The code treats gameTime as milliseconds: the countdown is target seconds times 1000,
        /// and the explosion lasts 3000.
        /// </summary>
        private float m_levelStartTime;
        private float m_explosionStartTime;
        private float m_lastTime;
        private float m_waitToContinue;

        private int m_countDown;
        /// <summary>
        /// Milliseconds left. m_countDown is its value in whole seconds.
        /// </summary>
        private float m_countDownFloat;
        private int m_maxLevel;

        /// <summary>
        /// Target times in seconds. C is the full countdown length, and A and B set the thresholds
        /// for the better ranks.
        /// </summary>
        protected int m_aTargetTime;
        protected int m_bTargetTime;
        protected int m_cTargetTime;

        public int ATargetTime
        { 
            get { return m_aTargetTime; }
            set { m_aTargetTime = value; }
        }

        public int BTargetTime
        { 
            get { return m_bTargetTime; }
            set { m_bTargetTime = value; }
        }

        public int CTargetTime
        {
            get { return m_cTargetTime; }
            set { m_cTargetTime = value; }
        }

        /// <summary>
        /// maxLevel bounds IsLastLevel and is passed on to each next level this state creates.
        /// </summary>
        public LingoluLevelState(int maxLevel)
        {
            m_maxLevel = maxLevel;
        }

        /// <summary>
        /// Uses the background-cube property from Initialize, so Initialize must have run first.
        /// </summary>
        public override void OnEnd()
        {
            HideModalDialog();
            SoundManager.Instance.LevelReset();
            SoundManager.Instance.StopWarning();
            m_renderBackGroundCubeProp.Value = false;
        }

        /// <summary>
        /// Runs under the graphics lock. m_levelId must already be set, because it picks the rings
        /// and obstacles to load and is written into the global currentLevel. Global properties are
        /// reset before anything reads them.
        /// </summary>
        public void Initialize(ContentManager content, 
            List<LevelDesc> levels, Stack<Zennetor.GameState> gameState)
        {
            lock (DynobFactory.Instance.GraphicLock)
            {
                m_levels = levels;
                m_gameState = gameState;

                m_content = content;

                GlobalProperties.Instance.Reset();

                ((IntProperty)GlobalProperties.Instance.GetPropertyByName("currentLevel")).Value =
                    m_levelId;

                m_player = DynobFactory.Instance.Create("player");
                m_player.Initialize();
                m_isPlaying = (BoolProperty)m_player.GetPropertyByName("isPlaying");
                m_playerBurning = (BoolProperty)m_player.GetPropertyByName("burning");
                m_player.OnStart();

                m_rankingA = DynobFactory.Instance.Create("ranking_a");
                m_rankingA.Initialize();
                m_rankingA.OnStart();

                m_rankingB = DynobFactory.Instance.Create("ranking_b");
                m_rankingB.Initialize();
                m_rankingB.OnStart();

                m_rankingC = DynobFactory.Instance.Create("ranking_c");
                m_rankingC.Initialize();
                m_rankingC.OnStart();

                m_torus.LoadAllTorus(m_levelId);
                m_obstacleManager.LoadAllObstacles(m_levelId);

                // Obstacles named waftMonster or devil have their followMovement modifier aimed at
                // the player's position property, so they move toward the player.
                foreach (var item in m_obstacleManager.ObstacleList)
                {
                    if (item.Name == "waftMonster" || item.Name == "devil")
                    {
                        var followMovement = item.GetModifierByName("followMovement") as FollowMovement;
                        followMovement.FollowPosition = (Vector3Property)m_player.GetPropertyByName("position");
                    }
                }

                // Copies the absolute bone transforms of menu_plane and replaces the effect on
                // every mesh part with MenuImageEffect.
                m_planeModel = content.Load<Model>("menu_plane");
                m_planeBoneTransforms = new Matrix[m_planeModel.Bones.Count];
                m_planeModel.CopyAbsoluteBoneTransformsTo(m_planeBoneTransforms);
                m_planeEffect = DynobFactory.Instance.ContentManager.Load<Effect>("MenuImageEffect");

                foreach (var mesh in m_planeModel.Meshes)
                {
                    foreach (var part in mesh.MeshParts)
                    {
                        part.Effect = m_planeEffect;
                    }
                }

                // All three wait flags start true, so the press that opened this level cannot
                // start it. The counter shows the full C target time until play begins.
                m_levelStartTime = -1;

                m_playState = PlayState.Unstarted;
                m_waitKeyUp = true;
                m_waitButtonUp = true;
                m_waitBButtonUp = true;
                m_countDown = m_cTargetTime;
                ShowModalDialog("Please press A to start.");

                m_inEditModeProp = (BoolProperty)GlobalProperties.Instance.GetPropertyByName("inEditMode");

                m_counterShape = new CounterShape();
                m_counterShape.Initialize(content, DynobFactory.Instance.GraphicsManager);
                // The counter sits 0.001 past the Z of worldMin and is scaled to 0.04.
                var position = new Vector3(
                    0, 0, 
                    ((Vector3Property)GlobalProperties.Instance.GetPropertyByName("worldMin")).Value.Z + 0.001f);
                m_counterShape.Transform = Matrix.CreateScale(0.04f) * Matrix.CreateTranslation(position);
                m_colorFactor = 0.0f;

                m_renderBackGroundCubeProp = (BoolProperty)GlobalProperties.Instance.GetPropertyByName("renderBackGroundCube");
            }
        }

        /// <summary>
        /// Any open dialog is hidden first, so only the newest dialog id is tracked.
        /// </summary>
        private void ShowModalDialog(string text)
        {
            if (m_dialogId != -1)
            {
                GuiManager.Instance.HideDialog(m_dialogId);
            }

            m_dialogId = GuiManager.Instance.ShowDialog(text, "dialog_frame");
        }

        private void HideModalDialog()
        {
            if (m_dialogId != -1)
            {
                GuiManager.Instance.HideDialog(m_dialogId);
            }

            m_dialogId = -1;
        }

        /// <summary>
        /// The countdown ticks in every state, and OnStartLevel resets it when play starts. While
        /// the player burns, time drains twice as fast: a 16 ms frame removes 32 ms.
        /// </summary>
        public override void Update(float gameTime)
        {
            base.Update(gameTime);

            var dt = gameTime - m_lastTime;
            m_lastTime = gameTime;

            if (m_playerBurning.Value)
            {
                m_countDownFloat -= dt * 2.0f;
            }
            else
            {
                m_countDownFloat -= dt;
            }

            if (Keyboard.GetState().IsKeyUp(Keys.Space))
            {
                m_waitKeyUp = false;
            }
            
            if (GamePad.GetState(PlayerInfo.Instance.Index).IsButtonUp(Buttons.A))
            {
                m_waitButtonUp = false;
            }

            if (GamePad.GetState(PlayerInfo.Instance.Index).IsButtonUp(Buttons.B))
            {
                m_waitBButtonUp = false;
            }

            // The start needs a fresh press. If the key or button is still down, its wait flag is
            // set again, and the player update near the end of Update stays frozen until both are
            // released.
            if (m_playState == PlayState.Unstarted)
            {
                if ((!m_waitKeyUp && Keyboard.GetState().IsKeyDown(Keys.Space)) 
                    || (!m_waitButtonUp && GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.A)))
                {
                    m_playState = PlayState.Playing;

                    if (Keyboard.GetState().IsKeyDown(Keys.Space))
                    {
                        m_waitKeyUp = true;
                    }

                    if (GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.A))
                    {
                        m_waitButtonUp = true;
                    }

                    HideModalDialog();
                    OnStartLevel(gameTime);
                }

            }
            else if (m_playState == PlayState.Lost)
            {
                GamePad.SetVibration(PlayerInfo.Instance.Index, 0, 0);
                if ((!m_waitKeyUp && Keyboard.GetState().IsKeyDown(Keys.Space))
                    || (!m_waitButtonUp && GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.A)
                    && gameTime >= m_waitToContinue))
                {
                    m_playState = PlayState.Playing;
                    HideModalDialog();

                    m_player.Reset();
                    m_player.Initialize();
                    m_player.Dead = false;

                    m_torus.Reset();
                    m_obstacleManager.Reset();

                    m_colorFactor = 0.0f;

                    if (Keyboard.GetState().IsKeyDown(Keys.Space))
                    {
                        m_waitKeyUp = true;
                    }

                    if (GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.A))
                    {
                        m_waitButtonUp = true;
                    }

                    OnStartLevel(gameTime);
                }
                else if (Keyboard.GetState().IsKeyDown(Keys.Back)
                    || (!m_waitBButtonUp && GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.B)))
                {
                    // Back, or a fresh B press, deactivates this state.
                    m_active = false;
                }
            }
            else if (m_playState == PlayState.Won)
            {
                GamePad.SetVibration(PlayerInfo.Instance.Index, 0, 0);
                if ((!m_waitKeyUp && Keyboard.GetState().IsKeyDown(Keys.Space))
                    || (!m_waitButtonUp && GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.A)
                    && gameTime >= m_waitToContinue))
                {
                    HideModalDialog();

                    // The state ends instead of loading the next level on the last level, or in
                    // trial mode once m_levelId is 5 or more.
                    if (IsLastLevel() ||
                        (SysIndependent.Instance.IsTrialMode() && m_levelId >= 5))
                    {
                        m_active = false;
                    }
                    else
                    {
                        // Passing true pops the top state from the shared stack before the new
                        // level is pushed.
                        LoadLevelById(m_levelId + 1, true);
                    }
                }
                else if (Keyboard.GetState().IsKeyDown(Keys.Back)
                    || GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.B))
                {
                    HideModalDialog();
                    m_active = false;
                } 
            }

            // Rings and obstacles animate every frame, whatever the play state.
            m_torus.UpdateValue(gameTime);
            m_obstacleManager.UpdateValue(gameTime);

            if (m_playState == PlayState.Playing)
            {
                m_torus.TestFlythrough(m_player, gameTime);

                // The value is rounded up, so 9001 ms left shows 10 and already starts the
                // warning. StartWarning is called on every frame while at or below 10.
                m_countDown = (int)Math.Ceiling(m_countDownFloat / 1000.0f);
                if (m_countDown <= 10)
                {
                    SoundManager.Instance.StartWarning();
                }

                if (m_torus.Completed)
                {
                    m_playState = PlayState.Won;
                    OnEndLevel(gameTime);

                    if (Keyboard.GetState().IsKeyDown(Keys.Space))
                    {
                        m_waitKeyUp = true;
                    }

                    if (GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.A))
                    {
                        m_waitButtonUp = true;
                    }

                    // Show ranking
                    if (m_countDown > m_cTargetTime - m_aTargetTime)
                    {
                        m_showRankingA = true;
                        Advancement.Instance.SetNewRanking(m_levelId - 1, 3, (float)m_cTargetTime - m_countDownFloat / 1000.0f);
                    }
                    else if (m_countDown > m_cTargetTime - m_bTargetTime)
                    {
                        m_showRankingB = true;
                        Advancement.Instance.SetNewRanking(m_levelId - 1, 2, (float)m_cTargetTime - m_countDownFloat / 1000.0f);
                    }
                    else
                    {
                        m_showRankingC = true;
                        Advancement.Instance.SetNewRanking(m_levelId - 1, 1, (float)m_cTargetTime - m_countDownFloat / 1000.0f);
                    }

                    if (IsLastLevel())
                    {
                        ShowModalDialog("              Level Cleared!\nYou finished this Stage! Press A");
                        // ElementAt(1) on a Stack counts from the top, so this deactivates the
                        // state just below the top one.
                        m_gameState.ElementAt(1).Active = false;
                    }
                    else
                    {
                        ShowModalDialog("  Level Cleared!\nA: next - B: menu");
                    }

                    
                }
                else
                {
                    // A death only records the time and switches to Exploding. The Lost dialog
                    // follows once the explosion delay passes.
                    m_obstacleManager.CollisionTest(m_player);
                    if (m_player.Dead)
                    {
                        m_explosionStartTime = gameTime;
                        m_playState = PlayState.Exploding;
                    }
                
                    // Running out of time ends the level at once, with the counter clamped to 0.
                    if (m_countDown < 1)
                    {
                        m_countDown = 0;

                        OnEndLevel(gameTime);
                        m_playState = PlayState.Lost;
                        ShowModalDialog("!!!YOU FAILED!!!\nA: retry  B: menu");

                        if (Keyboard.GetState().IsKeyDown(Keys.Space))
                        {
                            m_waitKeyUp = true;
                        }

                        if (GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.A))
                        {
                            m_waitButtonUp = true;
                        }
                    }
                }
            }

            // For 3000 ms after death the player is not updated, but it is still drawn.
            if (m_playState == PlayState.Exploding)
            {
                var elapsed = gameTime - m_explosionStartTime;
                if (elapsed > 3000)
                {
                    OnEndLevel(gameTime);
                    m_playState = PlayState.Lost;
                    ShowModalDialog("!!!YOU WERE KILLED!!!\n    A: retry  B: menu");

                    if (Keyboard.GetState().IsKeyDown(Keys.Space))
                    {
                        m_waitKeyUp = true;
                    }

                    if (GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.A))
                    {
                        m_waitButtonUp = true;
                    }
                }
            }
            else if (m_playState == PlayState.Playing && !m_waitKeyUp && !m_waitButtonUp)
            {
                m_player.UpdateValue(gameTime);
            }

            // Ranking objects animate only after the matching rank was earned.
            if (m_showRankingA)
            {
                m_rankingA.UpdateValue(gameTime);
            }

            if (m_showRankingB)
            {
                m_rankingB.UpdateValue(gameTime);
            }

            if (m_showRankingC)
            {
                m_rankingC.UpdateValue(gameTime);
            }
        }

        /// <summary>
        /// The countdown is loaded as the C target in milliseconds, so 60 becomes 60000 and shows
        /// 60.
        /// </summary>
        private void OnStartLevel(float gameTime)
        {
            m_obstacleManager.OnStart();
            m_isPlaying.Value = true;
            m_levelStartTime = gameTime;
            m_countDownFloat = m_cTargetTime * 1000;
            m_countDown = (int)Math.Round(m_countDownFloat / 1000.0f);
            m_playerBurning.Value = false;

            m_showRankingA = false;
            m_showRankingB = false;
            m_showRankingC = false;
        }

        /// <summary>
        /// Sets the 500 ms delay before a gamepad A press can continue, and stops the warning and
        /// level sounds.
        /// </summary>
        private void OnEndLevel(float gameTime)
        {
            m_waitToContinue = gameTime + 500.0f;
            m_obstacleManager.OnEnd();
            m_isPlaying.Value = false;
            m_playerBurning.Value = false;
            SoundManager.Instance.LevelReset();
            SoundManager.Instance.StopWarning();
        }

        public override void OnStart(float gameTime)
        {
            base.OnStart(gameTime);
            // The background cube is turned on here and off again in OnEnd.
            m_renderBackGroundCubeProp.Value = true;
        }

        public override void Draw(GraphicsDeviceManager graphics, Zennetor.Graphics.Camera camera)
        {
            m_counterShape.UpdateCounter(m_countDown, m_colorFactor);
            SceneManager.Instance.EnqueShape(m_counterShape);

            m_torus.Draw(graphics, camera);

            if (m_showRankingA)
            {
                m_rankingA.Draw(graphics, camera);
            }

            if (m_showRankingB)
            {
                m_rankingB.Draw(graphics, camera);
            }

            if (m_showRankingC)
            {
                m_rankingC.Draw(graphics, camera);
            }

            m_obstacleManager.Draw(graphics, camera);

            // The player is hidden in Lost and Won. It is drawn in all other states, including
            // during the explosion.
            if (m_playState != PlayState.Lost && m_playState != PlayState.Won)
            {
                m_player.Draw(graphics, camera);
            }
        }

        /// <summary>
        /// Returns false and changes nothing when no level description has this id. Otherwise the
        /// new state is fully initialized before it is pushed, and it shares this state's content
        /// manager, level list and stack.
        /// </summary>
        public bool LoadLevelById(int levelId, bool killCurrentState)
        {
            var levelDesc = m_levels.FirstOrDefault(l => l.LevelId == levelId);
            if (levelDesc == null)
            {
                return false;
            }

            // Load next level
            var nextLevel = new LingoluLevelState(m_maxLevel);
            nextLevel.LevelId = levelId;
            nextLevel.Name = ((StringProperty)levelDesc.GetPropertyByName("name")).Value;
            nextLevel.ATargetTime = ((IntProperty)levelDesc.GetPropertyByName("aTargetTime")).Value;
            nextLevel.BTargetTime = ((IntProperty)levelDesc.GetPropertyByName("bTargetTime")).Value;
            nextLevel.CTargetTime = ((IntProperty)levelDesc.GetPropertyByName("cTargetTime")).Value;
            nextLevel.Initialize(m_content, m_levels, m_gameState);

            // Enqueue to GameState list
            if (m_gameState.Count > 0)
            {
                // This pops whatever state is on top and calls its OnEnd. With the stack empty,
                // the new level is just pushed.
                if (killCurrentState)
                {
                    m_gameState.Pop().OnEnd();
                }
            }
            m_gameState.Push(nextLevel);

            return true;
        }

        /// <summary>
        /// True when the next id would exceed m_maxLevel or has no description. For example, with
        /// maxLevel 10, level 10 is last.
        /// </summary>
        private bool IsLastLevel()
        {
            return (m_levelId + 1 > m_maxLevel) || (m_levels.FirstOrDefault(l => l.LevelId == m_levelId + 1) == null);
        }
    }
}
