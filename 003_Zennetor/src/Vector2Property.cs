/*
 * Holds a 2D vector read with ParseVector2 from the "value" attribute of an XML element. It also
 * keeps a copy taken at parse time, which Reset restores. The value can also be set from text
 * through SetValueByString, and ToString writes it as "x, y" using invariant-culture numbers. The
 * sprite modules read their "position" property as this type, as fractions of the viewport.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using System.Globalization;

namespace Zennetor
{
    public class Vector2Property : Property
    {
        protected Vector2 m_Value;
        protected Vector2 m_InitialValue;


        public Vector2 Value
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
            this.m_Value = (Vector2)v;
        }

        public Vector2 InitialValue
        {
            get { return m_InitialValue; }
            set { m_InitialValue = value; }
        }



        public Vector2Property() { }

        public Vector2Property(Vector2Property p)
            : base(p)
        {
            m_Value = p.Value;
            // Copies the source's initial value as well, so a clone's Reset returns to the same
            // starting point.
            m_InitialValue = p.m_InitialValue;
        }

        public override Property Clone()
        {
            return new Vector2Property(this);
        }

        public Vector2Property(XElement node)
            : base(node)
        {
            // A missing "value" attribute makes Attribute return null, so reading Value throws.
            this.m_Value = node.Attribute("value").Value.ParseVector2();
            m_InitialValue = m_Value;
        }

        public override void Parse(XElement node)
        {
            base.Parse(node);
            this.m_Value = node.Attribute("value").Value.ParseVector2();
            m_InitialValue = m_Value;
        }

        public override void Reset()
        {
            m_Value = m_InitialValue;
        }

        public override bool SetValueByString(string stringValue)
        {
            bool failed = false;

            // The returned value is the failure flag: true means the text was not parsed and the
            // value was left unchanged.
            Vector2 v = stringValue.TryParseVector2(out failed);
            if (failed == false)
            {
                m_Value = v;
            }
            return failed;
        }

        public override string ToString()
        {
            // Invariant-culture formatting keeps '.' as the decimal separator, so the text has the
            // same form on every locale; for example, (0.5, 2) becomes "0.5, 2".
            NumberFormatInfo i = CultureInfo.InvariantCulture.NumberFormat;
            return m_Value.X.ToString(i) + ", " + 
                m_Value.Y.ToString(i);
        }
    }
}
