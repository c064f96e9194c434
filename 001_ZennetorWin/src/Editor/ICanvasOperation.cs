/*
 * Mouse gesture on the track canvas: Start on press, Run per move, Finish on release, Draw per
 * paint.
 */
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Xna.Framework;

namespace ZennetorWin.Editor
{
   public interface ICanvasOperation
   {
        void Start(MouseEventArgs e, TrackCanvasControl trackCanvas);
       void Run(MouseEventArgs e);
       void Finish();
       void Draw(Graphics g);
   }

}
