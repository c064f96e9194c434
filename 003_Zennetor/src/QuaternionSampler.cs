/*
 * A keyframed rotation track: samples are appended with a time and a running index, and GetSample
 * turns the track into a rotation matrix at any time. Before the first key or after the last it
 * holds the end value, and between keys it blends the two neighbours.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace Zennetor
{
    public class QuaternionSampler
    {
        protected List<Sample> m_data = new List<Sample>();
        public List<Sample> Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        private int numOfValues = 0;
        public void AddData(float time, Quaternion quat)
        {
            // The running index is the sample's position in the list, and GetSample uses it to
            // find the previous key, so samples must be added in ascending time.
            m_data.Add(new Sample(numOfValues++, time, quat));
        }

        public float GetStartTime()
        {
            float result = 0;
            if (m_data.Count > 0)
            {
                result = m_data.ElementAt(0).time;
            }
            return result;
        }

        public float GetEndTime()
        {
            float result = 0;
            if (m_data.Count > 0)
            {
                result = m_data.Last().time;
            }
            return result;
        }

        public Matrix GetSample(float time)
        {
            // An empty track gives the identity matrix, and a track with one sample gives that
            // sample at every time.
            if (m_data.Count == 0)
            {
                return Matrix.Identity;
            }
            if (m_data.Count == 1)
            {
                return Matrix.CreateFromQuaternion(m_data.First().value);
            }

            if (time <= GetStartTime())
            {
                return Matrix.CreateFromQuaternion(m_data.First().value);
            }

            if (time >= GetEndTime())
            {
                return Matrix.CreateFromQuaternion(m_data.Last().value);
            }

            Sample start = m_data.First();
            Sample end = m_data.Last();
            // The first key at or after the given time ends the span and the key before it starts
            // the span; with keys at 0 and 100 and a time of 25, interp is 0.25.
            Sample next = m_data.Where(v => v.time >= time).FirstOrDefault();
            if (next != null)
            {
                end = next;
                if (next.index > 0)
                    start = m_data[next.index - 1];
            }

            if (start.value == end.value)
                return Matrix.CreateFromQuaternion(start.value); // When all vectors are equal, no need to interpolate

            float interp = (time - start.time) / (end.time - start.time);
            Quaternion result = Quaternion.Lerp(start.value, end.value, interp);

            return Matrix.CreateFromQuaternion(result);
        }

        public class Sample
        {
            public Sample(int i, float t, Quaternion v)
            {
                index = i;
                time = t;
                value = v;
            }
            public int index;
            public float time;
            public Quaternion value;
        }
    }
}
