/*
 * Loads a game XML file and feeds its contents into the global property list and the dynob factory
 * in a fixed order: global properties, blueprints, instances, groups, then levels. The parsed
 * document is returned to the caller.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Zennetor;
using Zennetor.Graphics;

namespace Zennetor
{
    public class GameDataLoader
    {
        public XDocument LoadGameData(string filename) { return LoadGameData(filename, null); }

        public XDocument LoadGameData(string filename, List<LevelDesc> levels)
        {
            XDocument xmlroot = XDocument.Load(filename);
            // The root element must be "Zennetor", otherwise zennetorElement is null and the calls below
            // throw. A missing Global or PropertyList becomes an empty element, so no properties
            // load.
            XElement zennetorElement = xmlroot.Element("Zennetor");

            ((zennetorElement.Element("Global") ?? new XElement("null")).Element("PropertyList") ?? new XElement("null")).Elements().ForEach(propertyNode =>
            {
                // Each property element names its type in the class attribute, resolved inside the
                // Zennetor namespace; a name that resolves to no type is skipped silently, while a
                // missing class attribute throws.
                string className = "Zennetor." + propertyNode.Attribute("class").Value;
                System.Type t = System.Type.GetType(className);

                if (null != t)
                {
                    Property p = (Property)System.Activator.CreateInstance(t);
                    p.Parse(propertyNode);
                    GlobalProperties.Instance.AddProperty(p);
                }
            });

            // Descendants finds Dynob elements at any depth, whereas Instance and DynobGroup are
            // read only as direct children of the root.
            zennetorElement.Descendants("Dynob").ForEach((dynob) =>
            {
                DynobFactory.Instance.AddBlueprint(dynob);
            });

            zennetorElement.Elements("Instance").ForEach((dynob) =>
                {
                    DynobFactory.Instance.AddInstance(dynob);
               });

            zennetorElement.Elements("DynobGroup").ForEach((dynob) =>
            {
                DynobFactory.Instance.AddGroup(dynob);
            });

            if (levels != null)
            {
                zennetorElement.Descendants("Level").ForEach((element) =>
                    {
                        LevelDesc level = new LevelDesc(element);
                        // Levels are read only when a list is supplied, and each needs an integer
                        // levelId attribute or int.Parse throws.
                        level.LevelId = int.Parse(element.Attribute("levelId").Value);
                        levels.Add(level);
                    });
            }

            // An identity globalTransform is appended after the XML properties on every call.
            MatrixProperty globalProperty = new MatrixProperty(Matrix.Identity);
            globalProperty.Name = "globalTransform";
            GlobalProperties.Instance.AddProperty(globalProperty);

            return xmlroot;
        }


    }
}
