/*
 * Loads TestData/game.xml once through an xUnit collection fixture. It then checks what the loader
 * places into the level list, GlobalProperties and DynobFactory: level properties with fallback to
 * the globals, blueprint dynobs whose modifiers and triggers run on UpdateValue, per-level
 * instances with overrides, groups with a shared transform, and path following. Test
 * parallelization is turned off for the whole assembly because these singletons are shared. The
 * fixture is built before any test in the collection runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;
using Zennetor;

// DynobFactory, GlobalProperties and Advancement are process-wide singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lingolu.Tests
{
    /// <summary>
    /// Loads TestData/game.xml once: the factory refuses a blueprint name it already holds.
    /// </summary>
    public class GameData
    {
        public List<LevelDesc> Levels = new List<LevelDesc>();

        public GameData()
        {
            // The file is read from the test output folder, so it must be copied there.
            new GameDataLoader().LoadGameData(Path.Combine(AppContext.BaseDirectory, "TestData", "game.xml"), Levels);
        }
    }

    /// <summary>
    /// Every class marked Collection("GameData") shares this one GameData, so the loader runs only
    /// once.
    /// </summary>
    [CollectionDefinition("GameData")]
    public class GameDataCollection : ICollectionFixture<GameData> { }

    [Collection("GameData")]
    public class GameDataTests
    {
        private readonly GameData m_data;

        public GameDataTests(GameData data)
        {
            m_data = data;
        }

        private static float Float(Dynob dynob, string name)
        {
            // GetPropertyByName returns null for an unknown name, and reading Value then throws.
            return ((FloatProperty)dynob.GetPropertyByName(name)).Value;
        }

        [Fact]
        public void LoadingFillsLevelsAndGlobals()
        {
            // ConvertAll keeps list order, so levels 1 and 11 are expected in that order.
            Assert.Equal(new[] { 1, 11 }, m_data.Levels.ConvertAll(l => l.LevelId));
            LevelDesc first = m_data.Levels[0];
            Assert.Equal("First light", ((StringProperty)first.GetPropertyByName("name")).Value);
            Assert.Equal(20f, ((FloatProperty)first.GetPropertyByName("aTargetTime")).Value);
            // A level falls back to the globals.
            Assert.Equal(1, ((IntProperty)first.GetPropertyByName("currentLevel")).Value);

            GlobalProperties globals = GlobalProperties.Instance;
            Assert.False(((BoolProperty)globals.GetPropertyByName("stereoMode")).Value);
            Assert.Equal(new Vector3(-1, -1, -0.5f), ((Vector3Property)globals.GetPropertyByName("worldMin")).Value);
            Assert.Null(globals.GetPropertyByName("skipped"));
            Assert.Equal(Matrix.Identity, ((MatrixProperty)globals.GetPropertyByName("globalTransform")).Value);
        }

        [Fact]
        public void BlueprintDynobRunsModifiersAndTriggers()
        {
            // Create builds a new dynob from the blueprint, and Initialize must run before the
            // first update.
            Dynob spinner = DynobFactory.Instance.Create("spinner");
            spinner.Initialize();
            Module mover = spinner.GetModuleByName("mover");

            // A first step over 100 counts as a pause and moves nothing.
            spinner.UpdateValue(1000);
            Assert.Equal(0f, Float(spinner, "angle"));

            spinner.UpdateValue(1010);
            // The angle grows by 0.1 per ms: 10 ms gives 1, and 80 ms in total gives 8.
            Assert.Equal(1f, Float(spinner, "angle"), 4);
            Assert.True(mover.Active);
            Assert.False(((BoolProperty)spinner.GetPropertyByName("done")).Value);

            spinner.UpdateValue(1080);
            Assert.Equal(8f, Float(spinner, "angle"), 4);
            // Lifetime counts from the first update at 1000, so 1080 − 1000 = 80.
            Assert.Equal(80f, spinner.Lifetime, 4);
            Assert.False(mover.Active);
            Assert.True(((BoolProperty)spinner.GetPropertyByName("done")).Value);
            Assert.All(spinner.TriggerList, t => Assert.True(t.IsDead));

            // Reset brings back the starting property values and revives the triggers.
            spinner.Reset();
            Assert.Equal(0f, Float(spinner, "angle"));
            Assert.False(((BoolProperty)spinner.GetPropertyByName("done")).Value);
            Assert.All(spinner.TriggerList, t => Assert.False(t.IsDead));

            // A dead dynob stands still.
            spinner.Dead = true;
            // 10 ms pass, but the angle stays at its reset value.
            spinner.UpdateValue(1090);
            Assert.Equal(0f, Float(spinner, "angle"));
        }

        [Fact]
        public void InstancesOfALevelGetTheirOverrides()
        {
            // An unknown blueprint gives an empty list, not an exception.
            Assert.Empty(DynobFactory.Instance.CreateAllInstances("noSuchDynob", 1));
            Assert.Single(DynobFactory.Instance.CreateAllInstances("spinner", 2));

            List<Dynob> level1 = DynobFactory.Instance.CreateAllInstances("spinner", 1);
            Dynob spinner = Assert.Single(level1);
            // The factory pool keys each instance by blueprint name and level id.
            Assert.Same(spinner, DynobFactory.Instance.Pool["spinner-level1"]);
            Assert.Equal(0.5f, Float(spinner, "rotationSpeed"));

            // The first update only sets the start time; the second covers 10 ms.
            spinner.UpdateValue(0);
            spinner.UpdateValue(10);
            // The blueprint's modifier is switched off, the instance's own one runs.
            Assert.False(spinner.GetModifierByName("spin").Active);
            Assert.Equal(0f, Float(spinner, "angle"));
            Assert.Equal(5f, Float(spinner, "other"), 4);
        }

        [Fact]
        public void GroupPlacesAndUpdatesItsMembers()
        {
            DynobGroup group = (DynobGroup)DynobFactory.Instance.CreateGroup("rayLineGroup");
            group.Initialize();

            Assert.Equal(2, group.DynobList.Count);
            Assert.All(group.DynobList, d => Assert.Same(group, d.Group));
            // Scale 2, then a quarter turn about Y, then the move to (1, 2, 3).
            Matrix transform = ((MatrixProperty)group.GetPropertyByName("transform")).Value;
            // Scaling (1, 0, 0) by 2 gives (2, 0, 0). A quarter turn about Y gives (0, 0, −2), and
            // the move to (1, 2, 3) gives (1, 2, 1).
            Assert.True(Vector3.Distance(new Vector3(1, 2, 1), Vector3.Transform(Vector3.UnitX, transform)) < 1e-4f);

            group.UpdateValue(10);
            // Each member shows the same 1 after 10 ms as a lone spinner.
            Assert.All(group.DynobList, d => Assert.Equal(1f, Float(d, "angle"), 4));
        }

        [Fact]
        public void PathMovementFollowsKeysAndCycles()
        {
            Dynob traveller = DynobFactory.Instance.Create("traveller");
            traveller.Initialize();

            traveller.UpdateValue(0);
            // At time 0 the traveller sits on its first key.
            Assert.Equal(Vector3.Zero, ((Vector3Property)traveller.GetPropertyByName("position")).Value);

            // 6 s on a 4 s path is the key at 2 s; the rotation is half way to a quarter turn.
            traveller.UpdateValue(6000);
            Assert.True(Vector3.Distance(new Vector3(2, 4, 6), ((Vector3Property)traveller.GetPropertyByName("position")).Value) < 1e-4f);
            // previousPosition holds the position from before this update.
            Assert.Equal(Vector3.Zero, ((Vector3Property)traveller.GetPropertyByName("previousPosition")).Value);
            Quaternion rotation = ((QuaternionProperty)traveller.GetPropertyByName("rotation")).Value;
            // PiOver4 is 45°, half of the quarter turn.
            Assert.True(Math.Abs(Quaternion.Dot(Quaternion.CreateFromYawPitchRoll(MathHelper.PiOver4, 0, 0), rotation)) > 0.99999f);
        }
    }
}
