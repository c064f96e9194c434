namespace ZennetorWin.Editor
{
	partial class TrackEditorControl
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.valueTypeLabel = new System.Windows.Forms.Label();
			this.keyValueTextBox = new ZennetorTextBox();
			this.keyTimeTextBox = new ZennetorTextBox();
			this.rulerControl = new RulerControl();
			this.playbackControl = new PlaybackControl();
			this.trackCanvasControl = new TrackCanvasControl();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(552, 44);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(30, 13);
			this.label1.TabIndex = 3;
			this.label1.Text = "Time";
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(552, 93);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(34, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Value";
			// 
			// valueTypeLabel
			// 
			this.valueTypeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.valueTypeLabel.AutoSize = true;
			this.valueTypeLabel.Location = new System.Drawing.Point(552, 14);
			this.valueTypeLabel.Name = "valueTypeLabel";
			this.valueTypeLabel.Size = new System.Drawing.Size(84, 13);
			this.valueTypeLabel.TabIndex = 7;
			this.valueTypeLabel.Text = "No key selected";
			// 
			// keyValueTextBox
			// 
			this.keyValueTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.keyValueTextBox.Location = new System.Drawing.Point(552, 110);
			this.keyValueTextBox.Name = "keyValueTextBox";
			this.keyValueTextBox.OnlyNumbers = true;
			this.keyValueTextBox.Size = new System.Drawing.Size(138, 20);
			this.keyValueTextBox.TabIndex = 6;
			this.keyValueTextBox.TextEnter += new System.EventHandler(this.keyValueTextBox_TextEnter);
			// 
			// keyTimeTextBox
			// 
			this.keyTimeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.keyTimeTextBox.Location = new System.Drawing.Point(552, 61);
			this.keyTimeTextBox.Name = "keyTimeTextBox";
			this.keyTimeTextBox.OnlyNumbers = true;
			this.keyTimeTextBox.Size = new System.Drawing.Size(66, 20);
			this.keyTimeTextBox.TabIndex = 5;
			this.keyTimeTextBox.TextEnter += new System.EventHandler(this.keyTimeTextBox_TextEnter);
			// 
			// rulerControl
			// 
			this.rulerControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.rulerControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.rulerControl.Location = new System.Drawing.Point(66, 9);
			this.rulerControl.Name = "rulerControl";
			this.rulerControl.Size = new System.Drawing.Size(479, 30);
			this.rulerControl.TabIndex = 2;
			// 
			// playbackControl
			// 
			this.playbackControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.playbackControl.Location = new System.Drawing.Point(65, 481);
			this.playbackControl.Name = "playbackControl";
			this.playbackControl.Size = new System.Drawing.Size(351, 38);
			this.playbackControl.TabIndex = 1;
			// 
			// trackCanvasControl
			// 
			this.trackCanvasControl.ActiveOperation = null;
			this.trackCanvasControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.trackCanvasControl.BackColor = System.Drawing.Color.MintCream;
			this.trackCanvasControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.trackCanvasControl.Location = new System.Drawing.Point(66, 38);
			this.trackCanvasControl.Name = "trackCanvasControl";
			this.trackCanvasControl.PixelPerSecond = 100;
			this.trackCanvasControl.scale = new Microsoft.Xna.Framework.Vector2(1F, 1F);
			this.trackCanvasControl.Size = new System.Drawing.Size(479, 432);
			this.trackCanvasControl.TabIndex = 0;
			this.trackCanvasControl.TimeOffset = 0F;
			this.trackCanvasControl.KeyDelete += new KeyDeleteHandler(this.trackCanvasControl_KeyDelete);
			this.trackCanvasControl.Paint += new System.Windows.Forms.PaintEventHandler(this.trackCanvasControl_Paint);
			this.trackCanvasControl.Validated += new System.EventHandler(this.trackCanvasControl_Validated);
			// 
			// TrackEditorControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.valueTypeLabel);
			this.Controls.Add(this.keyValueTextBox);
			this.Controls.Add(this.keyTimeTextBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.rulerControl);
			this.Controls.Add(this.playbackControl);
			this.Controls.Add(this.trackCanvasControl);
			this.Name = "TrackEditorControl";
			this.Size = new System.Drawing.Size(693, 531);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private TrackCanvasControl trackCanvasControl;
		private PlaybackControl playbackControl;
		private RulerControl rulerControl;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private ZennetorTextBox keyTimeTextBox;
		private ZennetorTextBox keyValueTextBox;
		private System.Windows.Forms.Label valueTypeLabel;
	}
}
