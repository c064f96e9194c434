/*
 * A module that raises a shoot flag each time the time it has built up passes the owner's
 * shootInterval property, and that exposes the owner's position property.
 */
using Microsoft.Xna.Framework;

namespace Zennetor
{
    public class ShootModule : Module
    {
        protected Vector2Property position;
        protected FloatProperty shootInterval;
        private double timeToNextShot;
        private bool shoot;
        private float m_lastTime = 0;

        public Vector2 GetPosition()
        {
            return position.Value;
        }

        public bool Shoot
        {
            get
            {
                return shoot;
            }
            set
            {
                shoot = value;
            }
        }

        public ShootModule()
        {
            // Default name only; the factory replaces it with the blueprint's name attribute.
            this.m_Name = "shootModule";
        }

        public override void Initialize()
        {
            base.Initialize();
            // Both properties are looked up on the owning object, falling back to globals, and
            // cast directly to their expected types.
            position = (Vector2Property)dynob.GetPropertyByName("position");
            shootInterval = (FloatProperty)dynob.GetPropertyByName("shootInterval");
            timeToNextShot = 0.0f;
        }

        public override void OnStart()
        {
            base.OnStart();
            timeToNextShot = 0.0f;
            shoot = false;
        }

        public override void Update(float time)
        {
            base.Update(time);
            float elapsed = (time - m_lastTime);
            m_lastTime = time;

            // Time builds up until it exceeds the interval, then restarts at zero and drops the
            // overshoot. With an interval of 0.5 and steps of 0.2, the flag is raised on the third
            // step. Shoot stays true until set false by other code or by OnStart.
            timeToNextShot += (double)elapsed;
            if (timeToNextShot > shootInterval.Value)
            {
                timeToNextShot = 0;
                shoot = true;
            }

        }

        public override void AddParameter(InstanceParameter parameter)
        {

            // Only the Active parameter is used; all others are ignored.
            if (parameter.name == "Active")
            {
                this.Active = (bool)parameter.value;
                this.AddInitialParameter(parameter);
            }
        }
    }
}
