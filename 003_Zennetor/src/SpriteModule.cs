/*
 * Draws one texture as a screen-space sprite for its owning object. It is placed by the "position"
 * property, given in fractions of the viewport from 0 to 1, and may be turned by "spriteRotation".
 * Settings arrive through AddParameter before Initialize runs. Initialize looks up the properties,
 * creates the SpriteBatch and loads the named texture. Draw then runs each frame and marks the
 * owner dead once its position leaves the unit square.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zennetor.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Zennetor
{
    public class SpriteModule : Module
    {
        protected bool m_visible = true;

        protected SpriteBatch m_sprite;
        protected Texture2D m_texture;
        protected string m_textureName;

        /// <summary>
        /// Reused by each Draw call to hold the sprite's position in pixels.
        /// </summary>
        protected Vector2 m_spritePosition = new Vector2();


        protected Vector2Property position;
        protected Vector2Property rotation;
        protected Vector2Property scale;
        protected FloatProperty spriteRotation;

        protected Vector2 viewportSize;
        protected Vector2 pixelSize;
        /// <summary>
        /// A zero X means the sprite is drawn at the texture's own size.
        /// </summary>
        protected Vector2 targetSize;

        public Vector2 TargetSize
        {
            get { return targetSize; }
            set { targetSize = value; }
        }


        public SpriteModule()
        {

        }

        public override void Initialize()
        {
            base.Initialize();
            position = (Vector2Property)dynob.GetPropertyByName("position");
            // If the owner has no "spriteRotation" property, this field stays null and Draw uses a
            // rotation of 0.
            spriteRotation = (FloatProperty)dynob.GetPropertyByName("spriteRotation");
            m_sprite = new SpriteBatch(DynobFactory.Instance.GraphicsManager.GraphicsDevice);
            // Draw reads the texture's size, so a texture must come from here or from LoadTexture
            // before the first Draw.
            if (m_textureName != null)
            {
                m_texture = DynobFactory.Instance.ContentManager.Load<Texture2D>(m_textureName);
            }
        }



        public override void Draw(GraphicsDeviceManager graphics, Zennetor.Graphics.Camera camera)
        {
            viewportSize = new Vector2(graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);
            // Holds the size of one pixel as a fraction of the viewport; for an 800-pixel width, X
            // is 1/800.
            pixelSize = new Vector2(1.0f / viewportSize.X, 1.0f / viewportSize.Y);

            float textureWidth = m_texture.Width;
            float textureWidthInPixels = textureWidth * pixelSize.X;
            float textureHeight = m_texture.Height;
            float textureHeightInPixels = textureHeight * pixelSize.Y;
            Vector2 texturesize = new Vector2(m_texture.Width, m_texture.Height);
            Vector2 target;

            // With no target size set, the sprite uses the texture's own pixel size.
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



            if(m_sprite != null)
            {
                m_sprite.Begin();

                // Scales fractions to pixels: position (0.25, 0.5) on a 1024×768 viewport gives
                // (256, 384).
                m_spritePosition.X = position.Value.X * viewportSize.X;
                m_spritePosition.Y = position.Value.Y * viewportSize.Y;

                Rectangle destinationRectangle = new Rectangle();
                destinationRectangle.X = (int)m_spritePosition.X;
                destinationRectangle.Y = (int)m_spritePosition.Y;
                destinationRectangle.Height = (int)target.Y;
                destinationRectangle.Width = (int)target.X;


                // The rotation is applied about the origin below, half the texture size, so the
                // sprite turns around its centre, which sits on the position.
                float sr = 0;
                if (spriteRotation != null)
                    sr = spriteRotation.Value;


                m_sprite.Draw(m_texture, destinationRectangle, null, Color.White,
                    sr, texturesize/2, SpriteEffects.None, 0.1f);

                m_sprite.End();
            }
        }


        /// <summary>
        /// Names not listed are ignored. Only Active is recorded with AddInitialParameter.
        /// </summary>
        public override void AddParameter(InstanceParameter parameter)
        {
            switch (parameter.name)
            {
                case "Texture":
                    m_textureName = (string)parameter.value;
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

        /// <summary>
        /// Does nothing here; a subclass may override it.
        /// </summary>
        public virtual void InitVisualization(GraphicsDeviceManager graphics, ContentManager contentManager)
        {

        }

        /// <summary>
        /// Replaces the texture straight away, including one loaded from the "Texture" parameter.
        /// </summary>
        public void LoadTexture(string textureName, ContentManager contentManager)
        {
            m_texture = contentManager.Load<Texture2D>(textureName);
        }
    }
}
