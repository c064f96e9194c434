/*
 * Stores an orientation read from XML, either as three Euler angles or as four quaternion
 * components, and keeps an initial copy that Reset restores. Every getter and setter uses slot 0
 * of a two-slot array. Constructors, Parse, Reset and Flush also copy slot 0 into slot 1.
 * SetValueByString accepts only the four-component form.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using System.Globalization;

namespace Zennetor
{
    public class QuaternionProperty : Property
    {
        /// <summary>
        /// Index 0 is the live value. Index 1 gets a copy of it on construction, Parse, Reset and
        /// Flush.
        /// </summary>
        protected Quaternion[] m_Value = new Quaternion[2];
        protected Quaternion m_InitialValue;


        public Quaternion Value
        {
            get { return m_Value[0]; }
            set { m_Value[0] = value; }
        }

        public Quaternion BufferedValue
        {
            get { return m_Value[0]; }
        }

        public override object GetValue()
        {
            return this.m_Value[0];
        }

        public override void SetValue(object v)
        {
            this.m_Value[0] = (Quaternion)v;
        }

        public void SetValue(Quaternion v)
        {
            m_Value[0] = v;
        }

        public Quaternion InitialValue
        {
            get { return m_InitialValue; }
            set { m_InitialValue = value; }
        }

        public QuaternionProperty()
        {
            m_Value[0] = Quaternion.Identity;
            m_Value[1] = Quaternion.Identity;
            m_InitialValue = Quaternion.Identity;
        }

        public QuaternionProperty(Quaternion m)
        {
            m_Value[0] = m;
            m_Value[1] = m;
            m_InitialValue = m;
        }

        public QuaternionProperty(QuaternionProperty p)
            : base(p)
        {
            m_Value[0] = p.Value;
            m_Value[1] = p.Value;
            m_InitialValue = p.InitialValue;
        }

        public override Property Clone()
        {
            return new QuaternionProperty(this);
        }

        public QuaternionProperty(XElement node)
            : base(node)
        {
            // The base constructor has already read the name. Parse reads it again and fills both
            // slots and the initial value.
            Parse(node);
            m_InitialValue = m_Value[0];
        }

        public override void Parse(XElement node)
        {
            base.Parse(node);
            // A value with three comma-separated parts is taken as Euler angles; anything else is
            // parsed as quaternion components.
            if (node.Attribute("value").Value.Split(',').Length == 3)
            {
                Vector3 eulerRotation = node.Attribute("value").Value.ParseVector3();
                // The vector's X is used as pitch, Y as yaw and Z as roll. CreateFromYawPitchRoll
                // takes them in yaw, pitch, roll order and in radians.
                m_Value[0] = Quaternion.CreateFromYawPitchRoll(eulerRotation.Y, eulerRotation.X, eulerRotation.Z);
            }
            else
            {
                m_Value[0] = node.Attribute("value").Value.ParseQuaternion();
            }

            m_Value[1] = m_Value[0];
            m_InitialValue = m_Value[0];
        }

        public override void Reset()
        {
            m_Value[0] = m_InitialValue;
            m_Value[1] = m_Value[0];
        }

        public override string ToString()
        {
            // Invariant-culture formatting keeps '.' as the decimal separator whatever the
            // machine's locale. The output reads "x, y, z, w".
            NumberFormatInfo i = CultureInfo.InvariantCulture.NumberFormat;
            return m_Value[0].X.ToString(i) + ", " +
                m_Value[0].Y.ToString(i) + ", " +
                m_Value[0].Z.ToString(i) + ", " +
                m_Value[0].W.ToString(i);
        }

        public override bool SetValueByString(string stringValue)
        {
            bool failed = false;

            // The Vector4 components map straight to quaternion X, Y, Z and W. The returned value
            // is the failure flag: true means the text was rejected and the value was left
            // unchanged.
            Vector4 v = stringValue.TryParseVector4(out failed);
            if (failed == false)
            {
                m_Value[0] = new Quaternion(v.X, v.Y, v.Z, v.W);
            }
            return failed;
        }

        public override void Flush()
        {
            // Copies the live value into the second slot.
            m_Value[1] = m_Value[0];
        }
    }
}
