/*
 * Holds one boolean read from the "value" attribute of an XML element. It also keeps a copy taken
 * at parse time, which Reset restores. Clone goes through the copy constructor, so the copy gets
 * the same name, current value and initial value.
 */
using System;
using System.Xml.Linq;

namespace Zennetor
{
    public class BoolProperty : Property
    {
        protected bool m_Value;
        protected bool m_InitialValue;


        public bool Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public override object GetValue()
        {
            return this.m_Value;
        }

        public override void SetValue(object v)
        {
            // The unboxing cast throws InvalidCastException when v is not a boxed bool.
            this.m_Value = (bool)v;
        }

        public bool InitialValue
        {
            get { return m_InitialValue; }
            set { m_InitialValue = value; }
        }


        public BoolProperty() { }

        public BoolProperty(BoolProperty p)
            : base(p)
        {
            m_Value = p.Value;
            m_InitialValue = p.InitialValue;
        }

        public BoolProperty(XElement node)
            : base(node)
        {
            // bool.Parse accepts "true" or "false" in any letter case and throws on other text. A
            // missing "value" attribute makes Attribute return null, so reading Value throws.
            m_Value = bool.Parse(node.Attribute("value").Value);
            m_InitialValue = m_Value;
        }

        public override void Parse(XElement node)
        {
            base.Parse(node);
            m_Value = bool.Parse(node.Attribute("value").Value);
            m_InitialValue = m_Value;
        }

        public override string ToString()
        {
            // Gives bool's own text form, "True" or "False".
            return m_Value.ToString();
        }

        public override Property Clone()
        {
            return new BoolProperty(this);
        }

        public override void Reset()
        {
            m_Value = m_InitialValue;
        }


    }
}
