/*
 * Drives a value between 0 and 1 with a random walk whose step size and direction follow a
 * three-state automaton. LinearGrammerModifierDesc holds the step sizes and transition
 * probabilities, filled by InitDefault or from XML attributes. On each Update,
 * LinearGrammerModifier moves the value by the current state's step, picks the next state from one
 * random draw, and reflects the value at the bounds.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml;

namespace Zennetor
{
	/// <summary>
	/// Set parameter of a Linear Grammer Modifier (lgmod) for different needs
	/// </summary>
	public class LinearGrammerModifierDesc
	{
		public float stepSizeSlow;
		public float stepSizeNormal;
		public float stepSizeFast;

		/// <summary>
		/// Update compares a single draw against running sums, so each state's entries should add
		/// up to 1. The last outcome of each group takes whatever remains above the sum of the
		/// earlier ones.
		/// </summary>
		public float slow2slow;
		public float slow2normal;
		public float slow2turn;

		public float normal2slow;
		public float normal2normal;
		public float normal2fast;

		public float fast2normal;
		public float fast2fast;

		/// <summary>
		/// Default setting
		/// </summary>
		public void InitDefault()
		{
			stepSizeSlow = 0.003f;
			stepSizeNormal = 0.006f;
			stepSizeFast = 0.009f;

			slow2slow = 0.2f;
			slow2normal = 0.6f;
			slow2turn = 0.2f;

			normal2slow = 0.2f;
			normal2normal = 0.7f;
			normal2fast = 0.1f;

			fast2normal = 0.2f;
			fast2fast = 0.8f;

		}
		
		public void SetupFromXml(System.Xml.Linq.XElement node)
		{
			//To stay independent from language settings (Comma instead of Point)
			System.Globalization.NumberFormatInfo format = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
			// Only attributes with a known name are applied; fields without an attribute keep
			// their value, so InitDefault can fill gaps first. float.Parse throws on text that is
			// not a number.
			foreach (var entry in node.Attributes())
			{
				
				switch (entry.Name.ToString())
				{
					case "stepSizeSlow":
						stepSizeSlow = float.Parse(entry.Value, format);
						break;
					case "stepSizeNormal":
						stepSizeNormal = float.Parse(entry.Value, format);
						break;
					case "stepSizeFast":
						stepSizeFast = float.Parse(entry.Value, format);
						break;
					case "slow2slow":
						slow2slow = float.Parse(entry.Value, format);
						break;
					case "slow2normal":
						slow2normal = float.Parse(entry.Value, format); ;
						break;
					case "slow2turn":
						slow2turn = float.Parse(entry.Value, format);
						break;
					case "normal2slow":
						normal2slow = float.Parse(entry.Value, format);
						break;
					case "normal2normal":
						normal2normal = float.Parse(entry.Value, format);
						break;
					case "normal2fast":
						normal2fast = float.Parse(entry.Value, format);
						break;
					case "fast2normal":
						fast2normal = float.Parse(entry.Value, format);
						break;
					case "fast2fast":
						fast2fast = float.Parse(entry.Value, format);
						break;
				}	
			}
			
		}
	}

	/// <summary>
	/// Linear grammer shaped by a Linear grammer modifier desription (Mealy like Automaton)
	/// </summary>
	public class LinearGrammerModifier
	{
		#region member variables
		/// <summary>
		/// Static, so every modifier draws from the same sequence.
		/// </summary>
		static private Random m_randomGenerator = new Random();

		// Intern Parameter
		protected LinearGrammerModifierDesc m_LgModParameter = new LinearGrammerModifierDesc();
		// Nameless state
		float m_CurrentValue = 0.5f;
		// Named state
		SpeedState m_SpeedState;
		// and undirected state
		float m_Direction = 1.0f;
		#endregion


		#region member functions

		/// <summary>
		/// Parameters
		/// </summary>
		public LinearGrammerModifierDesc LgModParameter
		{
			get { return m_LgModParameter; }
			set { m_LgModParameter = value; }
		}

		public float CurrentValue
		{
			get { return m_CurrentValue; }
            set { m_CurrentValue = value; }
		}

		public SpeedState SpeedState
		{
			get { return m_SpeedState; }
			set { m_SpeedState = value; }
		}

		public float Direction
		{
			get { return m_Direction; }
			set { m_Direction = value; }
		}

		/// <summary>
		/// The description is not given defaults here, so all its fields are zero. In that state
		/// the value never moves, and in the slow state the direction flips on every Update.
		/// </summary>
		public LinearGrammerModifier()
		{
			m_CurrentValue = 0.5f;
			m_SpeedState = SpeedState.slow;
			m_Direction = 1.0f;
		}

		public LinearGrammerModifier(LinearGrammerModifier original)
		{
			// Shares the original's description object, so later edits to it affect both. The
			// state reset inside SetRandomParameter is then overwritten with the original's state.
			SetRandomParameter(original.m_LgModParameter);
			m_CurrentValue = original.CurrentValue;
			m_SpeedState = original.SpeedState;
			m_Direction = original.Direction;
		}
		
		public LinearGrammerModifier Clone()
		{
			return new LinearGrammerModifier(this);
		}

		/// <summary>
		/// Set parameter of the Linear Grammer Modifier
		/// </summary>
		/// <param name="lgModPar"></param>
		public void SetRandomParameter(LinearGrammerModifierDesc lgModPar)
		{
			m_LgModParameter = lgModPar;
			m_CurrentValue = 0.5f;
			m_SpeedState = SpeedState.slow;
			m_Direction = 1.0f;
		}

		/// <summary>
		/// Get the current value
		/// </summary>
		public float GetValue()
		{
			return m_CurrentValue;
		}

		/// <summary>
		/// Update the Linear Grammer Modifier
		/// </summary>
		public void Update()
		{
			// One of 1024 evenly spaced values in [0, 1023/1024], compared against the cumulative
			// probabilities below.
			float rnd = m_randomGenerator.Next(1024) / 1024.0f;

			switch (m_SpeedState)
			{
				case SpeedState.slow:
					m_CurrentValue += m_Direction * m_LgModParameter.stepSizeSlow;
					// With the defaults, a draw below 0.2 stays slow and a draw below 0.8 switches
					// to normal. Otherwise the walk reverses direction and stays slow; for
					// example, 0.9 turns it around.
					if (rnd < m_LgModParameter.slow2slow)
						;
					else
						if (rnd < m_LgModParameter.slow2slow + m_LgModParameter.slow2normal)
							m_SpeedState = SpeedState.normal;
						else
							m_Direction *= -1.0f; // switch direction
					break;

				case SpeedState.normal:
					m_CurrentValue += m_Direction * m_LgModParameter.stepSizeNormal;
					// With the defaults, a draw below 0.2 slows down, one below 0.9 stays normal,
					// and the remaining 0.1 speeds up.
					if (rnd < m_LgModParameter.normal2slow)
						m_SpeedState = SpeedState.slow;
					else if (rnd < m_LgModParameter.normal2slow + m_LgModParameter.normal2normal)
						; // Do nothing
					else
						m_SpeedState = SpeedState.fast;
					break;

				case SpeedState.fast:
					m_CurrentValue += m_Direction * m_LgModParameter.stepSizeFast;
					if (rnd < m_LgModParameter.fast2normal)
						m_SpeedState = SpeedState.normal;
					else
						;
					break;

			}

			// Clamping and reversing keeps the value in [0, 1]. For example, 0.998 moving up fast
			// becomes 1.007, is set to 1, and the direction turns to -1.
			if (m_CurrentValue < 0)
			{
				m_CurrentValue = 0;
				m_Direction *= -1.0f; // switch direction
			}
			if (m_CurrentValue > 1.0f)
			{
				m_CurrentValue = 1.0f;
				m_Direction *= -1.0f; // switch direction
			}
		}
		#endregion
	}
}
