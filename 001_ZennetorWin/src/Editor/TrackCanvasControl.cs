using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;

namespace ZennetorWin.Editor
{
    /// <summary>
    /// Timeline of the track editor: one row per track with its keys and the playhead. Alt and the
    /// middle button pan, Alt and the right button zoom, the left button selects and drags a key,
    /// a Control-click beside the keys inserts one, and Delete removes the selected key.
    /// </summary>
    public class TrackCanvasControl : UserControl
    {
        private TrackEditorControl m_editor;
        // Half the size of a key's square in pixels; clicks this close to a key pick it.
        private int m_keySize = 4;

        protected Vector2 m_scale = new Vector2(1, 1);
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Vector2 scale
        {
            get { return m_scale; }
            set { m_scale = value; }
        }

        protected int m_pixelPerSecond = 100;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int PixelPerSecond
        {
            get { return m_pixelPerSecond; }
            set { m_pixelPerSecond = value; }
        }

        /// <summary>
        /// Time in seconds at the left edge.
        /// </summary>
        protected float m_timeOffset;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float TimeOffset
        {
            get { return m_timeOffset; }
            set { m_timeOffset = value; }
        }

        protected ICanvasOperation m_activeOperation;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ICanvasOperation ActiveOperation
        {
            get { return m_activeOperation; }
            set { m_activeOperation = value; }
        }

        public event KeySelectHandler KeySelect;
        public event KlickOnTrackHandler KlickOnTrack;
        public event KeyDeleteHandler KeyDelete;

        public TrackCanvasControl()
        {
            DoubleBuffered = true;
        }

        /// <summary>
        /// Tracks, selected key, track height and playhead are read from the editor on each paint.
        /// </summary>
        public void Initialize(TrackEditorControl editor)
        {
            m_editor = editor;
        }

        /// <summary>
        /// Example: at scale 1 and 100 pixels per second, pixel 50 is 0.5 s after TimeOffset.
        /// </summary>
        public float PixelXToTime(int x)
        {
            return x / (m_scale.X * m_pixelPerSecond) + m_timeOffset;
        }

        public int TimeToPixelX(float time)
        {
            return (int)Math.Round((time - m_timeOffset) * m_scale.X * m_pixelPerSecond);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_editor == null)
                return;

            System.Drawing.Graphics g = e.Graphics;
            int row = 0;
            foreach (Track track in m_editor.Tracks)
            {
                int bottom = m_editor.TrackHeight * (row + 1);
                int y = bottom - m_editor.TrackHeight / 2;
                g.DrawLine(System.Drawing.Pens.LightGray, 0, bottom, Width, bottom);
                foreach (Key key in track.Keys)
                {
                    int x = TimeToPixelX(key.Time);
                    g.FillRectangle(key == m_editor.SelectedKey ? System.Drawing.Brushes.Red : System.Drawing.Brushes.Black, x - m_keySize, y - m_keySize, 2 * m_keySize, 2 * m_keySize);
                }
                row++;
            }

            int playX = TimeToPixelX(m_editor.Playback.Time);
            g.DrawLine(System.Drawing.Pens.Blue, playX, 0, playX, Height);

            if (m_activeOperation != null)
            {
                m_activeOperation.Draw(g);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Focus lets the Delete key reach OnKeyDown.
            Focus();

            if (ModifierKeys == Keys.Alt && e.Button == MouseButtons.Middle)
            {
                m_activeOperation = new MoveCanvasOperation();
            }
            else if (ModifierKeys == Keys.Alt && e.Button == MouseButtons.Right)
            {
                m_activeOperation = new ScaleCanvasOperation();
            }
            else if (e.Button == MouseButtons.Left)
            {
                int row = e.Y / m_editor.TrackHeight;
                Track track = row < m_editor.Tracks.Count ? m_editor.Tracks[row] : null;
                Key key = track == null ? null : track.Keys.FirstOrDefault(k => Math.Abs(TimeToPixelX(k.Time) - e.X) <= m_keySize);

                // A click beside the keys clears the selection before a Control-click inserts one.
                if (KeySelect != null)
                {
                    KeySelect(this, new KeyEventArgs(key));
                }
                if (key != null)
                {
                    DragKeyOperation drag = new DragKeyOperation(m_editor);
                    drag.DraggedKey = key;
                    m_activeOperation = drag;
                }
                else if (track != null && KlickOnTrack != null)
                {
                    KlickOnTrack(this, new KlickOnTrackEventArgs((ModifierKeys & Keys.Control) != 0, PixelXToTime(e.X), track));
                }
            }

            if (m_activeOperation != null)
            {
                m_activeOperation.Start(e, this);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_activeOperation != null)
            {
                m_activeOperation.Run(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (m_activeOperation != null)
            {
                m_activeOperation.Finish();
                m_activeOperation = null;
                Invalidate();
            }
        }

        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Delete && m_editor.SelectedKey != null && KeyDelete != null)
            {
                KeyDelete(this, new KeyEventArgs(m_editor.SelectedKey));
            }
        }
    }

    /// <summary>
    /// Shape with position, rotation and colour, drawn as a debug helper in the 3D view.
    /// </summary>
    public struct DebugCube
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Color;
    }

    /// <summary>
    /// Shape with position and colour only, drawn as a debug helper.
    /// </summary>
    public struct DebugSphere
    {
        public Vector3 Position;
        public Vector3 Color;
    }
}
