/*
 * Tests Advancement's per-level grades and best times, the player score and rank derived from
 * them, and the round trip of rankings through the MonoGame storage API. Each test instance first
 * captures XDG_DATA_HOME, then points it at a fresh temporary folder in the constructor. Dispose
 * restores the old value and deletes the folder, so every test starts with no stored file. Storage
 * is reached synchronously by passing each Begin call's IAsyncResult straight to its End call, or
 * by polling until setup reports the data loaded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Lingolu.Tests
{
    /// <summary>
    /// Storage lives under LocalApplicationData, which .NET takes from XDG_DATA_HOME on Linux:
    /// each test points it at a temporary folder and deletes that afterwards.
    /// </summary>
    public class AdvancementTests : IDisposable
    {
        /// <summary>
        /// This may be null when the variable was unset; Dispose then passes null back, which
        /// removes the variable again.
        /// </summary>
        private readonly string m_oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        /// <summary>
        /// Field initializers run before the constructor, so the folder exists before XDG_DATA_HOME
        /// points at it.
        /// </summary>
        private readonly string m_dataHome = Directory.CreateTempSubdirectory("lingolu-tests").FullName;

        public AdvancementTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_dataHome);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_oldDataHome);
            // Deleting recursively removes whatever ranking file the test saved.
            Directory.Delete(m_dataHome, true);
        }

        private static StorageContainer OpenContainer(StorageDevice device, string name)
        {
            return device.EndOpenContainer(device.BeginOpenContainer(name, null, null));
        }

        private static StorageDevice SelectDevice()
        {
            return StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(PlayerIndex.One, null, null));
        }

        [Fact]
        public void RankingsSaveAndLoadBack()
        {
            StorageDevice device = SelectDevice();
            StorageContainer container = OpenContainer(device, "Lingolu");
            Advancement saved = new Advancement();
            saved.SetStorageDevice(device);
            saved.SetStorageContainer(container);
            // Level 4 gets grade 3 with time 12.5, and that state is written through the
            // container.
            saved.SetNewRanking(4, 3, 12.5f);
            saved.SaveRankingData();

            // With storage off, nothing more is written.
            saved.EnabaleStorage = false;
            saved.SetNewRanking(5, 1, 30f);
            saved.SaveRankingData();

            // The reader gets only the container and no device, so Load must work from the
            // container alone.
            Advancement loaded = new Advancement();
            loaded.SetStorageContainer(container);
            loaded.Load();
            Assert.Equal(3, loaded.RankingData.Ranking[4]);
            Assert.Equal(12.5f, loaded.RankingData.Time[4]);
            // Level 5 still holds the unplayed defaults, grade 0 and time -1. This shows the save
            // made with storage off wrote nothing.
            Assert.Equal(0, loaded.RankingData.Ranking[5]);
            Assert.Equal(-1f, loaded.RankingData.Time[5]);
        }

        [Fact]
        public void NewRankingKeepsBestTimeAndGrade()
        {
            Advancement advancement = new Advancement();
            advancement.SetNewRanking(3, 2, 50f);
            // Grade and time are kept separately. The faster time 40 replaces 50, but the lower
            // grade 1 does not replace 2.
            advancement.SetNewRanking(3, 1, 40f);
            Assert.Equal(40f, advancement.RankingData.Time[3]);
            Assert.Equal(2, advancement.RankingData.Ranking[3]);

            // Grade 3 is higher and is taken, while the slower time 60 leaves the best time at 40.
            advancement.SetNewRanking(3, 3, 60f);
            Assert.Equal(40f, advancement.RankingData.Time[3]);
            Assert.Equal(3, advancement.RankingData.Ranking[3]);
        }

        // The first `count` levels get grade `grade`, the other levels grade `rest`.
        [Theory]
        [InlineData(1, 19, 0, 19, 0)]
        [InlineData(1, 20, 0, 20, 1)]
        [InlineData(3, 15, 0, 45, 2)]
        [InlineData(2, 29, 1, 59, 3)]
        [InlineData(3, 1, 2, 61, 4)]
        [InlineData(3, 30, 0, 90, 5)]
        public void PlayerRankFollowsScoreAndWeakestLevel(int grade, int count, int rest, int score, int rank)
        {
            Advancement advancement = new Advancement();
            // Levels 0 to 29 all get the same time 10, so only the grades differ between rows.
            for (int level = 0; level < 30; level++)
            {
                advancement.SetNewRanking(level, level < count ? grade : rest, 10f);
            }

            // Score is the sum of the grades. For example, 15 × 3 + 15 × 0 = 45, 29 × 2 + 1 × 1 =
            // 59, and 1 × 3 + 29 × 2 = 61. Rows with nearly equal scores but different weakest
            // grades show that rank depends on both.
            Assert.Equal(score, advancement.GetPlayerScore());
            Assert.Equal(rank, advancement.GetPlayerRank());
        }

        private static Advancement PollUserSetup(Game game)
        {
            Advancement advancement = new Advancement();
            XboxUserSetup setup = new XboxUserSetup(advancement, advancement.Filename, game);
            Stopwatch watch = Stopwatch.StartNew();
            // UpdateState is polled every 10 ms until it reports Loaded, and the test fails after
            // 5 s of wall time.
            while (setup.UpdateState() != XboxUserSetup.SetupState.Loaded)
            {
                Assert.True(watch.ElapsedMilliseconds < 5000, "setup never loaded");
                Thread.Sleep(10);
            }
            return advancement;
        }

        // A first run finds no file and keeps storage on; what it saves, the next run loads.
        [Fact]
        public void UserSetupKeepsRankingsAcrossRuns()
        {
            // XboxUserSetup needs a Game; the using block disposes it after both runs.
            using (Game game = new Game())
            {
                Advancement firstRun = PollUserSetup(game);
                Assert.True(firstRun.EnabaleStorage);
                firstRun.SetNewRanking(7, 2, 33f);
                firstRun.SaveRankingData();

                // The second Advancement reads the same temporary folder, so it finds the file the
                // first run saved.
                Advancement nextRun = PollUserSetup(game);
                Assert.True(nextRun.EnabaleStorage);
                Assert.Equal(2, nextRun.RankingData.Ranking[7]);
                Assert.Equal(33f, nextRun.RankingData.Time[7]);
            }
        }

        private static Advancement LoadRankingData()
        {
            Advancement advancement = new Advancement();
            // A device must be selected before LoadRankingData can succeed. LoadRankingData
            // returns false until the load completes, so it is retried every 10 ms for up to 5 s.
            Assert.True(advancement.SelectDevice());
            Stopwatch watch = Stopwatch.StartNew();
            while (!advancement.LoadRankingData())
            {
                Assert.True(watch.ElapsedMilliseconds < 5000, "no device selected");
                Thread.Sleep(10);
            }
            return advancement;
        }

        // LoadRankingData on a first run finds no file and keeps storage on; what is saved then,
        // the next run loads.
        [Fact]
        public void LoadRankingDataKeepsRankingsAcrossRuns()
        {
            Advancement firstRun = LoadRankingData();
            Assert.True(firstRun.EnabaleStorage);
            firstRun.SetNewRanking(7, 2, 33f);
            firstRun.SaveRankingData();

            Advancement nextRun = LoadRankingData();
            Assert.Equal(2, nextRun.RankingData.Ranking[7]);
            Assert.Equal(33f, nextRun.RankingData.Time[7]);
        }
    }
}
