using System;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Zennetor;
using ZennetorWin.Editor;

namespace ZennetorWin
{
    /// <summary>
    /// Starts the game with the dynob editor window beside it, both on this thread.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The game reads this level file from the working directory; the editor saves to it.
        /// </summary>
        const string LevelFile = "lingolu.xml";

        [STAThread]
        static void Main(string[] args)
        {
            using (Lingolu.Lingolu game = new Lingolu.Lingolu())
            {
                DynobEditorWin editor = new DynobEditorWin();
                editor.Initialize(XDocument.Load(LevelFile), LevelFile);
                editor.Show();
                game.Components.Add(new EditorComponent(game, editor));
                game.Run();
            }
        }
    }

    /// <summary>
    /// Runs the editor window inside the game loop: each frame it handles the window's messages
    /// and updates it, and it draws the editor markers over the game.
    /// </summary>
    class EditorComponent : DrawableGameComponent
    {
        private DynobEditorWin m_editor;

        public EditorComponent(VRGame game, DynobEditorWin editor) : base(game)
        {
            m_editor = editor;
        }

        protected override void LoadContent()
        {
            EditorVisualization.Instance.Initialize(Game.Content, GraphicsDevice);
        }

        public override void Update(GameTime gameTime)
        {
            Application.DoEvents();
            m_editor.Update((float)gameTime.TotalGameTime.TotalMilliseconds);
        }

        public override void Draw(GameTime gameTime)
        {
            VRGame game = (VRGame)Game;
            EditorVisualization.Instance.Draw(game.GraphicsManager, game.Camera);
        }
    }
}
