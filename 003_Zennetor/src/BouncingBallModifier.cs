/*
 * Moves a dynob in a straight line along its rotation's local X axis and bounces it off the walls
 * of an axis-aligned playground box. Initialize caches the dynob's properties and reads the
 * playground and world bounds from GlobalProperties. Update advances the position by elapsed time
 * and speed, flips each direction component whose wall the sphere touches, rebuilds the rotation
 * so its X axis follows the new heading, and finally clamps the position inside the box. The
 * heading is derived from the rotation property each frame, so anything else that writes that
 * rotation also steers the ball.
 */
using System;

using Microsoft.Xna.Framework;

namespace Zennetor
{
    /// <summary>
    /// This modifier provides a ball which moves in one direction and once it
    /// hits something is will change direction, thus bouncing around. It
    /// automatically collides with boxes as long as the collision behavior of
    /// the box (and the ball) is on.
    /// </summary>
    class BouncingBallModifier : Modifier
    {
        private Vector3Property m_position;
        private Vector3Property m_previousPosition;
        private QuaternionProperty m_rotation;

        private FloatProperty m_boundingRadius;
        private FloatProperty m_speed;
        private BoolProperty m_collide;

        private Vector3 m_direction;

        /// <summary>
        /// Time of the previous Update; it starts at 0, so on the first frame the gap is the whole
        /// time value.
        /// </summary>
        private float m_lastTime;

        private Vector3 m_boundMin;
        private Vector3 m_boundMax;

        /// <summary>
        /// Size of the world box on each axis, used to turn the bounding radius into playground
        /// units.
        /// </summary>
        Vector3 m_worldScale;
        /// <summary>
        /// Speed captured at Initialize; touching the floor resets the speed to this value.
        /// </summary>
        float m_minSpeed;

        public BouncingBallModifier()
        {
            m_direction = Vector3.Zero;
        }

        public override void Initialize()
        {
            base.Initialize();

            m_position =
                (Vector3Property)dynob.GetPropertyByName("position");
            m_previousPosition =
                (Vector3Property)dynob.GetPropertyByName("previousPosition");
            m_rotation =
                (QuaternionProperty)dynob.GetPropertyByName("rotation");
            m_collide =
                (BoolProperty)dynob.GetPropertyByName("collide");
            m_boundingRadius =
                (FloatProperty)dynob.GetPropertyByName("boundingRadius");
            m_speed =
                (FloatProperty)dynob.GetPropertyByName("speed");

            // If AddParameter ran before Initialize, these reads replace its boundMin and
            // boundMax.
            m_boundMin = ((Vector3Property)GlobalProperties.Instance.GetPropertyByName("playgroundMin")).Value;
            m_boundMax = ((Vector3Property)GlobalProperties.Instance.GetPropertyByName("playgroundMax")).Value;

            Vector3 worldMin = ((Vector3Property)GlobalProperties.Instance.GetPropertyByName("worldMin")).Value;
            Vector3 worldMax = ((Vector3Property)GlobalProperties.Instance.GetPropertyByName("worldMax")).Value;

            m_worldScale = worldMax - worldMin;

            m_minSpeed = m_speed.Value;
        }

        public override void Update(float time)
        {
            // Converts time times speed into distance; for example, a gap of 16 at speed 2 moves
            // the ball 16 * 2 * 0.0003 = 0.0096 along its heading.
            const double factor = 0.0003f;
            float dt = time - m_lastTime;
            // A gap above 50 moves the ball not at all, instead of causing one large jump.
            if (dt > 50)
            {
                dt = 0;
            }

            m_lastTime = time;

            // Speed is capped at 5.5 every frame, whatever other code set it to.
            m_speed.Value = Math.Min(m_speed.Value, 5.5f);

            Vector3 physicPosition = m_position.Value;

            Quaternion quaternion = m_rotation.Value;
            Vector3 direction = Vector3.Transform(Vector3.UnitX, quaternion);

            physicPosition += direction * (float)(dt * m_speed.Value * factor);

            m_rotation.Value = quaternion;
            m_position.Value = physicPosition;

            Vector3 realRadius = new Vector3(m_boundingRadius.Value);

            // The radius is divided per axis by the world size, so a radius of 0.5 in a world of
            // size (10, 10, 20) becomes (0.05, 0.05, 0.025) in playground units.
            realRadius /= m_worldScale;

            // Check if we need to change direction
            if (m_position.Value.X + realRadius.X >= m_boundMax.X ||
                m_position.Value.X - realRadius.X <= m_boundMin.X ||
                m_position.Value.Y + realRadius.Y >= m_boundMax.Y ||
                m_position.Value.Y - realRadius.Y <= m_boundMin.Y ||
                m_position.Value.Z + realRadius.Z >= m_boundMax.Z ||
                m_position.Value.Z - realRadius.Z <= m_boundMin.Z)
            {
                if (m_position.Value.X + realRadius.X >= m_boundMax.X ||
                    m_position.Value.X - realRadius.X <= m_boundMin.X)
                {
                    direction.X = direction.X * -1;
                }

                if (m_position.Value.Y + realRadius.Y >= m_boundMax.Y ||
                    m_position.Value.Y - realRadius.Y <= m_boundMin.Y)
                {
                    direction.Y = direction.Y * -1;

                    // Only the floor resets the speed to its starting value; the ceiling merely
                    // reflects.
                    if (m_position.Value.Y - realRadius.Y <= m_boundMin.Y)
                    {
                        m_speed.Value = m_minSpeed;
                    }
                }

                if (m_position.Value.Z + realRadius.Z >= m_boundMax.Z ||
                    m_position.Value.Z - realRadius.Z <= m_boundMin.Z)
                {
                    direction.Z = direction.Z * -1;
                }

                Quaternion newQuaternion;

                // Rebuild the rotation as the turn from the X axis to the new heading: for a unit
                // heading, acos of the dot product gives the angle and the cross product gives the
                // axis.
                float dot = Vector3.Dot(Vector3.UnitX, direction);
                if (dot != -1)
                {
                    float angle = (float)Math.Acos(dot);
                    Vector3 axis = Vector3.Cross(Vector3.UnitX, direction);
                    axis.Normalize();
                    newQuaternion = Quaternion.CreateFromAxisAngle(axis, angle);
                }
                else
                {
                    // A heading of exactly negative X makes the cross product zero, which cannot
                    // be normalized, so a half turn about Y is used instead.
                    newQuaternion = Quaternion.CreateFromAxisAngle(
                        Vector3.UnitY,
                        MathHelper.Pi);
                }

                m_rotation.Value = newQuaternion;
            }

            // Clamp the sphere back inside the box on every axis, first against the maximum and
            // then against the minimum, so an overshoot this frame leaves it touching the wall
            // rather than beyond it.
            m_position.Value = new Vector3(
                Math.Min(m_boundMax.X - realRadius.X, m_position.Value.X),
                Math.Min(m_boundMax.Y - realRadius.Y, m_position.Value.Y),
                Math.Min(m_boundMax.Z - realRadius.Z, m_position.Value.Z));

            m_position.Value = new Vector3(
                Math.Max(m_boundMin.X + realRadius.X, m_position.Value.X),
                Math.Max(m_boundMin.Y + realRadius.Y, m_position.Value.Y),
                Math.Max(m_boundMin.Z + realRadius.Z, m_position.Value.Z));
        }

        public override void AddParameter(InstanceParameter parameter)
        {
            switch (parameter.name)
            {
                case "Active":
                    this.Active = (bool)parameter.value;
                    // The correct update order can only be computed when we know
                    // that we get notified
                    this.AddInitialParameter(parameter);
                    break;
                // These replace the bounds from GlobalProperties only if this runs after
                // Initialize.
                case "boundMin":
                    m_boundMin = (Vector3)parameter.value;
                    break;
                case "boundMax":
                    m_boundMax = (Vector3)parameter.value;
                    break;
            }
        }
    }
}
