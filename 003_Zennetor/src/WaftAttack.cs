/*
 * Runs a timed sequence started by DoAttack: it slows the player, fades its owner out and hides
 * the model, then brings the owner back at its initial position and fades it in before switching
 * itself off. DoAttack only flags the start, and the next Update records its time as the zero of
 * the sequence.
 */
using Microsoft.Xna.Framework;

namespace Zennetor
{
    public class WaftAttack : Module
    {
        public override void Initialize()
        {
            base.Initialize();
            m_position = (Vector3Property)dynob.GetPropertyByName("position");
            m_followMovement = (FollowMovement)dynob.GetModifierByName("followMovement");
            m_modelModule = (ModelModule)dynob.GetModuleByName("model");
            m_alpha = (FloatProperty)dynob.GetPropertyByName("alpha");
            Active = false;
        }

        public override void Update(float time)
        {
            if (m_startAttack)
            {
                m_attackTime = time;
                m_startAttack = false;
            }

            float timeSinceAttackStarted = time - m_attackTime;
            if (timeSinceAttackStarted <= 1000)
            {
                // At 250 after the start, alpha is 0.75, and at 1000 it reaches 0.
                m_alpha.Value = 1 - timeSinceAttackStarted / 1000;
            }
            else if (timeSinceAttackStarted < 10000)
            {
                m_modelModule.Active = false;
            }
            else if (timeSinceAttackStarted <= 11000)
            {
                // Between 10000 and 11000, every frame puts the owner back at its initial
                // position, re-enables following, clears the player's wafting flag and fades in,
                // so at 10500 alpha is 0.5.
                m_modelModule.Active = true;
                m_followMovement.Active = true;
                m_wafting.Value = false;
                m_position.Value = m_position.InitialValue;
                m_alpha.Value = (timeSinceAttackStarted-10000) / 1000;
            }
            else
            {
                // The fade-in ends opaque, whatever frame first passes 11000.
                m_alpha.Value = 1;
                Active = false;
            }
        }

        public void DoAttack(Dynob player)
        {
            // Update reads these player properties in the return phase, so DoAttack must have run
            // before the sequence gets that far.
            m_wafting = (BoolProperty)player.GetPropertyByName("wafting");
            m_speed = (FloatProperty)player.GetPropertyByName("speed");
            // Each call multiplies the player's current speed by 0.4, so repeated attacks
            // compound: 10 becomes 4, then 1.6.
            m_speed.Value *= 0.4f;
            Active = true;
            m_startAttack = true;
            m_followMovement.Active = false;
            m_wafting.Value = true;
        }

        public override void Reset()
        {
            m_position.Value = m_position.InitialValue;
            m_followMovement.Active = false;
            m_modelModule.Active = true;
            m_alpha.Value = 1.0f;
            Active = false;
            base.Reset();
        }

        private FollowMovement m_followMovement;
        private Vector3Property m_position;
        private ModelModule m_modelModule;
        private BoolProperty m_wafting;
        private FloatProperty m_speed;
        private FloatProperty m_alpha;
        private float m_attackTime;
        private bool m_startAttack = false;
    }
}
