/*
 * Time ruler drawn above a track canvas: a beige strip, a black triangle at the playback time, and
 * tick marks labelled in seconds. Intialize must supply the canvas and editor before anything is
 * drawn. Time-to-pixel mapping is delegated to the canvas so the ruler lines up with it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZennetorWin.Editor
{
    public class RulerControl : UserControl
    {
        private IContainer components;
        private TrackCanvasControl m_canvasControl;
        private TrackEditorControl m_editorControl;
        /// <summary>
        /// Half-width and height in pixels of the playhead triangle, whose tip sits at y 25.
        /// </summary>
        private int m_playIndicatorSize = 7;

        public RulerControl()
        {
            this.InitializeComponent();
        }

        public void Intialize(TrackCanvasControl canvasControl, TrackEditorControl editorControl)
        {
            m_canvasControl = canvasControl;
            m_editorControl = editorControl;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Painting before Intialize draws nothing.
            if(m_canvasControl == null)
                return;

            Graphics graphics = e.Graphics;

            using SolidBrush brush = new SolidBrush(Color.Beige);
            graphics.FillRectangle(brush, 0, 0, this.Bounds.Width, this.Bounds.Height);

            using Brush pBrush = new SolidBrush(Color.Black);
            // The playhead x comes from the editor's playback time through the canvas mapping.
            int x = m_canvasControl.TimeToPixelX(m_editorControl.Playback.Time);
            graphics.FillPolygon(pBrush, new Point[] { new Point(x - m_playIndicatorSize, 25 - m_playIndicatorSize), new Point(x, 25), new Point(x + m_playIndicatorSize, 25 - m_playIndicatorSize) });

            // Tick spacing starts at 0.1 s and is scaled by tens until neighbouring ticks lie 5 to
            // 50 pixels apart. For example, scale.X 1 and PixelPerSecond 20 give 2 px at 0.1 s, so
            // the step becomes 1 s at 20 px.
            float minDist = 5, maxDist = 50;
            float step = 0.1f;

            int numPixel = (int)Math.Round(m_canvasControl.scale.X * m_canvasControl.PixelPerSecond * step);
            if (numPixel < minDist)
            {
                while (numPixel < minDist)
                {
                    step *= 10;
                    numPixel = (int)Math.Round(m_canvasControl.scale.X * m_canvasControl.PixelPerSecond * step);
                }
            }
            else if (numPixel > maxDist)
            {
                while (numPixel > maxDist)
                {
                    step *= 0.1f;
                    numPixel = (int)Math.Round(m_canvasControl.scale.X * m_canvasControl.PixelPerSecond * step);
                }
            }


            using Pen pen = new Pen(Color.Black);
            Point startPoint = new Point();
            Point startSmallPoint = new Point();
            Point endPoint = new Point();
            using SolidBrush textBrush = new SolidBrush(Color.Red);
            using StringFormat drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Center;
            drawFormat.LineAlignment = StringAlignment.Center;

            // The first tick is the step multiple at or before TimeOffset. Ticks continue until
            // they reach the right edge.
            float t = (float)Math.Floor(m_canvasControl.TimeOffset / step) * step;
            while (m_canvasControl.TimeToPixelX(t) < this.Bounds.Width)
            {
                endPoint.X = (m_canvasControl.TimeToPixelX(t));
                endPoint.Y = (30);

                bool isBig = false;
                // Below one second the check uses an integer tick count, because a float modulo of
                // t would rarely be exactly zero.
                if (step < 1)
                {
                    int factor = (int)Math.Round(1.0f / step);
                    // Example: step 0.1 and t = 1.5 give factor 10 and stepCount 15, and 15 % 5 == 0
                    // makes it a long tick.
                    int stepCount = (int)Math.Round(t * factor);
                    if ((stepCount % 5) == 0)
                    {
                        isBig = true;
                    }
                }
                else
                {
                    // For whole-second steps every fifth multiple is long, for example 0, 5 and 10
                    // s with a 1 s step.
                    if (t % ((int)step * 5) == 0)
                    {
                        isBig = true;
                    }
                }

                // Long ticks span y 15 to 30, with a red label rounded to two decimals centred at
                // y 7. Short ticks span y 20 to 30.
                if (isBig)
                {
                    startPoint.X = (m_canvasControl.TimeToPixelX(t));
                    startPoint.Y = (15);
                    graphics.DrawLine(pen, startPoint, endPoint);

                    string text = Math.Round(t, 2).ToString();
                    graphics.DrawString(text, this.Font, textBrush, startPoint.X, 7, drawFormat);
                }
                else
                {
                    startSmallPoint.X = endPoint.X;
                    startSmallPoint.Y = 20;
                    graphics.DrawLine(pen, startSmallPoint, endPoint);
                }

                t += step;
            }
        }


        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RulerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "RulerControl";
            this.Size = new System.Drawing.Size(303, 35);
            this.ResumeLayout(false);

        }

        #endregion



        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
