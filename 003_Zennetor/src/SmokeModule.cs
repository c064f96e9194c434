/*
 * Emits smoke particles from a point attached to an object. Each update maps the object position
 * to real-world space, scales X and Y by the fishtank scale, and adds the relative offset rotated
 * by the object's rotation. It then adds a number of particles that grows with speed and elapsed
 * time, and updates the particle system and its transform. Draw only queues the shape with the
 * scene manager. Initialize must run before Update, and the "Position" parameter sets the offset.
 */
using System;
using Microsoft.Xna.Framework;
using Zennetor.Graphics;

namespace Zennetor
{
	public class SmokeModule : Module
	{
		private ParticleSystemShape m_particleSystemShape;

		protected Microsoft.Xna.Framework.Vector3 m_translation = new Microsoft.Xna.Framework.Vector3();

		protected Vector3Property m_position;
		protected QuaternionProperty m_rotation;
		protected Matrix m_toRealWorldPosition;
		protected FloatProperty m_vrFishtankScale;
		protected MatrixProperty m_globalTransform;

        private FloatProperty m_speed;

		private Vector3 m_relPosition;
		
		private float m_lastTime;
		
		
		public override void Initialize()
		{
			base.Initialize();
			m_position = (Vector3Property)dynob.GetPropertyByName("position");
			m_rotation = (QuaternionProperty)dynob.GetPropertyByName("rotation");
			// The real-world matrix is a struct copied once here, so later changes are not seen.
			// The global transform is kept as a property and read on every update.
			m_toRealWorldPosition = ((MatrixProperty)GlobalProperties.Instance.GetPropertyByName("toRealWorldPosition")).Value;
			m_vrFishtankScale = (FloatProperty)dynob.GetPropertyByName("vrFishtankScale");			
			m_speed = (FloatProperty)dynob.GetPropertyByName("speed");
			m_globalTransform = (MatrixProperty)GlobalProperties.Instance.GetPropertyByName("globalTransform");
			ParticleSettings settings = ParticlePresets.CreateSmokeParameter();
			
			m_particleSystemShape = new ParticleSystemShape();
			m_particleSystemShape.Initialize(settings);
		}
		
		
		public override void Update(float time)
		{
			base.Update(time);

			float deltaTime = time - m_lastTime;
            m_lastTime = time;
			
			m_translation = Microsoft.Xna.Framework.Vector3.Transform(m_position.Value, m_toRealWorldPosition);
            m_translation = new Microsoft.Xna.Framework.Vector3(m_translation.X * m_vrFishtankScale.Value,
                                        m_translation.Y * m_vrFishtankScale.Value, m_translation.Z);

			Vector3 rotVec = Microsoft.Xna.Framework.Vector3.Transform(m_relPosition, m_rotation.Value);
            m_translation += rotVec;
			
			// The count is truncated each update and the fraction is dropped. Speed 2 over 20
			// units gives 2 * 3 * 20 / 15 = 8 particles; speed 0.2 over 16 units gives 0.64, which
			// is 0.
			int particleCount = (int)(Math.Abs(m_speed.Value) * 3 * (deltaTime) / 15);
			for (int index = 0; index < particleCount; index++)
			{
				// Particles start with zero velocity at the emit point.
				m_particleSystemShape.AddParticle(m_translation, Microsoft.Xna.Framework.Vector3.Zero);
			}
			
			m_particleSystemShape.Update(time);
			
			m_particleSystemShape.Transform = m_globalTransform.BufferedValue;
		}

		public override void Draw(Microsoft.Xna.Framework.GraphicsDeviceManager graphics, Camera camera){
            SceneManager.Instance.EnqueShape(m_particleSystemShape);
		}
		

		public override void AddParameter(InstanceParameter parameter)
		{
			switch (parameter.name)
			{
				case "Position":
					// The value must unbox as exactly Vector3. The offset is not recorded as an
					// initial parameter, so Reset leaves it as it is.
					m_relPosition = (Vector3)parameter.value;
					break;
				case "Active":
					Active = (bool)parameter.value;
					this.AddInitialParameter(parameter);
					break;
			}
		}


	}
}
