/*
 * Moves one key along its track's time axis while the mouse drags on a track canvas. Start records
 * the pointer X and the key's time. Each Run turns the pixel offset since then into seconds,
 * clamps it between the neighbouring keys, and applies it. Finish commits the result with
 * SetNewPosition. DraggedKey must be set before Start, because Start reads its time.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
using System.Xml.Linq;
using Zennetor.Graphics;

namespace ZennetorWin.Editor
{
    public class DragKeyOperation : ICanvasOperation
    {
        protected Key m_draggedKey;

        public Key DraggedKey
        {
            get { return m_draggedKey; }
            set { m_draggedKey = value; }
        }

        protected TrackEditorControl m_trackEditor;

        public TrackEditorControl trackEditor
        {
            get { return m_trackEditor; }
            set { m_trackEditor = value; }
        }
        protected TrackCanvasControl m_trackCanvas;

        public TrackCanvasControl TrackCanvas
        {
            get { return m_trackCanvas; }
            set { m_trackCanvas = value; }
        }

        /// <summary>
        /// Drag anchor captured by Start. Run always measures from here rather than from the
        /// previous event, so rounding does not build up.
        /// </summary>
        private int m_startDragPixel;
        private float m_startDragTime;

        public DragKeyOperation(TrackEditorControl trackEditor)
        {
            m_trackEditor = trackEditor;
        }

        public void Start(MouseEventArgs e, TrackCanvasControl trackCanvas)
        {
            m_trackCanvas = trackCanvas;

            m_startDragPixel = e.X;
            m_startDragTime = m_draggedKey.Time;
        }

        public void Run(MouseEventArgs e)
        {
            // Pixels to seconds: with scale.X 2 and PixelPerSecond 100, a 50 px move gives 0.25 s.
            float deltaSeconds = ((float)(e.X - m_startDragPixel)) / (m_trackCanvas.scale.X * m_trackCanvas.PixelPerSecond);

            float newTime = m_startDragTime + deltaSeconds;
            float minTime = 0.0f;
            // The lower bound is the previous key's time, or 0 for the first key, so the key
            // cannot pass its left neighbour or go negative.
            if (m_draggedKey.Index > 0)
            {
                Key key = m_draggedKey.Track.Keys[m_draggedKey.Index - 1];
                minTime = key.Time;
            }
            newTime = Math.Max(minTime, newTime);

            // The last key has no upper bound.
            if (m_draggedKey.Index < m_draggedKey.Track.Keys.Count - 1)
            {
                Key key = m_draggedKey.Track.Keys[m_draggedKey.Index + 1];
                newTime = Math.Min(key.Time, newTime);
            }

            m_draggedKey.Time = newTime;

            m_trackEditor.UpdateKeyTimeText();
            m_trackCanvas.Invalidate();
        }

        public void Finish()
        {
            m_draggedKey.SetNewPosition();
        }

        public void Draw(System.Drawing.Graphics g)
        {
        }
    }
}
