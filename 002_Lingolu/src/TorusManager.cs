using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Zennetor;
using Zennetor.Graphics;

namespace Lingolu
{
	/// <summary>
	/// Manages the tori of a level.
	/// </summary>
	public class TorusManager
	{
        private object m_lock = new object();
        private List<Dynob> m_torusList;

        /// <summary>
        /// Colour given to the torus with id 0 when the level is reset.
        /// </summary>
        private Vector3 m_highlight = new Vector3(0.2f, 0.5f, 0.9f);

        private Dynob m_lastTestedTorus;
        private int m_lastTorusPlaneSign;
        private float m_burningStartTime;
        private bool m_playerBurning;


        /// <summary>
        /// Index of the active torus.
        /// </summary>
        protected int m_activeTorusIndex;

        public int ActiveTorusIndex
        {
            get { return m_activeTorusIndex; }
            set { m_activeTorusIndex = value; }
        }

        protected int m_numOfTorus;

        public int NumOfTorus
        {
            get { return m_torusList.Count; }
        }

        protected bool m_completed;

        /// <summary>
        /// True once the active index has gone past the last torus. It assumes the ids run from 0
        /// to Count-1 with no gaps.
        /// </summary>
        public bool Completed
        {
            get { return m_activeTorusIndex == m_torusList.Count; }
        }

        /// <summary>
        /// Replaces the list with the tori of the given level and highlights the first one. Each
        /// level needs a torus with id 0, since Reset looks for it.
        /// </summary>
        public void LoadAllTorus(int levelId)
        {
            m_torusList = DynobFactory.Instance.CreateAllInstances("torus", levelId);
            m_torusList.ForEach(torus => torus.OnStart());
            Reset();
        }

        /// <summary>
        /// Checks the player against the active torus only. Its ring lies in the torus's local XY
        /// plane and, at scale 1, spans 0.3 to 0.5 from the axis, as the torus model does; it is
        /// scaled by scale.X. Crossing the plane inside the ring passes the torus, which makes the
        /// next id the active one; touching the ring bounces the player back.
        /// </summary>
        public void TestFlythrough(Dynob player, float gameTime)
        {
            Dynob torus = m_torusList.FirstOrDefault(TorusIndexPredicateCollider);
            if (torus == null)
            {
                return;
            }

            Vector3 torusPos = TransformToRealWorld(torus, ((Vector3Property)torus.GetPropertyByName("position")).Value);
            Vector3 playerPos = TransformToRealWorld(player, ((Vector3Property)player.GetPropertyByName("position")).Value);
            Quaternion rotation = ((QuaternionProperty)torus.GetPropertyByName("rotation")).Value;
            float scale = ((Vector3Property)torus.GetPropertyByName("scale")).Value.X;
            float ringRadius = 0.4f * scale;
            float tubeRadius = 0.1f * scale;
            // The player's size, as ObstacleManager counts it.
            float terrainthickness = 0.003f;

            // The player's offset in the torus's own frame: Z is the distance from the ring's
            // plane, and the XY length the distance from its axis.
            Vector3 offset = Vector3.Transform(playerPos - torusPos, Quaternion.Inverse(rotation));
            float axisDistance = new Vector2(offset.X, offset.Y).Length();
            float tubeDistance = new Vector2(axisDistance - ringRadius, offset.Z).Length();
            int planeSign = Math.Sign(offset.Z);

            // While "collide" is set the player's controller leaves the speed alone, so the
            // reversed speed carries the player out of the tube before it can bounce again.
            BoolProperty collide = (BoolProperty)player.GetPropertyByName("collide");
            bool touching = tubeDistance < tubeRadius + terrainthickness;
            if (touching && !collide.Value)
            {
                FloatProperty speed = (FloatProperty)player.GetPropertyByName("speed");
                speed.Value = speed.Value == 0 ? -0.2f : -speed.Value;
                SoundManager.Instance.HitTorus();
            }
            collide.Value = touching;

            // The side is compared with the one seen in the last test of the same torus, so the
            // first test of a newly active torus only records it. The crossing has to be inside
            // the hole without touching the ring.
            if (torus == m_lastTestedTorus && planeSign != m_lastTorusPlaneSign && !touching && axisDistance < ringRadius - tubeRadius)
            {
                ((Vector3Property)torus.GetPropertyByName("color")).Reset();
                m_activeTorusIndex++;
                Dynob next = m_torusList.FirstOrDefault(TorusIndexPredicate);
                if (next != null)
                {
                    ((Vector3Property)next.GetPropertyByName("color")).Value = m_highlight;
                }
                SoundManager.Instance.TorusFlyThrough();
            }

            m_lastTestedTorus = torus;
            m_lastTorusPlaneSign = planeSign;
        }

        public void UpdateValue(float t)
        {
            for (int index = 0; index < m_torusList.Count; index++)
            {
                m_torusList[index].UpdateValue(t);
            }
        }

        public void Reset()
        {
            m_playerBurning = false;
            m_lastTestedTorus = null;

            m_torusList.ForEach(torus => torus.Reset());

            m_activeTorusIndex = 0;

            ((Vector3Property)m_torusList.First(torus => ((IntProperty)torus.GetPropertyByName("id")).Value == 0).GetPropertyByName("color")).Value = m_highlight;
        }

        /// <summary>
        /// Tori are matched by their "id" property, not by their position in the list.
        /// </summary>
        bool TorusIndexPredicate(Dynob t)
        {
            return ((IntProperty)t.GetPropertyByName("id")).Value == m_activeTorusIndex;
        }

        public void Draw(GraphicsDeviceManager graphics, Camera camera)
        {
            for (int index = 0; index < m_torusList.Count; index++)
            {
                m_torusList[index].Draw(graphics, camera);
            }
        }

        /// <summary>
        /// Maps a torus position into real-world space, then applies the buffered global transform.
        /// In stereo mode a vrFishtank torus is scaled by vrFishtankScale in X and Y only, and Z is
        /// left as it is.
        /// </summary>
        private Vector3 TransformToRealWorld(Dynob dynob, Vector3 position) {
            Matrix toRealWorld = ((MatrixProperty)GlobalProperties.Instance.GetPropertyByName("toRealWorldPosition")).Value;
            Matrix globalTransform = ((MatrixProperty)GlobalProperties.Instance.GetPropertyByName("globalTransform")).BufferedValue;

            position = Vector3.Transform(position, toRealWorld);
            float fishtankScale = 1.0f;
            if (((BoolProperty)dynob.GetPropertyByName("vrFishtank")).Value && ((BoolProperty)GlobalProperties.Instance.GetPropertyByName("stereoMode")).Value)
            {
                fishtankScale = ((FloatProperty)dynob.GetPropertyByName("vrFishtankScale")).Value;
            }
            position.X = position.X * fishtankScale;
            position.Y = position.Y * fishtankScale;
            position = Vector3.Transform(position, globalTransform);

            return position;
        }

        bool TorusIndexPredicateCollider(Dynob t)
        {
            return ((IntProperty)t.GetPropertyByName("id")).Value == m_activeTorusIndex;
        }
    }
}
