/*
 * Three static factories each build a new ParticleSettings for fire, smoke or an explosion, so
 * callers can change the returned object without affecting later calls. All three use additive
 * blending and cap the system at 150 particles. Settings that are not listed keep whatever
 * defaults ParticleSettings gives them.
 */
using System;

namespace Zennetor
{
    /// <summary>
    /// Contains some predefined particle setting objects, which you can use
    /// (or just use as reference).
    /// </summary>
    public class ParticlePresets
    {
        /// <summary>
        /// Creates ParticleSetting that describe a fire.
        /// </summary>
        public static ParticleSettings CreateFireParameter()
        {
            // Gravity points along +Y at 0.02. Colours are bytes, so alpha 50 to 145 becomes about
            // 0.20 to 0.57 once ToVector4 converts it for the shader.
            return new ParticleSettings
            {
                TextureName = "texture/fire",
                MaxParticles = 150,
                Duration = TimeSpan.FromSeconds(1),
                DurationRandomness = 0.25f,
                MinHorizontalVelocity = -0.005f,
                MaxHorizontalVelocity = 0.005f,
                MinVerticalVelocity = -0.003f,
                MaxVerticalVelocity = -0.01f,
                Gravity = new Microsoft.Xna.Framework.Vector3(0, 0.02f, 0),
                MinColor = new Microsoft.Xna.Framework.Color(0, 100, 80, 50),
                MaxColor = new Microsoft.Xna.Framework.Color(0, 100, 80, 145),
                MinStartSize = 0.005f,
                MaxStartSize = 0.01f,
                MinEndSize = 0.04f,
                MaxEndSize = 0.1f,
                BlendState = Microsoft.Xna.Framework.Graphics.BlendState.Additive
            };
        }

        /// <summary>
        /// Creates ParticleSettings that describe smoke.
        /// </summary>
        public static ParticleSettings CreateSmokeParameter()
        {
            // No gravity and a symmetric velocity range; it sets an EndVelocity of 0.0075 and a
            // rotation speed range of -1 to 1, which the fire preset leaves at their defaults.
            return new ParticleSettings
            {
                TextureName = "texture/smoke",
                MaxParticles = 150,
                Duration = TimeSpan.FromSeconds(1),
                MinHorizontalVelocity = -0.015f,
                MaxHorizontalVelocity = 0.015f,
                MinVerticalVelocity = -0.005f,
                MaxVerticalVelocity = 0.005f,
                Gravity = Microsoft.Xna.Framework.Vector3.Zero,
                EndVelocity = 0.0075f,
                MinRotateSpeed = -1f,
                MaxRotateSpeed = 1f,
                MinStartSize = 0.005f,
                MaxStartSize = 0.01f,
                MinEndSize = 0.01f,
                MaxEndSize = 0.02f,
                MinColor = new Microsoft.Xna.Framework.Color(0, 255, 0, 210),
                MaxColor = new Microsoft.Xna.Framework.Color(0, 255, 0, 240),
                BlendState = Microsoft.Xna.Framework.Graphics.BlendState.Additive
            };
        }

        /// <summary>
        /// Creates ParticleSettings that describe an explosion.
        /// </summary>
        public static ParticleSettings CreateExplosionParameter()
        {
            // Uses the same smoke texture as the smoke preset but a longer life;
            // Duration.TotalSeconds sends this 1.5 second span to the shader as 1.5f. End sizes of
            // 0.04 to 0.1 stand against start sizes of 0.005 to 0.01.
            return new ParticleSettings
            {
                TextureName = "texture/smoke",
                MaxParticles = 150,
                Duration = TimeSpan.FromSeconds(1.5),
                DurationRandomness = 0.25f,
                MinHorizontalVelocity = -0.015f,
                MaxHorizontalVelocity = 0.030f,
                MinVerticalVelocity = -0.015f,
                MaxVerticalVelocity = 0.030f,
                Gravity = Microsoft.Xna.Framework.Vector3.Zero,
                EndVelocity = 0.075f,
                MinRotateSpeed = -1f,
                MaxRotateSpeed = 1f,
                MinStartSize = 0.005f,
                MaxStartSize = 0.01f,
                MinEndSize = 0.04f,
                MaxEndSize = 0.1f,
                MinColor = new Microsoft.Xna.Framework.Color(180, 200, 255, 200),
                MaxColor = new Microsoft.Xna.Framework.Color(180, 200, 255, 255),
                BlendState = Microsoft.Xna.Framework.Graphics.BlendState.Additive
            };
        }
    }
}
