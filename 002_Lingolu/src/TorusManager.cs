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

        private Dynob m_lastCollidingTorus;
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
            float s = 1.0f;
            if (((BoolProperty)dynob.GetPropertyByName("vrFishtank")).Value && ((BoolProperty)GlobalProperties.Instance.GetPropertyByName("stereoMode")).Value)
            {
                s = ((FloatProperty)dynob.GetPropertyByName("vrFishtankScale")).Value;
            }
            position.X = position.X * s;
            position.Y = position.Y * s;
            position = Vector3.Transform(position, globalTransform);

            return position;
        }

        bool TorusIndexPredicateCollider(Dynob t)
        {
            return ((IntProperty)t.GetPropertyByName("id")).Value == m_activeTorusIndex;
        }
    }
}
