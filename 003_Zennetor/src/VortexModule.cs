/*
 * Emits a rotating spiral of small blue particles at the dynob's position. Initialize builds a
 * ParticleSystem from this module's own settings and caches the dynob's position, rotation and
 * vrFishtankScale properties, plus the global real-world matrix. Each Update sets the system's
 * transform, adds 20 particles at points along a spiral with a time-driven wobble, and then
 * updates the system; Draw only forwards to the system. Initialize must run before Update or Draw,
 * which use the system and the cached properties.
 */
using System;

using Microsoft.Xna.Framework;

namespace Zennetor
{
    public class VortexModule : Module
    {
        private ParticleSystem m_particleSystem;

        protected Vector3Property m_position;
        protected QuaternionProperty m_rotation;

        protected Matrix m_toRealWorldPosition;

        protected FloatProperty m_vrFishtankScale;

        private Vector3 m_relPosition;

        public override void Initialize()
        {
            base.Initialize();
            m_position =
                (Vector3Property)dynob.GetPropertyByName("position");
            m_rotation =
                (QuaternionProperty)dynob.GetPropertyByName("rotation");

            m_particleSystem = new ParticleSystem(
                DynobFactory.Instance.ContentManager,
                DynobFactory.Instance.GraphicsManager);

            ParticleSettings settings = CreateParticleSettings();

            m_particleSystem.Initialize(settings);

            // Read once here, so later changes to the global matrix are not seen by this module.
            m_toRealWorldPosition = ((MatrixProperty)GlobalProperties.Instance.GetPropertyByName(
                        "toRealWorldPosition")).Value;

            m_vrFishtankScale = (FloatProperty)dynob.GetPropertyByName("vrFishtankScale");
        }

        public override void Update(float time)
        {
            base.Update(time);

            // Fraction of a 1000-unit cycle; time 2250 gives 0.25, which is a quarter turn about
            // Z.
            float spiralSpeed = (time % 1000) / 1000f;

            // In row-vector order: spin about Z first, then apply the dynob's rotation, then move
            // to the dynob's position mapped through the real-world matrix.
            m_particleSystem.Transform =
                Matrix.CreateRotationZ(spiralSpeed * MathHelper.TwoPi) *
                Matrix.CreateFromQuaternion(m_rotation.Value) *
                Matrix.CreateTranslation(Vector3.Transform(
                        m_position.Value,
                        m_toRealWorldPosition));

            m_translation = Vector3.Zero;

            m_translation = new Vector3(
                    m_translation.X * m_vrFishtankScale.Value,
                    m_translation.Y * m_vrFishtankScale.Value,
                    m_translation.Z);

            const int particleCount = 20;
            const float length = 13f;
            const float maxRadius = 0.07f;
            const float startBias = 0.4f;

            for (int i = 0; i < particleCount; i++)
            {
                // turns is a biased random draw scaled by length, and the angle makes one full
                // circle per turn; turns 6.5 gives 13 pi radians.
                float turns = ((m_random.Between(0, 1f)).Bias(startBias)) * length;
                float angleRadians = turns * MathHelper.TwoPi;

                float speed = 0.07f;

                // Goes from 1 at the spiral's start to 0 at its end; for example turns 6.5 gives
                // 0.5.
                float normalisedTurns = (length - turns) / length;

                // The radius grows linearly toward maxRadius at the end of the spiral; for example
                // turns 6.5 gives 0.035.
                float radius = maxRadius * turns / length;

                float particleStartSpeed = 0.001f + .02f * (normalisedTurns.Bias(0.2f));

                // particleStartSpeed is used as the X offset and radius as a negative Z offset.
                // The rotation about Z then sweeps X around the XY plane but leaves Z at -radius,
                // so points farther along the spiral sit deeper along -Z.
                Vector3 position = new Vector3(particleStartSpeed, 0, -radius);
                position =
                    Vector3.Transform(position, Matrix.CreateRotationZ(angleRadians));

                // Because maxRadius equals speed (0.07), speedAdd equals turns / length, so spiral
                // is sin(pi * turns / 13): 0 at both ends and 1 at turns 6.5.
                float speedAdd = radius / speed;

                float spiral = (float)Math.Sin(Math.PI * speedAdd);

                // A second cycle of 4000 units drives the wobble; at lt 0.25 the Y offset is 0.003
                // * 1 * sin(0.325 pi), about 0.00256 times spiral, and the X offset is 0 because
                // cos(0.5 pi) is 0.
                float lt = (time % 4000) / 4000f;

                position.Y += spiral * (0.003f *
                    (float)Math.Sin(lt * 2f * Math.PI) *
                    (float)Math.Sin(lt * 1.3 * Math.PI));
                position.X += spiral * (0.003f *
                    (float)Math.Cos(lt * 2f * Math.PI) *
                    (float)Math.Cos(lt * 1.3 * Math.PI));

                // Particles are added with zero velocity at the computed offsets.
                m_particleSystem.AddParticle(
                        m_translation + position,
                        Vector3.Zero);
            }

            m_particleSystem.Update(time);
        }

        public override void Draw(GraphicsDeviceManager graphics,
            Graphics.Camera camera)
        {
            m_particleSystem.Draw(graphics, camera);
        }

        public override void AddParameter(InstanceParameter parameter)
        {
            switch (parameter.name)
            {
                case "Position":
                    m_relPosition = (Vector3)parameter.value;
                    break;
                case "Active":
                    this.Active = (bool)parameter.value;
                    // The correct update order can only be computed when we know
                    // that we get notified
                    this.AddInitialParameter(parameter);
                    break;
            }
        }

        public ParticleSettings CreateParticleSettings()
        {
            // The particle cap is 4400 and the life is 2.5 seconds; both colour bounds are the
            // same opaque blue.
            return new ParticleSettings
            {
                TextureName = "texture/smoke",
                MaxParticles = 4400,
                Duration = TimeSpan.FromSeconds(2.5),
                MinHorizontalVelocity = -0.004f,
                MaxHorizontalVelocity = 0.004f,
                MinVerticalVelocity = -0.002f,
                MaxVerticalVelocity = 0.002f,
                Gravity = Vector3.Zero,
                EndVelocity = 0.005f,
                MinRotateSpeed = -1f,
                MaxRotateSpeed = 1f,
                MinStartSize = 0.001f,
                MaxStartSize = 0.002f,
                MinEndSize = 0.003f,
                MaxEndSize = 0.007f,
                MinColor = new Microsoft.Xna.Framework.Color(0, 0, 255, 255),
                MaxColor = new Microsoft.Xna.Framework.Color(0, 0, 255, 255),
                BlendState = Microsoft.Xna.Framework.Graphics.BlendState.Additive
            };
        }

        protected Vector3 m_translation = Vector3.Zero;
        Random m_random = new Random();
    }
}
