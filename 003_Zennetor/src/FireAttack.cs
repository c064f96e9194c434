/*
 * Runs a timed attack sequence on a player. DoAttack disables this object's trail emitter and
 * follow movement, cuts the player's speed to 40%, marks the player as burning and turns on the
 * player's emitter. Update then plays a timeline measured from its first call after DoAttack. The
 * model fades out, stays hidden, then comes back at its initial position while fading in, and the
 * player is restored. After that the module deactivates itself. Reset puts the object back in its
 * idle state.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Zennetor.Graphics;

namespace Zennetor
{
    public class FireAttack : Module
    {
        FollowMovement m_followMovement = null;
        Vector3Property m_position = null;

        ModelModule m_modelModule = null;
        ModelEmitterModule m_modelEmitterModule = null;
        ModelEmitterModule m_playerEmitterModule = null;

        BoolProperty m_burning = null;
        FloatProperty m_speed = null;
        FloatProperty m_alpha = null;

        float m_attackTime = 0f;
        bool m_startAttack = false;

        public override void Initialize()
        {
            base.Initialize();
            // The property, modifier and module names must exist on the owning dynob, or these
            // casts receive null.
            m_position = (Vector3Property)dynob.GetPropertyByName("position");
            m_followMovement = (FollowMovement)dynob.GetModifierByName("followMovement");
            m_modelModule = (ModelModule)dynob.GetModuleByName("model");
            m_modelEmitterModule = (ModelEmitterModule)dynob.GetModuleByName("modelEmitter");
            m_alpha = (FloatProperty)dynob.GetPropertyByName("alpha");
            Active = false;
        }

        public override void Update(float time)
        {
            // The start time is taken from the next Update call, because DoAttack has no access to
            // the current time.
            if (m_startAttack)
            {
                m_attackTime = time;
                m_startAttack = false;
            }
            float elapsedTime = time - m_attackTime;

            if (elapsedTime <= 1000)
            {
                // Fades out over the first 1000 time units; for example, elapsed 250 gives alpha
                // 0.75.
                m_alpha.Value = 1.0f - elapsedTime / 1000;
            }
            else if (elapsedTime < 10000)
            {
                // hide the model. off screen
                m_modelModule.Active = false;
            }
            else if (elapsedTime <= 11000)
            {
                // enable model and emitting trail, move to initial position and increase alpha.
                m_modelModule.Active = true;
                m_modelEmitterModule.Active = true;
                m_followMovement.Active = true;
                // m_burning and m_playerEmitterModule are assigned only in DoAttack, so this
                // branch needs DoAttack to have run first.
                m_burning.Value = false;
                m_playerEmitterModule.Active = false;

                m_position.Value = m_position.InitialValue;
                // Fades back in; for example, elapsed 10500 gives alpha 0.5.
                m_alpha.Value = (elapsedTime - 10000) / 1000;
            }
            else
            {
                Active = false;
            }
        }

        public void DoAttack(Dynob player)
        {
            m_modelEmitterModule.Active = false;
            m_burning = (BoolProperty)player.GetPropertyByName("burning");
            m_speed = (FloatProperty)player.GetPropertyByName("speed");
            m_playerEmitterModule = (ModelEmitterModule)player.GetModuleByName("modelEmitter");

            // Reduce player speed
            m_speed.Value *= 0.4f;

            Active = true;
            m_startAttack = true;
            m_followMovement.Active = false;
            m_burning.Value = true;
            m_playerEmitterModule.Active = true;
        }

        /// <summary>
        /// Restores the position, alpha and model visibility and stops the timeline. The player's
        /// speed and burning state are left unchanged.
        /// </summary>
        public override void Reset()
        {
            m_position.Value = m_position.InitialValue;
            m_followMovement.Active = false;
            m_modelModule.Active = true;
            m_alpha.Value = 1f;
            Active = false;
            base.Reset();
        }
    }
}
