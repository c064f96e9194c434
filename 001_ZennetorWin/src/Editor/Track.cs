using System.Collections.Generic;
using Microsoft.Xna.Framework;
 
namespace ZennetorWin.Editor
{
    /// <summary>
    /// One row of the track editor: its keys in time order, and in Tag the modifier they edit.
    /// </summary>
    public class Track
    {
        /// <summary>
        /// Movement is the name Key uses for the position track; both are the same value.
        /// </summary>
        public enum TrackType
        {
            Position,
            Movement = Position,
            Rotation
        }

        protected string m_name;
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        protected object m_tag;
        public object Tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }

        protected TrackType m_type;
        public TrackType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        protected List<Key> m_keys = new List<Key>();
        public List<Key> Keys
        {
            get { return m_keys; }
        }

        /// <summary>
        /// Time of the last key, or 0 without keys; keys are kept in time order.
        /// </summary>
        public float Length()
        {
            return m_keys.Count > 0 ? m_keys[m_keys.Count - 1].Time : 0;
        }

        /// <summary>
        /// Inserts the key after all keys with the same or an earlier time, as Curve keys are
        /// added, and renumbers every Index so it stays the key's position in the list.
        /// </summary>
        public void InsertKey(Key key)
        {
            int index = m_keys.FindIndex(k => k.Time > key.Time);
            m_keys.Insert(index < 0 ? m_keys.Count : index, key);
            for (int i = 0; i < m_keys.Count; ++i)
            {
                m_keys[i].Index = i;
            }
        }
    }
}
