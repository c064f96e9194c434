/*
 * A settable list of InstanceParameter objects, empty until items are added.
 */
using System.Collections.Generic;

namespace Zennetor
{
    public class ParameterArray
    {
        public List<InstanceParameter> List { get { return m_List; } set { m_List = value; } }

        protected List<InstanceParameter> m_List = new List<InstanceParameter>();
    }
}
