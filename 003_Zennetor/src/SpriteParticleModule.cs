using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace Zennetor
{
    /// <summary>
    /// This is the perfect starting place for your particle effects.  You may find that you will need to introduce
    /// some functionality to this class, but have custom effects it would be a good place to start. 
    /// </summary>
    public class SpriteParticleModule : Module
    {
        public const int AlphaBlendDrawOrder = 100;
        public const int AdditiveDrawOrder = 200;
        

        private string m_textureName; //what texture do we draw this sucker with?
        protected SpriteBatch m_sprite;
        protected Vector2Property  position; //the position of the particle effect server
        protected Random m_rand;


        private float m_lastTime; //the last time we updated the particle

        private Texture2D m_texture;

        private Vector2 m_origin; //the origin that we are drawing the particles around

        private int m_howManyEffects; //how many copies of particles are possible at any one time?

        //particle stuff

        private Particle2D[] m_particles; //a list of all our particles

        private Queue<Particle2D> m_freeParticles; //a list of free particles

        private bool m_hasAcceleration;
        private bool m_firstUpdate = true; //is this our first update call?

        //PARTICLE VARIABLES SO WE CAN TWEAK THEM!
        protected int minNumParticles;
        protected int maxNumParticles;
        protected float minInitialSpeed;
        protected float maxInitialSpeed;
        protected float minAcceleration;
        protected float maxAcceleration;
        protected float minRotationSpeed;
        protected float maxRotationSpeed;
        protected float minLifetime;
        protected float maxLifetime;
        protected float minScale;
        protected float maxScale;
        float m_scaleAll = 1.0f;
        public int FreeParticleCount => m_freeParticles.Count;
        /// <summary>
        /// Constructor: Set up some defaults that we can tweek
        /// </summary>
        public SpriteParticleModule()
        {
            m_rand = new Random();
        }

        /// <summary>
        /// We need to initialize the Particle renderer via a camera and a graphics device
        /// We can then load the background texture for drawing
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The owning dynob must expose a Vector2Property named "position"; it is read as a
            // fraction of the viewport in the first Update.
            position = (Vector2Property)dynob.GetPropertyByName("position");
            
            m_sprite = new SpriteBatch(DynobFactory.Instance.GraphicsManager.GraphicsDevice);
            if(m_textureName!=null)
            {
                m_texture = DynobFactory.Instance.ContentManager.Load<Texture2D>(m_textureName);
                //the part that keeps the image centered over its origin
                m_origin.X = m_texture.Width / 2;
                m_origin.Y = m_texture.Height / 2;
            }

            // Pool size is howManyEffects times maxNumParticles; with 3 and 50 that is 150
            // particles, allocated once and never grown.
            m_particles = new Particle2D[m_howManyEffects * maxNumParticles];

            //set up the queue with all the particles to be played at any given instance - allocate the appropriate amount of memory
            m_freeParticles = new Queue<Particle2D>(m_howManyEffects * maxNumParticles);

            // Every particle starts on the free queue; later it is taken off when spawned and put
            // back by Update when it dies.
            for (int i = 0; i < m_particles.Length; i++)
            {
                m_particles[i] = new Particle2D();
                m_freeParticles.Enqueue(m_particles[i]);
            }//for

            //initialize the module
            base.Initialize();
        }//Initialize
        


        /// <summary>
        /// We need to be able to add a particle to the system whenever we so choose - this way we can fire off particles
        /// whenever we need to (this could be every update, or when an asteroid is destroyed, or when .... you get the
        /// idea). We give it a position (perhaps in object space), and this spawns the required number of particles.
        /// </summary>
        /// <param name="where"></param>
        public void AddParticles(Vector2 where)
        {
            //determine how many particles we want
            int n = m_rand.Next(minNumParticles, maxNumParticles + 1);

            //for as many as we want and have available, add a particle
            for (int i = 0; (i < n) && m_freeParticles.Count > 0; i++)
            {
                Particle2D p = m_freeParticles.Dequeue();
                InitializeParticle(p, where);
            }//for 
        }//AddParticles


        /// <summary>
        /// This is a helper function that creates a given particle from the above function - configurable from AddParticles
        /// Determines the particle direction, then sets all the rest of the relevant fields via random numbers
        /// </summary>
        /// <param name="p">	The particle to initialize (create) </param>
        /// <param name="where">The position to add the particle at </param>
        protected virtual void InitializeParticle(Particle2D p, Vector2 where)
        {
            Vector2 direction = PickRandomDirection();

            float velocity = m_rand.Between(minInitialSpeed, maxInitialSpeed);
            float acceleration = m_rand.Between(minAcceleration, maxAcceleration);

            float lifetime = m_rand.Between(minLifetime, maxLifetime);
            float scale = m_rand.Between(minScale, maxScale);
            float rotationSpeed = m_rand.Between(minRotationSpeed, maxRotationSpeed);

            //initialize the newly created particle
            p.Initialize(where, velocity * direction, (acceleration * direction), lifetime, scale, rotationSpeed);

            // With "acceleration" set, the random acceleration is replaced by one that brings the
            // velocity to zero exactly at the end of the lifetime.
            if (m_hasAcceleration)
                p.Acceleration = -p.Velocity / p.Lifetime;
        }//InitializeParticle


        /// <summary>
        /// Picks a random direction based upon an angle
        /// </summary>
        protected virtual Vector2 PickRandomDirection()
        {
            // Uniform angle over a full circle gives a unit-length direction, so speed alone sets
            // how fast the particle moves.
            float angle = m_rand.Between(0.0f, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }//PickRandomDirection


        /// <summary>
        /// The Update just loops through all the particle systems and adjusts their timings/positions.
        /// </summary>
        /// <param name="gameTime">The time since the last update</param>
        public override void Update(float gameTime)
        {
            // A single burst is fired on the first update after creation or Reset, at position
            // scaled by the viewport size, e.g. (0.5, 0.5) on 800x600 gives (400, 300).
            if (m_firstUpdate)
            {
                Viewport viewport = DynobFactory.Instance.GraphicsManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = default(Vector2);
                viewportSize.X = viewport.Width;
                viewportSize.Y = DynobFactory.Instance.GraphicsManager.GraphicsDevice.Viewport.Height;
                Vector2 spawnPoint = viewportSize;
                spawnPoint.X *= position.Value.X;
                spawnPoint.Y *= position.Value.Y;
                AddParticles(spawnPoint);
                m_firstUpdate = false;
            }//if


            //if we need to, calculate the time change - otherwise it is the same last frame
            float changeInTime = gameTime  - m_lastTime;
            m_lastTime = gameTime;


            //for all the active particles, update them by parameterized time, otherwise place on free queue
            int numParticles = 0;
            foreach (Particle2D particle in m_particles)
            {
                if (particle.Active)
                {
                    numParticles++;
                    particle.Update(changeInTime);
                    // A particle that went inactive during this update is returned to the free
                    // queue right away so a later burst can reuse it.
                    if (!particle.Active)
                        m_freeParticles.Enqueue(particle);
                }//if
            }//foreach
            // Finishes as soon as no particle is active, including on the first update when the
            // burst spawned none.
            if (numParticles == 0)
            {
                Finish();
            }

            base.Update(gameTime);
        }//Update


        /// <summary>
        /// Draw just goes through and draws the particles - there shouldn't ever be a problem with it
        /// </summary>
        public override void Draw(GraphicsDeviceManager graphics, Zennetor.Graphics.Camera camera)
        {
            m_sprite.Begin();



            foreach (Particle2D particle in m_particles)
            {
                // Without a texture the particles run but are not drawn.
                if (particle.Active && m_texture != null)
                {
                    //normalized lifetime to determine which "phase" of our transition we are in
                    //, ie, when we just start off, we should be transparent, then fade in, then once
                    //we are near the middle, we should fade out. Like this: -x(x - 1)
                    float normalLife = particle.TimeSinceStart / particle.Lifetime;

                    // 4x(1-x) is 0 at birth and death and peaks at 1 in the middle of the life; at
                    // x = 0.25 alpha is 0.75.
                    float alpha =  4 * normalLife * (1 - normalLife);
                    Color color = new Color(new Vector4(1, 1, 1, alpha));

                    // Particles grow from 75 percent to 100 percent of their scale over their
                    // lifetime.
                    float scale = particle.Scale * (.75f + .25f * normalLife);
                    scale *= m_scaleAll;
                    m_sprite.Draw(m_texture, 
                        particle.Position, 
                        null, 
                        color, 
                        particle.Rotation, 
                        m_origin, 
                        scale, 
                        SpriteEffects.None, 
                        0f);
                }//if
            }//foreach

            m_sprite.End();
        }//Draw


        public override void AddParameter(InstanceParameter parameter)
        {

            switch (parameter.name)
            {
                case "FinishAction":
                    FinishAction = (IAction)parameter.value;
                    break;

                case "Active":
                    Active = (bool)parameter.value;
                    // Active is also recorded as an initial parameter, unlike the other settings.
                    AddInitialParameter(parameter);
                    break;

                case "Texture":
                    m_textureName = (string)parameter.value;
                    break;

                case "minNumParticles":
                    minNumParticles = (int)parameter.value;
                    break;

                case "maxNumParticles":
                    maxNumParticles = (int)parameter.value;
                    break;

                case "minInitialSpeed":
                    minInitialSpeed = (float)parameter.value;
                    break;

                case "maxInitialSpeed":
                    maxInitialSpeed = (float)parameter.value;
                    break;

                case "minAcceleration":
                    minAcceleration = (float)parameter.value;
                    break;

                case "maxAcceleration":
                    maxAcceleration = (float)parameter.value;
                    break;

                case "minRotationSpeed":
                    minRotationSpeed = (float)parameter.value;
                    break;

                case "maxRotationSpeed":
                    maxRotationSpeed = (float)parameter.value;
                    break;

                case "minLifetime":
                    minLifetime = (float)parameter.value;
                    break;

                case "maxLifetime":
                    maxLifetime = (float)parameter.value;
                    break;

                case "minScale":
                    minScale = (float)parameter.value;
                    break;

                case "maxScale":
                    maxScale = (float)parameter.value;
                    break;

                // Must be set before Initialize, since the pool size is fixed there from it and
                // maxNumParticles.
                case "howManyEffects":
                    m_howManyEffects = (int)parameter.value;
                    break;

                case "acceleration":
                    m_hasAcceleration = (bool)parameter.value;
                    break;

            }//switch

        }//AddParameter

                public override void Reset()
        {
            base.Reset();
            // Re-arms the one-time burst so the effect plays again after a reset.
            m_firstUpdate = true;
        }
    }//SpriteParticleModule
}
