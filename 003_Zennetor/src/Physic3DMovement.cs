/*
 * Moves the object each Update by elapsed time × speed × direction. For example, speed 2,
 * direction (0,0,1) and a 0.5 interval add 1 to Z. Initialize must run first to cache the
 * properties.
 */
using Microsoft.Xna.Framework;


namespace Zennetor
{
    class Physic3DMovement : Modifier
    {
        FloatProperty m_speed;
        Vector3Property m_position;
        Vector3Property m_direction;

        float m_lastTime = 0.0f;

        public override void Update(float time)
        {
            float timeInterval = (time - m_lastTime);
            m_lastTime = time;
            // Direction is not normalized here, so its length multiplies the effective speed.
            m_position.Value += timeInterval * m_speed.Value * m_direction.Value;
        }

        public override void Initialize()
        {
            base.Initialize();
            m_speed = (FloatProperty)dynob.GetPropertyByName("speed");
            m_position = (Vector3Property)dynob.GetPropertyByName("position");
            m_direction = (Vector3Property)dynob.GetPropertyByName("direction");
        }
    }
}
