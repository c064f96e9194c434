/*
 * Moves its owner's position toward a target position on each update, at a speed scaled by elapsed
 * time, and nudges apart followers that overlap. Initialize looks up the owner's position and
 * speed properties and leaves the modifier inactive. OnStart activates it and adds it to a list
 * shared by every instance, and OnEnd does the reverse. Nothing moves until FollowPosition is set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Zennetor
{
    public class FollowMovement : Modifier
    {
        public Vector3Property FollowPosition
        {
            get { return m_followPosition; }
            set { m_followPosition = value; }
        }

        public override void Initialize()
        {
            base.Initialize();
            m_position = (Vector3Property)dynob.GetPropertyByName("position");
            m_speed = (FloatProperty)dynob.GetPropertyByName("speed");
            Active = false;
        }

        public override void OnStart()
        {
            Active = true;
            m_followerList.Add(this);
        }

        public override void OnEnd()
        {
            Active = false;
            m_followerList.Remove(this);
        }

        public override void Update(float time)
        {
            float deltaTime = time - m_previousTime;
            // A gap of 100 or more since the last update moves nothing but still records the new
            // time, and this includes a first update whose time already exceeds 100. The step is
            // speed * 0.001 per 16.6 units of elapsed time, so speed 5 over 33.2 moves 0.01.
            if (deltaTime < 100.0f && m_followPosition != null)
            {
                Vector3 towardsVector = m_followPosition.Value - m_position.Value;
                // On the followed position itself there is no direction, and no step is taken.
                if (towardsVector != Vector3.Zero)
                {
                    towardsVector.Normalize();
                }
                Vector3 moveVector = towardsVector * 0.001f * m_speed.Value * (deltaTime / 16.6f);
                m_position.Value += moveVector;

                // Each follower checks only those registered before it, so in a close pair only
                // the later one moves. Within distance 0.1 it steps away by the base step, turned
                // by a random angle of up to 0.7 radians about Z and scaled by 0.5 to 1.5.
                for (int i = m_followerList.IndexOf(this) - 1; i >= 0; --i)
                {
                    if (m_followerList[i].Active)
                    {
                        Vector3 avoidVector = m_followerList[i].m_position.Value - m_position.Value;
                        if ( avoidVector.LengthSquared() < 0.01f )
                        {
                            // Followers on the same spot have no direction between them and
                            // are pushed apart along X.
                            if (avoidVector == Vector3.Zero)
                            {
                                avoidVector = Vector3.UnitX;
                            }
                            avoidVector.Normalize();

                            avoidVector = Vector3.Transform(avoidVector, Matrix.CreateFromAxisAngle(Vector3.UnitZ, m_rand.Between(-0.7f, 0.7f)));

                            m_position.Value -= avoidVector * 0.001f * m_speed.Value * (deltaTime / 16.6f) * m_rand.Between(0.5f, 1.5f);
                        }
                    }
                } 
            }
            m_previousTime = time;
        }

        private float m_previousTime = 0;
        private Vector3Property m_position;
        private FloatProperty m_speed;
        protected Vector3Property m_followPosition;

        private Random m_rand = new Random();

        static private System.Collections.Generic.List<FollowMovement> m_followerList = new List<FollowMovement>();
    }
}
