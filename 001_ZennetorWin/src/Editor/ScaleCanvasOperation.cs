/*
 * Zooms the track canvas horizontally while the right button is held with Alt, keeping the time
 * under the press point fixed on screen. Start stores the press x both as the anchor and as the
 * last position. Each Run scales by the movement since the previous event, then shifts the time
 * offset so that the anchor pixel maps to its earlier time again.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace ZennetorWin.Editor
{
	public class ScaleCanvasOperation : ICanvasOperation
	{
		protected TrackCanvasControl m_canvasControl;

		public TrackCanvasControl canvasControl
		{
			get { return m_canvasControl; }
			set { m_canvasControl = value; }
		}

		private int m_startMousePosition;
		private int m_lastEventMousePosition;

		public void Start(System.Windows.Forms.MouseEventArgs e, TrackCanvasControl control)
		{
			m_lastEventMousePosition = e.X;
			m_startMousePosition = e.X;
			m_canvasControl = control;
		}

		public void Run(System.Windows.Forms.MouseEventArgs e)
		{
			if (System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Right
				&& System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Alt)
			{
				//get time before zoom change
				float staticTime = m_canvasControl.PixelXToTime(m_startMousePosition);

				//set new zoom level
				int dif = (e.X - m_lastEventMousePosition);
				// Growth is relative to the current scale: at scale.X 2, a 50-pixel move adds
				// 50*2/500 = 0.2.
				Vector2 zoomScale = new Vector2(dif * m_canvasControl.scale.X / 500f, 0);
				m_canvasControl.scale += zoomScale;

				//move to static point based on time
				float realTime = m_canvasControl.PixelXToTime(m_startMousePosition);
				float tOff = realTime - staticTime;
				m_canvasControl.TimeOffset -= tOff;
				m_canvasControl.TimeOffset = Math.Max(0, m_canvasControl.TimeOffset);
			}
			// This is updated even when the button check fails, so the next zoom step uses only
			// the movement since this event.
			m_lastEventMousePosition = e.X;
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
