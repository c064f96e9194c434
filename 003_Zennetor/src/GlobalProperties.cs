/*
 * Properties are appended in load order and found by a linear search on name. Reset returns each
 * one to its initial value through the property's own Reset.
 */
using System.Collections.Generic;

namespace Zennetor
{
    /// <summary>
    /// Singleton that holds global shader parameters which are initilaized from XML and can be modified by game code.
    /// </summary>
    public class GlobalProperties
    {
        private static readonly GlobalProperties instance;
        public static GlobalProperties Instance { get { return instance; } }

        static GlobalProperties() { instance = new GlobalProperties(); }

        protected List<Property> propertyList = new List<Property>();

        private GlobalProperties()
        {}
        
        public List<Property> PropertyList { get { return propertyList; } set { propertyList = value; } }
        public void AddProperty(Property property) { propertyList.Add(property); }

        /// <summary>
        /// Returns the first property whose name matches, or null if none does, so a later property
        /// with a duplicate name is never reached.
        /// </summary>
        public Property GetPropertyByName(string name)
        {
            foreach (Property p in propertyList)
            {
                if (p.Name == name)
                    return p;
            }

            return null;
        }

        /// <summary>
        /// For an IntProperty, this restores the value read from XML or copied at construction.
        /// </summary>
        public void Reset()
        {
            foreach (Property p in propertyList)
            {
                p.Reset();
            }
        }
    }

}
