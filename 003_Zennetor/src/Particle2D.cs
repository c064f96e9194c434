using System;
using Microsoft.Xna.Framework;

namespace Zennetor
{
    /// <summary>
    /// One screen-space sprite particle of SpriteParticleModule. Time is in whatever unit the
    /// caller passes to Update; lifetime, velocity and acceleration must use the same unit.
    /// </summary>
    public class Particle2D
    {
        private static Random m_random = new Random();

        private Vector2 m_position;
        private Vector2 m_velocity;
        private Vector2 m_acceleration;
        private float m_lifetime;
        private float m_timeSinceStart;
        private float m_scale;
        private float m_rotation;
        private float m_rotationSpeed;

        public Vector2 Position { get { return m_position; } }

        public Vector2 Velocity { get { return m_velocity; } }

        public Vector2 Acceleration
        {
            get { return m_acceleration; }
            set { m_acceleration = value; }
        }

        public float Lifetime { get { return m_lifetime; } }

        public float TimeSinceStart { get { return m_timeSinceStart; } }

        public float Scale { get { return m_scale; } }

        public float Rotation { get { return m_rotation; } }

        /// <summary>
        /// A new particle has lifetime 0, so it is inactive until Initialize.
        /// </summary>
        public bool Active { get { return m_timeSinceStart < m_lifetime; } }

        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration,
            float lifetime, float scale, float rotationSpeed)
        {
            m_position = position;
            m_velocity = velocity;
            m_acceleration = acceleration;
            m_lifetime = lifetime;
            m_scale = scale;
            m_rotationSpeed = rotationSpeed;
            m_timeSinceStart = 0.0f;
            // Each particle starts at a random angle, so a burst does not show identical sprites.
            m_rotation = (float)(m_random.NextDouble() * MathHelper.TwoPi);
        }

        public void Update(float dt)
        {
            m_velocity += m_acceleration * dt;
            m_position += m_velocity * dt;
            m_rotation += m_rotationSpeed * dt;
            m_timeSinceStart += dt;
        }
    }
}
