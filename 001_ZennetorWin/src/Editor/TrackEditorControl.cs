/*
 * A keyframe editor panel that shows Position and Rotation tracks built from a registered
 * Path3DMovement modifier. It keeps the track keys, the underlying curves, the playback state and
 * the key time and value text boxes in step. RegisterModifier builds the tracks and the
 * visualization markers from the modifier's curves. Canvas clicks select keys, or insert keys into
 * both the curve and the track when control is held, and the text boxes and
 * SpaceNavigatorTransform then edit the selected key. Key.Index must match the key's position in
 * its track and in its curve, because edits look up curve keys by that index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Zennetor;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using System.Drawing;

namespace ZennetorWin.Editor
{
	public partial class TrackEditorControl : UserControl
	{
		protected Key m_selectedKey;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Key SelectedKey { get { return m_selectedKey; } set { m_selectedKey = value; } }

		protected Playback m_playback = new Playback();
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Playback Playback { get { return m_playback; } set { m_playback = value; } }

		protected List<Track> m_tracks = new List<Track>();
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public List<Track> Tracks { get { return m_tracks; } set { m_tracks = value; } }

		protected List<Label> m_trackLabels = new List<Label>();
		protected int m_trackHeight = 30;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int TrackHeight { get { return m_trackHeight; } set { m_trackHeight = value; } }

		//list of modifiers that are determined by this track editor control
		private List<ModifierDesc> m_modifiers = new List<ModifierDesc>();

		/// <summary>
		/// Returns the longest track length, or 0 with no tracks; it is used as the playback loop
		/// length after tracks or keys change.
		/// </summary>
		public float Length()
		{
			float length = 0;
			m_tracks.ForEach(t =>
				{
					length = Math.Max(t.Length(), length);
				});
			return length;
		}

		/// <summary>
		/// The sub-controls are wired after InitializeComponent creates them. The canvas's
		/// KeySelect and KlickOnTrack events land in KeyKlicked and KlickedOnTrack.
		/// </summary>
		public TrackEditorControl()
		{
			InitializeComponent();

			trackCanvasControl.Initialize(this);
			trackCanvasControl.KeySelect += new KeySelectHandler(KeyKlicked);
			trackCanvasControl.KlickOnTrack += new KlickOnTrackHandler(KlickedOnTrack);

			playbackControl.Initialize(m_playback);

			rulerControl.Intialize(trackCanvasControl, this);
		}

		/// <summary>
		/// Modifiers are given Playback.Time times 1000, so 1.5 becomes 1500. The canvas is
		/// repainted here only while playback is running.
		/// </summary>
		public void Update(float time)
		{
			m_playback.Update();
			playbackControl.SetTime(m_playback.Time);
			if (m_playback.IsPlaying)
			{
				trackCanvasControl.Invalidate();
			}

			m_modifiers.ForEach(m =>
				{
					m.modifier.Update(m_playback.Time * 1000);
				});
		}

		/// <summary>
		/// Writes each registered modifier's current state back into its stored xml.
		/// </summary>
		public void SaveModifier()
		{
			foreach(ModifierDesc modifierDesc in m_modifiers)
			{
				modifierDesc.modifier.UpdateXml(modifierDesc.xml);
			}
		}

		/// <summary>
		/// Selecting a key also moves the playback time to that key, and a null key clears the
		/// fields. Track types other than Position and Rotation leave the label text unchanged.
		/// </summary>
		public void KeyKlicked(object sender, KeyEventArgs eventArgs)
		{
			m_selectedKey = eventArgs.key;
			if (eventArgs.key != null)
			{
				m_playback.Time = eventArgs.key.Time;
				keyTimeTextBox.Text = m_selectedKey.Time.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

				switch (m_selectedKey.Track.Type)
				{
					case Track.TrackType.Position:
						valueTypeLabel.Text = "Position:";
						break;
					case Track.TrackType.Rotation:
						valueTypeLabel.Text = "Rotation:";
						break;
				}
			}
			else
			{
				keyTimeTextBox.Text = "";
				valueTypeLabel.Text = "No key selected";
			}
			UpdateKeyValueText();
			trackCanvasControl.Invalidate();
		}

		/// <summary>
		/// Only a click with control held inserts a key. The path is sampled at the click time
		/// first, so the new key starts on the existing path. The loop length is recomputed in
		/// every case.
		/// </summary>
		public void KlickedOnTrack(object sender, KlickOnTrackEventArgs eventArgs)
		{
			if (eventArgs.control)
			{
				Modifier modifier = (Modifier)eventArgs.track.Tag;
				if (modifier is Path3DMovement)
				{
					Path3DMovement pathMovement = (Path3DMovement)modifier;

					if (eventArgs.track.Type == Track.TrackType.Position)
					{
						Vector3 pos = pathMovement.EvaluatePosition(eventArgs.time);

						// Position is stored in three scalar curves, and each gets a key at the
						// same time so XPath, YPath and ZPath keep matching counts.
						CurveKey k = new CurveKey(eventArgs.time, pos.X);
						pathMovement.XPath.Keys.Add(k);
						k = new CurveKey(eventArgs.time, pos.Y);
						pathMovement.YPath.Keys.Add(k);
						k = new CurveKey(eventArgs.time, pos.Z);
						pathMovement.ZPath.Keys.Add(k);

						Key key = new Key(eventArgs.time);
						key.Track = eventArgs.track;
						eventArgs.track.InsertKey(key);

						m_selectedKey = key;
						m_playback.Time = eventArgs.time;
						trackCanvasControl.Invalidate();
						// Tangents are recomputed after the insert so that the curves pass
						// smoothly through the new key.
						pathMovement.XPath.ComputeTangents(CurveTangent.Smooth);
						pathMovement.YPath.ComputeTangents(CurveTangent.Smooth);
						pathMovement.ZPath.ComputeTangents(CurveTangent.Smooth);

						valueTypeLabel.Text = "Position:";
					}
					else if (eventArgs.track.Type == Track.TrackType.Rotation)
					{
						Quaternion rot = pathMovement.RotationCurve.Evaluate(eventArgs.time);

						// The rotation key keeps a reference to its curve segment in Tag.
						QuatCurveSegment q = new QuatCurveSegment(rot, eventArgs.time);
						pathMovement.RotationCurve.InsertQuatCurveSegment(q);
						Key key = new Key(eventArgs.time);
						key.Track = eventArgs.track;
						key.Tag = q;
						eventArgs.track.InsertKey(key);

						m_selectedKey = key;
						m_playback.Time = eventArgs.time;
						trackCanvasControl.Invalidate();

						valueTypeLabel.Text = "Rotation:";
					}
				}
				UpdateKeyTimeText();
				UpdateKeyValueText();
			}
			m_playback.LoopLength = Length();
		}

		/// <summary>
		/// Applies device input only to a selected key whose track belongs to a Path3DMovement.
		/// Position deltas are added to the three curve keys at the key's Index, and the rotation
		/// is multiplied onto that segment's quaternion. Tangents are then recomputed.
		/// </summary>
		public void SpaceNavigatorTransform(object sender, TransformEventArgs e)
		{
			if (m_selectedKey != null)
			{
				Track track = m_selectedKey.Track;

				Modifier modifier = (Modifier)track.Tag;

				if (modifier is Path3DMovement)
				{
					Path3DMovement path = (Path3DMovement)modifier;

					if (track.Type == Track.TrackType.Position)
					{
						// CurveKey is a class in XNA, so changing Value edits the key held inside
						// the curve.
						CurveKey posKey = path.XPath.Keys[m_selectedKey.Index];
						posKey.Value += e.position.X;
						posKey = path.YPath.Keys[m_selectedKey.Index];
						posKey.Value += e.position.Y;
						posKey = path.ZPath.Keys[m_selectedKey.Index];
						posKey.Value += e.position.Z;

						path.XPath.ComputeTangents(CurveTangent.Smooth);
						path.YPath.ComputeTangents(CurveTangent.Smooth);
						path.ZPath.ComputeTangents(CurveTangent.Smooth);
					}
					else if (track.Type == Track.TrackType.Rotation)
					{
						QuatCurveSegment quat = path.RotationCurve.QuaternionCurve[m_selectedKey.Index];
						
						quat.Q = quat.Q * e.rotation;
						
						path.RotationCurve.ComputeTangents();
					}

					// Invoke runs the text update on the control's UI thread.
					this.Invoke((MethodInvoker)UpdateKeyValueText);
				}
			}
		}

		/// <summary>
		/// Creates one label per track, centred on that track's row. With a height of 30, the
		/// second track (i = 1) gets y = 45 - 6 = 39, plus the canvas top.
		/// </summary>
		public void WriteTrackNames()
		{
			//delete old 
			m_trackLabels.ForEach(l =>
				{
					Controls.Remove(l);
				});
			m_trackLabels.Clear();

			float i = 0;
			foreach (Track track in m_tracks)
			{
				Label label = new Label();
				label.Text = track.Name;
				label.Name = track.Name + i.ToString();
				label.Left = 5;
				int y = (int)((m_trackHeight * (i + 0.5f))) - 6;
				label.Top = y + trackCanvasControl.Bounds.Top;
				m_trackLabels.Add(label);
				Controls.Add(label);
				i++;
			}
		}

		/// <summary>
		/// Every descriptor is kept for Update and SaveModifier, but only a Path3DMovement replaces
		/// the tracks. It gets one Position track with a key and sphere per XPath key, and one
		/// Rotation track with a key and cube per quaternion segment, with markers placed in
		/// real-world coordinates. The modifier is then deactivated; ClearTracks activates it
		/// again.
		/// </summary>
		public void RegisterModifier(ModifierDesc modifierDesc)
		{
			m_modifiers.Add(modifierDesc);

			Matrix toRealWorldPosition = ((MatrixProperty)GlobalProperties.Instance.GetPropertyByName("toRealWorldPosition")).Value;

			if (modifierDesc.modifier is Path3DMovement)
			{
				Path3DMovement pathModifier = (Path3DMovement)modifierDesc.modifier;
				m_tracks.Clear();

				//positions
				Track positionTrack = new Track();
				positionTrack.Name = "Position";

				int index = 0;
				EditorVisualization.Instance.Spheres.Clear();

				int keyIndex = 0;
				pathModifier.XPath.Keys.ForEach(k =>
					{
						Key key = new Key(k.Position);

						key.Tag = k;
						key.Index = keyIndex++;
						key.Track = positionTrack;
						positionTrack.Keys.Add(key);

						// Y and Z keys are read at the same index as the X key, so the three
						// curves must have equal counts.
						Vector3 v = new Vector3(k.Value, pathModifier.YPath.Keys[index].Value, pathModifier.ZPath.Keys[index].Value);
						v = Vector3.Transform(v, toRealWorldPosition);

						DebugSphere sphere = new DebugSphere();
						sphere.Position = v;
						sphere.Color = new Vector3(0.8f, 0.8f, 0.8f);

						EditorVisualization.Instance.Spheres.Add(sphere);
						++index;
					});
				positionTrack.Tag = modifierDesc.modifier;
				positionTrack.Type = Track.TrackType.Position;
				m_tracks.Add(positionTrack);

				//rotations
				Track rotationTrack = new Track();
				rotationTrack.Name = "Rotation";

				EditorVisualization.Instance.Cubes.Clear();
				keyIndex = 0;
				pathModifier.RotationCurve.QuaternionCurve.ForEach(s =>
					{
						Key key = new Key(s.Time);
						key.Tag = s;
						key.Index = keyIndex++;
						key.Track = rotationTrack;
						rotationTrack.Keys.Add(key);

						Vector3 v = pathModifier.EvaluatePosition(s.Time);
						v = Vector3.Transform(v, toRealWorldPosition);

						DebugCube cube = new DebugCube();
						cube.Position = v;
						cube.Color = new Vector3(0.8f, 0.8f, 0.8f);
						cube.Rotation = s.Q;

						EditorVisualization.Instance.Cubes.Add(cube);
					});
				rotationTrack.Tag = modifierDesc.modifier;
				rotationTrack.Type = Track.TrackType.Rotation;
				m_tracks.Add(rotationTrack);


				WriteTrackNames();

				Refresh();

				modifierDesc.modifier.Active = false;
			}

			m_playback.LoopLength = Length();
		}

		/// <summary>
		/// Activates again the modifiers that RegisterModifier turned off, then forgets them.
		/// </summary>
		public void ClearTracks()
		{
			m_tracks.Clear();
			m_modifiers.ForEach(m => { m.modifier.Active = true; });
			m_modifiers.Clear();
			trackCanvasControl.Invalidate();
		}

		private void trackCanvasControl_Validated(object sender, EventArgs e)
		{
		}

		private void trackCanvasControl_Paint(object sender, PaintEventArgs e)
		{
			rulerControl.Invalidate();
		}

		/// <summary>
		/// If parsing fails, the old text is restored. A parsed time is clamped between the times
		/// of the neighbouring keys so that key order, and with it Index, stays valid. Example:
		/// neighbours at 1.0 and 2.0 with input 2.5 give 2.0.
		/// </summary>
		private void keyTimeTextBox_TextEnter(object sender, EventArgs e)
		{
			if (m_selectedKey != null)
			{
				float newTime = m_selectedKey.Time;
				try
				{
					newTime = float.Parse(keyTimeTextBox.Text ?? "0", System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				}
				catch
				{
					keyTimeTextBox.Text = m_selectedKey.Time.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
					return;
				}
				if (newTime == m_selectedKey.Time)//unchanged
				{
					return;
				}

				float minTime = 0;
				if (m_selectedKey.Index > 0)
				{
					Key key = m_selectedKey.Track.Keys[m_selectedKey.Index - 1];
					minTime = key.Time;
				}
				newTime = Math.Max(minTime, newTime);

				if (m_selectedKey.Index < m_selectedKey.Track.Keys.Count - 1)
				{
					//not last entry
					Key key = m_selectedKey.Track.Keys[m_selectedKey.Index + 1];
					newTime = Math.Min(key.Time, newTime);
				}

				m_selectedKey.Time = newTime;
				m_selectedKey.SetNewPosition();

				trackCanvasControl.Invalidate();
			}
		}

		public void UpdateKeyTimeText()
		{
			if (m_selectedKey != null)
				keyTimeTextBox.Text = m_selectedKey.Time.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
		}

		public void UpdateKeyValueText()
		{
			if (m_selectedKey != null)
			{
				keyValueTextBox.Text = m_selectedKey.ToString();
			}
			else
			{
				keyValueTextBox.Text = "";
			}
		}

		/// <summary>
		/// SetFromString returns true on failure, and the box is then reset to the key's current
		/// value.
		/// </summary>
		private void keyValueTextBox_TextEnter(object sender, EventArgs e)
		{
			if (m_selectedKey != null)
			{
				bool failed = m_selectedKey.SetFromString(keyValueTextBox.Text);
				if (failed == true)
				{
					UpdateKeyValueText();
				}
			}
			else
			{
				keyTimeTextBox.Text = "";
			}
		}

		private void keyValueTextBox_TextChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// After removal, each following key's Index is lowered by one so that indices match list
		/// positions again. Deleting index 1 of four keys turns indices 2 and 3 into 1 and 2.
		/// </summary>
		private void trackCanvasControl_KeyDelete(object sender, KeyEventArgs e)
		{
			e.key.Track.Keys.Remove(e.key);
			for (int i = e.key.Index; i < e.key.Track.Keys.Count; ++i)
			{
				e.key.Track.Keys[i].Index = e.key.Track.Keys[i].Index - 1;
			}
			e.key.Deleted();

			m_selectedKey = null;
			UpdateKeyValueText();
			UpdateKeyTimeText();
			valueTypeLabel.Text = "No key selected";
			trackCanvasControl.Invalidate();
		}
	}
}
