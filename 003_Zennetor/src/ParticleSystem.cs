using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Zennetor.Graphics;

namespace Zennetor
{
    /// <summary>
    /// GPU particle system. The CPU only writes each particle once, when it is added; the vertex
    /// shader animates it from its age.
    ///
    /// Vertex layout (ParticleVertex, 36 bytes; each particle is a quad of 4 vertices that differ
    /// only in Corner, drawn as 2 triangles with indices 0,1,2 0,2,3):
    ///   Corner   Short2  (Position, 0)          (-1,-1) (1,-1) (1,1) (-1,1), not normalised
    ///   Position Vector3 (Position, 1)          start position, local space
    ///   Velocity Vector3 (Normal, 0)            start velocity per second
    ///   Random   Color   (Color, 0)             four random values, normalised to 0..1
    ///   Time     Single  (TextureCoordinate, 0) birth time in seconds
    ///
    /// The vertex shader (ParticleEffect, technique "Particles") computes, with seconds throughout:
    ///   age = (CurrentTime - Time) * (1 + Random.x * DurationRandomness);
    ///   n = saturate(age / Duration);
    ///   v = length(Velocity); integral = v * n + (v * EndVelocity - v) * n * n / 2;
    ///   pos = Position + normalize(Velocity) * integral * Duration + Gravity * age * n
    ///         (Velocity may be zero: then only gravity moves it);
    ///   clip = vec4(pos, 1) * World * View * Projection;
    ///   size = mix(mix(StartSize.x, StartSize.y, Random.y), mix(EndSize.x, EndSize.y, Random.y), n)
    ///          * Projection.M22 (GLSL mat4 from the columns: Projection[1][1]);
    ///   a = mix(RotateSpeed.x, RotateSpeed.y, Random.w) * age;
    ///   clip.xy += vec2(Corner.x * cos(a) - Corner.y * sin(a), Corner.x * sin(a) + Corner.y * cos(a))
    ///              * size * ViewportScale;   (offset before the divide: size is in world units)
    ///   color = mix(MinColor, MaxColor, Random.z); color.a *= n * (1 - n) * (1 - n) * 6.7;
    ///   texcoord = (Corner + 1) / 2.
    /// The pixel shader returns Texture at texcoord times color. Blend and depth state are set by
    /// the C# side.
    /// </summary>
    public class ParticleSystem
    {
        private ContentManager m_content;
        private GraphicsDeviceManager m_graphics;

        private ParticleSettings m_settings;
        private ParticleSystemMaterial m_material;

        private ParticleVertex[] m_particles;
        private DynamicVertexBuffer m_vertexBuffer;
        private IndexBuffer m_indexBuffer;

        /// <summary>
        /// The particles form a ring, in this order: active ones (drawn), new ones (added since
        /// the last draw, not yet in the vertex buffer), free ones, then retired ones (too old,
        /// but kept for a few draws in case the GPU still reads them).
        /// </summary>
        private int m_firstActiveParticle;
        private int m_firstNewParticle;
        private int m_firstFreeParticle;
        private int m_firstRetiredParticle;

        private float m_currentTime;
        private int m_drawCounter;

        private Random m_random = new Random();

        private Matrix m_transform = Matrix.Identity;

        /// <summary>
        /// World matrix applied in the vertex shader, so changing it moves particles already alive.
        /// </summary>
        public Matrix Transform
        {
            get { return m_transform; }
            set { m_transform = value; }
        }

        public ParticleSystemMaterial Material
        {
            get { return m_material; }
        }

        public ParticleSystem(ContentManager content, GraphicsDeviceManager graphics)
        {
            m_content = content;
            m_graphics = graphics;
        }

        /// <summary>
        /// Uses an effect of its own, for drawing through Draw(graphics, camera).
        /// </summary>
        public void Initialize(ParticleSettings settings)
        {
            ParticleEffect effect = new ParticleEffect();
            effect.SetupShader(m_content, m_graphics);
            Initialize(settings, effect);
        }

        public void Initialize(ParticleSettings settings, BaseEffect effect)
        {
            m_settings = settings;

            m_material = new ParticleSystemMaterial();
            m_material.Settings = settings;
            m_material.Initialize(effect);

            // 16-bit indices hold up to 16384 particles.
            m_particles = new ParticleVertex[settings.MaxParticles * 4];
            ushort[] indices = new ushort[settings.MaxParticles * 6];
            for (int i = 0; i < settings.MaxParticles; i++)
            {
                m_particles[i * 4 + 0].Corner = new Short2(-1, -1);
                m_particles[i * 4 + 1].Corner = new Short2(1, -1);
                m_particles[i * 4 + 2].Corner = new Short2(1, 1);
                m_particles[i * 4 + 3].Corner = new Short2(-1, 1);

                indices[i * 6 + 0] = (ushort)(i * 4 + 0);
                indices[i * 6 + 1] = (ushort)(i * 4 + 1);
                indices[i * 6 + 2] = (ushort)(i * 4 + 2);
                indices[i * 6 + 3] = (ushort)(i * 4 + 0);
                indices[i * 6 + 4] = (ushort)(i * 4 + 2);
                indices[i * 6 + 5] = (ushort)(i * 4 + 3);
            }

            GraphicsDevice device = m_graphics.GraphicsDevice;
            m_vertexBuffer = new DynamicVertexBuffer(device, ParticleVertex.VertexDeclaration,
                m_particles.Length, BufferUsage.WriteOnly);
            m_indexBuffer = new IndexBuffer(device, IndexElementSize.SixteenBits,
                indices.Length, BufferUsage.WriteOnly);
            m_indexBuffer.SetData(indices);
        }

        /// <summary>
        /// Adds one particle; the settings add a random horizontal (XZ) and vertical (Y) velocity.
        /// Does nothing while the ring is full.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            int nextParticle = (m_firstFreeParticle + 1) % m_settings.MaxParticles;
            if (nextParticle == m_firstRetiredParticle)
                return;

            velocity *= m_settings.EmitterVelocitySensitivity;

            float horizontalVelocity = m_random.Between(m_settings.MinHorizontalVelocity,
                m_settings.MaxHorizontalVelocity);
            double horizontalAngle = m_random.NextDouble() * MathHelper.TwoPi;
            velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
            velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);
            velocity.Y += m_random.Between(m_settings.MinVerticalVelocity,
                m_settings.MaxVerticalVelocity);

            Color randomValues = new Color((byte)m_random.Next(256), (byte)m_random.Next(256),
                (byte)m_random.Next(256), (byte)m_random.Next(256));

            for (int i = 0; i < 4; i++)
            {
                m_particles[m_firstFreeParticle * 4 + i].Position = position;
                m_particles[m_firstFreeParticle * 4 + i].Velocity = velocity;
                m_particles[m_firstFreeParticle * 4 + i].Random = randomValues;
                m_particles[m_firstFreeParticle * 4 + i].Time = m_currentTime;
            }

            m_firstFreeParticle = nextParticle;
        }

        /// <summary>
        /// Time is the game time in milliseconds, as modules get it; particles live in seconds.
        /// </summary>
        public void Update(float time)
        {
            m_currentTime = time / 1000f;
            m_material.CurrentTime = m_currentTime;

            // Retires active particles older than Duration; their Time then holds the draw count.
            float duration = (float)m_settings.Duration.TotalSeconds;
            while (m_firstActiveParticle != m_firstNewParticle &&
                m_currentTime - m_particles[m_firstActiveParticle * 4].Time >= duration)
            {
                m_particles[m_firstActiveParticle * 4].Time = m_drawCounter;
                m_firstActiveParticle = (m_firstActiveParticle + 1) % m_settings.MaxParticles;
            }

            // Frees retired particles after three draws, when the GPU no longer uses them.
            while (m_firstRetiredParticle != m_firstActiveParticle &&
                m_drawCounter - (int)m_particles[m_firstRetiredParticle * 4].Time >= 3)
            {
                m_firstRetiredParticle = (m_firstRetiredParticle + 1) % m_settings.MaxParticles;
            }

            if (m_firstRetiredParticle == m_firstActiveParticle)
                m_drawCounter = 0;
        }

        /// <summary>
        /// Draws with the own effect: sets camera, Transform and material, then every pass.
        /// </summary>
        public void Draw(GraphicsDeviceManager graphics, Camera camera)
        {
            BaseEffect effect = m_material.Effect;
            effect.UpdateShaderVariables(camera, m_currentTime * 1000f);
            effect.SetModelMatrix(m_transform);
            m_material.UpdateShaderVariables();

            foreach (EffectPass pass in effect.Shader.CurrentTechnique.Passes)
            {
                pass.Apply();
                DrawParticles(graphics);
            }

            graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }

        /// <summary>
        /// Uploads new particles and draws the active ones with the pass already applied.
        /// </summary>
        public void DrawParticles(GraphicsDeviceManager graphics)
        {
            GraphicsDevice device = graphics.GraphicsDevice;

            if (m_firstNewParticle != m_firstFreeParticle)
            {
                int stride = ParticleVertex.SizeInBytes;
                // The new particles may wrap around the end of the ring: upload in two parts.
                int end = m_firstNewParticle < m_firstFreeParticle ? m_firstFreeParticle : m_settings.MaxParticles;
                m_vertexBuffer.SetData(m_firstNewParticle * stride * 4, m_particles, m_firstNewParticle * 4,
                    (end - m_firstNewParticle) * 4, stride, SetDataOptions.NoOverwrite);
                if (m_firstNewParticle > m_firstFreeParticle && m_firstFreeParticle > 0)
                    m_vertexBuffer.SetData(0, m_particles, 0, m_firstFreeParticle * 4, stride, SetDataOptions.NoOverwrite);
                m_firstNewParticle = m_firstFreeParticle;
            }

            if (m_firstActiveParticle != m_firstFreeParticle)
            {
                device.BlendState = m_settings.BlendState;
                device.DepthStencilState = DepthStencilState.DepthRead;
                device.SetVertexBuffer(m_vertexBuffer);
                device.Indices = m_indexBuffer;

                if (m_firstActiveParticle < m_firstFreeParticle)
                {
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, m_firstActiveParticle * 6,
                        (m_firstFreeParticle - m_firstActiveParticle) * 2);
                }
                else
                {
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, m_firstActiveParticle * 6,
                        (m_settings.MaxParticles - m_firstActiveParticle) * 2);
                    if (m_firstFreeParticle > 0)
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, m_firstFreeParticle * 2);
                }
            }

            m_drawCounter++;
        }
    }
}
