/*
 * A plain holder of a position, a look-at point and a rotation, defaulting to zero and identity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor
{
    public class Transform
    {
        public Vector3 position = Vector3.Zero;

        public Vector3 lookAt = Vector3.Zero;

        public Matrix rotation = Matrix.Identity;
    }
}
