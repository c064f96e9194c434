/*
 * Pairs two 3D vectors as the minimum and maximum corners of a box.
 */
using Microsoft.Xna.Framework;

namespace Zennetor
{
    public struct AABBox
    {
        public Vector3 minVec;
        public Vector3 maxVec;
    }
}
