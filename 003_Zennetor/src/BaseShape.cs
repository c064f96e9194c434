/*
 * Defines drawable shapes that carry a material and a world transform, plus a shape backed by an
 * XNA Model. XnaModelShape.Initialize loads the model, caches its absolute bone transforms,
 * derives a bounding radius and assigns the material's shader to every mesh part, so Material and
 * its Effect must be set beforehand. DoTransform composes the root bone with a caller matrix, and
 * Draw submits each mesh part's buffers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Zennetor
{
  public abstract class BaseShape
  {
    protected BaseMaterial m_material;
    
    public abstract void Draw( GraphicsDeviceManager graphics );

    public BaseMaterial Material
    {
      get { return m_material; }
      set { m_material = value; }
    }

    public Matrix Transform {
      get { return m_transform; }
      set { m_transform = value; }
    }

    protected Matrix m_transform = Matrix.Identity;
  }

  public class XnaModelShape : BaseShape
  {
    protected float m_boundingRadius;  
    protected Model m_model;
    protected string m_modelName;
    protected Matrix[] m_boneTransforms;
  
    public float BoundingRadius { get { return m_boundingRadius; } }

    public void Initialize(ContentManager content, GraphicsDeviceManager graphics, string modelName)
    {
      m_modelName = modelName;
      m_model = DynobFactory.Instance.ContentManager.Load<Model>(m_modelName);
      m_boneTransforms = new Matrix[m_model.Bones.Count];
      m_model.CopyAbsoluteBoneTransformsTo(m_boneTransforms);
    
      m_boundingRadius = 0;
      foreach (ModelMesh mesh in m_model.Meshes) {
        Vector3 scale;
        Quaternion rotation;
        Vector3 position;
        // Only the X scale is used, so the radius assumes uniform scaling. For example, a mesh
        // sphere of radius 2 under a bone scaled by 0.5 contributes 1, and the largest
        // contribution across all meshes wins. Because the radius starts at 0, a model with no
        // meshes keeps a radius of 0.
        m_boneTransforms[mesh.ParentBone.Index].Decompose(out scale, out rotation, out position);
        float rad = mesh.BoundingSphere.Radius * scale.X;
        if (rad > m_boundingRadius) {
          m_boundingRadius = rad;
        }
      }
    
      foreach (ModelMesh mesh in m_model.Meshes) {
        foreach (ModelMeshPart meshpart in mesh.MeshParts) {
          meshpart.Effect = m_material.Effect.Shader;
        }
      }
    }

    public void DoTransform(Matrix trans)
    {
      // XNA multiplies row vectors, so the root bone transform is applied before trans.
      m_transform = m_boneTransforms[0] * trans;
    }

    public override void Draw(GraphicsDeviceManager graphics)
    {
      for ( int iMesh = 0; iMesh < m_model.Meshes.Count; iMesh++ )
      {
        ModelMesh mesh = m_model.Meshes[iMesh];
        for ( int iPart = 0; iPart < mesh.MeshParts.Count; iPart++ )
        {
          ModelMeshPart part = mesh.MeshParts[iPart];
          // Draw applies no effect pass itself; the device draws with whatever shader state is
          // already current.
          graphics.GraphicsDevice.SetVertexBuffer( mesh.MeshParts[iPart].VertexBuffer);
          graphics.GraphicsDevice.Indices = mesh.MeshParts[iPart].IndexBuffer;
          graphics.GraphicsDevice.DrawIndexedPrimitives( PrimitiveType.TriangleList,
                                           part.VertexOffset,
                                           0,
                                           part.NumVertices,
                                           part.StartIndex,
                                           part.PrimitiveCount );
        }
      }
    }
  }

}
