using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor
{
	/// <summary>
	/// Quaternion segment. Contains a quaternion, its control point and its time value
	/// </summary>
	public class QuatCurveSegment
	{
		protected Quaternion m_q;
		protected Quaternion m_cq;
		protected float m_time;

		public Quaternion Q
		{
			get { return m_q; }
			set { m_q = value; }
		}
		public Quaternion CQ
		{
			get { return m_cq; }
			set { m_cq = value; }
		}
		public float Time
		{
			get { return m_time; }
			set { m_time = value; }
		}

		/// <summary>
		/// The control point starts equal to the key rotation, so the segment has no offset until
		/// CQ is set.
		/// </summary>
		public QuatCurveSegment (Quaternion q, float time)
		{
			m_time = time;
			m_q = q;
			m_cq = q;
		}
	}
}
