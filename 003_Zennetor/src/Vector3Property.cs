/*
 * Holds a Vector3 in slot 0 of a two-slot array, together with an initial value, in the same way
 * as MatrixProperty. Value, BufferedValue, GetValue and ToString read slot 0, and Value, SetValue
 * and SetValueByString write it. Slot 1 is set by the constructors, Parse, Reset and Flush. Values
 * are read from the node's value attribute through ParseVector3 and written back as
 * comma-separated numbers.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using System;
using System.Globalization;

namespace Zennetor
{
    public class Vector3Property : Property
    {
        protected Vector3 m_InitialValue;

        /// <summary>
        /// Main value accessor with Get and Set,
        /// dereferences the Value array and provides single value access
        /// </summary>
        public Vector3 Value
        {
            get
            {
                return m_Value[0];
            }
            set
            {
                m_Value[0] = value;
            }
        }

        public Vector3 BufferedValue
        {
            get
            {
                return m_Value[0];
            }
        }

        public override object GetValue()
        {
            return m_Value[0];
        }

        public override void SetValue(object v)
        {
            m_Value[0] = (Vector3)v;
        }

        public Vector3 InitialValue
        {
            get
            {
                return m_InitialValue;
            }
            set
            {
                m_InitialValue = value;
            }
        }

        protected Vector3[] m_Value = new Vector3[2];

        /// <summary>
        /// Leaves both slots and the initial value at their default, Vector3.Zero.
        /// </summary>
        public Vector3Property()
        {
        }

        public Vector3Property(Vector3Property p)
            : base(p) 
        {         
          // Both slots take the source's slot 0, so the copy's slot 1 may differ from the source's
          // own slot 1.
          m_Value[0] = p.Value;
          m_Value[1] = p.Value;
          m_InitialValue = p.m_InitialValue;
        }

        
        
        public override Property Clone()
        {
         return new Vector3Property(this);
        }

        public Vector3Property(XElement node)
            : base(node)
        {
            // Attribute returns null when value is absent, so a node without it throws
            // NullReferenceException here.
            m_Value[0] = node.Attribute("value").Value.ParseVector3();
            m_Value[1] = m_Value[0];
            m_InitialValue = m_Value[0];
        }

        public override void Parse(XElement node)
        {
            base.Parse(node);
            // Parse overwrites the current, buffered and initial values with the value from the
            // node.
            m_Value[0] = node.Attribute("value").Value.ParseVector3();
            m_Value[1] = m_Value[0];
            m_InitialValue = m_Value[0];
        }

        public override void Reset()
        {
            m_Value[0] = m_InitialValue;
            m_Value[1] = m_Value[0];
        }

        /// <summary>
        /// Returns the failure flag, so true means the string was rejected and slot 0 kept its old
        /// value; on success only slot 0 changes, slot 1 waits for Flush, and the initial value
        /// stays as it was.
        /// </summary>
        public override bool SetValueByString(string stringValue)
        {
            bool failed = false;
            Vector3 newVector = stringValue.TryParseVector3(out failed);
            if (!failed)
            {
                m_Value[0] = newVector;
            }
            return failed;
        }

        public override string ToString()
        {
            // Use the 'InvariantCulture' to enforce '.' as the decimal place seperator
            NumberFormatInfo numberInfo = CultureInfo.InvariantCulture.NumberFormat;
            // Gives "x, y, z" with '.' decimals regardless of the machine's culture, for example
            // "1.5, 0, -2".
            return m_Value[0].X.ToString(numberInfo) + ", "
                + m_Value[0].Y.ToString(numberInfo) + ", " + m_Value[0].Z.ToString(numberInfo);
        }

        /// <summary>
        /// Copies slot 0 into slot 1; slot 0 is left unchanged.
        /// </summary>
        public override void Flush()
        {
            m_Value[1] = m_Value[0];
        }
    }
}
