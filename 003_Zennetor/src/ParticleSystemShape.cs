using Microsoft.Xna.Framework;
using Zennetor.Graphics;

namespace Zennetor
{
    /// <summary>
    /// A ParticleSystem drawn by the SceneManager with the shared "ParticleEffect". Transform is
    /// the world matrix; Material is the ParticleSystemMaterial whose Settings may change at
    /// runtime.
    /// </summary>
    public class ParticleSystemShape : BaseShape
    {
        protected ParticleSystem m_particleSystem;

        public void Initialize(ParticleSettings settings)
        {
            m_particleSystem = new ParticleSystem(DynobFactory.Instance.ContentManager,
                DynobFactory.Instance.GraphicsManager);
            m_particleSystem.Initialize(settings, SceneManager.Instance.Effects["ParticleEffect"]);
            m_material = m_particleSystem.Material;
        }

        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            m_particleSystem.AddParticle(position, velocity);
        }

        /// <summary>
        /// Time is the game time in milliseconds.
        /// </summary>
        public void Update(float time)
        {
            m_particleSystem.Update(time);
        }

        /// <summary>
        /// The SceneManager has already set the material and World and applied the pass.
        /// </summary>
        public override void Draw(GraphicsDeviceManager graphics)
        {
            m_particleSystem.DrawParticles(graphics);
        }
    }
}
