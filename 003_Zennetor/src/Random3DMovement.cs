/*
 * Moves an object's position through the unit cube, with one LinearGrammerModifier for each axis.
 * AddParameter gathers step sizes and transition values into descriptions. Initialize and Reset
 * then load a description into all three axis modifiers and seed them from the current position,
 * so parameters must be added before either one runs. Update turns elapsed time into whole
 * fixed-size steps and advances the three modifiers that many times. It then writes the result to
 * the "position" property and mirrors any axis that leaves the 0.1 to 0.9 band back inside it.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Zennetor
{
    public class Random3DMovement : Modifier
    {
        private LinearGrammerModifier m_XValue = new LinearGrammerModifier();
        public LinearGrammerModifier XValue
        {
            get { return m_XValue; }
            set { m_XValue = value; }
        }
        private LinearGrammerModifier m_YValue = new LinearGrammerModifier();
        public LinearGrammerModifier YValue
        {
            get { return m_YValue; }
            set { m_YValue = value; }
        }
        private LinearGrammerModifier m_ZValue = new LinearGrammerModifier();
        public LinearGrammerModifier ZValue
        {
            get { return m_ZValue; }
            set { m_ZValue = value; }
        }
        private Vector3Property m_position;
        private Vector3Property m_previousPosition;
        private float m_lastTime;
        private float m_remainTime;

        public Random3DMovement()
        {
            m_Name = "random3DMovement";
        }

        public override void Initialize()
        {
            base.Initialize();
            // Both properties are looked up by name on dynob; a missing previous position is
            // tolerated by Update, while the position is used without a check.
            m_position = (Vector3Property) dynob.GetPropertyByName("position");
            m_previousPosition = (Vector3Property)dynob.GetPropertyByName("previousPosition");
            SetRandomParameter();

            // Each axis modifier starts from the object's present coordinate, so the movement
            // continues from where the object already is.
            m_XValue.CurrentValue = m_position.Value.X;
            m_YValue.CurrentValue = m_position.Value.Y;
            m_ZValue.CurrentValue = m_position.Value.Z;
        }

        public override void AddParameter(InstanceParameter parameter)
        {
            // A ParameterArray becomes one new description filled from its named entries, and a
            // plain "Active" parameter toggles the modifier and is also stored as an initial
            // parameter. Any other parameter is ignored.
            if (parameter.type == typeof(ParameterArray))
            {
                LinearGrammerModifierDesc lgModDesc = new LinearGrammerModifierDesc();
                ParameterArray parameters = (ParameterArray)parameter.value;
                foreach (InstanceParameter param in parameters.List)
                {
                    AddLgModParameter(param, lgModDesc);
                }
                parameterList.Add(lgModDesc);
            }

            else if (parameter.name == "Active")
            {
                Active =  (bool)parameter.value;
                AddInitialParameter(parameter);
            }
        }

        private void AddLgModParameter(InstanceParameter parameter, LinearGrammerModifierDesc desc)
        {
            // A name that matches no case leaves every field of the description untouched.
            switch (parameter.name)
            {
                case "stepSizeSlow":
                    {
                        desc.stepSizeSlow = (float)parameter.value;
                        break;
                    }
                case "stepSizeNormal":
                    {
                        desc.stepSizeNormal = (float)parameter.value;
                        break;
                    }
                case "stepSizeFast":
                    {
                        desc.stepSizeFast = (float)parameter.value;
                        break;
                    }
                case "slow2slow":
                    {
                        desc.slow2slow = (float)parameter.value;
                        break;
                    }
                case "slow2normal":
                    {
                        desc.slow2normal = (float)parameter.value;
                        break;
                    }
                case "slow2turn":
                    {
                        desc.slow2turn = (float)parameter.value;
                        break;
                    }
                case "normal2slow":
                    {
                        desc.normal2slow = (float)parameter.value;
                        break;
                    }
                case "normal2normal":
                    {
                        desc.normal2normal = (float)parameter.value;
                        break;
                    }
                case "normal2fast":
                    {
                        desc.normal2fast = (float)parameter.value;
                        break;
                    }
                case "fast2normal":
                    {
                        desc.fast2normal = (float)parameter.value;
                        break;
                    }
                case "fast2fast":
                    {
                        desc.fast2fast = (float)parameter.value;
                        break;
                    }
                
            }
        }

        /// <summary>
        /// Descriptions collected by AddParameter, kept in the order they arrived.
        /// </summary>
        List<LinearGrammerModifierDesc> parameterList = new List<LinearGrammerModifierDesc>();
        public void SetRandomParameter(LinearGrammerModifierDesc lgModPar)
        {
            m_XValue.SetRandomParameter(lgModPar);
            m_YValue.SetRandomParameter(lgModPar);
            m_ZValue.SetRandomParameter(lgModPar);
        }

        public void SetRandomParameter()
        {
            // With the index at 0, the first collected description is the one applied to all three
            // axes.
            int index = 0;

            if (index > parameterList.Count - 1)
                index = parameterList.Count - 1;

            m_XValue.SetRandomParameter(parameterList[index]);
            m_YValue.SetRandomParameter(parameterList[index]);
            m_ZValue.SetRandomParameter(parameterList[index]);
        }

        /// <summary>
        /// Treats time as an absolute clock reading, so the elapsed time is its difference from the
        /// previous call. The previous position is copied before any stepping, so it holds the last
        /// frame's value.
        /// </summary>
        public override void Update(float time)
        {
            //put old position into previous position
            if (m_previousPosition != null)
                m_previousPosition.Value = m_position.Value;

            //target frame time for 60 frames per second
            float frame_time_goal = 16.6f;

            //calculate the step sizes from the current state
            float frameTime = time - m_lastTime;

            //save current time for next frame
            m_lastTime = time;

            //save the time that we have already considerd
            frameTime += m_remainTime;

            //calculate the number of needed steps
            int stepCount = (int)(frameTime / frame_time_goal);

            //set the consumend steps from the time needed 
            m_remainTime = frameTime - stepCount * frame_time_goal;

            // Leftover time carries into the next call: with a 16.6 step, m_lastTime 100, time 140
            // and 5 already left over, frameTime is 45, which gives 2 steps and carries 11.8
            // forward. A short frame can give zero steps, and the position is then rebuilt from
            // the unchanged modifiers.
            for (int i = 0; i < stepCount; i++)
            {
                m_XValue.Update();
                m_YValue.Update();
                m_ZValue.Update();
            }

            //position can be greater than 1 so it has to be set back
            m_position.Value = new Vector3(m_XValue.GetValue(), m_YValue.GetValue(), m_ZValue.GetValue());

            // The band edges sit at stretch and 1 - stretch, and an axis past an edge is reflected
            // about it: X 0.95 becomes 1.8 - 0.95 = 0.85, and X 0.05 becomes 0.2 - 0.05 = 0.15.
            float stretch = 0.1f;

            if (m_position.Value.X + stretch > 1.0f)
            {
                // Only the position property receives the reflected value; nothing here writes it
                // back to the axis modifiers.
                m_position.Value = new Vector3(2.0f - m_position.Value.X - 2.0f * stretch, m_position.Value.Y, m_position.Value.Z);
            }
            if (m_position.Value.X - stretch < 0.0f)
            {
                m_position.Value = new Vector3(-m_position.Value.X + 2.0f * stretch, m_position.Value.Y, m_position.Value.Z);
            }
            if (m_position.Value.Y + stretch > 1.0f)
            {
                m_position.Value = new Vector3(m_position.Value.X, 2.0f - m_position.Value.Y - 2.0f * stretch, m_position.Value.Z);
            }
            if (m_position.Value.Y - stretch < 0.0f)
            {
                m_position.Value = new Vector3(m_position.Value.X, -m_position.Value.Y + 2.0f * stretch, m_position.Value.Z);
            }
            if (m_position.Value.Z + stretch > 1.0f)
            {
                m_position.Value = new Vector3(m_position.Value.X, m_position.Value.Y, 2.0f - m_position.Value.Z - 2.0f * stretch);
            }
            if (m_position.Value.Z - stretch < 0.0f)
            {
                m_position.Value = new Vector3(m_position.Value.X, m_position.Value.Y, -m_position.Value.Z + 2.0f * stretch);
            }
        }

        public override void Reset()
        {
            base.Reset();
            // Reapplies the description and reseeds the axis modifiers from the position as it
            // stands after base.Reset, the same way Initialize does.
            SetRandomParameter();

            m_XValue.CurrentValue = m_position.Value.X;
            m_YValue.CurrentValue = m_position.Value.Y;
            m_ZValue.CurrentValue = m_position.Value.Z;
        }
    }
}
