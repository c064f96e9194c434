/*
 * A keyframed position track that works like the rotation sampler but yields a vector. An empty
 * track gives Vector3.Zero and a single sample gives itself. Times outside the keys clamp to the
 * first or last value, and times between keys are linearly interpolated.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace Zennetor
{
    public class Vector3Sampler
    {
        protected List<Sample> m_data = new List<Sample>();
        public List<Sample> Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        private int numOfValues = 0;
        public void AddData(float time, Vector3 vec)
        {
            // GetSample reads the previous key by this index, which matches the list position only
            // while samples enter through AddData.
            m_data.Add(new Sample(numOfValues++, time, vec));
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

        public Vector3 GetSample(float time)
        {
            if (m_data.Count == 0)
            {
                return Vector3.Zero;
            }
            if (m_data.Count == 1)
            {
                return m_data.First().value;
            }

            if (time <= GetStartTime())
            {
                return m_data.First().value;
            }

            if (time >= GetEndTime())
            {
                return m_data.Last().value;
            }
            
            Sample start = m_data.First();
            Sample end = m_data.Last();
            // With key (0,0,0) at time 0, key (10,0,0) at time 10 and a time of 2.5, next is index
            // 1, start is index 0, interp is 0.25 and the result is (2.5,0,0).
            Sample next = m_data.Where(v => v.time >= time).FirstOrDefault();
            if (next != null)
            {
                end = next;
                if(next.index > 0)
                    start = m_data[next.index-1];
            }

            if (start.value == end.value)
                return start.value; // When all vectors are equal, no need to interpolate

            // With keys in ascending order and the time strictly inside the track, start and end
            // have different times here, so the division is defined.
            float interp = (time - start.time) / (end.time - start.time);
            Vector3 result = Vector3.Lerp(start.value, end.value, interp);

            return result;
        }

        public class Sample
        {
            public Sample(int i, float t, Vector3 v)
            {
                index = i;
                time = t;
                value = v;
            } 
            public int index;
            public float time;
            public Vector3 value;
        }
    }
}
