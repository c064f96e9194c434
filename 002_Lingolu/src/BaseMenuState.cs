/*
 * Drives a menu whose items either sit on a ring or line up left and right of a centred front
 * item, and selects the front item on Space or the A button. Derived states fill m_menuItems, and
 * index 0 is the item that gets selected. A rotation step moves one item from the back of the list
 * to the front, or the other way, once its animation ends. Update reads input only while no fade
 * runs, advances the fade and rotation timers, then places the items. Draw shows nothing until
 * Update has run once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Zennetor;
using Zennetor.Graphics;

namespace Lingolu
{
	public class BaseMenuState : GameState
	{
		/// <summary>
		/// Index 0 is the front, selected item; rotation reorders this list instead of moving a
		/// cursor.
		/// </summary>
		protected List<MenuItem> m_menuItems = new List<MenuItem>();
		/// <summary>
		/// Bias of the animation factor while a step runs, divided by the item count in ring mode;
		/// reset to 0 when the step ends.
		/// </summary>
		private float m_rotationOffset = 0.0f;
		/// <summary>
		/// Fade progress clamped to 0..1; during a stacked fade-in it is replaced by 1 minus the
		/// progress while positions are computed.
		/// </summary>
		private float m_fadeFactor = 1.0f;

		private float m_fadeDuration = 300;
		private float m_animationDuration = 200;
		private bool m_isAnimating = false;
		private bool m_fadeIn = false;
		private bool m_fadeOut = false;
		
		private float m_fadeStartTime = 0.0f;
		private float m_animationStartTime = 0.0f;
		/// <summary>
		/// +1 after a Left input and -1 after a Right input; it picks which end of the list moves
		/// to the front and which way items slide.
		/// </summary>
		private float m_direction = 1.0f;

		protected bool m_isInitialized = false;
		/// <summary>
		/// Set when a fade-out ends with a selection, so the next fade-in brings items back from
		/// the forward fade-out position instead of from behind.
		/// </summary>
		private bool m_isStacked = false;
		private bool m_isRingMenu = false;

		/// <summary>
		/// A Space or A press counts only after that key or button has been seen up once, so a
		/// press held over from the previous state does not select at once.
		/// </summary>
		protected bool m_waitKeyUp = true;
		protected bool m_waitAButtonUp = true;
		protected bool m_waitBButtonUp = true;
		
		private Vector3 m_targetScale = new Vector3(1.633f, 1.0f, 1.0f);
		private List<Dynob> m_rayLines = new List<Dynob>();
		
		public BaseMenuState()
		{
			// The ray line group is built, initialized and started only here; afterwards it is
			// only updated and drawn.
			m_rayLines.Add (DynobFactory.Instance.CreateGroup("rayLineGroup"));

			m_rayLines.ForEach((r) => {
				r.Initialize();
				r.OnStart ();
			});
		}

		/// <summary>
		/// The state was started.
		/// </summary>
		/// <param name="gameTime"></param>
		public override void OnStart(float gameTime)
		{
			base.OnStart(gameTime);

			m_waitKeyUp = true;
			m_waitAButtonUp = true;
			
			m_menuItems.ForEach((i) => {i.Scale = Vector3.One;});
			// Needs at least one item, or the indexer throws.
			m_menuItems[0].Scale = m_targetScale;

			// Starts the fade-in; the m_isStacked value left by the last fade-out decides where
			// the items come from.
			m_fadeStartTime = gameTime;
			m_fadeIn = true;
		}
		
		/// <summary>
		/// Is called when the currently selected menu item has changed.
		/// </summary>
		public virtual void MenuItemChanged()
		{
			// Runs after each rotation step: every item goes back to normal scale and unselected,
			// then the new front item is enlarged and marked.
			m_menuItems.ForEach((m) => {m.Scale = Vector3.One; m.SelectionChanged(false);});
			m_menuItems[0].Scale = m_targetScale;
			m_menuItems[0].SelectionChanged(true);
		}

		/// <summary>
		/// Perform one game step.
		/// </summary>
		/// <param name="gameTime">Time value.</param>
		public override void Update(float gameTime)
		{
			base.Update(gameTime);

			m_rayLines.ForEach((r) => { r.UpdateValue(gameTime); });
			
			// Process input messages
			var keyboardState = Keyboard.GetState();
			if (keyboardState.IsKeyUp(Keys.Space))
			{
				m_waitKeyUp = false;
			}

			var gamePadState = GamePad.GetState(Zennetor.PlayerInfo.Instance.Index);
			if (gamePadState.IsButtonUp(Buttons.A))
			{
				m_waitAButtonUp = false;
			}

			// Rotation and selection input are ignored during a fade. A new step starts only when
			// none runs, so holding a direction moves one item per animation duration.
			if (!m_fadeIn && !m_fadeOut)
			{
				if (Keyboard.GetState().IsKeyDown(Keys.Right) ||
				    GamePad.GetState(Zennetor.PlayerInfo.Instance.Index).ThumbSticks.Left.X > 0.5f ||
				    GamePad.GetState(Zennetor.PlayerInfo.Instance.Index).DPad.Right == ButtonState.Pressed)
				{
					if (!m_isAnimating)
					{
						m_isAnimating = true;
						m_animationStartTime = gameTime;
						m_direction = -1.0f;
					}
				}

				if (Keyboard.GetState().IsKeyDown(Keys.Left) ||
				    GamePad.GetState(Zennetor.PlayerInfo.Instance.Index).ThumbSticks.Left.X < -0.5f ||
				    GamePad.GetState(Zennetor.PlayerInfo.Instance.Index).DPad.Left == ButtonState.Pressed)
				{
					if (!m_isAnimating)
					{
						m_isAnimating = true;
						m_animationStartTime = gameTime;
						m_direction = 1.0f;
					}
				}

				// The A button is ignored while a rotation runs; Space has no such check.
				if (((!m_waitKeyUp && Keyboard.GetState().IsKeyDown(Keys.Space)) ||
					(!m_waitAButtonUp && GamePad.GetState(Zennetor.PlayerInfo.Instance.Index).IsButtonDown(Buttons.A) && !m_isAnimating)))
				{
					m_fadeOut = true;
					m_fadeStartTime = gameTime;
				}
			}

			if (m_fadeIn)
			{
				var deltaT = gameTime - m_fadeStartTime;
				// When the fade-in ends, the stacked flag is cleared, so later fade-ins come from
				// behind until the next selection.
				if (deltaT > m_fadeDuration)
				{
					m_fadeIn = false;
					m_isStacked = false;
				}
				else
				{
					m_fadeFactor = deltaT / m_fadeDuration;			
				}
				m_fadeFactor = m_fadeFactor.Clamp(0.0f, 1.0f);
			}

			if (m_fadeOut)
			{
				var deltaT = gameTime - m_fadeStartTime;
				if (deltaT > m_fadeDuration)
				{
					m_fadeOut = false;
					// The item's action runs only after the fade-out ends; returning here leaves
					// the items where this fade put them.
					m_menuItems[0].ItemSelect();
					m_isStacked = true;
					m_waitBButtonUp = true;
					return;
				}
				else
				{
					m_fadeFactor = deltaT / m_fadeDuration;			
				}
				m_fadeFactor = m_fadeFactor.Clamp(0.0f, 1.0f);
			}

			if (m_isAnimating)
			{
				var animationDeltaT = gameTime - m_animationStartTime;
				if (animationDeltaT > m_animationDuration)
				{
					m_isAnimating = false;
					m_rotationOffset = 0;

					// Example: A,B,C with direction +1 becomes C,A,B; with -1 it becomes B,C,A.
					if (m_direction > 0.0f)
					{
						var firstItem = m_menuItems[m_menuItems.Count - 1];
						m_menuItems.RemoveAt(m_menuItems.Count - 1);
						m_menuItems.Insert(0, firstItem);
					}
					else
					{
						var lastItem = m_menuItems[0];
						m_menuItems.RemoveAt(0);
						m_menuItems.Add(lastItem);
					}
					
					MenuItemChanged();
				}
				else
				{
					// Example: 100 into a 200 step gives factor 0.5; the front item is halfway
					// back to normal scale and the incoming item halfway to the target scale.
					var animationFactor = animationDeltaT / m_animationDuration;
					if (m_isRingMenu)
					{
						m_rotationOffset = Zennetor.Extensions.Bias(animationFactor, 0.7f) / m_menuItems.Count;
					}
					else
					{
						m_rotationOffset = Zennetor.Extensions.Bias(animationFactor, 0.7f);					
					}

					m_menuItems[0].Scale = Vector3.Lerp(m_targetScale, Vector3.One, animationFactor);
					// The incoming item is index 1 after Right and the last index after Left,
					// matching the reorder at the end of the step.
					int idxToIncrease = 1;
					if (m_direction > 0.0f)
					{
						idxToIncrease = m_menuItems.Count - 1;
					}
					m_menuItems[idxToIncrease].Scale = Vector3.Lerp(Vector3.One, m_targetScale, animationFactor);
				}
			}
			
			if (m_isRingMenu)
			{
				float idx = 0.0f;
				foreach (MenuItem item in m_menuItems)
				{
					// Each item's place is its index over the count, shifted by the rotation and
					// wrapped into 0..1; with 4 items, index 2 gives 0.5.
					float itemAnimFactor = idx / m_menuItems.Count;
					itemAnimFactor += m_rotationOffset * m_direction;
					
					if (itemAnimFactor > 1)
						--itemAnimFactor;
					if (itemAnimFactor < 0)
						itemAnimFactor = 1.0f + itemAnimFactor;
			
					// Maps 0..1 to -1..1. The absolute value feeds the transparency, and after
					// reshaping the value is mapped back to 0..1 and becomes an angle of up to 2π.
					itemAnimFactor = (itemAnimFactor - 0.5f) * 2.0f;
					
					var transparency = Math.Abs(itemAnimFactor);
					transparency = Extensions.Bias(Math.Abs(transparency), 0.2f);
					itemAnimFactor = Extensions.Bias(Math.Abs(itemAnimFactor), 0.3f) * Math.Sign(itemAnimFactor);
					itemAnimFactor = itemAnimFactor / 2.0f + 0.5f;
					
					float angle = itemAnimFactor * 2 * (float)Math.PI;
					item.Update(angle, transparency);
					++idx;
				}
			}
			else
			{
				var distance = 0.125f;
				Vector3 rightStart = new Vector3(0.2f, 0.0f, -0.1f);
				Vector3 leftStart = new Vector3(-0.2f, 0.0f, -0.1f);
				Vector3 middleStart = new Vector3(0.0f, 0.0f, 0.2f);

				if (m_fadeIn && !m_isStacked)
				{
					// A fresh fade-in pulls every start point from Z = -1; at fade factor 0.5 the
					// middle Z is -1 + 0.5 × 1.2 = -0.4.
					float startZ = -1;
					rightStart.Z = startZ + m_fadeFactor * (rightStart.Z - startZ);
					leftStart.Z = startZ + m_fadeFactor * (leftStart.Z - startZ);
					middleStart.Z = startZ + m_fadeFactor * (middleStart.Z - startZ);
				}

				// Fade-out pushes items toward Z = 0.6; a stacked fade-in uses 1 minus its
				// progress, so items travel back from 0.6.
				if (m_fadeOut || (m_fadeIn && m_isStacked))
				{
					if (m_isStacked)
					{
						m_fadeFactor = 1 - m_fadeFactor;
					}

					float endZ = 0.6f;
					rightStart.Z = rightStart.Z + m_fadeFactor * (endZ - rightStart.Z);
					leftStart.Z = leftStart.Z + m_fadeFactor * (endZ - leftStart.Z);
					middleStart.Z = middleStart.Z + m_fadeFactor * (endZ - middleStart.Z);
				}

				if (m_direction > 0)
				{
					m_menuItems[0].UpdatePosition(Vector3.Lerp(middleStart, rightStart, m_rotationOffset));
				}
				else
				{
					m_menuItems[0].UpdatePosition(Vector3.Lerp(middleStart, leftStart, m_rotationOffset));
				}
				
				// Example: with 5 items and no rotation, items 1 and 2 go right at X 0.2 and
				// 0.325, and items 4 and 3 go left at X -0.2 and -0.325.
				int halfIdx = Math.Max(0, m_menuItems.Count / 2);
				Vector3 posRight = rightStart;
				posRight.X = posRight.X + distance * m_rotationOffset * m_direction;
				for(int i = 1; i <= halfIdx; ++i)
				{
					// After Right, item 1 becomes the front, so it is blended between the right
					// start and the middle by the rotation offset.
					if ( (m_direction < 0 && i == 1))
					{
						Vector3 pos = Zennetor.Extensions.Lerp(m_rotationOffset, rightStart, middleStart);
						m_menuItems[i].UpdatePosition(pos);
					}
					else
						m_menuItems[i].UpdatePosition(posRight);
					
					posRight.X = posRight.X + distance;
				}
	
				Vector3 posLeft = leftStart;
				posLeft.X = posLeft.X + distance * m_rotationOffset * m_direction;
				for(int i = m_menuItems.Count - 1; i > halfIdx; --i)
				{
					// After Left, the last item becomes the front and is blended between the left
					// start and the middle.
					if ( (m_direction > 0 && i == m_menuItems.Count - 1) )
					{
						Vector3 pos = Zennetor.Extensions.Lerp(m_rotationOffset, leftStart, middleStart);
						m_menuItems[i].UpdatePosition(pos);
					}
					else
						m_menuItems[i].UpdatePosition(posLeft);
					
					posLeft.X = posLeft.X - distance;
				}
			}
			
			// Draw waits on this so that nothing is drawn before positions are first set.
			m_isInitialized = true;
		} // Update()



		/// <summary>
		/// Perform one draw operation.
		/// </summary>
		public override void Draw(GraphicsDeviceManager graphics, Camera camera)
		{
			if (m_isInitialized)
			{
				m_rayLines.ForEach((r) => { r.Draw(graphics, camera); });
				
				for(int i = 0; i < m_menuItems.Count; ++i)
				{
					m_menuItems[i].Draw (graphics, camera);
				}
			}
		}
	}
}
