/*
 * A plain set of public fields, each with a default, that describes a particle system's look and
 * motion; the class has no behaviour of its own.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zennetor;

namespace Zennetor
{
    public class ParticleSettings
    {
        public string TextureName;
        public int MaxParticles = 100;

        public TimeSpan Duration = TimeSpan.FromSeconds(1);
        public float DurationRandomness = 0;
        public float EmitterVelocitySensitivity = 1;

        /// <summary>
        /// Each Min/Max pair bounds one quantity, and by default both ends of every pair are equal,
        /// so there is no spread until one end is changed.
        /// </summary>
        public float MinHorizontalVelocity = 0;
        public float MaxHorizontalVelocity = 0;
        public float MinVerticalVelocity = 0;
        public float MaxVerticalVelocity = 0;

        public float MinRotateSpeed = 0;
        public float MaxRotateSpeed = 0;

        public Vector3 Gravity = Vector3.Zero;
        public float EndVelocity = 1;

        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;

        public float MinStartSize = 100;
        public float MaxStartSize = 100;
        public float MinEndSize = 100;
        public float MaxEndSize = 100;

        public BlendState BlendState = BlendState.NonPremultiplied;
    }
}
