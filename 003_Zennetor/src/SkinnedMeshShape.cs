/*
 * Skinned mesh geometry with separate per-vertex arrays for positions, texture coordinates,
 * normals, colors, joint indices and joint weights, plus a packed vertex array and an index list.
 * The Has flags record which optional streams are present. Draw renders only the packed Vertices
 * with Indices, so those two must be filled before drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor
{
    public class SkinnedMeshShape : BaseShape
    {
        protected Vector4[] m_positions;
        public Vector4[] Positions
        {
            get { return m_positions; }
            set { m_positions = value; }
        }

        protected bool m_hasTexCoords = false;
        public bool HasTexCoords
        {
            get { return m_hasTexCoords; }
            set { m_hasTexCoords = value; }
        }
        protected Vector2[] m_texCoords;
        public Vector2[] TexCoords
        {
            get { return m_texCoords; }
            set { m_texCoords = value; }
        }

        protected bool m_hasNormals = false;
        public bool HasNormals
        {
            get { return m_hasNormals; }
            set { m_hasNormals = value; }
        }
        protected Vector3[] m_normals;
        public Vector3[] Normals
        {
            get { return m_normals; }
            set { m_normals = value; }
        }

        protected bool m_hasColors = false;
        public bool HasColors
        {
            get { return m_hasColors; }
            set { m_hasColors = value; }
        }
        protected Vector4[] m_colors;
        public Vector4[] Colors
        {
            get { return m_colors; }
            set { m_colors = value; }
        }

        /// <summary>
        /// Each component gives one joint index, paired with the matching component of the same
        /// element in JointWeights, so a vertex has at most four influences.
        /// </summary>
        protected Vector4[] m_jointIndices;
        public Vector4[] JointIndices
        {
            get { return m_jointIndices; }
            set { m_jointIndices = value; }
        }

        protected Vector4[] m_jointWeights;
        public Vector4[] JointWeights
        {
            get { return m_jointWeights; }
            set { m_jointWeights = value; }
        }

        protected VertexNmTxSkin[] m_vertices;
        public VertexNmTxSkin[] Vertices
        {
            get { return m_vertices; }
            set { m_vertices = value; }
        }

        protected int[] m_indices;
        public int[] Indices
        {
            get { return m_indices; }
            set { m_indices = value; }
        }

        /// <summary>
        /// Copies references only: the clone shares every array with this shape, so writing into an
        /// array through one shape changes it for the other.
        /// </summary>
        public SkinnedMeshShape Clone()
        {
            return new SkinnedMeshShape()
            {
                 Colors = Colors,
                 HasColors = HasColors,
                 HasNormals = HasNormals,
                 HasTexCoords = HasTexCoords,
                 Indices = Indices,
                 Material = Material,
                 Normals = Normals,
                 Positions = Positions,
                 TexCoords = TexCoords,
                 Vertices = Vertices,  
                 JointIndices = JointIndices,
                 JointWeights = JointWeights
            };
        }

        /// <summary>
        /// Uses the current technique of the material's effect and draws the whole mesh once per
        /// pass as a triangle list; the primitive count is the index count divided by three, so 36
        /// indices give 12 triangles.
        /// </summary>
        public override void Draw(GraphicsDeviceManager graphics)
        {
            Effect shader = m_material.Effect.Shader;
            
            for (int i = 0, n = shader.CurrentTechnique.Passes.Count; i < n; ++i)
            {
                EffectPass pass = shader.CurrentTechnique.Passes[i];
                pass.Apply();
                graphics.GraphicsDevice.DrawUserIndexedPrimitives<VertexNmTxSkin>(
                       PrimitiveType.TriangleList,
                       m_vertices, 0, m_vertices.Length,
                       m_indices, 0, m_indices.Length / 3);
            }
        }
    }
}
