using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Zennetor;

namespace Lingolu.Tests
{
    /// <summary>
    /// Runs a scenario of GameTests inside the real game, in a child process started from this
    /// assembly: the game fills the process-wide singletons with lingolu.xml, which the other tests
    /// must not see. An exception fails the scenario.
    /// </summary>
    public static class GameHost
    {
        public static int Main(string[] args)
        {
            try
            {
                using (Lingolu game = new Lingolu())
                {
                    MethodInfo scenario = typeof(GameTests).GetMethod(args[0]);
                    Driver driver = new Driver(game, (IEnumerable<object>)scenario.Invoke(null, new object[] { game }));
                    game.Components.Add(driver);
                    game.Run();
                    Assert.True(driver.Finished, "the game ended before the scenario");
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }
        }

        public static void Run(string scenario)
        {
            string dataHome = Directory.CreateTempSubdirectory("lingolu-game").FullName;
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardError = true };
            info.ArgumentList.Add(typeof(GameHost).Assembly.Location);
            info.ArgumentList.Add(scenario);
            // Rankings are stored under XDG_DATA_HOME: each run starts with none.
            info.Environment["XDG_DATA_HOME"] = dataHome;

            using (Process child = Process.Start(info))
            {
                Task<string> error = child.StandardError.ReadToEndAsync();
                bool exited = child.WaitForExit(60000);
                if (!exited)
                {
                    child.Kill(true);
                }
                child.WaitForExit();
                Directory.Delete(dataHome, true);
                Assert.True(exited && child.ExitCode == 0, scenario + ": " + (exited ? error.Result : "timed out"));
            }
        }

        /// <summary>
        /// The keys held down from now on. MonoGame 3.8.1 keeps the keys that SDL reports down in
        /// Keyboard's private list _keys, which Keyboard.GetState reads.
        /// </summary>
        public static void Hold(params Keys[] keys)
        {
            List<Keys> down = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            down.Clear();
            down.AddRange(keys);
        }

        /// <summary>
        /// A level id of 1 to 30 that lingolu.xml gives no objects, so a scenario's own are alone.
        /// </summary>
        public static int FreeLevelId()
        {
            HashSet<string> used = XDocument.Load("lingolu.xml").Root.Elements("Instance").Select(i => (string)i.Attribute("levelId")).ToHashSet();
            return Enumerable.Range(1, 30).First(id => !used.Contains(id.ToString()));
        }

        public static void AddInstance(string dynob, int levelId, Vector3 position, int torusId = 0)
        {
            DynobFactory.Instance.AddInstance(new XElement("Instance", new XAttribute("dynob", dynob), new XAttribute("levelId", levelId),
                new XElement("PropertyList",
                    Property("Vector3Property", "position", FormattableString.Invariant($"{position.X}, {position.Y}, {position.Z}")),
                    dynob == "torus" ? Property("IntProperty", "id", torusId.ToString()) : null)));
        }

        private static XElement Property(string className, string name, string value)
        {
            return new XElement("Property", new XAttribute("class", className), new XAttribute("name", name), new XAttribute("value", value));
        }

        /// <summary>
        /// Steps the scenario once a frame: a null step ends the frame, a step that is itself a
        /// sequence of steps runs in place.
        /// </summary>
        private class Driver : GameComponent
        {
            private readonly Stack<IEnumerator<object>> m_steps = new Stack<IEnumerator<object>>();

            public bool Finished { get; private set; }

            public Driver(Game game, IEnumerable<object> steps) : base(game)
            {
                m_steps.Push(steps.GetEnumerator());
            }

            public override void Update(GameTime gameTime)
            {
                Assert.True(gameTime.TotalGameTime.TotalSeconds < 30, "the scenario took over 30 s of game time");
                while (m_steps.Count > 0)
                {
                    if (!m_steps.Peek().MoveNext())
                    {
                        m_steps.Pop();
                    }
                    else if (m_steps.Peek().Current is IEnumerable<object> inner)
                    {
                        m_steps.Push(inner.GetEnumerator());
                    }
                    else
                    {
                        return;
                    }
                }
                Finished = true;
                Game.Exit();
            }
        }
    }
}
