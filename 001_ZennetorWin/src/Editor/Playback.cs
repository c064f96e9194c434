using System;

namespace ZennetorWin.Editor
{
	/// <summary>
	/// Playhead of the track editor in seconds. While playing, Update advances it by the wall
	/// clock time since the previous Update and wraps it at LoopLength.
	/// </summary>
	public class Playback
	{
		protected float m_time;
		public float Time
		{
			get { return m_time; }
			set { m_time = value; }
		}

		protected bool m_isPlaying;
		public bool IsPlaying
		{
			get { return m_isPlaying; }
			set { m_isPlaying = value; }
		}

		protected float m_loopLength;
		public float LoopLength
		{
			get { return m_loopLength; }
			set { m_loopLength = value; }
		}

		private DateTime m_lastUpdate = DateTime.Now;

		public void Update()
		{
			DateTime now = DateTime.Now;
			if (m_isPlaying)
			{
				m_time += (float)(now - m_lastUpdate).TotalSeconds;
				// Without keys there is no loop, and the playhead just runs on.
				if (m_loopLength > 0)
				{
					m_time %= m_loopLength;
				}
			}
			m_lastUpdate = now;
		}
	}
}
