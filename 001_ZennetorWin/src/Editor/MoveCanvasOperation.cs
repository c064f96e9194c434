/*
 * Pans the track canvas horizontally while the middle button is held with Alt. Start records the
 * press position and the canvas time offset, and each Run turns the drag distance back into a time
 * measured from that starting offset. Finish and Draw do nothing.
 */
using System;
using System.Linq;

namespace ZennetorWin.Editor
{
	public class MoveCanvasOperation : ICanvasOperation
	{
		protected TrackCanvasControl m_canvasControl;

		public TrackCanvasControl canvasControl
		{
			get { return m_canvasControl; }
			set { m_canvasControl = value; }
		}

		private System.Drawing.Point m_startMousePosition = new System.Drawing.Point(0, 0);
		private float m_startOffset;


		public void Start(System.Windows.Forms.MouseEventArgs e, TrackCanvasControl control)
		{
			m_canvasControl = control;

			m_startMousePosition.X = e.X;
			m_startMousePosition.Y = e.Y;
			m_startOffset = m_canvasControl.TimeOffset;
		}

		public void Run(System.Windows.Forms.MouseEventArgs e)
		{
			if (System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Middle
				&& System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Alt)
			{
				int delta = e.X - m_startMousePosition.X;
				// The drag is measured from the press point, not added up per event. Dragging
				// right by 50 pixels shows the time 50 pixels earlier than the start offset, and
				// the next line stops it at zero.
				m_canvasControl.TimeOffset = m_canvasControl.PixelXToTime(m_canvasControl.TimeToPixelX(m_startOffset) - delta);
				m_canvasControl.TimeOffset = Math.Max(0, m_canvasControl.TimeOffset);
			}
			m_canvasControl.Invalidate(true);
		}

		public void Finish()
		{
		}

		public void Draw(System.Drawing.Graphics g)
		{
		}
	}
}
