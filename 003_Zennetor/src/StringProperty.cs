using System;
using System.Linq;
using System.Xml.Linq;

namespace Zennetor
{
    /// <summary>
    /// Property type that holds a string value.
    /// </summary>
    public class StringProperty : Property
    {
        #region protected

        /// <summary>
        /// The string value of the property
        /// </summary>
        protected string m_Value;

        /// <summary>
        /// The initial value of the property
        /// </summary>
        protected string m_InitialValue;


        #endregion

        #region public

        public string Value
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


        /// <summary>
        /// Returns the current value, not the initial one.
        /// </summary>
        public override object GetValue()
        {
            return m_Value;
        }


        public override void SetValue(object v)
        {
            // Cast throws InvalidCastException on a non-string; null is accepted.
            m_Value = (string)v;
        }


        public string InitialValue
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

        #endregion


        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public StringProperty()
        {}

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="p">StringProperty object we the new object will be copied from.</param>
        public StringProperty(StringProperty p)
            : base(p)
        {
            // Both the current and initial values are copied, so a clone resets to the same value
            // as the original.
            m_Value = p.Value;
            m_InitialValue = p.InitialValue;
        }

        /// <summary>
        /// Constructor that builds the object from an xml node.
        /// </summary>
        /// <param name="node">Node desribing the properties.</param>
        public StringProperty(XElement node)
            : base(node)
        {
            // Throws if the node has no "value" attribute; unlike FloatProperty, no error is
            // caught here.
            m_Value = node.Attribute("value").Value;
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
            m_Value = node.Attribute("value").Value;
            // A reparse also moves the reset point to the newly parsed value.
            m_InitialValue = m_Value;
        }

        #endregion

        /// <summary>
        /// Clone method
        /// </summary>
        /// <returns>A copy of this object.</returns>
        public override Property Clone()
        {
            // A copy of this property, made through the copy constructor.
            return new StringProperty(this);
        }

        /// <summary>
        /// Resets the value to the initial value.
        /// </summary>
        public override void Reset()
        {
            // Reverts to the last parsed or assigned initial value.
            m_Value = m_InitialValue;
        }
    }
}
