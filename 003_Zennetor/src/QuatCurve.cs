/*
 * Interpolates an orientation over time from a list of timed quaternion keys. Each key also
 * carries a control quaternion CQ that squad interpolation uses. Keys are appended with
 * AddQuatCurveSegment or placed by time with InsertQuatCurveSegment. Both then recompute every
 * key's control quaternion from its neighbours through ComputeTangents, which also honours
 * IsClosed. Evaluate wraps time by the last key's time, holds at the first key, and then either
 * slerps or squads between the two keys around the time, depending on Linear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Zennetor
{
    public class QuatCurve
    {
        /// <summary>
        /// The keys must stay sorted by ascending Time, because both InsertQuatCurveSegment and
        /// Evaluate's search rely on that order.
        /// </summary>
        protected List<QuatCurveSegment> m_quatCurve = new List<QuatCurveSegment>();
        protected bool m_IsClosed;
        protected bool m_linear = true;

        public List<QuatCurveSegment> QuaternionCurve
        {
            get { return m_quatCurve; }
            set { m_quatCurve = value; }
        }

        public bool IsClosed
        {
            get { return m_IsClosed; }
            set { m_IsClosed = value; }
        }

        public bool Linear
        {
            get {return m_linear;}
            set {m_linear = value;}
        }


        public void AddQuatCurveSegment(QuatCurveSegment quatSeg)
        {
            m_quatCurve.Add(quatSeg);
            int count = m_quatCurve.Count;

            if (count > 1)
            {
                QuatCurveSegment Q1 = m_quatCurve[count - 2];
                QuatCurveSegment Q0;
                if (count > 2)
                {
                    Q0 = m_quatCurve[count - 3];
                }
                else
                {
                    Q0 = Q1;
                }
                Q1.CQ = Extensions.SquadTangent(Q1.Q, Q0.Q, quatSeg.Q);
            }
            ComputeTangents();
        }

        public void InsertQuatCurveSegment(QuatCurveSegment quatSeg)
        {
            // Finds the first key at or after the new time. An equal time replaces only that key's
            // quaternion; a later key gets the new one inserted before it; if no key is found, the
            // new one is appended. Either way the list stays sorted.
            QuatCurveSegment foundSeg = m_quatCurve.FirstOrDefault(s => s.Time >= quatSeg.Time);
            if (foundSeg != null)
            {
                if (foundSeg.Time == quatSeg.Time)
                {
                    foundSeg.Q = quatSeg.Q;
                }
                else
                {
                    m_quatCurve.Insert(m_quatCurve.IndexOf(foundSeg), quatSeg);
                }
            }
            else
            {
                m_quatCurve.Add(quatSeg);
            }

            ComputeTangents();

        }

        public void ComputeTangents()
        {
            int count = m_quatCurve.Count;
            int index = 0;
            for (index = 0; index < count; ++index)
            {
                int prevIndex;
                int nextIndex;
                // Closed curves wrap their neighbours. For 5 keys, index 0 takes index 3 as its
                // previous key, and index 4 takes index 1 as its next key, so the first and last
                // keys never use each other.
                if (m_IsClosed)
                {
                    prevIndex = index - 1;
                    if (prevIndex == -1)
                        prevIndex = count - 2;
                    // Guards a single key. With count 1, the previous index becomes -1 and is
                    // clamped to 0, and the next index becomes Min(1, 0) = 0.
                    prevIndex = Math.Max(0, prevIndex);
                    nextIndex = index + 1;
                    if (nextIndex == count)
                        nextIndex = Math.Min(1, count - 1);
                }
                else
                {
                    // Open curves clamp at the ends: the first key is its own previous key and the
                    // last key is its own next key.
                    prevIndex = Math.Max(0, index - 1);
                    nextIndex = Math.Min(count - 1, index + 1);
                }
                QuatCurveSegment prev = m_quatCurve[prevIndex];
                QuatCurveSegment cur = m_quatCurve[index];
                QuatCurveSegment next = m_quatCurve[nextIndex];

                cur.CQ = Extensions.SquadTangent(cur.Q, prev.Q, next.Q);
            }
        }

        public Quaternion Squad(QuatCurveSegment s1, QuatCurveSegment s2, float h)
        {
            // Slerps between the two keys and between their control quaternions, then blends the
            // two results by 2h(1−h). That weight is 0 at h = 0 and h = 1, so the curve passes
            // through the keys, and it peaks at 0.5 when h = 0.5.
            return Quaternion.Slerp(Quaternion.Slerp(s1.Q, s2.Q, h), Quaternion.Slerp(s1.CQ, s2.CQ, h), 2 * h * (1 - h));
        }

        public Quaternion Evaluate( float time)
        {
            int count = m_quatCurve.Count;
            if (count == 0)
            {
                return Quaternion.Identity;
            }
            else if (count == 1)
            {
                return m_quatCurve[0].Q;
            }

            float lastTime = m_quatCurve.Last().Time;
            // The float remainder wraps time. For example, time 7 with last key at 5 gives 2, and
            // any exact multiple of 5 gives 0, which then returns the first key.
            time %= lastTime;

            // Up to the first key the rotation holds at it.
            float firstTime = m_quatCurve[0].Time;
            if (time <= firstTime)
            {
                return m_quatCurve[0].Q;
            }

            // With two keys there is no middle key to search for. For keys at 1 and 5 and time 2,
            // the fraction is (2−1)/(5−1) = 0.25.
            if (count == 2)
            {
                if (m_linear)
                {
                    return Quaternion.Slerp(m_quatCurve[0].Q, m_quatCurve[1].Q, (time - firstTime) / (lastTime - firstTime));
                }
                else
                {
                    return Squad(m_quatCurve[0], m_quatCurve[1], (time - firstTime) / (lastTime - firstTime));
                }
            }

            // Stops at the first key whose Time is not less than time, leaving i one past it.
            // Example: for keys at 0, 2 and 5 and time 3, the loop stops at the key at 5 with i =
            // 3.
            int i = 0;
            while (m_quatCurve[i++].Time < time) ;
            QuatCurveSegment last = m_quatCurve[i - 1];

            if (last.Time == time)
            {
                return last.Q;
            }

            // Because time is already known to be past the first key, the key found is never the
            // first one, so a previous key exists. In the example, the keys at 2 and 5 give h =
            // (3−2)/(5−2) = 1/3.
            QuatCurveSegment prev = m_quatCurve[m_quatCurve.IndexOf(last) - 1];
            float h = (time - prev.Time) / (last.Time - prev.Time);
            if (m_linear)
            {
                return Quaternion.Slerp(prev.Q, last.Q, h);
            }
            return Squad(prev, last, h);
        }
    }
}
