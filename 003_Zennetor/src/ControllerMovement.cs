/*
 * Moves a 2D position property once per update from the arrow keys and the left thumbstick, then
 * clamps it to the play field bounds. Arrow keys move a fixed step on each call, while the stick
 * moves by an amount scaled by elapsed time. Vertical movement from both sources is multiplied by
 * ScreenRatio. Initialize must run before Update, because Update reads the position property that
 * Initialize looks up.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;

namespace Zennetor
{
    public class ControllerMovement : Modifier
    {
		private Vector2Property m_position;
		private float m_xStep;
		private float m_yStep;
		
		private float m_lastTime;

		private Vector2 m_playFieldMin;
		private Vector2 m_playFieldMax;
		
		public float ScreenRatio
		{
			get { return m_ScreenRatio; }
			set { m_ScreenRatio = value; }
		}
		private float m_ScreenRatio = 1.777777f;

		private BoolProperty m_simpleControlsProp;
		
		private bool m_isDragging;
		private Vector2 m_startDragLocation;
		
		public override void Update(float time)
		{
			// The vertical key step is derived again on every update, so a new ScreenRatio takes
			// effect at once: 0.007 * 1.777777 ≈ 0.01244 per call.
			m_yStep = m_xStep * m_ScreenRatio;
			
			Vector2 position = m_position.Value;

			float deltaTime = time - m_lastTime;
            m_lastTime = time;
			
			// Elapsed time is scaled down before the stick uses it. For example, 30 time units
			// between calls gives 2, and a full stick deflection of 1 then moves X by 2 * (1 /
			// 150) ≈ 0.0133.
			deltaTime /= 15;

			KeyboardState state = Keyboard.GetState();
			if (state.IsKeyDown(Keys.Left))
			{
				position.X -= m_xStep;
			}
			state = Keyboard.GetState();
			if (state.IsKeyDown(Keys.Right))
			{
				position.X += m_xStep;
			}
			state = Keyboard.GetState();
			// Up decreases Y and Down increases it, so Y grows downward for key input.
			if (state.IsKeyDown(Keys.Up))
			{
				position.Y -= m_yStep;
			}
			if (Keyboard.GetState().IsKeyDown(Keys.Down))
			{
				position.Y += m_yStep;
			}
			GamePadState padState = GamePad.GetState(PlayerInfo.Instance.Index);
			if (padState.ThumbSticks.Left.X != 0)
			{
				position.X += deltaTime * (GamePad.GetState(PlayerInfo.Instance.Index).ThumbSticks.Left.X / 150);
			}

			if (GamePad.GetState(PlayerInfo.Instance.Index).ThumbSticks.Left.Y != 0)
			{
				// Stick Y is subtracted, so pushing the stick up (positive Y) moves the same way
				// as the Up key.
				position.Y -= deltaTime * (GamePad.GetState(PlayerInfo.Instance.Index).ThumbSticks.Left.Y / 150)* m_ScreenRatio;
			}
			
			
			// Clamping runs after both key and stick moves, so the stored position stays inside
			// the bounds. The bounds are Vector2 copies taken in Initialize, so later changes to
			// the global properties are not seen here.
			position.X = MathHelper.Clamp(position.X, m_playFieldMin.X , m_playFieldMax.X);
			position.Y = MathHelper.Clamp(position.Y, m_playFieldMin.Y, m_playFieldMax.Y);
			
			m_position.Value = position;
		}
		
		public ControllerMovement ()
		{
			m_xStep = 0.007f;
		}
		
		
		public override void Initialize()
		{
			base.Initialize();
			m_position = (Vector2Property)dynob.GetPropertyByName("position");
			m_playFieldMin = ((Vector2Property)GlobalProperties.Instance.GetPropertyByName("playfieldMin")).Value;
			m_playFieldMax = ((Vector2Property)GlobalProperties.Instance.GetPropertyByName("playfieldMax")).Value;			
			m_simpleControlsProp = (BoolProperty)GlobalProperties.Instance.GetPropertyByName("simpleControls");
		}
		
		/// <summary>
		/// The copy constructor resets the step and copies only ScreenRatio. Property references
		/// and bounds are not copied, so the clone needs its own Initialize.
		/// </summary>
		public ControllerMovement(ControllerMovement original) : base(original)
		{
			m_xStep = 0.007f;
			m_ScreenRatio = original.ScreenRatio;
		}
		
		public override Modifier Clone()
		{
			return new ControllerMovement(this);			
		}
		
	}

}
