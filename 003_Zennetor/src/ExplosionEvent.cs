using Microsoft.Xna.Framework;
using Zennetor.Graphics;

namespace Zennetor
{
	/// <summary>
	/// One burst of explosion particles where a Dynob stood when Initialize ran; the particles
	/// fly apart and fade while the event lasts.
	/// </summary>
	public class ExplosionEvent : EffectEvent
	{
		private ParticleSystemShape m_particleSystemShape;
		private MatrixProperty m_globalTransform;
		private Vector3 m_position;

		#region member functions
		public ExplosionEvent(double duration) : base(duration)
		{
		}

		/// <summary>
		/// Takes the Dynob's position in real-world space, scaled in X and Y by its own
		/// vrFishtankScale like the smoke trail, so the burst appears where the Dynob was drawn.
		/// </summary>
		public void Initialize(Dynob dynob)
		{
			Matrix toRealWorldPosition = ((MatrixProperty)GlobalProperties.Instance.GetPropertyByName("toRealWorldPosition")).Value;
			float vrFishtankScale = ((FloatProperty)dynob.GetPropertyByName("vrFishtankScale")).Value;

			m_position = Vector3.Transform(((Vector3Property)dynob.GetPropertyByName("position")).Value, toRealWorldPosition);
			m_position = new Vector3(m_position.X * vrFishtankScale, m_position.Y * vrFishtankScale, m_position.Z);

			m_globalTransform = (MatrixProperty)GlobalProperties.Instance.GetPropertyByName("globalTransform");

			m_particleSystemShape = new ParticleSystemShape();
			m_particleSystemShape.Initialize(ParticlePresets.CreateExplosionParameter());
		}

		public override void OnStart(float gameTime)
		{
			base.OnStart(gameTime);

			// The particle clock has to be at the start time before the particles are stamped
			// with it. The whole burst fits in the preset's 150 particles.
			const int particleCount = 100;
			m_particleSystemShape.Update(gameTime);
			for (int i = 0; i < particleCount; i++)
			{
				m_particleSystemShape.AddParticle(m_position, Vector3.Zero);
			}
		}

		public override void Update(float gameTime)
		{
			base.Update(gameTime);

			m_particleSystemShape.Update(gameTime);
			m_particleSystemShape.Transform = m_globalTransform.BufferedValue;
		}

		public override void Draw(GraphicsDeviceManager graphics, Camera camera)
		{
			SceneManager.Instance.EnqueAlphaShape(m_particleSystemShape);
		}
		#endregion
	}
}
