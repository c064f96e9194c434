/*
 * Spawns lightning effects on the surface of its object's sphere, using a static pool of Lightning
 * instances shared by every module. Initialize pushes 15 new instances onto the pool under the
 * shared lock. Update picks a random point, takes an instance through GetLightning, sets its
 * start, rotation and scale, and hands it to the EffectEventManager. When the pool is empty, no
 * lightning is spawned that update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Zennetor
{
	public class LightningModule : Module
	{
		private const int m_maxLightning = 15;

		private Vector3Property m_position;
		private Vector3Property m_scale;

		private System.Random m_random;

		private float m_time;
		private float m_lastTime;
		
		private string m_rotationString = "rotation";
		private string m_scaleString = "scale";

		// Static like the pool it guards, so every instance takes the same lock.
		private static object m_lock = new object();
		
		/// <summary>
		/// Shared by all instances, and each new Lightning is given this stack.
		/// </summary>
		private static Stack<Lightning> m_lightningStack = new Stack<Lightning>(m_maxLightning);
		
		public LightningModule()
		{
			m_Name = "lightningModule";
			m_random = new System.Random();
		}

		public override void Initialize()
		{
			base.Initialize();
			
			m_position = (Vector3Property)dynob.GetPropertyByName("position");
			m_scale = (Vector3Property)dynob.GetPropertyByName("scale");
			
			lock(m_lock)
			{
				for (int i = 0; i < m_maxLightning; i++)
				{
					m_lightningStack.Push(new Lightning(0, m_lightningStack));
				}
			}
			
			m_time = 0;
		}
		
		public Lightning GetLightning()
		{
			// Count is read outside the lock; if another thread empties the stack before the pop,
			// TryPop leaves the result null.
			if (m_lightningStack.Count > 0)
			{
				Lightning result = null;
			
				lock(m_lock)
				{
					m_lightningStack.TryPop(out result);
				}
				
				if (result != null)
				{
					// Resets the reused instance's dynob before it is handed out again.
					result.LightningDynob.Reset();
				}
				
				return result;
			}
			else
			{
				return null;
			}
		}
		
		public override void Update(float time)
		{
			float timePeriod = 10;
			
			float delta = time - m_lastTime;
			m_lastTime = time;

			m_time += delta;
			
			int complete = (int)Math.Floor((m_time / timePeriod));	
			m_time -= complete*timePeriod;
			
			for (int i=0; i < 1; i++)
			{
				float lat = Extensions.Between(m_random, 0, (float)Math.PI);
				float lon = Extensions.Between(m_random, 0, (float)Math.PI)+(float)Math.PI/2;
				
				// The object's X scale serves as the sphere radius, so pos lies at that distance
				// from the centre.
				float radius = m_scale.Value.X;
				
				Quaternion orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, lat) * Quaternion.CreateFromAxisAngle(Vector3.UnitZ, lon);
				Vector3 pos = Vector3.Transform(Vector3.UnitX*radius, orientation);
			
				Lightning lightning = GetLightning();
				
				if (lightning != null)
				{
					// The duration is 200 scaled by a random factor drawn with Between from 0.5 to
					// 1.
					lightning.Initialize(200.0 * Extensions.Between(m_random, 0.5f, 1.0f), pos, m_position);
					
					//*** Setting lightning specific properties ***
					((QuaternionProperty)lightning.LightningDynob.GetPropertyByName(m_rotationString)).Value = 
						Quaternion.CreateFromAxisAngle(Vector3.UnitX, Extensions.Between(m_random, 0, MathHelper.TwoPi)) * orientation;
					
					Vector3Property scale = (Vector3Property)lightning.LightningDynob.GetPropertyByName(m_scaleString);										
					// Multiplies the bolt's scale property by a random factor drawn between 0.7
					// and 1.5.
					scale.Value *= Extensions.Between(m_random, 0.7f, 1.5f);
					
					EffectEventManager.Instance.AddEffectEvent(lightning);
				}
			}
		}
		
	}
}
