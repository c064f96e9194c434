using System.Collections.Generic;

namespace Zennetor
{
    /// <summary>
    /// Node of a skeleton's joint tree: the joint's name and its child nodes.
    /// </summary>
    public class JointNode
    {
        public string Joint;
        public List<JointNode> Childs = new List<JointNode>();
    }
}
