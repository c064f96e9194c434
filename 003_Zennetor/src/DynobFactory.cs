/*
 * Turns XML blueprints, instance elements and group elements into live Dynob objects, and records
 * every object it builds in a pool keyed by guid. Callers register data first with AddBlueprint,
 * AddInstance and AddGroup, then call Create, CreateInstance, CreateAllInstances or CreateGroup.
 * FillDynob reads a blueprint's lists in a fixed order, resolves each class attribute by prefixing
 * the Zennetor namespace, and builds the part by reflection. Instance elements then override
 * properties and add or extend modifiers. The one shared instance also holds the graphics and
 * content managers and a lock object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Zennetor
{
    public class DynobFactory
    {
        /// <summary>
        /// The static readonly field and the empty static constructor give one shared instance,
        /// created when the type is first used; the private constructor stops others being made.
        /// </summary>
        private static readonly DynobFactory instance = new DynobFactory();
        public static DynobFactory Instance
        {
            get { return instance;}
        }

        private GraphicsDeviceManager m_graphicsManager;
        protected ContentManager m_ContentManager;

        /// <summary>
        /// Maps a guid string to a created object.
        /// </summary>
        protected Dictionary<string, Dynob> m_pool = new Dictionary<string, Dynob>();
        /// <summary>
        /// Blueprint elements keyed by their name attribute.
        /// </summary>
        private Dictionary<string, XElement> m_blueprint = new Dictionary<string, XElement>();
        /// <summary>
        /// Instance elements grouped by the blueprint name in their dynob attribute.
        /// </summary>
        private Dictionary<string, List<XElement>> m_instances = new Dictionary<string, List<XElement>>();
		/// <summary>
		/// Each group name maps to every Instance element found anywhere under that group's
		/// element.
		/// </summary>
		private Dictionary<string, List<XElement>> m_groups = new Dictionary<string, List<XElement>>();

        static DynobFactory() { }
        private DynobFactory() { }

        public object GraphicLock = new object();

        public void FlushProperties()
        {
            // Flushes every property of every pooled object first, then every global property.
            int poolCount = m_pool.Count;
            for (int i = 0; i < poolCount; i++)
            {
                List<Property> propertyList = m_pool.ElementAt(i).Value.PropertyList;
                int propertyCount = propertyList.Count;
                for (int j = 0; j < propertyCount; j++)
                {
                    propertyList[j].Flush();
                }
            }

            List<Property> globalPropertyList = GlobalProperties.Instance.PropertyList;
            int globalPropertyCount = globalPropertyList.Count;
            for (int i = 0; i < globalPropertyCount; i++)
            {
                globalPropertyList[i].Flush();
            }
        }

        public GraphicsDeviceManager GraphicsManager
        {
            get
            {
                return m_graphicsManager;
            }

            set
            {
                m_graphicsManager = value;
            }
        }

        public ContentManager ContentManager
        {
            get
            {
                return m_ContentManager;
            }

            set
            {
                m_ContentManager = value;
            }
        }

        public Dictionary<string, Dynob> Pool
        {
            get
            {
                return m_pool;
            }

            set
            {
                m_pool = value;
            }
        }

        public void AddToPool(string guid, Dynob dynob)
        {
            // Uses the indexer, so a repeated guid overwrites the old entry instead of throwing.
            m_pool[guid] = dynob;
        }

        public void AddBlueprint(XElement blueprint)
        {
            // The name attribute is required, and Dictionary.Add throws if a blueprint of that
            // name is already registered.
            string bpName = blueprint.Attribute("name").Value;
            m_blueprint.Add(bpName,blueprint);
        }

        public void AddInstance(XElement instance)
        {
            string bpName = instance.Attribute("dynob").Value;
            // The list for a blueprint is created on first use, so instances can be registered
            // before or after their blueprint.
            if (!m_instances.ContainsKey(bpName))
            {
                m_instances.Add(bpName, new List<XElement>());
            }

            m_instances[bpName].Add(instance);
        }

		public void AddGroup(XElement group)
		{
            // The group element is also stored as a blueprint under its own name, so CreateGroup
            // can fill the group object from it.
            AddBlueprint(group);

			string groupName = group.Attribute("name").Value;
			List<XElement> dynobList = new List<XElement>();
			m_groups.Add(groupName,dynobList);
			
			// Descendants finds Instance elements at any depth under the group, in document order.
			group.Descendants("Instance").ForEach(dynob =>
			{
				m_groups[groupName].Add(dynob);
			});
		}

        public Dynob CreateGroup(string groupName)
        {
            DynobGroup dynobGroup = new DynobGroup();
            // The group object is filled from its own blueprint element before any members are
            // created.
            FillDynob(groupName, dynobGroup);
            dynobGroup.Name = groupName;

            // Throws KeyNotFoundException for a group never registered. Each member is built from
            // its element and linked back to the group, but none is initialized here.
            foreach(XElement dynob in m_groups[groupName])
            {
                string dynobName = dynob.Attribute("dynob").Value;
                Dynob newDynob = CreateInstance(dynob, dynobName);
                newDynob.Group = dynobGroup;
                dynobGroup.DynobList.Add(newDynob);
            }

            return dynobGroup;
        }

        public Dynob CreateInstance(XElement instance, string dynobName)
        {
            // The base object comes from the named blueprint; the instance element then changes
            // it.
            Dynob dynob = Create(dynobName);

            (instance.Element("PropertyList") ?? new XElement("null")).Elements().ForEach(property =>
            {
                string className = "Zennetor." + property.Attribute("class").Value;
                Type type = Type.GetType(className);

                if (type != null)
                {
                    // The new property is parsed only to learn its name. The object's existing
                    // property of that name, local or global, is then re-parsed from the same
                    // element.
                    Property prop = (Property)Activator.CreateInstance(type);
                    prop.Parse(property);

                    Property existing = dynob.GetPropertyByName(prop.Name);
                    existing.Parse(property);
                }
            });


            (instance.Element("ModifierList") ?? new XElement("null")).Elements().ForEach(modifier =>
            {
                // A modifier the blueprint already has gets the extra parameters appended; an
                // unknown name creates a new modifier from the class attribute.
                Modifier mod = dynob.GetModifierByName(modifier.Attribute("name").Value);
                if (mod != null)
                {
                    foreach (XElement param in modifier.Elements())
                    {
                        mod.AddParameter(InstanceParameter.GetParameter(param, dynob));
                    }
                }
                else
                {
                    string name = modifier.Attribute("name").Value;
                    
                    string className = "Zennetor." + modifier.Attribute("class").Value;
                    mod = null;
                    Type type = Type.GetType(className);
                    if (type != null)
                    {
                        mod = (Modifier)Activator.CreateInstance(type);
                        mod.Name = name;

                        foreach (XElement param in modifier.Elements())
                        {
                            mod.AddParameter(InstanceParameter.GetParameter(param, dynob));
                        }
                    }

                    // A class that cannot be resolved adds no modifier, as for properties.
                    if (mod == null)
                    {
                        return;
                    }
                    dynob.AddModifier(mod);
                    // A modifier added from the instance is initialized immediately, unlike the
                    // ones FillDynob adds.
                    mod.Initialize();
                }
            });

            // The instance's guid attribute keys the pool when present; otherwise a fresh GUID
            // string is used.
            if (instance.Attribute("guid") == null) 
            {
                AddToPool(Guid.NewGuid().ToString(), dynob);
            }
            else
            {
                AddToPool(instance.Attribute("guid").Value, dynob);
            }

            return dynob;
        }

        public List<Dynob> CreateAllInstances(string dynobName,int levelId)
        {
            List<Dynob> dynobList = new List<Dynob>();
            // An unknown blueprint name yields an empty list.
            if (m_instances.ContainsKey(dynobName))
            {
                foreach (XElement instance in m_instances[dynobName])
                {
                    // levelId must be present and parse as an int, or int.Parse throws. Only
                    // matching instances are created, and each is initialized before it is
                    // returned.
                    int id = int.Parse(instance.Attribute("levelId").Value);
                    if (id == levelId)
                    {
                        Dynob dynob = CreateInstance(instance, dynobName);
                        dynob.Initialize();
                        dynobList.Add(dynob);
                    }
                }
            }
            return dynobList;
        }

        public Dynob Create(string name)
        {
            Dynob dynob = new Dynob();
            FillDynob(name,dynob);
            return dynob;
        }

        public void FillDynob(string name, Dynob dynob)
        {
            // Throws KeyNotFoundException when no blueprint has this name.
            XElement xml = m_blueprint[name];

            dynob.Name = name;

            (xml.Element("PropertyList") ?? new XElement("null")).Elements().ForEach(property =>
            {
                
                // A missing list element is replaced with an empty one whose Elements() yields
                // nothing. A class attribute that does not resolve to a type is skipped.
                string className = "Zennetor." + property.Attribute("class").Value;
                Type type = Type.GetType(className);
                if (type != null)
                {
                    Property prop = (Property)Activator.CreateInstance(type);
                    prop.Parse(property);
                    
                    // Properties are added first, so they exist before any later list builds
                    // parameters against this object.
                    dynob.AddProperty(prop);
                }
            });
                
            (xml.Element("ModuleList") ?? new XElement("null")).Elements().ForEach(module =>
            {
                string className = "Zennetor." + module.Attribute("class").Value;
                Type type = Type.GetType(className);
                if (type != null)
                {
                    Module mod = (Module)Activator.CreateInstance(type);
                    // The name attribute overrides any name the module's own constructor set.
                    mod.Name = module.Attribute("name").Value;

                    dynob.AddModule(mod);
                    mod.Register(dynob);
                }
            });

            (xml.Element("ModifierList") ?? new XElement("null")).Elements().ForEach(modifier =>
            {
                string modifierName = modifier.Attribute("name").Value;
                string className = "Zennetor." + modifier.Attribute("class").Value;
                Modifier mod = null;
                Type type = Type.GetType(className);
                if (type != null)
                {
                    mod = (Modifier)Activator.CreateInstance(type);
                    mod.Name = modifierName;

                    foreach (XElement param in modifier.Elements())
                    {
                        mod.AddParameter(InstanceParameter.GetParameter(param, dynob));
                    }
                }
                // A class that cannot be resolved adds no modifier, as for properties.
                if (mod != null)
                {
                    dynob.AddModifier(mod);
                }
            });
            
            Dictionary<string, ICondition> conditions = dynob.ConditionList;
            
            (xml.Element("ConditionList") ?? new XElement("null")).Elements().ForEach(condition =>
            {
                // Conditions and actions are keyed by name, and a duplicate name makes
                // Dictionary.Add throw.
                string conditionName = condition.Attribute("name").Value;
                string className = "Zennetor." + condition.Attribute("class").Value;
                ICondition cond = null;
                Type type = Type.GetType(className);
                if (type != null)
                {
                    cond = (ICondition)Activator.CreateInstance(type);

                    foreach (XElement param in condition.Elements())
                    {
                        cond.AddParameter(InstanceParameter.GetParameter(param, dynob));
                    }
                }

                conditions.Add(conditionName, cond);
            });
            
            Dictionary<string, IAction> actions = dynob.ActionList;
            
            (xml.Element("ActionList") ?? new XElement("null")).Elements().ForEach(action =>
            {
                string actionName = action.Attribute("name").Value;
                string className = "Zennetor." + action.Attribute("class").Value;
                IAction actionInstance = null;
                Type type = Type.GetType(className);
                if (type != null)
                {
                    actionInstance = (IAction)Activator.CreateInstance(type);
                    actionInstance.Name = actionName;

                    foreach (XElement param in action.Elements())
                    {
                        actionInstance.AddParameter(InstanceParameter.GetParameter(param, dynob));
                    }
                }

                actions.Add(actionName, actionInstance);
            });
           
            (xml.Element("TriggerList") ?? new XElement("null")).Elements().ForEach(trigger =>
            {
                string triggerName = trigger.Attribute("name").Value;
                // not used. it's for generic trigger types someday
                string className = "Zennetor." + trigger.Attribute("class").Value;
                // Triggers look up their action and condition by name among those just built, so
                // those lists must be read first; a name that is not found throws
                // KeyNotFoundException.
                IAction action = actions[trigger.Attribute("action").Value];
                ICondition condition = conditions[trigger.Attribute("condition").Value];

                // Each trigger gets exactly one action and one condition here.
                Trigger trig = new Trigger();
                trig.Name = triggerName;
                trig.AddAction(action);
                trig.SetCondition(condition);

                dynob.AddTrigger(trig);
            });

            (xml.Element("ModuleList") ?? new XElement("null")).Elements().ForEach(module =>
            {
                // Module parameters are added in this second pass over ModuleList, after
                // properties, modifiers, conditions, actions and triggers all exist; each module
                // is looked up again by name.
                Module fillMod = dynob.GetModuleByName(module.Attribute("name").Value);

                foreach (XElement param in module.Elements())
                {
                    fillMod.AddParameter(InstanceParameter.GetParameter(param, dynob));
                }
            });


            // Pooled under the blueprint's guid attribute when present, otherwise under a fresh
            // GUID.
            if (xml.Attribute("guid") == null)
            {
                AddToPool(Guid.NewGuid().ToString(), dynob);
            }
            else
            {
                AddToPool(xml.Attribute("guid").Value, dynob);
            }
        }
    }
}
