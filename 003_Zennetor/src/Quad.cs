/*
 * Builds a flat rectangle in 3D from a centre point, a facing normal, an up direction and a size,
 * and draws it as two indexed triangles with the material's shader. The constructor works out the
 * four corners, then FillVertices writes positions, one shared normal and texture coordinates into
 * the arrays. Draw sends those arrays once for each shader pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor
{
    public class Quad : BaseShape
    {
        public Vector3 Origin;
        public Vector3 UpperLeft;
        public Vector3 LowerLeft;
        public Vector3 UpperRight;
        public Vector3 LowerRight;
        public Vector3 Normal;
        public Vector3 Up;
        public Vector3 Left;

        public VertexNmTx[] m_vertices;
        public int[] Indexes;

        public Quad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height)
        {
            m_vertices = new VertexNmTx[4];
            Indexes = new int[6];
            Origin = origin;
            Normal = normal;
            Up = up;

            // Left is the cross product of normal and up. It has unit length only when the two are
            // perpendicular unit vectors; otherwise its length scales the width.
            Left = Vector3.Cross(normal, Up);
            // Example: origin 0, normal (0,0,1), up (0,1,0), width 4 and height 2 give Left
            // (-1,0,0) and upper centre (0,1,0). The corners are then UpperLeft (-2,1,0),
            // UpperRight (2,1,0), LowerLeft (-2,-1,0) and LowerRight (2,-1,0).
            Vector3 uppercenter = (Up * height / 2) + origin;
            UpperLeft = uppercenter + (Left * width / 2);
            UpperRight = uppercenter - (Left * width / 2);
            LowerLeft = UpperLeft-Up* height;
            LowerRight = UpperRight - Up*height;

            FillVertices();
        }

        private void FillVertices()
        {
            //Fill in texture coordinate values
            Vector2 t2UpperLeft = new Vector2(0.0f, 0.0f);
            // The v coordinate runs downward: the upper corners get v 0 and the lower corners get
            // v 1.
            Vector2 t2UpperRight = new Vector2(1.0f, 0.0f);
            Vector2 t2LowerLeft = new Vector2(0.0f, 1.0f);
            Vector2 t2LowerRight = new Vector2(1.0f, 1.0f);

            for (int i = 0; i < m_vertices.Length; i++)
            {
                m_vertices[i].Normal = Normal;
            }

            // Each position is stored as a Vector4 with w set to 0.
            m_vertices[0].Position = new Vector4(LowerLeft, 0);
            m_vertices[0].TexCoord = t2LowerLeft;

            m_vertices[1].Position = new Vector4(UpperLeft, 0);
            m_vertices[1].TexCoord = t2UpperLeft;

            m_vertices[2].Position = new Vector4(LowerRight, 0);
            m_vertices[2].TexCoord = t2LowerRight;

            m_vertices[3].Position = new Vector4(UpperRight, 0);
            m_vertices[3].TexCoord = t2UpperRight;

            // The vertex order is LowerLeft, UpperLeft, LowerRight, UpperRight. The triangles
            // (0,1,2) and (2,1,3) share the diagonal from UpperLeft to LowerRight and wind the
            // same way.
            Indexes[0] = 0;
            Indexes[1] = 1;
            Indexes[2] = 2;

            Indexes[3] = 2;
            Indexes[4] = 1;
            Indexes[5] = 3;
        }

        public override void Draw(GraphicsDeviceManager graphics)
        {
            Effect effect = m_material.Effect.Shader;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Each pass draws 4 vertices from offset 0 and 2 triangles from index 0, after
                // Apply has set that pass's state.
                graphics.GraphicsDevice.DrawUserIndexedPrimitives<VertexNmTx>(
                    PrimitiveType.TriangleList, 
                    m_vertices, 0, 4, Indexes, 0, 2);
            }
        }
    }
}
