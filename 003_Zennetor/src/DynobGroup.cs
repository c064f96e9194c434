/*
 * Groups child dynobs under one parent: each lifecycle call (Initialize, OnStart, OnEnd,
 * UpdateValue, Draw, Reset) runs on the group's base first and then on every child in list order.
 * UpdateValue also rebuilds the group's transform property from its position, rotation and scale
 * properties before it updates the children.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Zennetor
{
    public class DynobGroup : Dynob
    {
        /// <summary>
        /// All Dynobs who are members of this group.
        /// </summary>
        public List<Dynob> DynobList
        {
            get { return m_dynobList; }
            set { m_dynobList = value; }
        }

        /// <summary>
        /// Starts empty, so a group with no members runs only its own base behaviour.
        /// </summary>
        protected List<Dynob> m_dynobList = new List<Dynob>();

        private MatrixProperty m_transform;

        public DynobGroup()
        {
            m_transform = new MatrixProperty();
            m_transform.Name = "transform";
            // Registered under the name transform, so GetPropertyByName can find it like any other
            // property.
            AddProperty(m_transform);
        }

        public override void Initialize()
        {
            base.Initialize();

            for (int i = 0; i < m_dynobList.Count; i++)
            {
                m_dynobList[i].Initialize();
            }

            // Computes the transform once at time 0, so it holds a value before the first frame's
            // update.
            UpdateValue(0f);
        }

        public override void OnStart()
        {
            base.OnStart();

            for (int i = 0; i < m_dynobList.Count; i++)
            {
                m_dynobList[i].OnStart();
            }
        }

        public override void OnEnd()
        {
            base.OnEnd();

            for (int i = 0; i < m_dynobList.Count; i++)
            {
                m_dynobList[i].OnEnd();
            }
        }

        public override void UpdateValue(float gameTime)
        {
            base.UpdateValue(gameTime);

            Matrix translate = Matrix.Identity;
            Matrix rotate = Matrix.Identity;
            Matrix scale = Matrix.Identity;

            Vector3Property position =
                (Vector3Property)GetPropertyByName("position");

            QuaternionProperty rotation =
                (QuaternionProperty)GetPropertyByName("rotation");

            Vector3Property sc =
                (Vector3Property)GetPropertyByName("scale");

            // Any of the three properties that is missing leaves its matrix as identity; with none
            // present, the transform is identity.
            if (position != null)
            {
                translate = Matrix.CreateTranslation(position.Value);
            }

            if (rotation != null)
            {
                rotate = Matrix.CreateFromQuaternion(rotation.Value);
            }

            if (sc != null)
            {
                scale = Matrix.CreateScale(sc.Value);
            }

            // XNA multiplies row vectors, so points are scaled first, then rotated, then
            // translated; a scale of 2 with position (1, 0, 0) and no rotation maps local (1, 0,
            // 0) to (3, 0, 0).
            m_transform.Value = scale * rotate * translate;

            // Unfortunately we can't use foreach here, for some weired reason
            for (int i = 0; i < m_dynobList.Count; i++)
            {
                // Children are updated after the group's transform has been set for this frame.
                m_dynobList[i].UpdateValue(gameTime);
            }
        }

        public override void Draw(GraphicsDeviceManager graphics,
            Graphics.Camera camera)
        {
            base.Draw(graphics, camera);

            for (int i = 0; i < m_dynobList.Count; i++)
            {
                m_dynobList[i].Draw(graphics, camera);
            }
        }

        public override void Reset()
        {
            base.Reset();

            for (int i = 0; i < m_dynobList.Count; i++)
            {
                m_dynobList[i].Reset();
            }
        }
    }
}
