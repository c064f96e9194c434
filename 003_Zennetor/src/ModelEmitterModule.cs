/*
 * Emits fire-preset particles from random vertices of a loaded model, so the particles take the
 * model's shape. Initialize caches the dynob's transform, color and fishtank properties, builds
 * the particle system, and flattens every mesh part's vertex positions into one array. Each Update
 * builds the world transform, spawns particles in proportion to elapsed time at transformed random
 * vertices, and advances the system; Draw only queues it. AddParameter must run before Initialize,
 * since the model name and particle count are read there.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



using Zennetor.Graphics;

namespace Zennetor
{
    public class ModelEmitterModule : Module
    {
        public Vector3[] VertexBuffer { get { return m_vertexBuffer; } set { m_vertexBuffer = value; } }
        public Vector3[] vertexBufferTransformed { get { return m_vertexBufferTransformed; } set { m_vertexBufferTransformed = value; } }
        public int NumOfVertices { get { return m_numOfVertices; } set { m_numOfVertices = value; } }

        protected bool m_visible = true;
        protected string m_modelName;
        protected string m_effectName;
        protected Vector3Property m_position;
        protected QuaternionProperty m_rotation;
        protected Vector3Property m_scale;
        protected Vector3Property m_color;
        protected FloatProperty m_vrFishtankScale;
        protected BoolProperty m_vrFishtank;

        protected Matrix m_modelTransform = Matrix.Identity;

        protected Vector3 m_translation = new Vector3();

        protected Matrix m_toRealWorldPosition;
        protected MatrixProperty m_globalTransform;

        private ParticleSystemShape m_particleSystemShape;

        private float m_lastTime;
        /// <summary>
        /// Leftover time below one particle interval, carried into the next Update so fractions of
        /// an interval are not lost.
        /// </summary>
        private float m_remainParticleTime;

        private Random m_random = new Random();
        private int m_particleInterval = 10;
        /// <summary>
        /// Zero keeps the preset's MaxParticles; any other value overrides it in Initialize.
        /// </summary>
        private int m_numOfParticles = 0;

        /// <summary>
        /// Bone-transformed vertex positions of all mesh parts, in mesh then part order; Initialize
        /// fills the Transformed array with the same values.
        /// </summary>
        protected Vector3[] m_vertexBuffer;
        protected Vector3[] m_vertexBufferTransformed;
        protected int m_numOfVertices;

        public override void Initialize()
        {
            base.Initialize();

            // The casts expect the dynob to define these properties with these types; later reads
            // go through the cached references.
            m_position = (Vector3Property)dynob.GetPropertyByName("position");
            m_rotation = (QuaternionProperty)dynob.GetPropertyByName("rotation");
            m_scale = (Vector3Property)dynob.GetPropertyByName("scale");
            m_vrFishtankScale = (FloatProperty)dynob.GetPropertyByName("vrFishtankScale");
            m_vrFishtank = (BoolProperty)dynob.GetPropertyByName("vrFishtank");

            m_color = (Vector3Property)dynob.GetPropertyByName("color");


            ParticleSettings particleSettings = ParticlePresets.CreateFireParameter();
            if (m_numOfParticles != 0)
                particleSettings.MaxParticles = m_numOfParticles;
            m_particleSystemShape = new ParticleSystemShape();
            m_particleSystemShape.Initialize(particleSettings);

            Model model = DynobFactory.Instance.ContentManager.Load<Model>(m_modelName);


            //INITIALIZE THE VERTEX BUFFERS    
            Matrix[] modelTransforms = new Matrix[model.Bones.Count];
            // Absolute bone transforms place each mesh relative to the model root; each vertex
            // below uses its mesh's parent bone.
            model.CopyAbsoluteBoneTransformsTo(modelTransforms);
            int numVertices = 0;
            //1 first count the number of vertices
            foreach (ModelMesh mesh in model.Meshes)
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    numVertices += meshPart.NumVertices;
            // Sized to the total counted above, e.g. parts of 100 and 50 vertices give 150
            // entries, with the second part starting at index 100.
            m_vertexBuffer = new Vector3[numVertices];
            m_vertexBufferTransformed=new Vector3[numVertices];
            m_numOfVertices = numVertices;

            //and then copy the data to VertexBuffer
            int vertexIndex = 0;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    //copy vertex data to vertexBufferTransformed
                    int vertexStride = meshPart.VertexBuffer.VertexDeclaration.VertexStride;
                    int vertexBufferSize = meshPart.NumVertices;
                    Vector3[] vertices = new Vector3[vertexBufferSize];
                    // Reads only the leading Vector3 of each vertex: the stride skips the other
                    // attributes, and the start is VertexOffset vertices into the buffer.
                    meshPart.VertexBuffer.GetData<Vector3>(
                               meshPart.VertexOffset * vertexStride,
                               vertices, 0, meshPart.NumVertices, vertexStride);

                    for (int i = 0; i < vertexBufferSize; i++)
                    {
                        m_vertexBuffer[i + vertexIndex] = Vector3.Transform(vertices[i], modelTransforms[mesh.ParentBone.Index]);
                        m_vertexBufferTransformed[i + vertexIndex] = m_vertexBuffer[i + vertexIndex];
                    }
                    vertexIndex += vertexBufferSize;
                }
            }


            //4) the position of the localspace has to be set in Initialize, not Update
            //(because of the test of Zennetor). essentially, skip "updateTime" step
            m_toRealWorldPosition = ((MatrixProperty)GlobalProperties.Instance.GetPropertyByName("toRealWorldPosition")).Value;
            // Kept as a property reference, unlike the world-position matrix above, which is
            // copied once as a struct value.
            m_globalTransform = (MatrixProperty)GlobalProperties.Instance.GetPropertyByName("globalTransform");
        }//Initialize

        public Matrix GetTransform()
        {
            
            // BufferedValue, not Value, supplies the position, mapped through the matrix captured
            // in Initialize.
            m_translation = Vector3.Transform(m_position.BufferedValue, m_toRealWorldPosition);
            float s = 1.0f;
            // Fishtank scaling applies only when this dynob's vrFishtank flag and the global
            // stereoMode are both on; otherwise s stays 1.
            if (((BoolProperty)dynob.GetPropertyByName("vrFishtank")).Value &&
                ((BoolProperty)GlobalProperties.Instance.GetPropertyByName("stereoMode")).Value)
            {
                s = ((FloatProperty)dynob.GetPropertyByName("vrFishtankScale")).Value;
            }
            // Scale, then rotate, then translate in XNA's row-vector order; only X and Y of the
            // translation are multiplied by s.
            return 
                        (Matrix.CreateScale(m_scale.Value) *//this gets the scale we want
                        Matrix.CreateFromQuaternion(m_rotation.Value) *//this gets the rotation we want
                        Matrix.CreateTranslation(new Vector3(m_translation.X * s, m_translation.Y * s, m_translation.Z )));

                                   
        }//GetTransform


        public override void Update(float time)
        {
            base.Update(time);
            // Color is optional; when present its RGB sets the particle colour range, with alpha
            // 150 for the max and 50 for the min.
            if (m_color != null)
            {
                Color c = new Color(m_color.Value);
                c.A = 150;
                ((ParticleSystemMaterial)m_particleSystemShape.Material).Settings.MaxColor = c;
                Color c2 = new Color(m_color.Value);
                c2.A = 50;
                ((ParticleSystemMaterial)m_particleSystemShape.Material).Settings.MinColor = c2;
            }

            //GlobalTransform INITIAL TRANSFORM USER INPUT (CALCULATED WITHIN MODEL)
            Matrix modelTransform = GetTransform();

            float periodPassed = time - m_lastTime;
            m_lastTime = time;
            
            periodPassed += m_remainParticleTime;
            // With interval 10, a 25-unit gap and no remainder spawns 2 particles and carries 5
            // into the next call.
            int numOfParticles = (int)(periodPassed / m_particleInterval);
            m_remainParticleTime = periodPassed - numOfParticles * m_particleInterval;
            for (int i = 0; i < numOfParticles; ++i)
            {
                int randomIndex = (int)Math.Round(m_random.Between(0, m_numOfVertices - 1));
                Vector3 vertex = m_vertexBuffer[randomIndex];
                
                // Spawn points use this frame's world transform, so particles follow the model's
                // position, rotation and scale; initial velocity is zero.
                vertex = Vector3.Transform(vertex, modelTransform);
                m_particleSystemShape.AddParticle(vertex, Vector3.Zero);
            }
            m_particleSystemShape.Update(time);

            
        }//Update
        
        public override void Draw(GraphicsDeviceManager graphics, Camera camera)
        {
            // Particles are queued for the scene's alpha pass rather than drawn here; this Draw
            // never draws the model itself.
            SceneManager.Instance.EnqueAlphaShape(m_particleSystemShape);
        }//Draw


        public override void AddParameter(InstanceParameter parameter)
        {
            // Unrecognised names are ignored; only Active is also passed to AddInitialParameter.
            switch (parameter.name)
            {
                case "FinishAction":
                    FinishAction = (IAction)parameter.value;
                    break;

                case "Active":
                    Active = (bool)parameter.value;
                    AddInitialParameter(parameter);
                    break;

                case "ModelName":
                    m_modelName = (string)parameter.value;
                    break;

                case "NumOfParticles":
                    m_numOfParticles = (int)parameter.value;
                    break;

                case "ParticleInterval":
                    m_particleInterval = (int)parameter.value;
                    break;
            }
        }//AddParameter
    }
}
