/*
 * Holds a Matrix in slot 0 of a two-slot array, together with an initial value. Value and
 * BufferedValue both read slot 0, and Value and SetValue write it. Slot 1 is written only by the
 * constructors, Reset and Flush. Reset copies the initial value into both slots.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Zennetor
{
    public class MatrixProperty : Property
    {

        protected Matrix m_InitialValue;

        /// <summary>
        /// Main value accessor with Get and Set,
        /// dereferences the Value array and provides single value access
        /// </summary>
        public Matrix Value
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

        public Matrix BufferedValue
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
            m_Value[0] = (Matrix)v;
        }

        public Matrix InitialValue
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

        /// <summary>
        /// Field initializers run before any constructor body, including the base call, so this
        /// array already exists when the constructors write to it.
        /// </summary>
        protected Matrix[] m_Value = new Matrix[2];

        public MatrixProperty()
        {
            m_Value[0] = Matrix.Identity;
            m_Value[1] = Matrix.Identity;
            m_InitialValue = Matrix.Identity;
        }

        /// <summary>
        /// The given matrix fills both slots and becomes the value that Reset returns to.
        /// </summary>
        public MatrixProperty(Matrix m)
        {
            m_Value[0] = m;
            m_Value[1] = m;
            m_InitialValue = m;
        }

        /// <summary>
        /// Both slots take the source's slot 0, so a copy made before the source's Flush does not
        /// carry the source's slot 1.
        /// </summary>
        public MatrixProperty(MatrixProperty p)
            : base(p)
        {
          m_Value[0] = p.Value;
          m_Value[1] = p.Value;
          m_InitialValue = p.m_InitialValue;
        }
        
        public override Property Clone()
        {
          return new MatrixProperty(this);
        }

        /// <summary>
        /// Whatever slot 0 holds after the base constructor has processed the node becomes the
        /// initial value.
        /// </summary>
        public MatrixProperty(XElement node) : base(node)
        {
            m_InitialValue = m_Value[0];
        }

        /// <summary>
        /// The initial value is recorded after the base parse, so it captures the newly parsed
        /// value.
        /// </summary>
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

        /// <summary>
        /// Copies slot 0 into slot 1; slot 0 is left unchanged.
        /// </summary>
        public override void Flush()
        {
            m_Value[1] = m_Value[0];
        }
    }
}
