/*
 * Shakes the camera for a limited time by rotating the shared globalTransform matrix on each
 * update. OnStart must run first, since it looks up that global property; Update then builds three
 * small angles from pairs of sines and scales them by strength and by a linear fade.
 */
using System;
using Microsoft.Xna.Framework;

namespace Zennetor
{
	public class CameraShake : EffectEvent
	{
		protected MatrixProperty m_globalTransform;
		
		private float m_strength;
		private Quaternion m_shakeQuaternion = Quaternion.Identity;
		
		#region member functions
		public CameraShake(double duration, float strength) : base(duration)
		{
			m_strength = strength;
		}
		
		public override void OnStart(float gameTime)
		{
			base.OnStart(gameTime);
			
			m_globalTransform = (MatrixProperty)GlobalProperties.Instance.GetPropertyByName("globalTransform");
		}
		
		public override void OnEnd(float gameTime)
		{
			base.OnEnd(gameTime);
		}
			
		public override void Update(float gameTime)
		{
			base.Update(gameTime);
			
			// strength 1  = 5% of a rad
			
			double time = gameTime;
			
			// Fades linearly from 1 at m_startTime to 0 once m_duration has passed; halfway
			// through, the fade is 0.5.
			float strengthDecay = (float)(1.0 - ((time - m_startTime) / m_duration));			
			float multiplier = 0.05f * m_strength * strengthDecay;
			
			
			float w = 100.7f;			
			float t = (float)time / 1000.0f;
			
			// Each angle is the sum of two sines, so it lies in [-2, 2] before scaling. With
			// strength 1 at half decay the multiplier is 0.025, so each axis turns at most 0.05
			// rad.
			float xPitch = (float)(Math.Sin(t*w) + Math.Sin(t*w*0.3 + 1));
			float yYaw = (float)(Math.Sin(t*w+2) + Math.Sin(t*w*0.3 + 0.5));
			float zRoll = (float)(Math.Sin(t*w+1) + Math.Sin(t*w*0.3 + 1.5));
			
			m_shakeQuaternion =
				Quaternion.CreateFromAxisAngle(Vector3.UnitX, xPitch*multiplier) *
				Quaternion.CreateFromAxisAngle(Vector3.UnitY, yYaw*multiplier) *
				Quaternion.CreateFromAxisAngle(Vector3.UnitZ, zRoll*multiplier);
						
			m_globalTransform.Value = m_globalTransform.Value * Matrix.CreateFromQuaternion(m_shakeQuaternion);
		}
		#endregion
	}
}
