/*
 * Stores keyframed rotation and translation tracks per joint index and applies them to an array of
 * joint matrices. The Add methods append samples and create a sampler the first time a joint index
 * appears. Animate then samples every track at one time and multiplies the results into the
 * matching joint matrices.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Zennetor
{
    public class Animation
    {
        protected Dictionary<int, QuaternionSampler> m_rotation = new Dictionary<int, QuaternionSampler>();
        public Dictionary<int, QuaternionSampler> Rotation
        {
            get { return m_rotation; }
            set { m_rotation = value; }
        }

        protected Dictionary<int, Vector3Sampler> m_translation = new Dictionary<int, Vector3Sampler>();
        public Dictionary<int, Vector3Sampler> translation
        {
            get { return m_translation; }
            set { m_translation = value; }
        }

        /// <summary>
        /// Scales every element of each sampled rotation matrix and each sampled translation
        /// vector; at the default 0, a joint with a rotation track is multiplied by a zero matrix.
        /// </summary>
        protected float m_weight = 0.0f;
        public float Weight
        {
            get { return m_weight; }
            set { m_weight = value; }
        }

        protected string m_id;
        public string Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        protected string m_semantic;
        public string Semantic 
        {
            get { return m_semantic; }
            set { m_semantic = value; }
        }

        public void AddRotationSample(int jointIndex, float time, Quaternion quaternion)
        {
            if (!m_rotation.ContainsKey(jointIndex))
            {
                m_rotation.Add(jointIndex, new QuaternionSampler());
            }

            m_rotation[jointIndex].AddData(time, quaternion);
        }

        public void AddTranslationSample(int jointIndex, float time, Vector3 vector)
        {
            if (!m_translation.ContainsKey(jointIndex))
            {
                m_translation.Add(jointIndex, new Vector3Sampler());
            }

            m_translation[jointIndex].AddData(time, vector);
        }


        /// <summary>
        /// All rotations are applied before all translations, so a joint with both tracks ends as
        /// joint * R * T; every key in both dictionaries must be a valid index into joints.
        /// </summary>
        public void Animate(Matrix[] joints, float time)
        {
            foreach (KeyValuePair<int, QuaternionSampler> kvp in m_rotation )
            {
                joints[kvp.Key] *= kvp.Value.GetSample(time) * m_weight;
            }

            foreach (KeyValuePair<int, Vector3Sampler> kvp in m_translation)
            {
                joints[kvp.Key] *= Matrix.CreateTranslation(kvp.Value.GetSample(time) * m_weight);
            }
        }
    }
}
