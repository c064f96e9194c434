using System;

namespace ZennetorWin.Editor
{
	/// <summary>
	/// A click on a track row: the time under the cursor and whether Control was held.
	/// </summary>
	public class KlickOnTrackEventArgs : EventArgs
	{
		public bool control;
		public float time;
		public Track track;

		public KlickOnTrackEventArgs(bool control, float time, Track track)
		{
			this.control = control;
			this.time = time;
			this.track = track;
		}
	}
}
