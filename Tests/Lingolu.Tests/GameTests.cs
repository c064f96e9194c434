using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Zennetor;
using Zennetor.Graphics;

namespace Lingolu.Tests
{
    /// <summary>
    /// Each scenario runs in the real game (see GameHost). Menus run on the game's clock; states
    /// that a scenario makes itself get their times from it, in milliseconds like the game's.
    /// </summary>
    public class GameTests
    {
        [Theory]
        [InlineData(nameof(StartReachesMainMenu))]
        [InlineData(nameof(StagesOpenAtTheirScores))]
        [InlineData(nameof(TrialLocksLevelsAboveFive))]
        [InlineData(nameof(ToriCountInIdOrder))]
        [InlineData(nameof(ObstaclesActByKind))]
        [InlineData(nameof(FinishTimeGivesGrade))]
        [InlineData(nameof(LastLevelLeavesTheStateBelow))]
        [InlineData(nameof(DevilHitsWhereItIsDrawn))]
        [InlineData(nameof(CounterShowsAFirstZero))]
        [InlineData(nameof(MenuGlowFollowsItsFrame))]
        public void InGame(string scenario)
        {
            GameHost.Run(scenario);
        }

        [Theory]
        [InlineData(nameof(ViewModesSwitchWindow))]
        [InlineData(nameof(AlphaShapesDrawBlended))]
        [InlineData(nameof(GraphicsResourcesOfPlainInput))]
        [InlineData(nameof(DeviceServiceResetsToControlSize))]
        [InlineData(nameof(BackBufferTakesWindowSize))]
        public void InGameGraphics(string scenario)
        {
            GameHost.Run(scenario);
        }

        // Each mode gets its own window and camera mode, and the game draws frames through it.
        public static IEnumerable<object> ViewModesSwitchWindow(Lingolu game)
        {
            yield return null;
            foreach (StereoViewMode mode in new[] { StereoViewMode.FieldInterlaced, StereoViewMode.LineInterlaced })
            {
                game.SetViewMode(mode);
                Assert.Equal(mode, game.Camera.StereoMode);
                Assert.Equal(mode == StereoViewMode.FieldInterlaced ? typeof(FieldInterlacedRenderWindow) : typeof(LineInterlacedRenderWindow), game.RenderWindow.GetType());
                yield return Frames(100);
            }
        }

        public static IEnumerable<object> AlphaShapesDrawBlended(Lingolu game)
        {
            yield return null;
            FlatTextureMaterial material = new FlatTextureMaterial();
            material.Initialize(SceneManager.Instance.Effects["FlatTexture"]);
            BlendProbe shape = new BlendProbe { Material = material };
            SceneManager.Instance.EnqueAlphaShape(shape);
            SceneManager.Instance.Draw(game.GraphicsManager, game.Camera, 0);
            SceneManager.Instance.FrameEnd();
            Assert.Same(BlendState.AlphaBlend, shape.Drawn);
        }

        // Text of no size still gives a texture; a skinned model animates into one joint texture.
        public static IEnumerable<object> GraphicsResourcesOfPlainInput(Lingolu game)
        {
            yield return null;
            TextToTexture.Instance.SetDynamicSize();
            TextToTexture.Instance.Border = Vector2.Zero;
            Assert.NotNull(TextToTexture.Instance.CreateDefaultGui("", Color.Blue, Color.Black));

            SkinnedModel model = new SkinnedModel(game.GraphicsDevice) { JointMatrices = new[] { Matrix.Identity }, ColladaNode = new JointNode { Joint = "root" } };
            model.JointNameIndexHash["root"] = 0;
            model.Animate(0);
            Texture2D joints = model.JointsTexture;
            model.Animate(10);
            Assert.Same(joints, model.JointsTexture);
        }

        // A control's device takes the control's window and size, and a recreated device's settings.
        public static IEnumerable<object> DeviceServiceResetsToControlSize(Lingolu game)
        {
            yield return null;
            GraphicsDeviceService service = GraphicsDeviceService.AddRef(game.Window.Handle, 200, 100);
            try
            {
                Assert.Equal(game.Window.Handle, service.GraphicsDevice.PresentationParameters.DeviceWindowHandle);
                service.ResetDevice(300, 150);
                Assert.Equal(300, service.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(150, service.GraphicsDevice.PresentationParameters.BackBufferHeight);
                service.RecreateDevice(game.Window.Handle, new PresentationParameters { BackBufferWidth = 400, BackBufferHeight = 200, RenderTargetUsage = RenderTargetUsage.PreserveContents });
                service.ResetDevice(400, 200);
                Assert.Equal(RenderTargetUsage.PreserveContents, service.GraphicsDevice.PresentationParameters.RenderTargetUsage);
            }
            finally
            {
                service.Release(true);
            }
        }

        // The device takes the size the game chose for its render window, whatever size was asked.
        public static IEnumerable<object> BackBufferTakesWindowSize(Lingolu game)
        {
            yield return null;
            game.GraphicsManager.PreferredBackBufferWidth = 800;
            game.GraphicsManager.PreferredBackBufferHeight = 600;
            game.GraphicsManager.ApplyChanges();
            Assert.Equal(game.RenderWindow.Width, game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(game.RenderWindow.Height, game.GraphicsDevice.PresentationParameters.BackBufferHeight);
        }

        private class BlendProbe : BaseShape
        {
            public BlendState Drawn;

            public override void Draw(GraphicsDeviceManager graphics)
            {
                Drawn = graphics.GraphicsDevice.BlendState;
            }
        }

        public static IEnumerable<object> StartReachesMainMenu(Lingolu game)
        {
            yield return ToMainMenu(game);
            Assert.IsType<MainMenuState>(Assert.Single(game.GameState));
            foreach (string effect in new[] { "RayLine", "Grid", "CounterEffect", "Neon", "Lightning", "FlatTexture", "Glow", "LightningGlow", "ParticleEffect", "Reflection" })
            {
                Assert.NotNull(SceneManager.Instance.Effects[effect].Shader);
            }
        }

        public static IEnumerable<object> StagesOpenAtTheirScores(Lingolu game)
        {
            // The carousel starts at Stage 1, with Buy Game last in trial mode; the stand-in
            // marketplace sells nothing.
            yield return ToMainMenu(game);
            yield return Taps(Keys.Left, Keys.Space, Keys.Right, Keys.Right);
            Assert.True(Guide.IsTrialMode);

            // Stage 2 needs 20 points and starts at level 11, stage 3 40 and 21: each is tried one
            // point short first.
            foreach (int grade in new[] { 1, 2 })
            {
                for (int level = 0; level < 19; level++)
                {
                    Advancement.Instance.SetNewRanking(level, grade, 10f);
                }
                Assert.Equal(20 * grade - 1, Advancement.Instance.GetPlayerScore());
                yield return Taps(Keys.Space);
                Assert.IsType<MainMenuState>(game.GameState.Peek());

                Advancement.Instance.SetNewRanking(19, grade, 10f);
                yield return Taps(Keys.Space);
                Assert.IsType<SelectLevelState>(game.GameState.Peek());
                Assert.Equal(10 * grade + 1, ((IntProperty)GlobalProperties.Instance.GetPropertyByName("currentLevel")).Value);
                // Escape goes back to the menu, where the next stage is one step right.
                yield return Taps(Keys.Escape, Keys.Right);
            }
        }

        public static IEnumerable<object> TrialLocksLevelsAboveFive(Lingolu game)
        {
            // Levels 5 and 6 as level 1 of the game data, each with a torus to load.
            List<LevelDesc> levels = new List<LevelDesc>();
            foreach (int id in new[] { 5, 6 })
            {
                levels.Add(new LevelDesc(XDocument.Load("lingolu.xml").Root.Element("Level")) { LevelId = id });
                GameHost.AddInstance("torus", id, new Vector3(0.5f));
            }

            Assert.IsType<LingoluLevelState>(SelectLevel(game, levels, 5));
            Assert.IsType<SelectLevelState>(SelectLevel(game, levels, 6));
            Guide.IsTrialMode = false;
            try
            {
                Assert.IsType<LingoluLevelState>(SelectLevel(game, levels, 6));
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
            yield break;
        }

        public static IEnumerable<object> ToriCountInIdOrder(Lingolu game)
        {
            // Torus 1 comes first in the list: the order is the ids'.
            int level = GameHost.FreeLevelId();
            GameHost.AddInstance("torus", level, new Vector3(0.7f, 0.5f, 0.5f), 1);
            GameHost.AddInstance("torus", level, new Vector3(0.3f, 0.5f, 0.5f), 0);
            TorusManager tori = new TorusManager();
            tori.LoadAllTorus(level);
            Dynob player = DynobFactory.Instance.Create("player");
            player.Initialize();
            Vector3Property position = (Vector3Property)player.GetPropertyByName("position");
            FloatProperty speed = (FloatProperty)player.GetPropertyByName("speed");

            // Through torus 0's drawn tube, 0.4 x its scale 0.06 from its axis: bounced, not counted.
            Vector3 size = ((Vector3Property)GlobalProperties.Instance.GetPropertyByName("worldMax")).Value - ((Vector3Property)GlobalProperties.Instance.GetPropertyByName("worldMin")).Value;
            speed.Value = 1;
            foreach (float z in new[] { 0.51f, 0.49f })
            {
                position.Value = new Vector3(0.3f + 0.4f * 0.06f / size.X, 0.5f, z);
                tori.TestFlythrough(player, 0);
            }
            Assert.Equal(-1f, speed.Value);
            Assert.Equal(0, tori.ActiveTorusIndex);

            // Through torus 1 first is through torus 0's plane outside its ring: not counted.
            foreach (int[] pass in new[] { new[] { 7, 0 }, new[] { 3, 1 }, new[] { 7, 2 } })
            {
                Assert.False(tori.Completed);
                foreach (float z in new[] { 0.52f, 0.48f })
                {
                    position.Value = new Vector3(pass[0] / 10f, 0.5f, z);
                    tori.TestFlythrough(player, 0);
                }
                Assert.Equal(pass[1], tori.ActiveTorusIndex);
            }
            Assert.True(tori.Completed);
            yield break;
        }

        public static IEnumerable<object> ObstaclesActByKind(Lingolu game)
        {
            int level = GameHost.FreeLevelId();
            Vector3 evil = new Vector3(0.2f, 0.5f, 0.5f), waft = new Vector3(0.5f, 0.2f, 0.5f), devil = new Vector3(0.5f, 0.8f, 0.5f), spike = new Vector3(0.8f, 0.5f, 0.5f);
            GameHost.AddInstance("evilSphere", level, evil);
            GameHost.AddInstance("waftMonster", level, waft);
            GameHost.AddInstance("devil", level, devil);
            GameHost.AddInstance("spikeSphere", level, spike);
            ObstacleManager obstacles = new ObstacleManager();
            obstacles.LoadAllObstacles(level);
            Dynob player = DynobFactory.Instance.Create("player");
            player.Initialize();
            Vector3Property position = (Vector3Property)player.GetPropertyByName("position");
            FloatProperty speed = (FloatProperty)player.GetPropertyByName("speed");

            position.Value = new Vector3(0.5f);
            Assert.False(obstacles.CollisionTest(player));

            // The evil sphere sends the player back.
            position.Value = evil;
            speed.Value = 1;
            Assert.True(obstacles.CollisionTest(player));
            Assert.Equal(-2.5f, speed.Value);

            // Each monster slows the player, and not again while its attack lasts: the waft monster
            // leaves the player wafting, the devil burning.
            foreach (Vector3 monster in new[] { waft, devil })
            {
                position.Value = monster;
                speed.Value = 1;
                Assert.True(obstacles.CollisionTest(player));
                Assert.False(obstacles.CollisionTest(player));
                Assert.Equal(0.4f, speed.Value, 4);
            }
            Assert.True(((BoolProperty)player.GetPropertyByName("wafting")).Value);
            Assert.True(((BoolProperty)player.GetPropertyByName("burning")).Value);

            // The spike sphere kills the player.
            Assert.False(player.Dead);
            position.Value = spike;
            Assert.True(obstacles.CollisionTest(player));
            Assert.True(player.Dead);
            yield break;
        }

        // A devil drawn at a fishtank scale of 0.5 burns the player where it is drawn, not where
        // it would be unscaled.
        public static IEnumerable<object> DevilHitsWhereItIsDrawn(Lingolu game)
        {
            int level = GameHost.FreeLevelId();
            Vector3 devil = new Vector3(0.5f, 0.8f, 0.5f);
            GameHost.AddInstance("devil", level, devil);
            ObstacleManager obstacles = new ObstacleManager();
            obstacles.LoadAllObstacles(level);
            ((FloatProperty)obstacles.ObstacleList[0].GetPropertyByName("vrFishtankScale")).Value = 0.5f;
            Dynob player = DynobFactory.Instance.Create("player");
            player.Initialize();
            Vector3Property position = (Vector3Property)player.GetPropertyByName("position");

            position.Value = devil;
            Assert.False(obstacles.CollisionTest(player));
            Matrix m = ((MatrixProperty)GlobalProperties.Instance.GetPropertyByName("toRealWorldPosition")).Value;
            Vector3 drawn = Vector3.Transform(devil, m);
            position.Value = Vector3.Transform(new Vector3(drawn.X * 0.5f, drawn.Y * 0.5f, drawn.Z), Matrix.Invert(m));
            Assert.True(obstacles.CollisionTest(player));
            Assert.True(((BoolProperty)player.GetPropertyByName("burning")).Value);
            yield break;
        }

        // Target times A 3 s, B 5 s, C 8 s; a torus a short flight ahead of the player's start.
        // The runs go from the worst grade to the best, since a level keeps its best.
        public static IEnumerable<object> FinishTimeGivesGrade(Lingolu game)
        {
            int level = GameHost.FreeLevelId();
            Dynob probe = DynobFactory.Instance.Create("player");
            Vector3 heading = Vector3.Transform(Vector3.UnitX, ((QuaternionProperty)probe.GetPropertyByName("rotation")).Value);
            GameHost.AddInstance("torus", level, ((Vector3Property)probe.GetPropertyByName("position")).Value + heading * 0.01f);

            // Out of time the level is lost: Back leaves it, and it keeps no grade.
            LingoluLevelState lost = StartLevel(game, level, 8000);
            GameHost.Hold(Keys.Back);
            lost.Update(10000);
            Assert.False(lost.Active);
            Assert.Equal(0, Advancement.Instance.RankingData.Ranking[level - 1]);

            // The flight after the wait takes about 0.2 s: done at 5.2 s is a C, 3.2 s a B, 2.7 s an A.
            foreach (int[] run in new[] { new[] { 5000, 1 }, new[] { 3000, 2 }, new[] { 2500, 3 } })
            {
                LingoluLevelState state = StartLevel(game, level, run[0]);
                GameHost.Hold(Keys.Space);
                for (float t = 1010 + run[0]; t < 2000 + run[0]; t += 10)
                {
                    state.Update(t);
                }
                Assert.Equal(run[1], Advancement.Instance.RankingData.Ranking[level - 1]);
            }
            yield break;
        }

        // Clearing the last level with the menu beneath it leaves the menu; the level stays to
        // show its result.
        public static IEnumerable<object> LastLevelLeavesTheStateBelow(Lingolu game)
        {
            int level = GameHost.FreeLevelId();
            Dynob probe = DynobFactory.Instance.Create("player");
            Vector3 heading = Vector3.Transform(Vector3.UnitX, ((QuaternionProperty)probe.GetPropertyByName("rotation")).Value);
            GameHost.AddInstance("torus", level, ((Vector3Property)probe.GetPropertyByName("position")).Value + heading * 0.01f);
            GameState menu = new GameState();
            Stack<GameState> stack = new Stack<GameState>(new[] { menu });
            LingoluLevelState state = StartLevel(game, level, 0, stack);
            stack.Push(state);

            GameHost.Hold(Keys.Space);
            for (float t = 1010; t < 2000; t += 10)
            {
                state.Update(t);
            }
            Assert.False(menu.Active);
            Assert.True(state.Active);
            yield break;
        }

        // The level's counter starts at its time limit; one whose first number is 0 shows it too.
        public static IEnumerable<object> CounterShowsAFirstZero(Lingolu game)
        {
            CounterShape counter = new CounterShape();
            counter.Initialize(game.Content, DynobFactory.Instance.GraphicsManager);
            counter.UpdateCounter(0, 0f);
            Assert.NotNull(((DoubleFlatTextureMaterial)counter.Material).LeftTexture);
            Assert.NotNull(((DoubleFlatTextureMaterial)counter.Material).RightTexture);
            yield break;
        }

        // A menu item drawn away from the origin and scaled draws its glow with its frame.
        public static IEnumerable<object> MenuGlowFollowsItsFrame(Lingolu game)
        {
            MenuItem item = new MenuItem();
            item.Initialize(game.Content, null);
            item.Translation = new Vector3(0.1f, 0.2f, 0.3f);
            item.Scale = new Vector3(1.5f);
            item.Draw(null, null);
            Func<string, Matrix> transform = name => ((XnaModelShape)typeof(MenuItem).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item)).Transform;
            Assert.Equal(transform("m_frameShape"), transform("m_frameGlowShape"));
            yield break;
        }

        /// <summary>
        /// Space starts the level at 1000 ms; the player then waits for waitMs.
        /// </summary>
        private static LingoluLevelState StartLevel(Lingolu game, int level, int waitMs, Stack<GameState> stack = null)
        {
            LingoluLevelState state = new LingoluLevelState(30) { LevelId = level, ATargetTime = 3, BTargetTime = 5, CTargetTime = 8 };
            state.Initialize(game.Content, new List<LevelDesc>(), stack ?? new Stack<GameState>(new[] { new GameState(), new GameState() }));
            GameHost.Hold();
            state.Update(990);
            GameHost.Hold(Keys.Space);
            state.Update(1000);
            GameHost.Hold();
            state.Update(1000 + waitMs);
            return state;
        }

        /// <summary>
        /// Opens stage 1 at the level as the main menu does, selects it with Space once the menu
        /// has faded in, and gives the top state then.
        /// </summary>
        private static GameState SelectLevel(Lingolu game, List<LevelDesc> levels, int level)
        {
            ((IntProperty)GlobalProperties.Instance.GetPropertyByName("currentLevel")).Value = level;
            Stack<GameState> stack = new Stack<GameState>();
            SelectLevelState select = new SelectLevelState(0);
            select.Initialize(game.Content, stack, levels);
            stack.Push(select);
            select.OnStart(0);
            GameHost.Hold();
            select.Update(1000);
            select.Update(1400);
            GameHost.Hold(Keys.Space);
            select.Update(1410);
            GameHost.Hold();
            select.Update(1800);
            return stack.Peek();
        }

        /// <summary>
        /// Each splash screen ends on a Space press that follows a release; then the menu loads
        /// the rankings, taking no input until they are loaded, and fades in.
        /// </summary>
        private static IEnumerable<object> ToMainMenu(Lingolu game)
        {
            foreach (Type splash in new[] { typeof(RalvoRioState), typeof(SplashScreenState) })
            {
                Assert.IsType(splash, game.GameState.Peek());
                GameHost.Hold();
                yield return null;
                GameHost.Hold(Keys.Space);
                while (game.GameState.Peek().GetType() == splash)
                {
                    yield return null;
                }
            }
            GameHost.Hold();
            FieldInfo loading = typeof(MainMenuState).GetField("m_loadAdvancement", BindingFlags.NonPublic | BindingFlags.Instance);
            while ((bool)loading.GetValue(game.GameState.Peek()))
            {
                yield return null;
            }
            yield return Frames(500);
        }

        /// <summary>
        /// Each key is down for one frame, then up for 500 ms: longer than a menu's moves and fades.
        /// </summary>
        private static IEnumerable<object> Taps(params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                GameHost.Hold(key);
                yield return null;
                GameHost.Hold();
                yield return Frames(500);
            }
        }

        private static IEnumerable<object> Frames(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                yield return null;
            }
        }

        [Theory]
        [InlineData(nameof(MeshPartsReadAtTheirOffsets))]
        [InlineData(nameof(ModelsDrawWithTheirEffects))]
        [InlineData(nameof(SpriteParticlesNeedNoTexture))]
        public void ModulesInGame(string scenario)
        {
            GameHost.Run(scenario);
        }

        // One vertex buffer holds three unused vertices, mesh B's triangle and mesh A's, which
        // covers the screen; each part's indices count from its own vertex offset. B's bone moves
        // it by (4, 0, 0).
        public static IEnumerable<object> MeshPartsReadAtTheirOffsets(Lingolu game)
        {
            GraphicsDevice device = game.GraphicsDevice;
            Vector3[] positions = { Vector3.Zero, Vector3.Zero, Vector3.Zero, new Vector3(10, 10, 0), new Vector3(12, 10, 0), new Vector3(10, 12, 0), new Vector3(-1, -1, 0), new Vector3(3, -1, 0), new Vector3(-1, 3, 0) };
            VertexBuffer vertices = new VertexBuffer(device, VertexPositionColor.VertexDeclaration, positions.Length, BufferUsage.None);
            vertices.SetData(positions.Select(p => new VertexPositionColor(p, Color.White)).ToArray());
            IndexBuffer indices = new IndexBuffer(device, IndexElementSize.SixteenBits, 6, BufferUsage.None);
            indices.SetData(new short[] { 0, 1, 2, 0, 1, 2 });
            ModelBone root = new ModelBone { Index = 0, Transform = Matrix.Identity };
            ModelBone moved = new ModelBone { Index = 1, Transform = Matrix.CreateTranslation(4, 0, 0), Parent = root };
            root.AddChild(moved);
            List<ModelMesh> meshes = new List<ModelMesh>();
            foreach (int[] part in new[] { new[] { 6, 0 }, new[] { 3, 3 } })
            {
                ModelMeshPart meshPart = new ModelMeshPart { VertexBuffer = vertices, IndexBuffer = indices, VertexOffset = part[0], StartIndex = part[1], NumVertices = 3, PrimitiveCount = 1 };
                meshes.Add(new ModelMesh(device, new List<ModelMeshPart> { meshPart }) { ParentBone = meshes.Count == 0 ? root : moved, BoundingSphere = BoundingSphere.CreateFromPoints(positions.Skip(part[0]).Take(3)) });
            }
            AddAsset(game, "offsetParts", new Model(device, new List<ModelBone> { root, moved }, meshes) { Root = root });
            Dynob dynob = Create("offsetParts", "<Property class='BoolProperty' name='vrFishtank' value='false' />",
                "<Module class='PhysicModel' name='physic'><Parameter name='ModelName' type='string' value='offsetParts' /></Module>" +
                "<Module class='ModelEmitterModule' name='emitter'><Parameter name='ModelName' type='string' value='offsetParts' /></Module>");

            Vector3[] expected = positions.Skip(6).Concat(positions.Skip(3).Take(3).Select(p => p + new Vector3(4, 0, 0))).ToArray();
            PhysicModel physic = (PhysicModel)dynob.GetModuleByName("physic");
            Assert.Equal(expected, physic.VertexBuffer);
            Assert.Equal(expected, ((ModelEmitterModule)dynob.GetModuleByName("emitter")).VertexBuffer);

            // The bounding sphere holds both meshes.
            BoundingSphere sphere = physic.GetBoundingSphere();
            for (int i = 0; i < expected.Length; i += 3)
            {
                Vector3 centroid = (expected[i] + expected[i + 1] + expected[i + 2]) / 3;
                Assert.Equal(ContainmentType.Contains, sphere.Contains(Vector3.Transform(centroid, physic.GetTransform())));
            }

            // Drawn in clip space, mesh A fills the target.
            XnaModelShape shape = new XnaModelShape { Material = new ColorMaterial() };
            shape.Material.Initialize(SceneManager.Instance.Effects["Neon"]);
            shape.Initialize(game.Content, DynobFactory.Instance.GraphicsManager, "offsetParts");
            RenderTarget2D target = new RenderTarget2D(device, 4, 4);
            device.SetRenderTarget(target);
            device.Clear(Color.Black);
            device.RasterizerState = RasterizerState.CullNone;
            device.DepthStencilState = DepthStencilState.None;
            new BasicEffect(device).CurrentTechnique.Passes[0].Apply();
            shape.Draw(DynobFactory.Instance.GraphicsManager);
            device.SetRenderTarget(null);
            Color[] pixels = new Color[16];
            target.GetData(pixels);
            Assert.Equal(Color.White, pixels[5]);
            yield break;
        }

        // A red model at alpha 0.5 with an opaque offscreen copy; a RayLine model with a wafting
        // property; a neon model with no color.
        public static IEnumerable<object> ModelsDrawWithTheirEffects(Lingolu game)
        {
            string[][] models =
            {
                new[] { "seeThrough", "<Property class='Vector3Property' name='color' value='1, 0, 0' /><Property class='FloatProperty' name='alpha' value='0.5' />", "<Parameter name='OffscreenModel' type='string' value='sphere' />" },
                new[] { "waftingRay", "<Property class='BoolProperty' name='wafting' value='true' />", "<Parameter name='Effect' type='string' value='RayLine' />" },
                new[] { "colorless", "", "<Parameter name='Effect' type='string' value='neon' />" },
            };
            foreach (string[] model in models)
            {
                Dynob dynob = Create(model[0], model[1], "<Module class='ModelModule' name='model'><Parameter name='ModelName' type='string' value='sphere' />" + model[2] + "</Module>");
                ModelModule module = (ModelModule)dynob.GetModuleByName("model");
                module.Draw(DynobFactory.Instance.GraphicsManager, null);
                if (model[0] == "seeThrough")
                {
                    Assert.Equal(new Vector4(1, 0, 0, 0.5f), ((ColorMaterial)module.XnaModel.Material).Color);
                }
            }
            yield break;
        }

        public static IEnumerable<object> SpriteParticlesNeedNoTexture(Lingolu game)
        {
            DynobFactory.Instance.AddBlueprint(XElement.Parse(@"<Dynob name='sparks'>
                <PropertyList><Property class='Vector2Property' name='position' value='0.5, 0.5' /></PropertyList>
                <ModuleList><Module class='SpriteParticleModule' name='sparks'>
                  <Parameter name='minNumParticles' type='int' value='2' /><Parameter name='maxNumParticles' type='int' value='2' />
                  <Parameter name='minLifetime' type='float' value='100' /><Parameter name='maxLifetime' type='float' value='100' />
                  <Parameter name='howManyEffects' type='int' value='1' />
                </Module></ModuleList></Dynob>"));
            Dynob sparks = DynobFactory.Instance.Create("sparks");
            sparks.Initialize();
            SpriteParticleModule module = (SpriteParticleModule)sparks.GetModuleByName("sparks");
            module.Update(10);
            Assert.True(module.Active);
            module.Draw(DynobFactory.Instance.GraphicsManager, null);
            yield break;
        }

        /// <summary>
        /// A dynob at the centre of the world, unscaled, with the given properties and modules.
        /// </summary>
        private static Dynob Create(string name, string properties, string modules)
        {
            DynobFactory.Instance.AddBlueprint(XElement.Parse("<Dynob name='" + name + "'><PropertyList>" +
                "<Property class='Vector3Property' name='position' value='0.5, 0.5, 0.5' /><Property class='QuaternionProperty' name='rotation' value='0, 0, 0' />" +
                "<Property class='Vector3Property' name='scale' value='1, 1, 1' />" + properties + "</PropertyList><ModuleList>" + modules + "</ModuleList></Dynob>"));
            Dynob dynob = DynobFactory.Instance.Create(name);
            dynob.Initialize();
            return dynob;
        }

        /// <summary>
        /// Content loads the asset from now on. MonoGame 3.8.1's ContentManager keeps loaded
        /// assets in its protected LoadedAssets.
        /// </summary>
        private static void AddAsset(Lingolu game, string name, object asset)
        {
            Dictionary<string, object> assets = (Dictionary<string, object>)typeof(ContentManager).GetProperty("LoadedAssets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Content);
            assets[name] = asset;
        }
    }
}
