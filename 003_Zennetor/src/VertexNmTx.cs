/*
 * Two vertex layouts for the graphics device. One has position, normal and texture coordinate; the
 * other is a skinned variant that adds four joint indices and four joint weights. In each struct
 * the field order and the offsets in its static VertexDeclaration describe the same bytes, so the
 * two must change together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor
{
    /// <summary>
    /// Vertex with position, normal and one texture coordinate: 16 + 12 + 8 = 36 bytes.
    /// </summary>
    public struct VertexNmTx : IVertexType
    {
        public Vector4 Position;
        public Vector3 Normal;
        public Vector2 TexCoord;

        /// <summary>
        /// Offsets follow the field order and the default sequential struct layout: Position is
        /// bytes 0–15, Normal 16–27 and TexCoord 28–35. Reordering the fields without moving these
        /// offsets makes the device read the wrong bytes.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.Position, 0),
            new VertexElement(16, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(28, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));

        /// <summary>
        /// The explicit interface member returns the one shared static declaration, so no vertex
        /// builds its own.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }
    }

    /// <summary>
    /// VertexNmTx plus four joint indices and their weights for skinning: 36 + 16 + 16 = 68 bytes.
    /// </summary>
    public struct VertexNmTxSkin : IVertexType
    {
        public Vector4 Position;
        public Vector3 Normal;
        public Vector2 TexCoord;
        public Vector4 JointIndices;
        public Vector4 JointWeights;

        /// <summary>
        /// The first three elements match VertexNmTx. BlendIndices start at 36, right after
        /// TexCoord, and BlendWeight starts at 52 = 36 + 16. The joint indices are held as floats
        /// in a Vector4.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.Position, 0),
            new VertexElement(16, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(28, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(36, VertexElementFormat.Vector4, VertexElementUsage.BlendIndices, 0),
            new VertexElement(52, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0));

        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }
    }
}
