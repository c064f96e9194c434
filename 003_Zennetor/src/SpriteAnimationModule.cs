/*
 * Draws a 2D sprite that cycles through a list of textures over time. It is placed by the owning
 * object's "position" property, given in fractions of the viewport from 0 to 1. Texture names
 * collected through AddParameter("AnimationTexture") are loaded in Initialize. Update advances a
 * timer and steps to the next texture once per interval, wrapping to the first; when repeat is
 * off, it calls Finish after one full pass. Draw renders the current frame and marks the owner
 * dead once it leaves the unit square.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zennetor.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Zennetor
{
    public class SpriteAnimationModule : SpriteModule
    {
        /// <summary>
        /// Time gathered since the last frame change, in the same units as the time argument passed
        /// to Update.
        /// </summary>
        private double timeSinceLastTexture = 0;
        private static Random random = new Random();
        protected List<Texture2D> m_textures = new List<Texture2D>();
        protected List<string> m_textureNames = new List<string>();
        private int currentTexture = 0;
        /// <summary>
        /// Interval between frame changes, in those same time units.
        /// </summary>
        private double changeTextureInterval = 100.0;
        private float alpha;

        private bool animate = true;
        public bool Animate
        {
            get { return animate; }
            set { animate = value; }
        }


        private bool repeat = true;

        /// <summary>
        /// Time passed to the previous Update while animating; it starts at 0.
        /// </summary>
        private float m_lastTime;


        public SpriteAnimationModule(bool repeat)
        {
            this.repeat = repeat;
        }

        public SpriteAnimationModule()
        {

        }

        public override void Initialize()
        {
            base.Initialize();
            position = (Vector2Property)dynob.GetPropertyByName("position");
            m_sprite = new SpriteBatch(DynobFactory.Instance.GraphicsManager.GraphicsDevice);
            // Null names are skipped. Textures load in the order they were added, and that order
            // is the frame order.
            foreach (string textureName in m_textureNames)
            {
                if (textureName != null)
                {
                    m_textures.Add(DynobFactory.Instance.ContentManager.Load<Texture2D>(textureName));
                }
            }

        }

        

        public override void Update(float time)
        {
            base.Update(time);

            if (animate)
            {
                // A step larger than 100, such as the first call with a large time or the first
                // call after animation was paused, counts as zero. Without this, a jump would not
                // advance the animation all at once. m_lastTime is not updated while animate is
                // false.
                float dt = time - m_lastTime;
                if (dt > 100)
                {
                    dt = 0;
                }

                timeSinceLastTexture += dt;
                m_lastTime = time;

                if (timeSinceLastTexture > changeTextureInterval)
                {

                    // Subtracting the interval carries the overshoot: a timer of 130 with interval
                    // 100 leaves 30. Only one frame advances per Update, even if the timer holds
                    // several intervals.
                    timeSinceLastTexture = timeSinceLastTexture - changeTextureInterval;
                    currentTexture++;
                    // With 3 textures, the step after frame 2 goes back to frame 0. When repeat is
                    // false, Finish is called at that moment and frame 0 is shown again.
                    if (currentTexture >= m_textures.Count)
                    {
                        currentTexture = 0;
                        if (repeat == false)
                        {
                            Finish();
                        }
                    }
                }
            }
        }

        public override void Draw(GraphicsDeviceManager graphics, Zennetor.Graphics.Camera camera)
        {
            viewportSize = new Vector2(graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);
            pixelSize = new Vector2(1.0f / viewportSize.X, 1.0f / viewportSize.Y);

            // Draw indexes the texture list with the current frame, so at least one texture must
            // be loaded before the first Draw.
            float textureWidth = m_textures[currentTexture].Width;
            float textureWidthInPixels = textureWidth * pixelSize.X;
            float textureHeight = m_textures[currentTexture].Height;
            float textureHeightInPixels = textureHeight * pixelSize.Y;
            Vector2 texturesize = new Vector2(m_textures[currentTexture].Width, m_textures[currentTexture].Height);
            Vector2 target;

            // A zero targetSize.X means the texture's own pixel size is used; for example, a 64×32
            // texture fills a 64×32 rectangle.
            if (targetSize.X == 0)
            {
                target = texturesize;
            }
            else
            {
                target = targetSize;
            }


            // A position outside 0 to 1 on either axis marks the owner dead and skips drawing this
            // frame.
            if (position.Value.X > 1 || position.Value.X < 0 ||
                position.Value.Y > 1 || position.Value.Y < 0)
            {
                dynob.Dead = true;
                return;
            }


            if (m_sprite != null)
            {
                m_sprite.Begin();

                // Converts fractions to pixels: position (0.5, 0.25) on an 800×600 viewport gives
                // (400, 150).
                m_spritePosition.X = position.Value.X * viewportSize.X;
                m_spritePosition.Y = position.Value.Y * viewportSize.Y;

                Rectangle destinationRectangle = new Rectangle();
                destinationRectangle.X = (int)m_spritePosition.X;
                destinationRectangle.Y = (int)m_spritePosition.Y;
                destinationRectangle.Height = (int)target.Y;
                destinationRectangle.Width = (int)target.X;

                // The origin is half the texture size in source pixels, so the frame is centred on
                // the position even when the target size differs. alpha is passed as the rotation.
                m_sprite.Draw(m_textures[currentTexture], destinationRectangle, null, Color.White,
                    alpha, texturesize / 2, SpriteEffects.None, 0.1f);

                m_sprite.End();
            }
        }


        /// <summary>
        /// Names not listed are ignored, and "Texture" is not handled here. Only Repeat and Active
        /// are recorded with AddInitialParameter.
        /// </summary>
        public override void AddParameter(InstanceParameter parameter)
        {
            switch (parameter.name)
            {
                case "Repeat":
                    repeat = (bool)parameter.value;
                    AddInitialParameter(parameter);
                    break;

                case "AnimationTexture":
                    m_textureNames.Add((string)parameter.value);
                    break;

                case "FinishAction":
                    this.FinishAction = (IAction)parameter.value;
                    break;

                case "Active":
                    Active = (bool)parameter.value;
                    AddInitialParameter(parameter);
                    break;
                case "TargetSize":
                    targetSize = (Vector2)parameter.value;
                    break;
            }
        }

        public override void InitVisualization(GraphicsDeviceManager graphics, ContentManager contentManager)
        {

        }



        /// <summary>
        /// Appends a frame straight away through the given content manager, without waiting for
        /// Initialize.
        /// </summary>
        public void AddTexture(string textureName, ContentManager contentManager)
        {
            m_textures.Add(contentManager.Load<Texture2D>(textureName));
        }

        public void SelectTexture(int index)
        {
            // An index at or beyond the number of textures is ignored, leaving the current frame
            // as it is.
            if (index < m_textures.Count)
            {
                currentTexture = index;
            }
        }



    }
}
