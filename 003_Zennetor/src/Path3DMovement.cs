/*
 * A modifier that moves its object along a looping 3D path and optionally rotates it along a
 * quaternion curve. Position keys come in through AddParameter as Vector4 values (time, x, y, z)
 * and are split into one XNA Curve per axis, with smooth tangents recomputed after each key.
 * Rotation keys arrive as a RotationKey followed by a RotationKeyTime that sets the newest
 * segment's time. Update evaluates all the curves at the current time in seconds. UpdateXml writes
 * parameters back in the same form and order that AddParameter reads.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;
using System.Globalization;

namespace Zennetor
{
  public class Path3DMovement : Modifier
  {
    private Curve m_yPath = new Curve();
    private Curve m_zPath = new Curve();
    private Curve m_xPath = new Curve();

    private Vector3Property m_position;
    private Vector3Property m_previousPosition;

    protected QuaternionProperty m_rotation;
    protected QuatCurve m_rotCurve = new QuatCurve();
    private QuatCurveSegment m_lastSegment;

    public Curve XPath
    {
      set { m_xPath = value; }
      get { return m_xPath; }
    }

    public Curve YPath
    {
      set { m_yPath = value; }
      get { return m_yPath; }
    }

    public Curve ZPath
    {
      set { m_zPath = value; }
      get { return m_zPath; }
    }

    public QuatCurve RotationCurve
    {
      set { m_rotCurve = value; }
      get { return m_rotCurve; }
    }

    public Path3DMovement()
    {
      // Cycle looping repeats each axis curve outside its key range, so the path loops forever.
      m_xPath.PreLoop = CurveLoopType.Cycle;
      m_xPath.PostLoop = CurveLoopType.Cycle;
      m_yPath.PreLoop = CurveLoopType.Cycle;
      m_yPath.PostLoop = CurveLoopType.Cycle;
      m_zPath.PreLoop = CurveLoopType.Cycle;
      m_zPath.PostLoop = CurveLoopType.Cycle;
    }

    /// <summary>
    /// The axis curves are cloned and the rotation keys copied into a curve of the copy's own.
    /// </summary>
    public Path3DMovement(Path3DMovement original) : base(original)
    {
      // Each copy gets cloned axis curves of its own, and the rotation segments are rebuilt in a
      // fresh curve.
      m_xPath = original.m_xPath.Clone();
      m_yPath = original.m_yPath.Clone();
      m_zPath = original.m_zPath.Clone();
      m_rotCurve.IsClosed = original.m_rotCurve.IsClosed;
      foreach (QuatCurveSegment segment in original.m_rotCurve.QuaternionCurve)
      {
        // m_lastSegment ends up set only if the original has at least one rotation segment, which
        // is what enables rotation in Update.
        m_lastSegment = new QuatCurveSegment(segment.Q, segment.Time);
        m_rotCurve.AddQuatCurveSegment(m_lastSegment);
      }
    }

    public override void Initialize()
    {
      base.Initialize();
      m_position = (Vector3Property)(dynob.GetPropertyByName("position"));
      // previousPosition is optional; Update checks it for null before use.
      m_previousPosition = (Vector3Property)(dynob.GetPropertyByName("previousPosition"));
      m_rotation = (QuaternionProperty)dynob.GetPropertyByName("rotation");
    }

    public Vector3 EvaluatePosition(float sec)
    {
      return new Vector3(m_xPath.Evaluate(sec), m_yPath.Evaluate(sec), m_zPath.Evaluate(sec));
    }

    public override void Update(float time)
    {
      // The old position is saved before the new one is written, so the two properties hold
      // consecutive frames.
      if (m_previousPosition != null) { m_previousPosition.Value = m_position.Value; }

      time *= 0.001f; // convert time from milliseconds to seconds
      m_position.Value = new Vector3(m_xPath.Evaluate(time), m_yPath.Evaluate(time), m_zPath.Evaluate(time));

      // m_lastSegment is non-null only after a rotation key has been added or copied, so an object
      // with no rotation keys keeps whatever rotation it has.
      if (m_lastSegment != null)
      {
        m_rotation.Value = m_rotCurve.Evaluate(time);
      }
    }

    public override Modifier Clone()
    {
      return new Path3DMovement(this);
    }

    public override void AddParameter(InstanceParameter parameter)
    {
      switch (parameter.name)
      {
        case "Active":
          // Active is also kept in the initial list so that UpdateXml can write it back.
          Active = (bool)parameter.value;
          AddInitialParameter(parameter);
          break;
        case "PositionKey":
          // Vector4 layout: X is the key time in seconds, and Y, Z and W are the x, y and z
          // coordinates.
          Vector4 posData = (Vector4)(parameter.value);
          m_xPath.Keys.Add(new CurveKey(posData.X, posData.Y));
          m_yPath.Keys.Add(new CurveKey(posData.X, posData.Z));
          m_zPath.Keys.Add(new CurveKey(posData.X, posData.W));

          // Tangents are recomputed for the whole curve after each key so that every key stays
          // smooth.
          m_xPath.ComputeTangents(CurveTangent.Smooth);
          m_yPath.ComputeTangents(CurveTangent.Smooth);
          m_zPath.ComputeTangents(CurveTangent.Smooth);
          break;
        case "RotationKey":
          Quaternion q = (Quaternion)(parameter.value);
          // The segment is added with time 0; a following RotationKeyTime parameter sets its real
          // time on m_lastSegment.
          m_lastSegment = new QuatCurveSegment(q, 0);
          m_rotCurve.AddQuatCurveSegment(m_lastSegment);
          break;
        case "RotationKeyTime":
          m_lastSegment.Time = (float)parameter.value;
          break;
        case "RotationCurveClosed":
          m_rotCurve.IsClosed = (bool)parameter.value;
          break;
      }
    }

    public override void UpdateXml(XElement xml)
    {
      xml.RemoveNodes();
      // Invariant-culture number formatting keeps '.' as the decimal mark, so the written values
      // parse the same in any locale.
      IFormatProvider formatter = CultureInfo.InvariantCulture.NumberFormat;

      // The loaded Active flag is kept.
      foreach (InstanceParameter parameter in m_initialParameterList)
      {
        XElement el = new XElement("Parameter");
        el.SetAttributeValue("type", "bool");
        el.SetAttributeValue("name", parameter.name);
        el.SetAttributeValue("value", parameter.value);
        xml.Add(el);
      }

      // One index walks all three axes together; AddParameter always adds a key to each axis, so
      // their key counts match.
      int index = 0;
      foreach (CurveKey key in m_xPath.Keys)
      {
        CurveKey keyY = m_yPath.Keys[index];
        CurveKey keyZ = m_zPath.Keys[index];
        XElement el = new XElement("Parameter");
        el.SetAttributeValue("type", "Vector4");
        el.SetAttributeValue("name", "PositionKey");
        // Written as "time, x, y, z", the layout the PositionKey case reads.
        string value = key.Position.ToString(formatter) + ", " + key.Value.ToString(formatter) + ", " + keyY.Value.ToString(formatter) + ", " + keyZ.Value.ToString(formatter);
        el.SetAttributeValue("value", value);

        xml.Add(el);
        index++;
      }
      
      // A closed curve is marked before its keys, so their tangents are computed closed.
      if (m_rotCurve.IsClosed)
      {
        XElement el = new XElement("Parameter");
        el.SetAttributeValue("type", "bool");
        el.SetAttributeValue("name", "RotationCurveClosed");
        el.SetAttributeValue("value", "true");
        xml.Add(el);
      }

      // Each rotation key is written followed by its time, the order the RotationKeyTime case
      // needs, since it sets the time on the segment just added.
      foreach (QuatCurveSegment segment in m_rotCurve.QuaternionCurve)
      {
        XElement el = new XElement("Parameter");
        el.SetAttributeValue("type", "Quaternion");
        el.SetAttributeValue("name", "RotationKey");
        string value = segment.Q.X.ToString(formatter) + ", " + segment.Q.Y.ToString(formatter) + ", " + segment.Q.Z.ToString(formatter) + ", " + segment.Q.W.ToString(formatter);
        el.SetAttributeValue("value", value);

        xml.Add(el);

        el = new XElement("Parameter");
        el.SetAttributeValue("type", "float");
        el.SetAttributeValue("name", "RotationKeyTime");
        value = segment.Time.ToString(formatter);
        el.SetAttributeValue("value", value);

        xml.Add(el);
        index++;
      }

    }
  }
}
