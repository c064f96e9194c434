/*
 * Abstract base for named values read from XML elements. Each subclass stores its own typed value,
 * exposes it boxed through GetValue and SetValue, and returns a separate copy from Clone.
 * Initialize, Reset and Flush do nothing here, and SetValueByString returns false, until a
 * subclass overrides them.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor
{
    public abstract class Property
    {
        protected string name;

        public abstract Property Clone();

        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        public Property() { }

        public Property(Property p)
        {
            name = p.Name;
        }

        public Property(XElement node)
        {
            // A missing "name" attribute makes Attribute return null, so reading Value throws.
            name = node.Attribute("name").Value;
        }

        public virtual void Parse(XElement node)
        {
            name = node.Attribute("name").Value;
        }

        public virtual void Initialize() {}

        public virtual void Reset() {}

        public virtual bool SetValueByString(string stringValue) { return false; }

        public virtual void Flush() {}

        public abstract object GetValue();
        public abstract void SetValue(object v);
    }
}
