/*
 * Moves the object's 2D position using two independent LinearGrammerModifier values, one for each
 * axis, scaled into the global playfield rectangle. Setup arrives as parameters: each
 * ParameterArray becomes one LinearGrammerModifierDesc appended to a list that is indexed by
 * level. Initialize binds the properties, reads the playfield bounds and seeds both axes from the
 * description for the current level, and Reset seeds them again. Update advances both axes and
 * writes the new position.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Zennetor
{
    public class RandomMovement : Modifier
    {
        private Vector2Property position;
        private IntProperty currentLevel;

        /// <summary>
        /// The bounds are copied once in Initialize, so later changes to the global playfield
        /// properties are not seen.
        /// </summary>
        private Microsoft.Xna.Framework.Vector2 m_playFieldMin;
        private Microsoft.Xna.Framework.Vector2 m_playFieldMax;

        public LinearGrammerModifier XValue { get { return m_XValue; } set { m_XValue = value; } }
        public LinearGrammerModifier YValue { get { return m_YValue; } set { m_YValue = value; } }

        private LinearGrammerModifier m_XValue = new LinearGrammerModifier();
        private LinearGrammerModifier m_YValue = new LinearGrammerModifier();

        /// <summary>
        /// One description per ParameterArray, in the order they arrive; the list index is the
        /// level.
        /// </summary>
        private List<LinearGrammerModifierDesc> parameterList = new List<LinearGrammerModifierDesc>();


        public override void AddParameter(InstanceParameter parameter)
        {
            // Each array parameter becomes one level description, filled from its entries.
            if (parameter.type == typeof(ParameterArray)) // Add the LinearGrammer Model parameters to the parameter list
            {
                LinearGrammerModifierDesc lgModDesc = new LinearGrammerModifierDesc();

                ParameterArray parameters = (ParameterArray)parameter.value;

                foreach (InstanceParameter param in parameters.List)
                {
                    // Entries with unknown names are ignored; each known value is cast to float,
                    // so a boxed value of another type throws InvalidCastException.
                    AddLgModParameter(param, lgModDesc);
                }

                parameterList.Add(lgModDesc);
            }
            else
            {
                switch (parameter.name)
                {
                    case "Active":
                        Active = (bool)parameter.value;
                        // Also recorded as an initial parameter, the same way HyperMeshModule
                        // handles Active.
                        AddInitialParameter(parameter);
                        break;

                    default:
                        break;
                }
            }
        }

        private void AddLgModParameter(InstanceParameter parameter, LinearGrammerModifierDesc desc)
        {
            switch (parameter.name)
            {
                case "stepSizeSlow":
                    desc.stepSizeSlow = (float)parameter.value;
                    break;
                case "stepSizeNormal":
                    desc.stepSizeNormal = (float)parameter.value;
                    break;
                case "stepSizeFast":
                    desc.stepSizeFast = (float)parameter.value;
                    break;
                case "slow2slow":
                    desc.slow2slow = (float)parameter.value;
                    break;
                case "slow2normal":
                    desc.slow2normal = (float)parameter.value;
                    break;
                case "slow2turn":
                    desc.slow2turn = (float)parameter.value;
                    break;
                case "normal2slow":
                    desc.normal2slow = (float)parameter.value;
                    break;
                case "normal2normal":
                    desc.normal2normal = (float)parameter.value;
                    break;
                case "normal2fast":
                    desc.normal2fast = (float)parameter.value;
                    break;
                case "fast2normal":
                    desc.fast2normal = (float)parameter.value;
                    break;
                case "fast2fast":
                    desc.fast2fast = (float)parameter.value;
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// The same description drives both axes; each axis still keeps its own state.
        /// </summary>
        public void SetRandomParameter(LinearGrammerModifierDesc lgModPar)
        {
            m_XValue.SetRandomParameter(lgModPar);
            m_YValue.SetRandomParameter(lgModPar);
        }

        public void SetRandomParameter()
        {
            // set the Parameter depending on the current level
            int level = currentLevel.Value;
            // Levels past the last description use the last one: with three descriptions, level 5
            // uses index 2. A negative level or an empty list leaves an index below 0, and the
            // list throws ArgumentOutOfRangeException.
            if (level > parameterList.Count - 1) level = parameterList.Count - 1;
            m_XValue.SetRandomParameter(parameterList[level]);
            m_YValue.SetRandomParameter(parameterList[level]);
        }


        public override void Update(float time)
        {
            m_XValue.Update();
            m_YValue.Update();

            // Each axis value maps linearly into the playfield: v becomes min + v * (max - min),
            // so with X from -10 to 10, a v of 0.25 gives -5, 0 gives the minimum and 1 the
            // maximum.
            position.Value = new Microsoft.Xna.Framework.Vector2(
            m_XValue.GetValue() * (m_playFieldMax.X - m_playFieldMin.X) + m_playFieldMin.X,
            m_YValue.GetValue() * (m_playFieldMax.Y - m_playFieldMin.Y) + m_playFieldMin.Y);
        }

        public RandomMovement()
        {
            m_Name = "randomMovement";
        }

        public RandomMovement(RandomMovement original)
            : base(original)
        {
            m_Name = "randomMovement";
            // The position and currentLevel bindings and the playfield bounds are not copied;
            // Initialize on the copy sets them.
            m_XValue = original.XValue.Clone();
            // The copy gets its own axis modifiers and its own list of the same level
            // descriptions.
            m_YValue = original.m_YValue.Clone();
            parameterList = new List<LinearGrammerModifierDesc>(original.parameterList);
        }

        public override Modifier Clone()
        {
            return new RandomMovement(this);
        }

        public override void Initialize()
        {
            base.Initialize();

            // Both properties must be bound before SetRandomParameter below, because it reads
            // currentLevel.
            position = (Vector2Property)dynob.GetPropertyByName("position");

            currentLevel = (IntProperty)dynob.GetPropertyByName("currentLevel");

            m_playFieldMin = ((Vector2Property)GlobalProperties.Instance.GetPropertyByName("playfieldMin")).Value;
            m_playFieldMax = ((Vector2Property)GlobalProperties.Instance.GetPropertyByName("playfieldMax")).Value;

            SetRandomParameter();
        }

        public override void Reset()
        {
            base.Reset();
            // Picks the description again after the base reset, using whatever level currentLevel
            // holds now.
            SetRandomParameter();
        }
    }
}
