/*
 * Puts a Play/Pause toggle, a Stop button and a time label on a user control that drives the
 * Playback passed to Initialize. The buttons only set the playback's IsPlaying and Time, and the
 * label changes only when the owner calls SetTime. Initialize has to run before any click, because
 * the handlers use the playback without a check.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace ZennetorWin.Editor
{
	/// <summary>
	/// Play/Pause and Stop buttons for a Playback, and its time in seconds.
	/// </summary>
	public class PlaybackControl : UserControl
	{
		private Playback m_playback;
		private Button m_playButton = new Button();
		private Button m_stopButton = new Button();
		private Label m_timeLabel = new Label();

		public PlaybackControl()
		{
			m_playButton.Text = "Play";
			m_playButton.SetBounds(3, 7, 60, 23);
			m_playButton.Click += new EventHandler(playButton_Click);
			m_stopButton.Text = "Stop";
			m_stopButton.SetBounds(69, 7, 60, 23);
			m_stopButton.Click += new EventHandler(stopButton_Click);
			m_timeLabel.SetBounds(135, 12, 100, 13);
			Controls.Add(m_playButton);
			Controls.Add(m_stopButton);
			Controls.Add(m_timeLabel);
		}

		public void Initialize(Playback playback)
		{
			m_playback = playback;
		}

		public void SetTime(float time)
		{
			// Two decimals with a point in any locale, so 1.5f shows as "1.50 s".
			m_timeLabel.Text = time.ToString("0.00", CultureInfo.InvariantCulture.NumberFormat) + " s";
		}

		private void playButton_Click(object sender, EventArgs e)
		{
			m_playback.IsPlaying = !m_playback.IsPlaying;
			m_playButton.Text = m_playback.IsPlaying ? "Pause" : "Play";
		}

		/// <summary>
		/// Stops and puts the playhead back to the start.
		/// </summary>
		private void stopButton_Click(object sender, EventArgs e)
		{
			m_playback.IsPlaying = false;
			m_playback.Time = 0;
			m_playButton.Text = "Play";
		}
	}
}
