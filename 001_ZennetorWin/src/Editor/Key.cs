/*
 * One editor key on a timeline track, tying a time to a value held by the track's modifier. For
 * position tracks, Index picks the entry in the X, Y and Z curves of the Path3DMovement in
 * Track.Tag. For rotation tracks, the key's own Tag holds its quaternion segment. ToString and
 * SetFromString turn that value into text and back, SetNewPosition writes a changed Time into the
 * curves, and Deleted removes the entry. The curve-changing methods need Track and Index set
 * first.
 */
using System;
using Microsoft.Xna.Framework;
using Zennetor;
using System.Globalization;


namespace ZennetorWin.Editor
{
    public class Key
    {
        #region Public Properties
        /// <summary>
        /// Seconds on the timeline; the canvas maps it to pixels, and SetNewPosition copies it into
        /// the curves.
        /// </summary>
        protected float m_time;

        public float Time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        /// <summary>
        /// For rotation keys this is the QuatCurveSegment being edited; with no track, its ToString
        /// is the key's text.
        /// </summary>
        protected object m_tag;

        public object Tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }


        public Key()
        {
            m_time = 0;
        }

        public Key(float time)
        {
            m_time = time;
        }
        #endregion

        #region Parent
        /// <summary>
        /// Position of this key's entry in the curve key lists and the rotation segment list. Every
        /// curve method indexes with it directly, so it must match the curve order; Track.InsertKey
        /// sets it to the key's list position.
        /// </summary>
        protected int m_index;
        public int Index
        {
            get { return m_index; }
            set { m_index = value; }
        }

        protected Track m_track;
        public Track Track
        {
            get { return m_track; }
            set { m_track = value; }
        }
        #endregion

        #region Override string methods

        public override string ToString()
        {
            // The invariant format writes a dot as the decimal separator whatever the system
            // culture, and "0.##" prints 1.234 as 1.23 and 2.0 as 2.
            IFormatProvider format = CultureInfo.InvariantCulture.NumberFormat;
            string numberformat = "0.##";
            if (Track != null)
            {

                if (Track.Type == Track.TrackType.Movement)
                {
                    // Position values sit in the modifier's three curves at the same index and
                    // print as "x, y, z".
                    Path3DMovement path = (Path3DMovement)m_track.Tag;
                    CurveKey xKey = path.XPath.Keys[m_index];
                    CurveKey yKey = path.YPath.Keys[m_index];
                    CurveKey zKey = path.ZPath.Keys[m_index];
                    return xKey.Value.ToString(numberformat, format) + ", " + yKey.Value.ToString(numberformat, format) + ", " + zKey.Value.ToString(numberformat, format);
                }
                else if (Track.Type == Track.TrackType.Rotation)
                {
                    QuatCurveSegment segment = (QuatCurveSegment)m_tag;
                    Vector4 axisAngle = segment.Q.ToAxisAngle();
                    // Prints axis X, Y, Z, then the angle converted from radians to degrees, so an
                    // angle of π/2 prints as 90.
                    return axisAngle.X.ToString(numberformat, format) + ", " + axisAngle.Y.ToString(numberformat, format) + ", " + axisAngle.Z.ToString(numberformat, format) + ", " + (axisAngle.W * (180 / Math.PI)).ToString(numberformat, format);

                }


            }
            // With no track, or with another track type, the key shows its tag's own text.
            return m_tag.ToString();
        }

        /// <summary>
        /// Returns the failed flag from the parse: true when the text is not a value for the key,
        /// which is then left unchanged.
        /// </summary>
        public bool SetFromString(string value)
        {
            bool failed = false;

            if (Track != null)
            {
                if (Track.Type == Track.TrackType.Movement)
                {
                    Path3DMovement path = Track.Tag as Path3DMovement;
                    // The parse reports failure through the out flag, and the curves are written
                    // only when it succeeded.
                    Vector3 newvalue = value.TryParseVector3(out failed);
                    if (!failed)
                    {
                        CurveKey xKey = path.XPath.Keys[m_index];
                        CurveKey yKey = path.YPath.Keys[m_index];
                        CurveKey zKey = path.ZPath.Keys[m_index];
                        xKey.Value = newvalue.X;
                        yKey.Value = newvalue.Y;
                        zKey.Value = newvalue.Z;
                        // Tangents are stored on the curve keys, so they are recomputed from the
                        // new values; otherwise the curves would keep the slopes of the old
                        // points.
                        path.XPath.ComputeTangents(CurveTangent.Smooth);
                        path.YPath.ComputeTangents(CurveTangent.Smooth);
                        path.ZPath.ComputeTangents(CurveTangent.Smooth);
                    }


                }
                else if (Track.Type == Track.TrackType.Rotation)
                {

                    Vector4 newvalue = value.TryParseVector4(out failed);
                    if (!failed)
                    {
                        QuatCurveSegment segment = m_tag as QuatCurveSegment;
                        // The fourth number is an angle in degrees turned into radians, so "0, 1,
                        // 0, 90" gives a quarter turn about Y. Normalizing keeps the quaternion at
                        // unit length even when the typed axis is not unit length.
                        Quaternion q = Quaternion.CreateFromAxisAngle(new Vector3(newvalue.X, newvalue.Y, newvalue.Z), (float)((newvalue.W / 180) * Math.PI));
                        q.Normalize();
                        segment.Q = q;
                        Path3DMovement path = Track.Tag as Path3DMovement;
                        path.RotationCurve.ComputeTangents();
                    }
                }

            }
            return failed;
        }

        #endregion

        public void SetNewPosition()
        {
            Modifier modifier = (Modifier)m_track.Tag;
            if (modifier is Path3DMovement)
            {
                Path3DMovement path = modifier as Path3DMovement;

                if (m_track.Type == Track.TrackType.Movement)
                {
                    // A CurveKey's position is read-only in XNA, so each key is read, removed and
                    // added back with the new time, and Add places it in time order. Reading it
                    // before RemoveAt is what keeps its value.
                    CurveKey oldKey = path.XPath.Keys[m_index];
                    path.XPath.Keys.RemoveAt(m_index);
                    path.XPath.Keys.Add(new CurveKey(m_time, oldKey.Value));
                    oldKey = path.YPath.Keys[m_index];
                    path.YPath.Keys.RemoveAt(m_index);
                    path.YPath.Keys.Add(new CurveKey(m_time, oldKey.Value));
                    oldKey = path.ZPath.Keys[m_index];
                    path.ZPath.Keys.RemoveAt(m_index);
                    path.ZPath.Keys.Add(new CurveKey(m_time, oldKey.Value));
                    path.XPath.ComputeTangents(CurveTangent.Smooth);
                    path.YPath.ComputeTangents(CurveTangent.Smooth);
                    path.ZPath.ComputeTangents(CurveTangent.Smooth);
                }
                else if (m_track.Type == Track.TrackType.Rotation)
                {
                    // Rotation segments carry a settable time, so the time is changed in place.
                    QuatCurveSegment segment = path.RotationCurve.QuaternionCurve[m_index];
                    segment.Time = m_time;
                }
                
            }
        }

        public void Deleted()
        {
            Modifier modifier = (Modifier)m_track.Tag;
            if (modifier is Path3DMovement)
            {
                Path3DMovement path = modifier as Path3DMovement;
                if (m_track.Type == Track.TrackType.Movement)
                {
                    
                    // The same index is removed from all three curves so that their keys stay
                    // aligned point by point.
                    path.XPath.Keys.RemoveAt(m_index);
                    path.YPath.Keys.RemoveAt(m_index);
                    path.ZPath.Keys.RemoveAt(m_index);
                    path.XPath.ComputeTangents(CurveTangent.Smooth);
                    path.YPath.ComputeTangents(CurveTangent.Smooth);
                    path.ZPath.ComputeTangents(CurveTangent.Smooth);
                }
                else if (m_track.Type == Track.TrackType.Rotation)
                {
                    // After the segment is removed, the rotation curve's tangents are rebuilt from
                    // the remaining segments.
                    path.RotationCurve.QuaternionCurve.RemoveAt(m_index);
                    path.RotationCurve.ComputeTangents();
                }

            }
        }



    }



}
