/*
 * Names the three view modes a caller can select between.
 */
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Zennetor;
using ZennetorWin.Editor;

namespace ZennetorWin
{
    public enum ViewMode 
    {
        NVidia,
        Zalman,
        Anaglyph
    }
}
