/*
 * Holds one game object's properties, modules, modifiers and triggers, and drives them through a
 * shared lifecycle. A factory fills it from a blueprint and calls Initialize. Each frame,
 * UpdateValue advances lifetime and ticks active modifiers, then active modules, then live
 * triggers, while Draw renders only active modules. Both stop once the dead property is true.
 * Property lookups fall back to the global property set, so attached parts can read shared values
 * by name, and Reset or Recycle clears state for reuse.
 */
using System.Collections.Generic;
using Zennetor.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Zennetor
{
    public class Dynob : IRecyclable
    {
        /// <summary>
        /// Absolute time of the previous UpdateValue call; it starts at zero, so the first call
        /// sees the whole clock value as elapsed.
        /// </summary>
        private float m_lastTime = 0;

        /// <summary>
        /// Null unless assigned, as the factory's CreateGroup does for each member it builds.
        /// </summary>
        protected DynobGroup m_group;
        /// <summary>
        /// Keyed by the name attribute from the blueprint; triggers are wired to these entries by
        /// name while the blueprint is read.
        /// </summary>
        protected Dictionary<string, ICondition> m_ConditionList = new Dictionary<string, ICondition>();
        protected Dictionary<string, IAction> m_ActionList = new Dictionary<string, IAction>();
        protected string m_Name;

        /// <summary>
        /// Each list keeps insertion order, which is the order Initialize, UpdateValue and Reset
        /// walk them.
        /// </summary>
        protected List<Modifier> modifierList = new List<Modifier>();
        protected List<Module> moduleList = new List<Module>();
        protected List<Property> propertyList = new List<Property>();
        protected List<Trigger> triggerList = new List<Trigger>();

        /// <summary>
        /// Built-in properties created in the constructor and also kept in propertyList, so name
        /// lookups and resets reach them.
        /// </summary>
        private FloatProperty lifetime;
        private BoolProperty dead;

        public DynobGroup Group
        {
            get
            {
                return m_group;
            }
            set
            {
                m_group = value;
            }
        }

        public Dictionary<string, ICondition> ConditionList
        {
            set {
                m_ConditionList = value;
            }
            get
            {
                return m_ConditionList;
            }
        }

        public Dictionary<string, IAction> ActionList
        {
            set
            {
                m_ActionList = value;
            }
            get
            {
                return m_ActionList;
            }
        }

        public string Name {
            set {
                m_Name = value;
            }
            get {
                return m_Name;
            }
        }

        /*
         * Modifier Methods           
         */

        public void AddModifier(Modifier modifier)
        {
            modifierList.Add(modifier);
            // The modifier is handed this object through Register once it is already in the list.
            modifier.Register(this);
        }

        /// <summary>
        /// Linear search that returns the first modifier whose name matches, or null when none
        /// does.
        /// </summary>
        public Modifier GetModifierByName(string name)
        {
            for (int i = 0; i < modifierList.Count; i++)
            {
                if (modifierList[i].Name == name)
                {
                    return modifierList[i];
                }
            }
            return null;
        }

        /*
         * Module Methods           
         */
        public void AddModule(Module module)
        {
            moduleList.Add(module);
            module.Register(this);
        }

        public Module GetModuleByName(string name)
        {
            for (int i = 0; i < moduleList.Count; i++)
            {
                if (moduleList[i].Name == name)
                {
                    return moduleList[i];
                }
            }
            return null;
        }


        /*
         * Property Methods
         */

        public List<Property> PropertyList
        {
            get
            {
                return propertyList;
            }
            set
            {
                propertyList = value;
            }
        }

        public void AddProperty(Property property)
        {
            propertyList.Add(property);
        }

        /// <summary>
        /// Local properties win over globals: the first local match is returned, and the global set
        /// is asked only when none matches. Because the constructor adds dead and lifetime first, a
        /// later property with either name is never found here.
        /// </summary>
        public Property GetPropertyByName(string name)
        {
            for (int i = 0; i < propertyList.Count; i++)
            {
                if (propertyList[i].Name == name)
                {
                    return propertyList[i];
                }
            }

            // A name found neither locally nor globally gives whatever the global lookup returns.
            return GlobalProperties.Instance.GetPropertyByName(name);
        }

        /*
         * Trigger Methods
         */

        public List<Trigger> TriggerList
        {
            get
            {
                return triggerList;
            }
            set
            {
                triggerList = value;
            }
        }

        public void AddTrigger(Trigger trigger)
        {
            triggerList.Add(trigger);
        }

        public Trigger GetTriggerByName(string name)
        {
            for (int i = 0; i < triggerList.Count; i++)
            {
                if (triggerList[i].Name == name)
                {
                    return triggerList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Reads and writes go straight to the built-in lifetime property, so they stay in step
        /// with lookups of "lifetime" by name.
        /// </summary>
        public float Lifetime
        {

            get
            {
                return lifetime.Value;
            }

            set
            {
                lifetime.Value = value;
            }
        }

        public bool Dead
        {
            get
            {
                return dead.Value;
            }
            set
            {
                dead.Value = value;
            }
        }


        /*
         * Internal Methods
         */

        public Dynob()
        {
            // dead starts false and lifetime at zero; both go into propertyList, so Initialize and
            // Reset treat them like blueprint properties.
            dead = new BoolProperty();
            dead.Value = false;
            dead.Name = "dead";

            lifetime = new FloatProperty();
            lifetime.Value = 0;
            lifetime.Name = "lifetime";

            AddProperty(dead);
            AddProperty(lifetime);
        }

        public virtual void Initialize()
        {
            // Properties are initialized before modules and modifiers, so those later steps run
            // with properties already prepared.
            foreach (Property prop in propertyList)
            {
                prop.Initialize();
            }

            foreach (Module module in moduleList)
            {
                module.Initialize();
            }

            foreach (Modifier modifier in modifierList)
            {
                modifier.Initialize();
            }
        }

        public virtual void OnStart()
        {
            foreach (Module module in moduleList)
            {
                module.OnStart();
            }

            foreach (Modifier modifier in modifierList)
            {
                modifier.OnStart();
            }
        }

        public virtual void OnEnd()
        {
            foreach (Module module in moduleList)
            {
                module.OnEnd();
            }

            foreach (Modifier modifier in modifierList)
            {
                modifier.OnEnd();
            }
        }

        public virtual void UpdateValue(float t)
        {
            // Elapsed is the gap since the last call, and a gap over 100 counts as zero. From the
            // starting zero, a first call at t = 250 adds nothing to lifetime, while a following
            // call at t = 250.5 adds 0.5.
            float elapsed = (t - m_lastTime);
            if (elapsed > 100)
            {
                elapsed = 0;
            }
            m_lastTime = t;

            if (!dead.Value)
            {

                lifetime.Value += elapsed;
                // Modifiers and modules receive the absolute time t, not elapsed. Modifiers run
                // first, then modules, then triggers, so conditions are checked against this
                // tick's values.
                for (int i = 0; i < modifierList.Count; i++)
                {
                    if (modifierList[i].Active)
                    {
                        modifierList[i].Update(t);
                    }
                }

                for (int i = 0; i < moduleList.Count; i++)
                {
                    if (moduleList[i].Active)
                    {
                        moduleList[i].Update(t);
                    }
                }

                // Triggers flagged IsDead are skipped but stay in the list, and Reset still
                // reaches them.
                for (int i = 0; i < triggerList.Count; i++)
                {
                    if (!triggerList[i].IsDead)
                    {
                        triggerList[i].CheckCondition(t);
                    }
                }
            }
        }

        public virtual void Draw(GraphicsDeviceManager graphics, Camera camera)
        {
            // Nothing is drawn once dead; modifiers and triggers take no part in drawing.
            if (!dead.Value)
            {
                for (int i = 0; i < moduleList.Count; i++)
                {
                    if (moduleList[i].Active)
                    {
                        moduleList[i].Draw(graphics, camera);
                    }
                }
            }
        }

        public virtual void Reset()
        {
            // dead and lifetime are cleared directly, then every property, modifier, module and
            // trigger is reset, in that order.
            dead.Value = false;
            lifetime.Value = 0;
            for (int i = 0; i < propertyList.Count; i++)
            {
                propertyList[i].Reset();
            }
            for (int i = 0; i < modifierList.Count; i++)
            {
                modifierList[i].Reset();
            }
            for (int i = 0; i < moduleList.Count; i++)
            {
                moduleList[i].Reset();
            }
            for (int i = 0; i < triggerList.Count; i++)
            {
                triggerList[i].Reset();
            }
        }

        public void Recycle()
        {
            // Recycling is a plain Reset; the object keeps its name, group and all attached parts.
            Reset();
        }
    }
}
