/*
 * Flies a 3D object through the unit cube. Each update turns keyboard and left-stick input into a
 * rotation about Y and a rotation about Z, and combines them with the stored rotation. It changes
 * the speed property from throttle input when the object is not colliding, and moves the position
 * along the rotated X axis. In fishtank stereo mode the step is shrunk in real-world space. The
 * result is then reflected off the cube walls, which also reverses speed. Clicking the left stick
 * toggles the sign of the Z-axis input.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zennetor
{		
	class ControllerVectorEngine : Modifier
	{
		private Vector3Property m_position;
		private Vector3Property m_previousPosition;
		private QuaternionProperty m_rotation;
		private FloatProperty m_boundingRadius;
		private FloatProperty m_speed;
		private BoolProperty m_collide;
		private BoolProperty m_wafting;

		private float m_invertAxis = 1;
		/// <summary>
		/// This flag latches while the stick button stays down, so one press flips the inversion
		/// exactly once instead of on every update.
		/// </summary>
		bool m_waitRightLSUp;

		private double m_keyStep = 0.0001f;
		private float m_padScale = 0.1f;
		private Vector3 m_direction = Vector3.Zero;

		private float m_lastTime;

		public ControllerVectorEngine () {
		}
		
		public override void Initialize()
		{
			base.Initialize();
			m_position = (Vector3Property)dynob.GetPropertyByName("position");
			m_previousPosition = (Vector3Property)dynob.GetPropertyByName("previousPosition");
			m_rotation = (QuaternionProperty)dynob.GetPropertyByName("rotation");
			m_collide = (BoolProperty)dynob.GetPropertyByName("collide");
			m_wafting = (BoolProperty)dynob.GetPropertyByName("wafting");
			m_boundingRadius = (FloatProperty)dynob.GetPropertyByName("boundingRadius");
			m_speed = (FloatProperty)dynob.GetPropertyByName("speed");
		}
			

		
		public override void Update(float time)
		{
			GamePadState padState = GamePad.GetState(PlayerInfo.Instance.Index);
			if (padState.IsButtonUp(Buttons.LeftStick))
			{
				m_waitRightLSUp = false;
			}




			if (padState.IsButtonDown(Buttons.LeftStick) && !m_waitRightLSUp)
			{
				m_waitRightLSUp = true;
				m_invertAxis *= -1;
			}

			// These are per-update constants. While wafting, the top linear speed drops to 30%,
			// from 0.0004 to 0.00012.
			double maxLinearSpeed = 0.0004f;
			float accelerationStep =     0.001f;
			float decelerationStep =  0.0005f;

			if (m_wafting.Value)
			{
				maxLinearSpeed *= 0.3f;
			}
			
			// The key turn rate is set here on every update. The turn is 0.0035 rad per time unit,
			// so 20 units between updates turns by 0.07 rad.
			m_keyStep = 0.0035f;
			
			float deltaTime = time - m_lastTime;
            m_lastTime = time;

			double turnStep = 0.004f;
			
			//position calculating parameters
			Vector3 position = m_position.Value;
			Quaternion quaternionX = Quaternion.Identity;
			Quaternion quaternionZ = Quaternion.Identity;
			
			//calculate new position and rotation
			if (Keyboard.GetState().IsKeyDown(Keys.Left))
			{
				quaternionX *= Quaternion.CreateFromAxisAngle(Vector3.UnitY, (float)(m_keyStep*deltaTime));
			}
			if (Keyboard.GetState().IsKeyDown(Keys.Right))
			{
				quaternionX *= Quaternion.CreateFromAxisAngle(Vector3.UnitY, -(float)(m_keyStep * deltaTime));
			}
			
			if (Keyboard.GetState().IsKeyDown(Keys.Up))
			{
				// m_invertAxis (±1) flips the sign of Z-axis rotation for both keys and stick.
				quaternionZ *= Quaternion.CreateFromAxisAngle(Vector3.UnitZ, (float)(m_keyStep * deltaTime) * m_invertAxis);
			}
			if (Keyboard.GetState().IsKeyDown(Keys.Down))
			{
				quaternionZ *= Quaternion.CreateFromAxisAngle(Vector3.UnitZ, -(float)(m_keyStep * deltaTime) * m_invertAxis);
			}		
			
			// The stick turn scales with deflection and elapsed time. X is negated, so pushing
			// right turns the same way as the Right key.
			quaternionX *= Quaternion.CreateFromAxisAngle(Vector3.UnitY, GamePad.GetState(PlayerInfo.Instance.Index).ThumbSticks.Left.X * -(float)(turnStep * deltaTime));
			quaternionZ *= Quaternion.CreateFromAxisAngle(Vector3.UnitZ, GamePad.GetState(PlayerInfo.Instance.Index).ThumbSticks.Left.Y * (float)(turnStep * deltaTime) * m_invertAxis);
			
			// Throttle only applies while not colliding. Space or A adds 0.001 per time unit, up
			// to 2.0. Otherwise speed decays toward zero from either sign and is clamped so it
			// never crosses zero. For example, speed 0.01 with 30 time units gives 0.01 - 0.015,
			// clamped to 0.
			if (!m_collide.Value)
			{
				if (Keyboard.GetState().IsKeyDown(Keys.Space) || GamePad.GetState(PlayerInfo.Instance.Index).IsButtonDown(Buttons.A))
				{
					m_speed.Value += accelerationStep * deltaTime;
					m_speed.Value = Math.Min(2.0f, m_speed.Value);
				}
				else if (m_speed.Value >= 0)
				{
					m_speed.Value -= deltaTime * decelerationStep;
					m_speed.Value = Math.Max(0, m_speed.Value);
				}
				else
				{
					m_speed.Value += deltaTime * decelerationStep;
					m_speed.Value = Math.Min(0, m_speed.Value);
				}
			}			
			
			// Quaternion products do not commute. The Y turn sits on the left and the Z turn on
			// the right of the stored rotation, and the product becomes the new stored rotation.
			Quaternion qRes = quaternionX * m_rotation.Value * quaternionZ;
			Vector3 wSpeedVec = Vector3.Transform(Vector3.UnitX, qRes);
			// The displacement is heading * elapsed time * speed * top speed. For example, 20 * 2
			// * 0.0004 = 0.016 along the heading.
			position += wSpeedVec * (float)(deltaTime * m_speed.Value *  maxLinearSpeed);
			
            // The previous position is captured before the write, so the fishtank step below is
            // measured from last update's position.
            Vector3 preposition = m_position.Value;
            m_rotation.Value = qRes;
			
			// Both points go to real-world space and X and Y are scaled there. The scaled XY step
			// is divided by 3 * scale, and the result is mapped back. Net effect: the real-world
			// XY step shrinks by 3 * scale while Z is unchanged. With scale 2, XY moves one sixth
			// as far.
			if (((BoolProperty)dynob.GetPropertyByName("vrFishtank")).Value &&
				((BoolProperty)GlobalProperties.Instance.GetPropertyByName("stereoMode")).Value)
			{
				Matrix toRealWorldPositionMatrix = ((MatrixProperty)GlobalProperties.Instance.GetPropertyByName("toRealWorldPosition")).Value;
                Vector3 rwPrepos = Vector3.Transform(preposition, toRealWorldPositionMatrix);
                Vector3 rwPos = Vector3.Transform(position, toRealWorldPositionMatrix);
                float vrFishtankScale = ((FloatProperty)dynob.GetPropertyByName("vrFishtankScale")).Value;
                Vector3 vrFishtankPrepos = new Vector3(rwPrepos.X * vrFishtankScale, rwPrepos.Y * vrFishtankScale, rwPrepos.Z);
                Vector3 vrFishtankPos = new Vector3(rwPos.X * vrFishtankScale, rwPos.Y * vrFishtankScale, rwPos.Z);

                Vector3 dif = vrFishtankPos - vrFishtankPrepos;
                dif = new Vector3(dif.X / (3.0f * vrFishtankScale), dif.Y / (3.0f * vrFishtankScale), dif.Z);
                vrFishtankPos = vrFishtankPrepos + dif;

                rwPos = new Vector3(vrFishtankPos.X / vrFishtankScale, vrFishtankPos.Y / vrFishtankScale, vrFishtankPos.Z);

                position = Vector3.Transform(rwPos, Matrix.Invert(toRealWorldPositionMatrix));
			}
			m_position.Value = position;

			// The margin is twice the bounding radius, and the walls are at 0 and 1 on each axis.
			float diff = m_boundingRadius.Value * 2;
			
			if (m_position.Value.X + diff > 1 || m_position.Value.X - diff < 0 || m_position.Value.Y + diff > 1 || m_position.Value.Y - diff < 0 || m_position.Value.Z + diff > 1 || m_position.Value.Z - diff < 0)
			{
				// Any wall contact reverses speed. A zero speed becomes -0.2, so an object at rest
				// still gets motion.
				m_speed.Value *= - 1;
				if (m_speed.Value == 0)
				{
					m_speed.Value = -0.2f;
				}
			}
			if (m_position.Value.X + diff > 1)
			{
				// The position is mirrored about 1 - margin. With margin 0.1, X = 0.95 becomes 2 -
				// 0.95 - 0.2 = 0.85.
				m_position.Value = new Vector3(2 - m_position.Value.X - 2 * diff, m_position.Value.Y, m_position.Value.Z);
			}
			if (m_position.Value.X - diff < 0)
			{
				// The position is mirrored about the margin. With margin 0.1, X = 0.05 becomes
				// 0.15.
				m_position.Value = new Vector3(-m_position.Value.X + 2 * diff, m_position.Value.Y, m_position.Value.Z);
			}
			if (m_position.Value.Y + diff > 1)
			{
				m_position.Value = new Vector3(m_position.Value.X, 2 - m_position.Value.Y - 2 * diff, m_position.Value.Z);
			}
			if (m_position.Value.Y - diff < 0)
			{
				m_position.Value = new Vector3(m_position.Value.X, -m_position.Value.Y + 2 * diff, m_position.Value.Z);
			}
			if (m_position.Value.Z + diff > 1)
			{
				m_position.Value = new Vector3(m_position.Value.X, m_position.Value.Y, 2 - m_position.Value.Z - 2 * diff);
			}
			if (m_position.Value.Z - diff < 0)
			{
				m_position.Value = new Vector3(m_position.Value.X, m_position.Value.Y, -m_position.Value.Z + 2 * diff);
			}
		}

		/// <summary>
		/// Only Active is recorded as an initial parameter, so Reset restores it alone. Unknown
		/// names are ignored. Each cast unboxes, so the value must be exactly a boxed bool or
		/// float.
		/// </summary>
		public override void AddParameter(InstanceParameter parameter)
		{
			switch (parameter.name)
			{
				case "Active":
					Active = (bool)parameter.value;
					this.AddInitialParameter(parameter);
					break;
				case "KeyStep":
					m_keyStep = (float)parameter.value;
					break;
				case "PadScale":
					m_padScale = (float)parameter.value;
					break;				
			}
		}
		
	}
}
