using System.Xml.Linq;
using Microsoft.Xna.Framework;
using System.Globalization;

namespace Zennetor
{
    /// <summary>
    /// Property holding a Quaternion, defaulting to identity. Slot 1 is the flushed copy.
    /// </summary>
    public class QuaternionProperty : Property
    {
        protected Quaternion m_InitialValue;

        /// <summary>
        /// Main value accessor with Get and Set,
        /// dereferences the Value array and provides single value access
        /// </summary>
        public Quaternion Value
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

        /// <summary>
        /// Reads slot 0, so it returns the same as Value.
        /// </summary>
        public Quaternion BufferedValue
        {
            get
            {
                return m_Value[0];
            }
        }

        public override object GetValue()
        {
            return (object)m_Value[0];
        }

        public override void SetValue(object v)
        {
            m_Value[0] = (Quaternion)v;
        }

        /// <summary>
        /// Typed overload that avoids boxing. It writes only the live slot.
        /// </summary>
        public void SetValue(Quaternion v)
        {
            m_Value[0] = v;
        }

        public Quaternion InitialValue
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

        protected Quaternion[] m_Value = new Quaternion[2];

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
            : base((Property)p)
        {
          m_Value[0] = p.Value;
          m_Value[1] = p.Value;
          m_InitialValue = p.m_InitialValue;
        }
        
        public override Property Clone()
        {
          return new QuaternionProperty(this);
        }

        /// <summary>
        /// Nothing is read from the node here. Slot 0 comes from the field initializer, which is
        /// all zero rather than identity.
        /// </summary>
        public QuaternionProperty(XElement node) : base(node)
        {
            m_InitialValue = m_Value[0];
        }

        public override void Parse(XElement node)
        {
            base.Parse(node);
            m_InitialValue = m_Value[0];
        }

        public override void Reset()
        {
            m_Value[0] = m_InitialValue;
            m_Value[1] = m_Value[0];
        }

        public override void Flush()
        {
            m_Value[1] = m_Value[0];
        }

        public override string ToString()
        {
            // Use the 'InvariantCulture' to enforce '.' as the decimal place seperator
            NumberFormatInfo numberInfo = CultureInfo.InvariantCulture.NumberFormat;
            // The format is "x, y, z, w" with invariant decimals.
            string valueStr = m_Value[0].X.ToString(numberInfo) + ", "
                + m_Value[0].Y.ToString(numberInfo) + ", " + m_Value[0].Z.ToString(numberInfo) + ", " + m_Value[0].W.ToString(numberInfo);
            return valueStr;
        }

    }
}
