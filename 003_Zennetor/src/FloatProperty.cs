using System;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;

namespace Zennetor
{
    public class FloatProperty : Property
    {
        // Variable to hold the actual value
        protected float m_Value;

        // Variable to hold the initial value
        protected float m_InitialValue;

        public float Value
        {
            get 
            { 
                return m_Value; 
            }
            set
            {
                m_Value = value;
            }
        }

        public override object GetValue()
        {
            return m_Value;
        }

        public override void SetValue(object v)
        {
            // Unboxing requires a boxed float exactly; a boxed double or int throws.
            m_Value = (float)v;
        }

        public float InitialValue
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

        // Default constructor
        public FloatProperty() { }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="p">FloatProperty object we the new object will be copied from.</param>
        public FloatProperty(FloatProperty p)
            : base(p)
        {
            // Get the values
            m_Value = p.Value;
            // Both the current and initial values are copied, so a clone resets to the same value.
            m_InitialValue = p.InitialValue;
        }

        /// <summary>
        /// Clone method
        /// </summary>
        /// <returns>A copy of this object.</returns>
        public override Property Clone()
        {
            return new FloatProperty(this);
        }

        /// <summary>
        /// Constructor that builds the object from an xml node.
        /// </summary>
        /// <param name="node">Node desribing the properties.</param>
        public FloatProperty(XElement node)
            :base(node)
        {
            NumberFormatInfo numberFormatProvider = CultureInfo.InvariantCulture.NumberFormat;
            try
            {
                // A missing or bad attribute is reported, and the value stays 0 (or its previous
                // value when reparsing).
                m_Value = Single.Parse(node.Attribute("value").Value, numberFormatProvider);
            }
            catch
            {
                ErrorHandler.Report("Error reading float property from xml");
            }

            // The reset point is set even after a failed parse, so it matches whatever m_Value
            // holds.
            m_InitialValue = m_Value;
        }

        /// <summary>
        /// Parses the xml node for property information
        /// </summary>
        /// <param name="node">Xml node describing the property.</param>
        public override void Parse(XElement node)
        {
            // Copy the something from the base class
            base.Parse(node);

            // Get the values
            NumberFormatInfo numberFormatProvider = CultureInfo.InvariantCulture.NumberFormat;
            try
            {
                m_Value = Single.Parse(node.Attribute("value").Value, numberFormatProvider);
            }
            catch
            {
                ErrorHandler.Report("Error reading float property from xml");
            }

            m_InitialValue = m_Value;
        }

        /// <summary>
        /// Sets the value from a string.
        /// </summary>
        /// <param name="stringValue">String value setting the new property value</param>
        /// <returns>True if setting the property value failed, false if operation was successfull</returns>
        public override bool SetValueByString(string stringValue)
        {
            float floatValue = 0;
            // Invariant culture, so "1.5" is accepted and "1,5" is rejected on every locale.
            bool parsed = Single.TryParse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out floatValue);
            if (parsed)
            {
                m_Value = floatValue;
            }

            // Inverted on purpose: true means failure, and the value is left unchanged.
            return !parsed;
        }

        /// <summary>
        /// Resets the value to the initial value.
        /// </summary>
        public override void Reset()
        {
            m_Value = m_InitialValue;
        }

        /// <summary>
        /// Converts the current value to a string
        /// </summary>
        /// <returns>String representation of the currrent value</returns>
        public override string ToString()
        {
            // Invariant formatting, so the output parses back with SetValueByString.
            return m_Value.ToString(CultureInfo.InvariantCulture.NumberFormat);
        }
    }
}
