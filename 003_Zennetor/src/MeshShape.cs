/*
 * Draws a mesh from prebuilt vertex and index arrays using the effect of its material. The
 * separate position, texture coordinate, normal and colour arrays are only stored here. Draw uses
 * just Vertices and Indices, which must already be filled.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Zennetor
{
	public class MeshShape : BaseShape
	{
		protected Vector4[] m_positions;
		protected bool m_hasTexCoords;
		protected Vector2[] m_texCoords;
		protected bool m_hasNormals;
		protected Vector3[] m_normals;
		protected bool m_hasColors;
		protected Vector4[] m_colors;
		
		protected VertexNmTx[] m_vertices;
		protected int[] m_indices;
		
		public Vector4[] Positions
		{
			get { return m_positions; }
			set { m_positions = value; }
		}
		
		public bool HasTexCoords
		{
			get { return m_hasTexCoords; }
			set { m_hasTexCoords = value; }
		}
		
		public Vector2[] TexCoords
		{
			get { return m_texCoords; }
			set { m_texCoords = value; }
		}
		
		public bool HasNormals
		{
			get { return m_hasNormals; }
			set { m_hasNormals = value; }
		}
		
		public Vector3[] Normals
		{
			get { return m_normals; }
			set { m_normals = value; }
		}
		
		public bool HasColors
		{
			get { return m_hasColors; }
			set { m_hasColors = value; }
		}
		
		public Vector4[] Colors
		{
			get { return m_colors; }
			set { m_colors = value; }
		}
		
		public VertexNmTx[] Vertices
		{
			get { return m_vertices; }
			set { m_vertices = value; }
		}
		
		public int[] Indices
		{
			get { return m_indices; }
			set { m_indices = value; }
		}
		
		/// <summary>
		/// Assigns the same array references, so the clone and the original share one set of arrays
		/// and see each other's changes.
		/// </summary>
		public MeshShape Clone()
		{
			MeshShape clonedShape = new MeshShape();
			
			clonedShape.Colors = this.Colors;
			clonedShape.HasColors = this.HasColors;
			clonedShape.HasNormals = this.HasNormals;
			clonedShape.HasTexCoords = this.HasTexCoords;
			clonedShape.Indices = this.Indices;
			clonedShape.Material = this.Material;
			clonedShape.Normals = this.Normals;
			clonedShape.Positions = this.Positions;
			clonedShape.TexCoords = this.TexCoords;
			clonedShape.Vertices = this.Vertices;
			
			return clonedShape;
		}
		
		public override void Draw(GraphicsDeviceManager graphics)
		{
			Effect shader = m_material.Effect.Shader;
			
			int numPasses = shader.CurrentTechnique.Passes.Count;
			// Each pass of the shader's current technique is applied, and the whole mesh is drawn
			// once per pass.
			for (int i=0; i < numPasses; ++i)
			{
				EffectPass pass = shader.CurrentTechnique.Passes[i];
				pass.Apply();
				
				// Indices are read as a triangle list, three per triangle, so 36 indices give 12
				// triangles. If the length is not divisible by 3, the leftover indices are not
				// drawn.
				graphics.GraphicsDevice.DrawUserIndexedPrimitives<VertexNmTx>(PrimitiveType.TriangleList, m_vertices, 0, m_vertices.Length, m_indices, 0, m_indices.Length/3);
			}	
		}	
	}
}
