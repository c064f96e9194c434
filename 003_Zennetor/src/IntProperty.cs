/*
 * An integer property that keeps a current value and an initial value, filled from an XML value
 * attribute, from another property or from a string. Reset returns the current value to the
 * initial one.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Zennetor
{
    public class IntProperty : Property
    {
        protected int m_Value = 0;
        public int Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public override object GetValue()
        {
            return m_Value;
        }

        public override void SetValue(object v)
        {
            // Unboxes directly, so only a boxed int is accepted; any other type throws
            // InvalidCastException.
            m_Value = (int)v;
        }
        
        protected int m_InitialValue;
        public int InitialValue
        {
            get { return m_InitialValue; }
            set { m_InitialValue = value; }
        }

        public IntProperty()
            : base()
        {
        }

        /// <summary>
        /// The copy's initial value is the source's current value, not the source's initial value.
        /// </summary>
        public IntProperty(IntProperty p)
            : base(p)
        {
            m_Value = p.Value;
            m_InitialValue = m_Value;
        }

        public override Property Clone()
        {
            return new IntProperty(this);
        }

        public IntProperty(XElement node)
            : base(node)
        {
            try
            {
                // If the attribute is missing or unparseable, the error is reported and the value
                // stays 0, which also becomes the initial value.
                m_Value = Int32.Parse(node.Attribute("value").Value);
            }
            catch
            {
                ErrorHandler.Report("Error reading int property from xml");
            }
            m_InitialValue = m_Value;
        }


        public override void Parse(XElement node)
        {
            base.Parse(node);
            try
            {
                // Unlike the XML constructor, a failed parse here keeps the value held before and
                // makes it the initial value.
                m_Value = Int32.Parse(node.Attribute("value").Value);
            }
            catch
            {
                ErrorHandler.Report("Error reading int property from xml");
            }
            m_InitialValue = m_Value;
        }

        /// <summary>
        /// Returns true when the string is not an integer and leaves the value unchanged; returns
        /// false after a successful set.
        /// </summary>
        public override bool SetValueByString(string stringValue)
        {
            int value = 0;
            bool result = Int32.TryParse(stringValue, out value);
            if (result)
            {
                m_Value = value;
            }

            return !result;
        }

        public override string ToString()
        {
            return m_Value.ToString();
        }
        
        public override void Reset()
        {
            m_Value = m_InitialValue;
        }
    }
}
