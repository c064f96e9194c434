using Microsoft.Xna.Framework;

namespace ZennetorWin.Editor
{
    /// <summary>
    /// Shape with position, rotation and colour, drawn as a debug helper in the track canvas.
    /// </summary>
    public struct DebugCube
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Color;
    }

    /// <summary>
    /// Shape with position and colour only, drawn as a debug helper.
    /// </summary>
    public struct DebugSphere
    {
        public Vector3 Position;
        public Vector3 Color;
    }
}
