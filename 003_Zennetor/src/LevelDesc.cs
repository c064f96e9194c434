using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.Linq;

namespace Zennetor
{
    public class LevelDesc
    {
        #region Property's properties
        protected int m_levelId;
        public int LevelId
        {
            get { return m_levelId; }
            set { m_levelId = value; }
        }

        public List<Property> PropertyList
        {
            get { return propertyList; }
            set { propertyList = value; }
        }
        #endregion

        protected List<Property> propertyList = new List<Property>();

        /// <summary>
        /// Each child of PropertyList names a type by its "class" attribute, resolved under the
        /// Zennetor namespace. A missing PropertyList yields no properties; a class name that does not
        /// resolve is skipped silently. A child without "class" throws.
        /// </summary>
        public LevelDesc(XElement element)
        {
            (element.Element("PropertyList") ?? new XElement("null")).Elements().ForEach(property =>
            {
                String typeName = "Zennetor." + property.Attribute("class").Value;
                Type type = Type.GetType(typeName);
                if (type != null)
                {
                    // The type must have a public parameterless constructor and derive from
                    // Property, or creation or the cast throws.
                    Property actualProperty = (Property)Activator.CreateInstance(type);
                    actualProperty.Parse(property);
                    AddProperty(actualProperty);
                }
            });
        }



        public void AddProperty(Property property)
        {
            propertyList.Add(property);
        }

        /// <summary>
        /// Returns the first local match in insertion order, so an earlier duplicate name hides
        /// later ones; with no local match the global settings answer.
        /// </summary>
        public Property GetPropertyByName(string name)
        {
            foreach (Property property in propertyList)
            {
                if (property.Name == name){
                    return property;
                }
            }
            return GlobalProperties.Instance.GetPropertyByName(name);
        }
    }
}
