/*
 * Loads a model and keeps a model-space copy of all its triangles for collision checks, plus a
 * world-space copy updated on demand. Initialize merges every mesh part's positions and 16-bit
 * indices into one vertex array and one index array. It also builds a bounding sphere per triangle
 * and one for the whole model. TransformModel and GetBoundingSphere then apply GetTransform, which
 * combines scale, rotation, a translation mapped into real-world space, and the shared
 * globalTransform. ModelName must be set through AddParameter before Initialize.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Zennetor
{
	public class PhysicModel : Module
	{
		#region member variables	
		protected bool m_visible = true;
		protected string m_modelName;
		protected string m_effectName;

		protected Vector3Property m_position;
		protected QuaternionProperty m_rotation;
		protected Vector3Property m_scale;
		
		protected FloatProperty m_vrFishtankScale;
		protected BoolProperty m_vrFishtank;
		
		protected Matrix m_modelTransform = Matrix.Identity;
		protected Vector3 m_translation = default(Vector3);
		protected Matrix m_toRealWorldPosition;
		protected MatrixProperty m_globalTransform;
		
		// we can now ask for this in the picking collission check, 
		// so not all Models need to keep absolute data (only collidables)
		protected short[] m_indexBuffer;
		protected Vector3[] m_vertexBuffer;
		protected Vector3[] m_vertexBufferTransformed;
		protected int m_numOfIndices;	
		protected int m_numOfVertices;
		private BoundingSphere m_boundingSphere;
		protected BoundingSphere[] m_boundingSpheres;
		protected BoundingSphere[] m_boundingSpheresTransformed;
		#endregion
		
		#region member functions
		public short[] IndexBuffer
		{
			get
			{
				return m_indexBuffer;
			}
			set
			{
				m_indexBuffer = value;
			}
		}
		
		public Vector3[] VertexBuffer
		{
			get
			{
				return m_vertexBuffer;
			}
			set
			{
				m_vertexBuffer = value;
			}
		}
		
		public Vector3[] vertexBufferTransformed
		{
			get
			{
				return m_vertexBufferTransformed;
			}
			set
			{
				m_vertexBufferTransformed = value;
			}
		}
		
		public int NumOfIndices
		{
			get
			{
				return m_numOfIndices;
			}
			set
			{
				m_numOfIndices = value;
			}
		}
		
		public int NumOfVertices
		{
			get
			{
				return m_numOfVertices;
			}
			set
			{
				m_numOfVertices = value;
			}
		}
		
		public BoundingSphere[] BoundingSpheres
		{
			get
			{
				return m_boundingSpheres;
			}
			set
			{
				m_boundingSpheres = value;
			}
		}
			
		public BoundingSphere[] BoundingSpheresTransformed
		{
			get
			{
				return m_boundingSpheresTransformed;
			}
			set
			{
				m_boundingSpheresTransformed = value;
			}
		}
			
		public override void Initialize()
		{
			base.Initialize();
			m_position = (Vector3Property)dynob.GetPropertyByName("position");
			m_rotation = (QuaternionProperty)dynob.GetPropertyByName("rotation");
			m_scale = (Vector3Property)dynob.GetPropertyByName("scale");			
			m_vrFishtankScale = (FloatProperty)dynob.GetPropertyByName("vrFishtankScale");
			m_vrFishtank = (BoolProperty)dynob.GetPropertyByName("vrFishtank");
			
			// Get model data
			Model model = DynobFactory.Instance.ContentManager.Load<Model>(m_modelName);
			
			Matrix[] transforms = new Matrix[model.Bones.Count];
			
			model.CopyAbsoluteBoneTransformsTo(transforms);
			
			// Sum up vertices and indices
			int sumVertices = 0;
			int sumIndices = 0;

			foreach(ModelMesh mesh in model.Meshes)
			{
				// Each mesh's sphere is moved by its bone into model space and merged, so the one
				// sphere GetBoundingSphere uses holds every mesh.
				BoundingSphere meshSphere = mesh.BoundingSphere.Transform(transforms[mesh.ParentBone.Index]);
				this.m_boundingSphere = mesh == model.Meshes[0] ? meshSphere : BoundingSphere.CreateMerged(this.m_boundingSphere, meshSphere);
				
				// Only the first part of each mesh is checked, and the error is reported without
				// stopping. The index data is still read as 16-bit shorts afterwards.
				if(mesh.MeshParts[0].IndexBuffer.IndexElementSize != IndexElementSize.SixteenBits)                    
					ErrorHandler.Report("Model uses wrong index format!");
				
				foreach(ModelMeshPart  part in mesh.MeshParts)
				{
					sumVertices += part.NumVertices;
					sumIndices += part.PrimitiveCount * 3;
				}
			}
			
			m_indexBuffer = new short[sumIndices];
			m_vertexBuffer = new Vector3[sumVertices];
			m_vertexBufferTransformed = new Vector3[sumVertices];
			m_numOfIndices = sumIndices;
			m_numOfVertices = sumVertices;
			// One sphere per triangle, since every three indices form one triangle.
			m_boundingSpheres = new BoundingSphere[m_numOfIndices/3];
			m_boundingSpheresTransformed = new BoundingSphere[m_numOfIndices/3];
			
			int indexBase = 0;
			int indexCopied = 0;
			int vertBase = 0;
			int vertCopied = 0;
			
			foreach(ModelMesh mesh in model.Meshes)
			{				
				foreach(ModelMeshPart part in mesh.MeshParts)
				{
					vertCopied = part.NumVertices;	
					
					Vector3[] verts = new Vector3[vertCopied];
					
					// Reads only the first 12 bytes of each vertex as its position, stepping by
					// the vertex stride, so the position must be the first vertex element.
					part.VertexBuffer.GetData<Vector3>(
						part.VertexOffset * part.VertexBuffer.VertexDeclaration.VertexStride,
						verts,
						0,
						part.NumVertices,
						part.VertexBuffer.VertexDeclaration.VertexStride);
					
					for(int i=0; i<vertCopied; i++)
					{
						m_vertexBuffer[vertBase+i] = Vector3.Transform(verts[i], 
							transforms[mesh.ParentBone.Index]);
						m_vertexBufferTransformed[vertBase+i] = m_vertexBuffer[vertBase+i];
					}
					
					indexCopied = part.PrimitiveCount*3;
					short[] indices = new short[indexCopied];				
					
					// The byte offset is StartIndex times 2 because each 16-bit index takes two
					// bytes.
					part.IndexBuffer.GetData<short>(
						part.StartIndex * 2,
						indices,
						0,
						part.PrimitiveCount * 3);
					
					for(int i=0; i<indexCopied; i++)
					{
						// Part indices are local to the part, so vertBase shifts them into the
						// merged array; with 100 vertices from earlier parts, local index 3
						// becomes 103. The sum must stay within the short range.
						m_indexBuffer[indexBase+i] = (short)(indices[i] + vertBase);
					}
					
					vertBase += vertCopied;
					indexBase += indexCopied;
				}
			}
			
			// Each sphere encloses one triangle's three model-space corners. The transformed copy
			// starts equal and is later updated by TransformModel.
			var triangle = new Vector3[3];
			for(int i=0; i<m_numOfIndices; i+=3)
			{
				triangle[0] = m_vertexBuffer[m_indexBuffer[i]];
				triangle[1] = m_vertexBuffer[m_indexBuffer[i+1]];
				triangle[2] = m_vertexBuffer[m_indexBuffer[i+2]];
				m_boundingSpheres[i/3] = BoundingSphere.CreateFromPoints(triangle);
				m_boundingSpheresTransformed[i/3] = m_boundingSpheres[i/3];
			}
			
			// Value returns a Matrix struct, so this mapping is fixed at Initialize.
			// globalTransform, by contrast, is kept as the property and read afresh each time.
			m_toRealWorldPosition = ((MatrixProperty)GlobalProperties.Instance.GetPropertyByName("toRealWorldPosition")).Value;
			m_globalTransform = (MatrixProperty)GlobalProperties.Instance.GetPropertyByName("globalTransform");
		}
		
		public void TransformModel()
		{
			Matrix transform = GetTransform();
			
			for(int i=0; i<m_numOfVertices; i++)
			{
				m_vertexBufferTransformed[i] = Vector3.Transform(m_vertexBuffer[i], transform);
			}
			
			for(int i=0; i<m_boundingSpheres.Length; i++)
			{
				m_boundingSpheresTransformed[i].Center = Vector3.Transform(m_boundingSpheres[i].Center, transform);
				// The radius is scaled by X only, so sphere sizes are exact only under uniform
				// scale.
				m_boundingSpheresTransformed[i].Radius = m_boundingSpheres[i].Radius * m_scale.Value.X;
			}
		}
		
		public BoundingSphere GetBoundingSphere()
		{
			// Works on a copy of the stored sphere, so the model-space sphere stays unchanged for
			// later calls.
			var returnSphere = this.m_boundingSphere; 
			Matrix transform = GetTransform();
			returnSphere.Center = Vector3.Transform (returnSphere.Center, transform);
			returnSphere.Radius = returnSphere.Radius * m_scale.Value.X;
			return returnSphere;
		}

		public Matrix GetTransform()
		{
			// The position is mapped into real-world space first and stored in m_translation as a
			// side effect.
			m_translation = Vector3.Transform(m_position.BufferedValue, m_toRealWorldPosition);
			
			float vrFishtankScale = 1;
			// X and Y of the translation are scaled only when both the object's vrFishtank and the
			// global stereoMode are on. For example, (2, 4, 6) with scale 0.5 becomes (1, 2, 6).
			if (((BoolProperty)dynob.GetPropertyByName("vrFishtank")).Value)
			{
				if (((BoolProperty)GlobalProperties.Instance.GetPropertyByName("stereoMode")).Value)
				{
					vrFishtankScale = ((FloatProperty)dynob.GetPropertyByName("vrFishtankScale")).Value;
				}
			}
			
			// XNA multiplies row vectors, so points are scaled, then rotated, then moved, and
			// finally the global transform is applied.
			Matrix result = Matrix.CreateScale(m_scale.Value)
				* Matrix.CreateFromQuaternion(m_rotation.Value)
				* Matrix.CreateTranslation(new Vector3(m_translation.X * vrFishtankScale, m_translation.Y * vrFishtankScale, m_translation.Z));
			
			result = result * m_globalTransform.BufferedValue;
			return result;
		}
		
		public override void Update(float time)
		{
			base.Update(time);
		}
		
		public override void AddParameter(InstanceParameter parameter)
		{
			switch(parameter.name)
			{
			case "ModelName":
				// Initialize loads this model name through the content manager, so it must be set
				// first.
				m_modelName = (string)parameter.value;
				break;
			case "Active":
				Active = (bool)parameter.value;
				AddInitialParameter(parameter);
				break;
			case "FinishAction":
				FinishAction = (IAction)parameter.value;
				break;
			}
		}
		#endregion
	}
}
