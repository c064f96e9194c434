/*
 * Poses a skinned model each frame and hands the joint transforms to the GPU as a texture. Animate
 * resets the per-joint animation matrices to identity and lets every Animation write into them for
 * the given time. It then walks the joint tree from ColladaNode so each joint's transform includes
 * its ancestors, copies the result into the final matrices, and packs those into a float texture
 * that each mesh's SkinnedMaterial receives along with the joint count. JointMatrices,
 * JointNameIndexHash and ColladaNode must be filled before Animate, and every per-joint array is
 * indexed by the hash's values. CreateDebugRender and then Animate must run before DebugDraw,
 * which places a sphere at each joint.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using System.Linq;
using Zennetor;
using Zennetor.Graphics;

namespace Zennetor
{
    // -------------------------------------------------------------------------------------------------------
    // -------------------------------------------------------------------------------------------------------
    // -------------------------------------------------------------------------------------------------------
    public class SkinnedModel
    {       


        // -------------------------------------------------------------------------------------------------------
        protected Matrix[] m_jointMatrices;
        /// <summary>
        /// Bind matrices, one per joint; CreateJointAnimationHierarchy transposes them before use,
        /// and their count sets the joint count used throughout this class.
        /// </summary>
        public Matrix[] JointMatrices
        {
            get { return m_jointMatrices; }
            set { m_jointMatrices = value; }
        }

        // -------------------------------------------------------------------------------------------------------
        protected float[] m_jointWeights;
        public float[] JointWeights
        {
            get { return m_jointWeights; }
            set { m_jointWeights = value; }
        }

        protected Texture2D m_jointsTexture;
        public Texture2D JointsTexture
        {
            get { return m_jointsTexture; }
            set { m_jointsTexture = value; }
        }

        /// <summary>
        /// Maps a joint name to its index in every per-joint array; a tree node whose name is
        /// missing makes CreateJointAnimationHierarchy throw KeyNotFoundException.
        /// </summary>
        protected Dictionary<string, int> m_jointNameIndexHash = new Dictionary<string, int>();
        public Dictionary<string, int> JointNameIndexHash
        {
            get { return m_jointNameIndexHash; }
            set { m_jointNameIndexHash = value; }
        }

        protected List<int[]> m_jointWeightList = new List<int[]>();
        public List<int[]> JointWeightList
        {
            get { return m_jointWeightList; }
            set { m_jointWeightList = value; }
        }

        protected Matrix[] m_jointFinalMatrices;
        public Matrix[] JointFinalMatrices
        {
            get { return m_jointFinalMatrices; }
            set { m_jointFinalMatrices = value; }
        }
        protected Matrix[] m_jointBasePoseMatrices;
        public Matrix[] JointBasePoseMatrices
        {
            get { return m_jointBasePoseMatrices; }
            set { m_jointBasePoseMatrices = value; }
        }

        protected Matrix[] m_jointAnimationMatrices;
        /// <summary>
        /// During Animate this first holds each joint's animation alone and is then overwritten in
        /// place with the composed transform that includes all parents.
        /// </summary>
        public Matrix[] jointAnimationMatrices
        {
            get { return m_jointAnimationMatrices; }
            set { m_jointAnimationMatrices = value; }
        }
        protected Model[] m_boneModels;
        public Model[] BoneModels
        {
            get { return m_boneModels; }
            set { m_boneModels = value; }
        }
        public void CreateDebugRender(ContentManager content)
        {
            // One sphere per joint, so the indices line up with the joint arrays; ContentManager
            // returns its cached instance for a repeated asset name, so the entries share one
            // Model.
            m_boneModels = new Model[m_jointMatrices.Count()];

            for (int i = 0; i < m_jointMatrices.Count(); ++i)
            {
                m_boneModels[i] = content.Load<Model>("sphere");
            }
        }
        public void DebugDraw(GraphicsDeviceManager graphics, Camera camera, GameTime gameTime)
        {
            for (int i = 0; i < m_jointMatrices.Count(); ++i)
            {
                Matrix[] transforms = new Matrix[m_boneModels[i].Bones.Count];
                m_boneModels[i].CopyAbsoluteBoneTransformsTo(transforms);


                foreach (ModelMesh mesh in m_boneModels[i].Meshes)
                {
                    // The cast in this foreach throws InvalidCastException if the sphere asset
                    // uses an effect other than BasicEffect.
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();

                        // The sphere mesh is placed at the joint, then the whole result spins
                        // about the world Y axis by elapsed ms / 6 degrees: 540 ms gives 90
                        // degrees, one turn every 2160 ms.
                        effect.World = transforms[mesh.ParentBone.Index] *
                                       m_jointFinalMatrices[i]
                                       * Matrix.CreateRotationY(MathHelper.ToRadians((float)gameTime.TotalGameTime.TotalMilliseconds / 6.0f));

                        effect.View = camera.ViewMatrix;
                        effect.Projection = camera.ProjectionMatrix;
                    }
                    mesh.Draw();
                }
            }
        }
        // -------------------------------------------------------------------------------------------------------
        protected List<SkinnedMeshShape> m_meshes = new List<SkinnedMeshShape>();
        public List<SkinnedMeshShape> Meshes
        {
            get { return m_meshes; }
            set { m_meshes = value; }
        }

        // -------------------------------------------------------------------------------------------------------
        protected List<Animation> m_animations = new List<Animation>();
        public List<Animation> Animations
        {
            get { return m_animations; }
            set { m_animations = value; }
        }

        // -------------------------------------------------------------------------------------------------------
        protected JointNode m_colladaNode;
        public JointNode ColladaNode
        {
            get { return m_colladaNode; }
            set { m_colladaNode = value; }
        }

        // -------------------------------------------------------------------------------------------------------
        private GraphicsDevice m_graphic;
        /// <summary>
        /// The device is kept for UpdateJointTexture, which creates the joint texture on it.
        /// </summary>
        public SkinnedModel(GraphicsDevice graphics)
        {

            m_graphic = graphics;
        }

        // -------------------------------------------------------------------------------------------------------
        public void CreateJointAnimationHierarchy(JointNode node, Matrix parentMatrix)
        {
            int jointIndex = m_jointNameIndexHash[node.Joint];


            // The animation sits between the transposed bind matrix and its inverse, so it acts in
            // the joint's own frame; the parent's accumulated transform is applied after it, since
            // XNA uses row vectors.
            Matrix jointM = Matrix.Transpose(m_jointMatrices[jointIndex]);
            Matrix inverseBindMatrix = Matrix.Invert(Matrix.Transpose((m_jointMatrices[jointIndex])));

            Matrix newMatrix = jointM * m_jointAnimationMatrices[jointIndex] * inverseBindMatrix;
            Matrix localTransform = newMatrix * parentMatrix;

            // The slot now holds the composed value, so running the hierarchy twice without the
            // identity reset in Animate would compose twice.
            m_jointAnimationMatrices[jointIndex] = Matrix.Identity * localTransform;


            // Children receive this joint's accumulated transform, so a grandchild's result ends
            // with its parent's and the root's transforms.
            for (int i = 0; i < node.Childs.Count; i++)
            {
                CreateJointAnimationHierarchy(node.Childs[i], localTransform);
            }
        }

        // -------------------------------------------------------------------------------------------------------

        public void Animate(float time)
        {
            int jointCount = m_jointMatrices.Count();

            // Allocated only when null, so its length stays at the joint count seen on the first
            // call.
            if (m_jointAnimationMatrices == null) m_jointAnimationMatrices = new Matrix[jointCount];

            // Each frame starts from identity rather than from the composed transforms the
            // previous call left in these slots.
            for (int i = 0; i < jointCount; i++)
            {
                m_jointAnimationMatrices[i] = Matrix.Identity;
            }

            foreach (Animation animation in m_animations)
            {
                animation.Animate(m_jointAnimationMatrices, time);
            }

            // Joints not reached from this root keep their raw animation matrix.
            CreateJointAnimationHierarchy(m_colladaNode, Matrix.Identity);

            if (m_jointFinalMatrices == null) m_jointFinalMatrices = new Matrix[m_jointMatrices.Count()];


            for (int i = 0; i < jointCount; i++)
            {
                m_jointFinalMatrices[i] = m_jointAnimationMatrices[i];

            }
            // The texture is refilled from the final matrices on every Animate call.
            UpdateJointTexture();

            foreach (SkinnedMeshShape meshShape in m_meshes)
            {
                // The cast throws InvalidCastException for a mesh whose material is not a
                // SkinnedMaterial; every mesh gets the same texture instance.
                SkinnedMaterial skinnedMaterial = (SkinnedMaterial)meshShape.Material;
                skinnedMaterial.JointsTexture = m_jointsTexture;
                skinnedMaterial.NumOfJoints = m_jointMatrices.Count();
            }
        }

        // -------------------------------------------------------------------------------------------------------
        public void UpdateJointTexture()
        {
            int jointCount = m_jointMatrices.Count();

            // Sixteen floats per joint in row-major order: row r of joint i starts at 16*i +
            // 4*(r-1), so 3 joints give 48 floats.
            float[] jointData = new float[jointCount * 16];

            int index = 0;
            for (int i = 0; i < jointCount; i++)
            {
                jointData[index++] = m_jointFinalMatrices[i].M11;
                jointData[index++] = m_jointFinalMatrices[i].M12;
                jointData[index++] = m_jointFinalMatrices[i].M13;
                jointData[index++] = m_jointFinalMatrices[i].M14;

                jointData[index++] = m_jointFinalMatrices[i].M21;
                jointData[index++] = m_jointFinalMatrices[i].M22;
                jointData[index++] = m_jointFinalMatrices[i].M23;
                jointData[index++] = m_jointFinalMatrices[i].M24;

                jointData[index++] = m_jointFinalMatrices[i].M31;
                jointData[index++] = m_jointFinalMatrices[i].M32;
                jointData[index++] = m_jointFinalMatrices[i].M33;
                jointData[index++] = m_jointFinalMatrices[i].M34;

                jointData[index++] = m_jointFinalMatrices[i].M41;
                jointData[index++] = m_jointFinalMatrices[i].M42;
                jointData[index++] = m_jointFinalMatrices[i].M43;
                jointData[index++] = m_jointFinalMatrices[i].M44;
            }

            // 4 cols per joint, each pixel holds one matrix row as four 32-bit floats; made once
            // and refilled on later calls.
            if (m_jointsTexture == null) m_jointsTexture = new Texture2D(m_graphic, 4, jointCount, false, SurfaceFormat.Vector4);

            // SetData expects the float count to equal the pixel count times four; 48 floats fill
            // a 4 x 3 texture exactly.
            m_jointsTexture.SetData<float>(jointData);
        }

        /// <summary>
        /// Byte 0 holds the sign (0 for negative, 255 otherwise), byte 1 the fraction times 255,
        /// byte 2 the value modulo 255, and byte 3 the value modulo 65025 divided by 255; -2.5
        /// gives 0, 127, 2, 0.
        /// </summary>
        private byte[] FloatToByte4(float value)
        {
            byte[] result = new byte[4];

            if (value < 0)
                result[0] = 0;
            else
                result[0] = 255;

            value = Math.Abs(value);

            float b = value - (float)Math.Floor(value);
            result[1] = (byte)(b * 255);

            float c1 = value / 255.0f;
            float c2 = c1 - (float)Math.Floor(c1);
            result[2] = (byte)(c2 * 255);

            float d1 = c1 / 255.0f;
            float d2 = d1 - (float)Math.Floor(d1);
            result[3] = (byte)(d2 * 255);

            return result;
        }

        /// <summary>
        /// A byte 0 below 128 means negative, and the magnitude sums byte 1 / 255, byte 2 and byte
        /// 3 * 65536 / 255; the bytes 0, 127, 2, 0 give -(0.498 + 2) = -2.498.
        /// </summary>
        private float Byte4ToFloat(byte[] b)
        {
            float result = 0;
            float sign = 1;

            if (b[0] < 128)
                sign = -1;

            result = (float)b[1] / 255.0f + (float)b[2] / 255.0f * 255.0f + (float)b[3] / 255.0f * 65536.0f;

            return result * sign;
        }
    }

    /// <summary>
    /// Custom vertex format for the particle system.
    /// </summary>
    struct ParticleVertex
    {
        /// <summary>
        /// Corner binds as POSITION0, Position as POSITION1, Velocity as NORMAL0, Random as COLOR0
        /// and Time as TEXCOORD0, so a shader reads them under those semantics.
        /// </summary>
        public Short2 Corner;
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float Time;

        /// <summary>
        /// Offsets follow the field sizes (Short2 4 bytes, each Vector3 12, Color 4, Single 4), so
        /// Time ends at byte 36 with no padding, matching SizeInBytes.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[]
            {
                new VertexElement(0, VertexElementFormat.Short2, VertexElementUsage.Position, 0),
                new VertexElement(4, VertexElementFormat.Vector3, VertexElementUsage.Position, 1),
                new VertexElement(16, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                new VertexElement(28, VertexElementFormat.Color, VertexElementUsage.Color, 0),
                new VertexElement(32, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0),
            }
        );

        public const int SizeInBytes = 36;
    }
}
