using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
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
        public void InGame(string scenario)
        {
            GameHost.Run(scenario);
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

        /// <summary>
        /// Space starts the level at 1000 ms; the player then waits for waitMs.
        /// </summary>
        private static LingoluLevelState StartLevel(Lingolu game, int level, int waitMs)
        {
            LingoluLevelState state = new LingoluLevelState(30) { LevelId = level, ATargetTime = 3, BTargetTime = 5, CTargetTime = 8 };
            state.Initialize(game.Content, new List<LevelDesc>(), new Stack<GameState>(new[] { new GameState(), new GameState() }));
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
    }
}
