using Microsoft.Xna.Framework;
 
namespace ZennetorWin.Editor
{
}
